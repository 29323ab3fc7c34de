/*
 * A heart that is hidden at Start and shown one second after activateHeart. After breakHeart, it
 * plays heartTextures at 10 frames per second and destroys itself once counter passes the array
 * length.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class heartBroken : MonoBehaviour
{
	public Texture[] heartTextures;

	private bool isBroken;

	private float counter;

	private int i;

	public virtual void Start()
	{
		GetComponent<Renderer>().enabled = false;
	}

	public virtual void Update()
	{
		if (isBroken)
		{
			counter += Time.deltaTime * 10;
			if (counter < heartTextures.Length && counter > i)
			{
				GetComponent<Renderer>().material.mainTexture = heartTextures[i];
				i++;
			}
			if (counter > heartTextures.Length)
			{
				UnityEngine.Object.Destroy(gameObject);
			}
		}
	}

	public virtual void breakHeart()
	{
		isBroken = true;
	}

	public virtual IEnumerator activateHeart()
	{
		yield return new WaitForSeconds(1f);
		GetComponent<Renderer>().enabled = true;
	}
}
