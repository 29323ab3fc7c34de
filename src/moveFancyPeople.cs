/*
 * A one-shot trigger that starts the run-in. The first Player- or invisible-tagged entry saves the
 * given quest position and sets requiredTask's flag to 1 in the current slot. After 0.5 s it sends
 * doRunIn to the man and moves him to spawnPoint. It does the same for the woman 0.5 s later, then
 * destroys itself.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class moveFancyPeople : MonoBehaviour
{
	public GameObject fancyMan;

	public GameObject fancyWoman;

	public GameObject spawnPoint;

	public int questId;

	public int questStage;

	public string requiredTask;

	private bool didSpawn;

	private int saveNum;

	public virtual void Start()
	{
		saveNum = PlayerPrefs.GetInt("saveNum");
	}

	public virtual void OnTriggerEnter(Collider other)
	{
		if (!didSpawn && (other.tag == "Player" || other.tag == "invisible"))
		{
			// Blocks repeat entries during the coroutine's full second of waiting, before the
			// object is destroyed.
			didSpawn = true;
			StartCoroutine(spawnPeople());
		}
	}

	public virtual IEnumerator spawnPeople()
	{
		PlayerPrefs.SetInt("questNum" + saveNum, questId);
		PlayerPrefs.SetInt("questStage" + saveNum, questStage);
		PlayerPrefs.SetInt(requiredTask + saveNum, 1);
		yield return new WaitForSeconds(0.5f);
		fancyMan.SendMessage("doRunIn", SendMessageOptions.DontRequireReceiver);
		fancyMan.transform.position = spawnPoint.transform.position;
		yield return new WaitForSeconds(0.5f);
		fancyWoman.SendMessage("doRunIn", SendMessageOptions.DontRequireReceiver);
		fancyWoman.transform.position = spawnPoint.transform.position;
		UnityEngine.Object.Destroy(gameObject);
	}
}
