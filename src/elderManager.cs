/*
 * Spawns a quest elder at spawnPoint when the chunk starts. Offline, saved quest number and stage
 * values choose one of four elders. On a server, the first power still unowned (jump, dash, razor,
 * antler) chooses a networked elder. A client disables the component, and doSpawn's branches do
 * nothing there.
 */
using UnityEngine;

public class elderManager : MonoBehaviour
{
	public GameObject[]	elders;
	public GameObject[]	multiplayerElders;
	public GameObject	spawnPoint;
	
	private int saveNum;
	
	/// <summary>
	/// Removes only this component, not its GameObject, so in a networked session it stops further
	/// spawning.
	/// </summary>
	public virtual void alreadyUsed()
	{
		if (Network.isServer || Network.isClient)
		{
			Destroy (this);
		}
	}

	public virtual void Start()
	{
		if (Network.isClient)
		{
			enabled = false;
		}
		doSpawn ();
	}
	
	public virtual void doSpawn() {
		saveNum = PlayerPrefs.GetInt("saveNum");
		if (!Network.isServer && !Network.isClient)
		{
			saveNum = PlayerPrefs.GetInt ("saveNum");
			int questNum = PlayerPrefs.GetInt ("questNum" + saveNum);
			int questStage = PlayerPrefs.GetInt ("questStage" + saveNum);
			int elderToSpawn = 0;
			bool shouldSpawn = false;
			// If several conditions match, the later one wins, because each overwrites
			// elderToSpawn.
			if (questNum == 2 && questStage == 3)
			{
				elderToSpawn = 0;
				shouldSpawn = true;
			}
			
			if (questNum == 6 && questStage == 3)
			{
				elderToSpawn = 1;
				shouldSpawn = true;
			}
			
			if (questNum == 8 && questStage == 1)
			{
				elderToSpawn = 2;
				shouldSpawn = true;
			}
			
			// The && operators bind tighter than ||, so this matches quest 11 stage 2 or quest 12
			// stage 1.
			if (questNum == 11 && questStage == 2 || questNum == 12 && questStage == 1)
			{
				elderToSpawn = 3;
				shouldSpawn = true;
			}
			
			if (shouldSpawn)
			{
				Instantiate(elders[elderToSpawn], spawnPoint.transform.position, Quaternion.Euler(0, 0, 0));
			}
		}
		
		else if (Network.isServer)
		{
			// The flag lets only one networked elder spawn, in the order jump, dash, razor,
			// antler.
			bool shouldSpawn = true;
			if (PlayerPrefs.GetInt ("jumpPower" + saveNum) == 0)
			{
				if (shouldSpawn)
				{
					shouldSpawn = false;
					Network.Instantiate(multiplayerElders[0], spawnPoint.transform.position, Quaternion.Euler(0, 0, 0), 0);
					print ("spawned elder");
				}
			}
			
			if (PlayerPrefs.GetInt ("dashPower" + saveNum) == 0)
			{
				if (shouldSpawn)
				{
					shouldSpawn = false;
					Network.Instantiate(multiplayerElders[1], spawnPoint.transform.position, Quaternion.Euler(0, 0, 0), 0);
					print ("spawned elder");
				}
			}
			
			if (PlayerPrefs.GetInt ("razorPower" + saveNum) == 0)
			{
				if (shouldSpawn)
				{
					shouldSpawn = false;
					Network.Instantiate(multiplayerElders[2], spawnPoint.transform.position, Quaternion.Euler(0, 0, 0), 0);
					print ("spawned elder");
				}
			}
			
			if (PlayerPrefs.GetInt ("antlerPower" + saveNum) == 0)
			{
				if (shouldSpawn)
				{
					shouldSpawn = false;
					Network.Instantiate(multiplayerElders[3], spawnPoint.transform.position, Quaternion.Euler(0, 0, 0), 0);
					print ("spawned elder");
				}
			}
		}
	}
}
