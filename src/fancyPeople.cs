/*
 * Moves a scripted character through a CharacterController, with gravity and two horizontal modes.
 * Until lostFlower it stands still; after it, the character walks left toward the player and stops
 * within distanceFromDeer. doRunIn switches it to church mode, where it runs right for runInTime
 * and then stands. presentFlower and lostFlower pass the flower and heart events on to its
 * children, heartHolder and heartObject. The first Player- or invisible-tagged collider that
 * enters the trigger becomes the followed target. Contacts with player, enemy and friendly
 * colliders are switched off.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class fancyPeople : MonoBehaviour
{
	public bool holdingFlower;

	public GameObject flowerItem;

	public GameObject heartHolder;

	public GameObject churchTrigger;

	public bool hasHeart;

	public GameObject heartObject;

	public float distanceFromDeer;

	public float speed;

	public float runInTime;

	private float yVel;

	private float xMove;

	private CharacterController controller;

	private GameObject target;

	private bool followTarget;

	private float origX;

	private bool inChurch;

	private bool churchRun;

	public fancyPeople()
	{
		distanceFromDeer = 4f;
		speed = 6f;
		runInTime = 1f;
	}

	public virtual void Start()
	{
		controller = (CharacterController)GetComponent(typeof(CharacterController));
		origX = transform.localScale.x;
		// Stored as a positive magnitude, so the left and right flips below set the sign
		// explicitly.
		if (origX < 0)
		{
			origX *= -1;
		}
	}

	public virtual void Update()
	{
		if (!controller.isGrounded)
		{
			// Airborne speed falls by 50 units per second; on the ground a steady -3 keeps
			// pressing the controller down.
			yVel -= 50 * Time.deltaTime;
		}
		else
		{
			yVel = -3f;
		}
		if (!inChurch)
		{
			if (followTarget)
			{
				// Only horizontal distance counts. Example: 10 units right of the target with the
				// defaults gives xMove -6; from 4 units away or less, or from the left, it stops.
				float distance = transform.position.x - target.transform.position.x;
				if (distance < 0)
				{
					distance *= -1;
				}
				if (distance <= distanceFromDeer)
				{
					xMove = 0f;
				}
				else if (transform.position.x <= target.transform.position.x)
				{
					xMove = 0f;
				}
				else
				{
					Vector3 localScale = transform.localScale;
					localScale.x = -origX;
					transform.localScale = localScale;
					xMove = -speed;
				}
			}
		}
		else if (churchRun)
		{
			xMove = speed;
		}
		else
		{
			xMove = 0f;
		}
		controller.Move(new Vector3(xMove * Time.deltaTime, yVel * Time.deltaTime, 0f));
	}

	public virtual void presentFlower()
	{
		if (holdingFlower)
		{
			flowerItem.SetActive(true);
			BroadcastMessage("holdingFlower", SendMessageOptions.DontRequireReceiver);
			heartHolder.BroadcastMessage("activateHeart", SendMessageOptions.DontRequireReceiver);
		}
	}

	public virtual IEnumerator lostFlower()
	{
		if (holdingFlower)
		{
			heartHolder.SendMessage("lostFlower", SendMessageOptions.DontRequireReceiver);
		}
		if (hasHeart)
		{
			heartObject.SendMessage("breakHeart", SendMessageOptions.DontRequireReceiver);
		}
		// Following and the church trigger both wait half a second after the flower and heart
		// messages.
		yield return new WaitForSeconds(0.5f);
		followTarget = true;
		if (churchTrigger != null)
		{
			churchTrigger.SetActive(true);
		}
	}

	public virtual void OnTriggerEnter(Collider other)
	{
		if (target == null && (other.tag == "Player" || other.tag == "invisible"))
		{
			target = other.gameObject;
		}
		if (other.tag == "Player" || other.tag == "invisible" || other.tag == "Enemy" || other.tag == "Friendly")
		{
			// Skips its own collider, then switches off contacts so these characters pass through
			// each other.
			if (other.GetComponent<Collider>() != GetComponent<Collider>())
			{
				Physics.IgnoreCollision(other.GetComponent<Collider>(), GetComponent<Collider>());
			}
		}
	}

	public virtual IEnumerator doRunIn()
	{
		inChurch = true;
		churchRun = true;
		Vector3 localScale = transform.localScale;
		localScale.x = origX;
		transform.localScale = localScale;
		yield return new WaitForSeconds(runInTime);
		churchRun = false;
	}
}
