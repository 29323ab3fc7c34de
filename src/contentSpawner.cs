/*
 * Fills a spawned chunk with content once, when it starts. Start runs as a coroutine that walks
 * the transforms under this object and handles only direct children named Food, Food2, Enemy,
 * Enemy2 or LootContainer whose prefab array is not empty. For each one it rolls a percentage
 * chance, creates a random prefab at the marker, hides the marker and waits briefly before the
 * next one. Offline it uses local Instantiate, a server uses Network.Instantiate, and a client
 * spawns nothing. An alreadyUsed message is passed on to everything spawned after it arrives.
 */
using UnityEngine;
using System.Collections;

public class contentSpawner : MonoBehaviour
{
	public GameObject[]	food;
	public float		foodChance = 25.0f;
	public GameObject[]	enemies;
	public float		enemyChance = 50.0f;
	public GameObject[]	lootContainers;
	public float		containerChance = 50.0f;

	public GameObject[]	food2;
	public float		food2Chance = 25.0f;
	public GameObject[]	enemies2;
	public float		enemy2Chance = 50.0f;

	/// <summary>
	/// Not read by any code in this class.
	/// </summary>
	public GameObject[] objectsToReplace;

	/// <summary>
	/// Delay after each handled marker, so the spawns are spread across frames instead of all
	/// happening in one.
	/// </summary>
	private float yieldTime = 0.025f;
	/// <summary>
	/// Set by alreadyUsed. It is read at each spawn, so if the message arrives while the coroutine
	/// is running, only the spawns after it are affected.
	/// </summary>
	private bool sendUsedMessages = false;

	// Use this for initialization
	IEnumerator Start () {
		Component[]	children;
		// The list is taken once, before any waits. The null check in each condition skips markers
		// whose objects were destroyed while the coroutine was paused.
		children = gameObject.GetComponentsInChildren (typeof(Transform));
		
		for (int i = 0; i < children.Length; ++i)
		{
			bool canCheck = true;
			// check for food type one
			if (canCheck && children[i] != null && children[i].name == "Food" && children[i].transform.parent == transform && food.Length != 0)
			{
				// The roll is a float from 0 to 100. With foodChance 25, a roll of 30.2 spawns
				// nothing. A chance of 0 never spawns.
				float randFoodRange = Random.Range (0, 100.0f);
				if (randFoodRange < foodChance) // food is only spawned foodChance percent of the time
				{
					// The integer overload excludes the upper bound, so the index is always a
					// valid array slot.
					int randFood = Random.Range (0, food.Length);
					GameObject foodPrefab = null;
					if (!Network.isServer && !Network.isClient) // if this is not in a muliplayer session
					{
						foodPrefab = (GameObject)Instantiate(food[randFood], children[i].transform.position, Quaternion.Euler(0, 0, 0));
					}

					else if (Network.isServer) // if we are a server, spawn it on the network
					{
						foodPrefab = (GameObject)Network.Instantiate(food[randFood], children[i].transform.position, Quaternion.Euler(0, 0, 0), 0);
					}

					// Stays null on a client, so nothing is broadcast there.
					if (foodPrefab != null && sendUsedMessages)
					{
						foodPrefab.BroadcastMessage("alreadyUsed", SendMessageOptions.DontRequireReceiver);
					}
				}


				// The marker is hidden whether or not the roll spawned anything.
				children[i].gameObject.SetActive(false);
				// Makes the later name checks skip this child.
				canCheck = false;
				yield return new WaitForSeconds(yieldTime); // used to make game run smoother
			}

			// food type two
			if (canCheck && children[i] != null && children[i].name == "Food2" && children[i].transform.parent == transform && food2.Length != 0)
			{
				float randFoodRange = Random.Range (0, 100.0f);
				if (randFoodRange < food2Chance)
				{
					int randFood = Random.Range (0, food2.Length);
					GameObject foodPrefab = null;
					if (!Network.isServer && !Network.isClient)
					{
						foodPrefab = (GameObject)Instantiate(food2[randFood], children[i].transform.position, Quaternion.Euler(0, 0, 0));
					}


					else if (Network.isServer)
					{
						foodPrefab = (GameObject)Network.Instantiate(food2[randFood], children[i].transform.position, Quaternion.Euler(0, 0, 0), 0);
					}

					if (foodPrefab != null && sendUsedMessages)
					{
						foodPrefab.BroadcastMessage("alreadyUsed", SendMessageOptions.DontRequireReceiver);
					}
				}

				children[i].gameObject.SetActive(false);
				canCheck = false;
				yield return new WaitForSeconds(yieldTime);
			}

			// check for enemy type one
			if (canCheck && children[i] != null && children[i].name == "Enemy" && children[i].transform.parent == transform && enemies.Length != 0)
			{
				float randEnemyRange = Random.Range (0, 100.0f);
				if (randEnemyRange < enemyChance)
				{
					int randEnemy = Random.Range (0 , enemies.Length);
					GameObject enemyPrefab = null;
					if (!Network.isServer && !Network.isClient)
					{
						enemyPrefab = (GameObject)Instantiate(enemies[randEnemy], children[i].transform.position, Quaternion.Euler(0, 0, 0));
					}


					else if (Network.isServer)
					{
						enemyPrefab = (GameObject)Network.Instantiate(enemies[randEnemy], children[i].transform.position, Quaternion.Euler(0, 0, 0), 0);
					}

					if (enemyPrefab != null && sendUsedMessages)
					{
						enemyPrefab.BroadcastMessage("alreadyUsed", SendMessageOptions.DontRequireReceiver);
					}
				}

				children[i].gameObject.SetActive(false);
				yield return new WaitForSeconds(yieldTime);
			}

			// enemy type two
			if (canCheck && children[i] != null && children[i].name == "Enemy2" && children[i].transform.parent == transform && enemies2.Length != 0)
			{
				float randEnemyRange = Random.Range (0, 100.0f);
				if (randEnemyRange < enemy2Chance)
				{
					int randEnemy = Random.Range (0 , enemies2.Length);
					GameObject enemyPrefab = null;
					if (!Network.isServer && !Network.isClient)
					{
						enemyPrefab = (GameObject)Instantiate(enemies2[randEnemy], children[i].transform.position, Quaternion.Euler(0, 0, 0));
					}


					else if (Network.isServer)
					{
						enemyPrefab = (GameObject)Network.Instantiate(enemies2[randEnemy], children[i].transform.position, Quaternion.Euler(0, 0, 0), 0);
					}

					if (enemyPrefab != null && sendUsedMessages)
					{
						enemyPrefab.BroadcastMessage("alreadyUsed", SendMessageOptions.DontRequireReceiver);
					}
				}

				children[i].gameObject.SetActive(false);
				yield return new WaitForSeconds(yieldTime);
			}

			// check for loot containers
			if (canCheck && children[i] != null && children[i].name == "LootContainer" && children[i].transform.parent == transform && lootContainers.Length != 0)
			{
				float randContainerRange = Random.Range (0, 100.0f);
				if (randContainerRange < containerChance)
				{
					int randContainer = Random.Range (0 , lootContainers.Length);
					GameObject containerPrefab = null;

					if (!Network.isServer && !Network.isClient)
					{
						containerPrefab = (GameObject)Instantiate(lootContainers[randContainer], children[i].transform.position, Quaternion.Euler(0, 0, 0));
					}

					else if (Network.isServer)
					{
						containerPrefab = (GameObject)Network.Instantiate(lootContainers[randContainer], children[i].transform.position, Quaternion.Euler(0, 0, 0), 0);
					}

					if (containerPrefab != null && sendUsedMessages)
					{
						containerPrefab.BroadcastMessage("alreadyUsed", SendMessageOptions.DontRequireReceiver);
					}
				}

				children[i].gameObject.SetActive(false);
				yield return new WaitForSeconds(yieldTime);
			}
		}
	}

	/// <summary>
	/// Applies only to spawns made after this call. It is also how this object receives the
	/// broadcast when a parent spawner sends it.
	/// </summary>
	public virtual void alreadyUsed()
	{
		sendUsedMessages = true;
	}
}
