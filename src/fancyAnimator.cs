/*
 * Flipbook animation that swaps the renderer's main texture each frame. While grounded it steps
 * through run frames when moving faster than 0.5 and idle frames at half rate when exactly still;
 * in the air it shows the first run frame. Between holdingFlower and lostFlower it shows
 * holdTexture instead. Run and idle share counter and i.
 */
using System;
using UnityEngine;

[Serializable]
public class fancyAnimator : MonoBehaviour
{
	public Texture[] runTextures;

	public Texture[] idleTextures;

	public Texture holdTexture;

	private CharacterController controller;

	private float counter;

	private float xVel;

	private int i;

	private float frameRate;

	private bool isHoldingFlower;

	public fancyAnimator()
	{
		frameRate = 12f;
	}

	public virtual void Start()
	{
		controller = (CharacterController)GetComponent(typeof(CharacterController));
	}

	public virtual void Update()
	{
		if (!isHoldingFlower)
		{
			xVel = controller.velocity.x;
			if (xVel < 0)
			{
				xVel *= -1;
			}
			if (xVel > 0.5f && controller.isGrounded)
			{
				// Example at 12 frames per second: after 0.1 s counter is 1.2, so frame 0 shows
				// and i becomes 1; once counter passes the array length, both reset.
				counter += Time.deltaTime * frameRate;
				if (counter < runTextures.Length && counter > i)
				{
					GetComponent<Renderer>().material.mainTexture = runTextures[i];
					i++;
				}
				if (counter > runTextures.Length)
				{
					counter = 0f;
					i = 0;
				}
			}
			// Only an exact zero counts as idle, so speeds from 0 up to 0.5 leave the texture
			// unchanged.
			if (xVel == 0f && controller.isGrounded)
			{
				counter += Time.deltaTime * frameRate / 2f;
				if (counter < idleTextures.Length && counter > i)
				{
					GetComponent<Renderer>().material.mainTexture = idleTextures[i];
					i++;
				}
				if (counter > idleTextures.Length)
				{
					counter = 0f;
					i = 0;
				}
			}
			if (!controller.isGrounded)
			{
				GetComponent<Renderer>().material.mainTexture = runTextures[0];
			}
		}
		else if (GetComponent<Renderer>().material.mainTexture != holdTexture)
		{
			GetComponent<Renderer>().material.mainTexture = holdTexture;
		}
	}

	public virtual void holdingFlower()
	{
		isHoldingFlower = true;
	}

	public virtual void lostFlower()
	{
		isHoldingFlower = false;
	}
}
