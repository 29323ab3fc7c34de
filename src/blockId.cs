/*
 * Tracks which numbered terrain block the player is on and keeps nearby blocks alive. Each block
 * stores an id, and when it is notified it compares that id with a saved current-block value in
 * PlayerPrefs, keyed per save slot. It then asks the generator to check the block three ahead or
 * three behind, saves the new id and tells its sibling blocks to drop themselves if they are more
 * than three away. In a networked session the server tracks a separate client position, and a
 * block is removed only when it is far from both positions.
 */
using UnityEngine;

public class blockId : MonoBehaviour
{
	public	int		id;

	private	GameObject	generator;
	private	int		playerBlockId;
	private	int		clientId;
	private	int		saveNum;

	/// <summary>
	/// Loads the save slot, which picks the PlayerPrefs keys below, and caches the generator that
	/// receives every checkBlock, checkPreviousBlock and removeBlockId broadcast.
	/// </summary>
	public virtual void Awake()
	{
		saveNum = PlayerPrefs.GetInt("saveNum");
		generator = GameObject.Find ("Generators/MainTerrain");
	}

	public virtual void receiveId(int other)
	{
		this.id = other;
	}

	/// <summary>
	/// If the saved id is 5 and this block is 6, the player moved forward, so checkBlock(9) is
	/// sent. If the saved id is 7 and this block is 6, checkPreviousBlock(3) is sent. The new id is
	/// saved before siblings run checkForDestroy, so they measure distance from this block.
	/// </summary>
	public virtual void checkId()
	{
		playerBlockId = PlayerPrefs.GetInt ("playerBlock" + saveNum);
		if (playerBlockId != id)
		{
			if (playerBlockId < id)
			{
				generator.BroadcastMessage ("checkBlock", (id + 3), SendMessageOptions.DontRequireReceiver);
			}

			if (playerBlockId > id)
			{
				generator.BroadcastMessage ("checkPreviousBlock", (id - 3), SendMessageOptions.DontRequireReceiver);
			}

			playerBlockId = id;
			PlayerPrefs.SetInt ("playerBlock" + saveNum, id);

			if (transform.parent != null)
			{
				transform.parent.BroadcastMessage ("checkForDestroy", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>
	/// Always passes true, so the server handles the call using the client's saved position.
	/// </summary>
	public virtual void checkClientId()
	{
		GetComponent<NetworkView>().RPC("checkNetworkId", RPCMode.All, true);
	}

	/// <summary>
	/// Does anything only on the server. The isClient flag chooses whether the host key playerBlock
	/// or the key clientId is compared with this block and updated.
	/// </summary>
	[RPC]
	public virtual void checkNetworkId(bool isClient) {
		if (Network.isServer)
		{
			playerBlockId = PlayerPrefs.GetInt ("playerBlock" + saveNum);
			clientId = PlayerPrefs.GetInt("clientId" + saveNum);

			if (!isClient)
			{
				if (playerBlockId != id)
				{
					if (playerBlockId < id)
					{
						generator.BroadcastMessage ("checkBlock", (id + 3), SendMessageOptions.DontRequireReceiver);
					}
					
					if (playerBlockId > id)
					{
						generator.BroadcastMessage ("checkPreviousBlock", (id - 3), SendMessageOptions.DontRequireReceiver);
					}
					
					playerBlockId = id;
					PlayerPrefs.SetInt ("playerBlock" + saveNum, id);

					transform.parent.BroadcastMessage ("networkDestroy", SendMessageOptions.DontRequireReceiver);
				}
			}

			else if (clientId != id)
			{
				if (clientId < id)
				{
					generator.BroadcastMessage ("checkBlock", (id + 3), SendMessageOptions.DontRequireReceiver);
				}
				
				if (clientId > id)
				{
					generator.BroadcastMessage ("checkPreviousBlock", (id - 3), SendMessageOptions.DontRequireReceiver);
				}
				
				clientId = id;
				PlayerPrefs.SetInt ("clientId" + saveNum, id);

				transform.parent.BroadcastMessage ("networkDestroy", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>
	/// Keeps a block within three of the saved id. With the saved id at 9, block 5 (diff 4) is
	/// removed and block 6 (diff 3) stays.
	/// </summary>
	public virtual void checkForDestroy()
	{
		int tempId = PlayerPrefs.GetInt ("playerBlock" + saveNum);
		int diff = tempId - id;
		if (diff > 3 || diff < -3)
		{
			generator.BroadcastMessage("removeBlockId", id, SendMessageOptions.DontRequireReceiver);
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Removes the block only when both the host and the client are more than three blocks away, in
	/// either direction. At most one of the four branches can match. With host 10, client 2 and id
	/// 6, diff is 4 and clientDif is -4, so the second branch removes it.
	/// </summary>
	public virtual void networkDestroy()
	{
		int tempId = PlayerPrefs.GetInt ("playerBlock" + saveNum);
		clientId = PlayerPrefs.GetInt("clientId" + saveNum);
		int diff = tempId - id;
		int clientDif = clientId - id;
		if (diff > 3 && clientDif > 3)
		{
			generator.BroadcastMessage("removeBlockId", id, SendMessageOptions.DontRequireReceiver);
			Network.RemoveRPCs (GetComponent<NetworkView> ().viewID);
			Network.Destroy (gameObject);
		}
		
		if (diff > 3 && clientDif < -3)
		{
			generator.BroadcastMessage("removeBlockId", id, SendMessageOptions.DontRequireReceiver);
			Network.RemoveRPCs (GetComponent<NetworkView> ().viewID);
			Network.Destroy(gameObject);
		}

		if (clientDif > 3 && diff < -3)
		{
			generator.BroadcastMessage("removeBlockId", id, SendMessageOptions.DontRequireReceiver);
			Network.RemoveRPCs (GetComponent<NetworkView> ().viewID);
			Network.Destroy(gameObject);
		}

		if (diff < -3 && clientDif < -3)
		{
			generator.BroadcastMessage("removeBlockId", id, SendMessageOptions.DontRequireReceiver);
			Network.RemoveRPCs (GetComponent<NetworkView> ().viewID);
			Network.Destroy(gameObject);
		}
	}

	public virtual void returnId(GameObject other)
	{
		other.SendMessage("receiveId", id, SendMessageOptions.DontRequireReceiver);
	}

	public virtual void returnBabyId(GameObject other)
	{
		other.SendMessage("setDeathId", id, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Answers only when the queried id equals this block's, sending its position to everything
	/// under Generators.
	/// </summary>
	public virtual void returnMatchId(int tempId)
	{
		if (tempId == id)
		{
			GameObject spawner = GameObject.Find ("Generators");
			spawner.BroadcastMessage("matchedId", transform.position, SendMessageOptions.DontRequireReceiver);
		}
	}
}
