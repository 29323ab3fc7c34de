/*
 * A pickup for the flower. When a Player- or invisible-tagged collider enters, it sends
 * presentFlower to triggerObject and its children, then spawns takeParticle here. It then destroys
 * itself, so it fires once.
 */
using System;
using UnityEngine;

[Serializable]
public class flowerTrigger : MonoBehaviour
{
	public GameObject triggerObject;

	public GameObject takeParticle;

	public virtual void Start()
	{
	}

	public virtual void Update()
	{
	}

	public virtual void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player" || other.tag == "invisible")
		{
			triggerObject.BroadcastMessage("presentFlower", SendMessageOptions.DontRequireReceiver);
			UnityEngine.Object.Instantiate(takeParticle, transform.position, Quaternion.Euler(0f, 0f, 0f));
			UnityEngine.Object.Destroy(gameObject);
		}
	}
}
