/*
 * A quest giver that opens one of three dialogues when the player presses up or touches mid-screen
 * inside its trigger. Start turns talking off when the save shows this quest at completedStage or
 * beyond, or a later quest. An enabled talker reads the requiredItem flag: 0 plays firstDialogue
 * and 1 plays completedDialogue. A disabled one plays postDialogue. stoppedTalking then acts on
 * the same flag value. After the first dialogue it saves firstStage and enables activateItem.
 * After the completed dialogue it spawns the reward, saves completedStage, and sends deleteKey and
 * postBroadcast.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class npcManager : MonoBehaviour
{
	/// <summary>
	/// Prefix of the PlayerPrefs key requiredItem + save slot; 0 selects the first dialogue and 1
	/// the completed one.
	/// </summary>
	public string requiredItem;

	/// <summary>
	/// When set, every talk first broadcasts checkForCommon with requiredItem to the object named
	/// GUI.
	/// </summary>
	public bool itemIsCommon;

	/// <summary>
	/// Method name broadcast to this object's tree on completion; an empty string sends nothing.
	/// </summary>
	public string postBroadcast;

	public int questId;

	/// <summary>
	/// Stage saved after the first dialogue; the constructor defaults it to 1.
	/// </summary>
	public int firstStage;

	public string[] firstDialogue;

	public GameObject activateItem;

	/// <summary>
	/// Stage saved on completion, defaulting to 2; a save at this stage or higher for the same
	/// quest silences the NPC at Start.
	/// </summary>
	public int completedStage;

	public string[] completedDialogue;

	public string[] postDialogue;

	public GameObject rewardObject;

	public AudioClip itemSound;

	public GameObject itemParticle;

	private bool playerHere;

	private bool isTalking;

	private bool isCompleted;

	private GameObject target;

	private float origX;

	private int state;

	private bool canTalk;

	private bool mobilePressed;

	/// <summary>
	/// Save slot appended to every PlayerPrefs key.
	/// </summary>
	private int saveNum;

	public npcManager()
	{
		firstStage = 1;
		completedStage = 2;
		canTalk = true;
	}

	public virtual void Start()
	{
		saveNum = PlayerPrefs.GetInt("saveNum");
		origX = transform.localScale.x;
		int savedQuest = PlayerPrefs.GetInt("questNum" + saveNum);
		int savedStage = PlayerPrefs.GetInt("questStage" + saveNum);
		// Example with questId 5 and completedStage 2: quest 5 at stage 2 or 3 disables talking,
		// quest 5 stage 1 still talks, quest 6 disables and quest 4 talks.
		if (savedQuest == questId && savedStage >= completedStage)
		{
			canTalk = false;
		}
		if (savedQuest > questId)
		{
			canTalk = false;
		}
		// A stored value of 1 for requiredItem does not disable talking by itself: the checks above
		// already stop a finished quest from giving its reward again after the scene reloads, and
		// an item held on an open quest still completes it.
		state = PlayerPrefs.GetInt(requiredItem + saveNum);
	}

	public virtual void Update()
	{
		// A stick held past 0.75 fires every frame; isTalking keeps it from restarting an open
		// talk.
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
					// Only touches strictly inside the middle third count, e.g. x between 300 and
					// 600 on a 900-pixel screen.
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
			// Mirrors the x scale to face the player; origX is the unmirrored scale read at Start.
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
		if (itemIsCommon)
		{
			// BroadcastMessage calls its receivers at once, so this finishes before the flag is
			// read below.
			GameObject gui = GameObject.Find("GUI");
			gui.BroadcastMessage("checkForCommon", requiredItem, SendMessageOptions.DontRequireReceiver);
		}
		if (canTalk)
		{
			isTalking = true;
			// Re-read on each talk and kept for stoppedTalking, which picks the completion or
			// first-time path from it.
			state = PlayerPrefs.GetInt(requiredItem + saveNum);
			if (state == 0)
			{
				sendFirstDialogue();
			}
			if (state == 1)
			{
				sendCompletedDialogue();
			}
		}
		else
		{
			// A disabled NPC plays postDialogue if it has lines; with none, isTalking is released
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
	}

	public virtual void sendFirstDialogue()
	{
		GameObject dialogueBox = GameObject.Find("dialogueBox");
		dialogueBox.SendMessage("startDialogue", firstDialogue, SendMessageOptions.DontRequireReceiver);
		dialogueBox.SendMessage("finishedObject", gameObject, SendMessageOptions.DontRequireReceiver);
		// target is set only in OnTriggerEnter, and talks need playerHere, so the player has
		// entered at least once.
		target.SendMessage("startedTalking", SendMessageOptions.DontRequireReceiver);
	}

	public virtual void sendCompletedDialogue()
	{
		GameObject dialogueBox = GameObject.Find("dialogueBox");
		dialogueBox.SendMessage("startDialogue", completedDialogue, SendMessageOptions.DontRequireReceiver);
		dialogueBox.SendMessage("finishedObject", gameObject, SendMessageOptions.DontRequireReceiver);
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
		if (other.tag == "Player" || other.tag == "invisible")
		{
			// target is kept after exit, so the NPC keeps turning toward the player.
			playerHere = false;
		}
	}

	public virtual IEnumerator stoppedTalking()
	{
		// Holding isTalking for 0.1 s stops an up input right after the dialogue from reopening
		// it.
		yield return new WaitForSeconds(0.1f);
		isTalking = false;
		// Only a talk that is still enabled completes the quest; canTalk is cleared below, so a
		// second stoppedTalking in the same session gives no second reward or save.
		if (state == 1 && canTalk)
		{
			if (rewardObject != null)
			{
				spawnReward();
			}
			canTalk = false;
			PlayerPrefs.SetInt("questNum" + saveNum, questId);
			// Saving completedStage makes the next Start keep this NPC on postDialogue.
			PlayerPrefs.SetInt("questStage" + saveNum, completedStage);
			// SendMessage reaches only this object's components, unlike the postBroadcast below,
			// which also reaches children.
			SendMessage("deleteKey", SendMessageOptions.DontRequireReceiver);
			if (postBroadcast != string.Empty)
			{
				BroadcastMessage(postBroadcast, SendMessageOptions.DontRequireReceiver);
			}
		}
		// Only a first-time talk saves firstStage; a post-quest talk leaves the save as it is.
		if (state == 0 && canTalk)
		{
			PlayerPrefs.SetInt("questNum" + saveNum, questId);
			PlayerPrefs.SetInt("questStage" + saveNum, firstStage);
			if (activateItem != null)
			{
				// Enabled only after the first dialogue, while the quest is open.
				activateItem.SetActive(true);
			}
		}
	}

	public virtual void spawnReward()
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
		UnityEngine.Object.Instantiate(rewardObject, transform.position, Quaternion.Euler(0f, 0f, 0f));
	}

	public virtual void cutShort()
	{
		// Releases input without the save and reward steps of stoppedTalking.
		isTalking = false;
	}
}
