/*
 * A talker that opens a dialogue while a Player- or invisible-tagged collider is inside its
 * trigger, and may then spawn an item or broadcast a message. The dialogue opens on an up input or
 * on a touch in the middle third of the screen. Start reads the save slot and the stored quest
 * position from PlayerPrefs, and may turn talking off. setupDialogue uses a per-item flag to
 * choose the first or the post dialogue, and sends it to the object named "dialogueBox".
 * stoppedTalking, or cutShort, ends the talk by clearing isTalking; only stoppedTalking hands out
 * the reward.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class dialogueOnly : MonoBehaviour
{
	/// <summary>
	/// Compared with the saved questNum; a questline talker needs both this and questStage nonzero
	/// to stay talkable.
	/// </summary>
	public int questId;

	public int questStage;

	/// <summary>
	/// Prefix of the PlayerPrefs key itemString + save slot; a stored 1 switches this talker to
	/// postDialogue.
	/// </summary>
	public string itemString;

	public string[] dialogue;

	/// <summary>
	/// Spawned here after the first dialogue; Start nulls it when talking is off, and getOnlyOnce
	/// nulls it after one spawn.
	/// </summary>
	public GameObject itemAfterTalking;

	/// <summary>
	/// Method name broadcast to this object and its children after the first dialogue; an empty
	/// string sends nothing.
	/// </summary>
	public string messageAfterTalking;

	public bool getOnlyOnce;

	public bool talkOnlyOnce;

	public string[] postDialogue;

	public AudioClip itemSound;

	public GameObject itemParticle;

	/// <summary>
	/// Defaults to true in the constructor; it makes Start check the saved quest position and makes
	/// setupDialogue write questId and questStage.
	/// </summary>
	public bool isInQuestline;

	private bool playerHere;

	private bool isTalking;

	private bool isCompleted;

	private GameObject target;

	private float origX;

	/// <summary>
	/// Flag value read by the last setupDialogue that read it: 0 hands out the reward, 1 turns
	/// talking off.
	/// </summary>
	private int state;

	private bool canTalk;

	/// <summary>
	/// Latches a touch so a held finger opens only one dialogue; it resets once no touches remain.
	/// </summary>
	private bool mobilePressed;

	/// <summary>
	/// Save slot appended to every PlayerPrefs key, so each slot keeps its own quest data.
	/// </summary>
	private int saveNum;

	public dialogueOnly()
	{
		isInQuestline = true;
		canTalk = true;
	}

	public virtual void Start()
	{
		saveNum = PlayerPrefs.GetInt("saveNum");
		origX = transform.localScale.x;
		if (isInQuestline)
		{
			// Example with questId 3 and questStage 2: a save at quest 3 stage 2 or at quest 2 can
			// talk, while quest 3 stage 3 or quest 4 cannot.
			if (questId != 0 && questStage != 0)
			{
				int savedQuest = PlayerPrefs.GetInt("questNum" + saveNum);
				int savedStage = PlayerPrefs.GetInt("questStage" + saveNum);
				// A later quest, or this quest strictly past questStage, ends the talk; a save
				// sitting exactly at this stage still gets the first dialogue and the item.
				if (savedQuest > questId || savedQuest == questId && savedStage > questStage)
				{
					itemAfterTalking = null;
					canTalk = false;
				}
			}
			else
			{
				itemAfterTalking = null;
				canTalk = false;
			}
		}
	}

	public virtual void Update()
	{
		// The axis tests stay true every frame the stick is held past 0.75, so isTalking is what
		// stops a held stick from restarting the talk.
		if (Input.GetButtonDown("key1down") || Input.GetAxis("p1vertical") > 0.75f || Input.GetAxis("win-dpad-vert") > 0.75f || Input.GetAxis("lin-dpad-vert") > 0.75f || Input.GetKeyDown(KeyCode.Joystick1Button6))
		{
			if (playerHere && !isTalking)
			{
				setupDialogue();
			}
		}
		if (Input.touchCount > 0)
		{
			if (!mobilePressed)
			{
				foreach (Touch touch in Input.touches)
				{
					// Integer thirds of the width; on a 900-pixel screen only x strictly between
					// 300 and 600 counts.
					if (touch.position.x <= Screen.width / 3)
					{
						continue;
					}
					if (touch.position.x >= Screen.width / 3 * 2)
					{
						continue;
					}
					if (playerHere && !isTalking)
					{
						mobilePressed = true;
						setupDialogue();
					}
				}
			}
		}
		else
		{
			mobilePressed = false;
		}
		if (target != null)
		{
			// Mirrors the x scale to -origX while the player is to the left; origX is the scale
			// read at Start.
			if (target.transform.position.x < transform.position.x)
			{
				Vector3 localScale = transform.localScale;
				localScale.x = -origX;
				transform.localScale = localScale;
			}
			else
			{
				Vector3 localScale = transform.localScale;
				localScale.x = origX;
				transform.localScale = localScale;
			}
		}
	}

	public virtual void setupDialogue()
	{
		if (canTalk)
		{
			// Set first, so input in later frames cannot start a second talk.
			isTalking = true;
			if (itemString != null)
			{
				state = PlayerPrefs.GetInt(itemString + saveNum);
				// A flag of 1 plays the post dialogue and returns before the quest position is
				// written.
				if (state == 1)
				{
					sendPostDialogue();
					return;
				}
				sendFirstDialogue();
				// The stage counts as reached as soon as the first dialogue starts, not when it
				// ends.
				if (isInQuestline)
				{
					PlayerPrefs.SetInt("questNum" + saveNum, questId);
					PlayerPrefs.SetInt("questStage" + saveNum, questStage);
				}
			}
			return;
		}
		// A disabled talker plays postDialogue if it has lines; with none, isTalking is released
		// at once.
		isTalking = true;
		if (postDialogue.Length != 0)
		{
			sendPostDialogue();
		}
		else
		{
			isTalking = false;
		}
	}

	public virtual void sendFirstDialogue()
	{
		GameObject dialogueBox = GameObject.Find("dialogueBox");
		// finishedObject hands this object to the box along with the lines.
		dialogueBox.SendMessage("startDialogue", dialogue, SendMessageOptions.DontRequireReceiver);
		dialogueBox.SendMessage("finishedObject", gameObject, SendMessageOptions.DontRequireReceiver);
		// target is set only in OnTriggerEnter, and a talk needs playerHere, so the player has
		// entered at least once.
		target.SendMessage("startedTalking", SendMessageOptions.DontRequireReceiver);
	}

	public virtual void sendPostDialogue()
	{
		GameObject dialogueBox = GameObject.Find("dialogueBox");
		dialogueBox.SendMessage("startDialogue", postDialogue, SendMessageOptions.DontRequireReceiver);
		dialogueBox.SendMessage("finishedObject", gameObject, SendMessageOptions.DontRequireReceiver);
		target.SendMessage("startedTalking", SendMessageOptions.DontRequireReceiver);
	}

	public virtual void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player" || other.tag == "invisible")
		{
			BroadcastMessage("playerTarget", other.gameObject, SendMessageOptions.DontRequireReceiver);
			target = other.gameObject;
			playerHere = true;
		}
	}

	public virtual void OnTriggerExit(Collider other)
	{
		// target is kept after exit, so the talker still turns to follow the player.
		if (other.tag == "Player" || other.tag == "invisible")
		{
			playerHere = false;
		}
	}

	public virtual IEnumerator stoppedTalking()
	{
		// Holding isTalking for 0.1 s stops an up input in the frames right after the dialogue
		// from reopening it.
		yield return new WaitForSeconds(0.1f);
		isTalking = false;
		if (state == 0)
		{
			if (itemAfterTalking != null)
			{
				spawnItem();
			}
			if (messageAfterTalking != string.Empty)
			{
				doMessage();
			}
		}
		// A post dialogue shown because the flag was 1 shuts the talker off and sends deleteKey
		// through its children.
		if (state == 1)
		{
			canTalk = false;
			BroadcastMessage("deleteKey", SendMessageOptions.DontRequireReceiver);
		}
		if (talkOnlyOnce)
		{
			canTalk = false;
		}
	}

	public virtual void spawnItem()
	{
		// The sound plays only when both a clip and an AudioSource are present.
		if (itemSound != null && GetComponent<AudioSource>() != null)
		{
			GetComponent<AudioSource>().PlayOneShot(itemSound);
		}
		if (itemParticle != null)
		{
			UnityEngine.Object.Instantiate(itemParticle, transform.position, Quaternion.Euler(0f, 0f, 0f));
		}
		UnityEngine.Object.Instantiate(itemAfterTalking, transform.position, Quaternion.Euler(0f, 0f, 0f));
		if (getOnlyOnce)
		{
			itemAfterTalking = null;
		}
	}

	public virtual void doMessage()
	{
		BroadcastMessage(messageAfterTalking, SendMessageOptions.DontRequireReceiver);
		if (getOnlyOnce)
		{
			messageAfterTalking = string.Empty;
		}
	}

	public virtual void cutShort()
	{
		// Releases input without the reward steps of stoppedTalking.
		isTalking = false;
	}
}
