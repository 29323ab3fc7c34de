/*
 * Restores the local player's saved position at start. Ten times a second while standing on a
 * parented object, it reports that object's parent and writes the current position to PlayerPrefs
 * under the active save slot. The position keys written here are the same ones Start reads back
 * outside mode 1. Crossing x 50020 triggers a one-time achievement, and died stops the tracking by
 * disabling the component.
 */
using UnityEngine;

[System.Serializable]
public class playerLocation : MonoBehaviour
{
	public bool forceNewPos= false;
	private GameObject generator;
	private GameObject terrain;
	private RaycastHit ray;
	private float counter;
	private bool isDead = false;
	private int saveNum;
	private bool checkedDist = false;

	public void  Start ()
	{
		// Only the enabled check depends on this networking if. Disabling stops Update, but the
		// remaining lines of Start still run.
		if (Network.isServer || Network.isClient)
		//	only enable this if it's our own player
			if (!GetComponent<NetworkView>().isMine)
				enabled = false;
				
			saveNum = PlayerPrefs.GetInt("saveNum");
			generator = GameObject.Find("Generators/MainTerrain");
			terrain = GameObject.Find("Terrain");
			
			var gameMode = PlayerPrefs.GetInt("gameMode"+saveNum);
			var testPlayerX = 0.0f;
			var testPlayerY = 0.0f;
			if (!(Network.isServer || Network.isClient)){
				if (gameMode == 1){
					testPlayerX  = PlayerPrefs.GetFloat("saveX" + saveNum);
					testPlayerY = PlayerPrefs.GetFloat("saveY" + saveNum);
				}else{
					testPlayerX = PlayerPrefs.GetFloat("playerX" + saveNum);
					testPlayerY = PlayerPrefs.GetFloat("playerY" + saveNum);
				}
				// An X of exactly 0, which GetFloat also returns for a missing key, counts as no
				// saved position. Otherwise the player is placed 1 above the saved point, or 500
				// further right when forceNewPos is set.
				if (testPlayerX != 0){
					if (forceNewPos == true)
						transform.position = new Vector3(testPlayerX + 500, testPlayerY + 1, 0.5f);
					else
						transform.position = new Vector3(testPlayerX, testPlayerY + 1, 0.5f);
				}
			}
	}

	public void Update ()
	{
		counter += Time.deltaTime;
		if (counter > 0.1f) {
			if (!isDead){
				if (Physics.Raycast(transform.position, -transform.up, out ray)){
					// Only hits on child colliders are reported. The parent receives a different
					// message offline, on the server and on a client.
					if (ray.transform.parent != null){

							if (!Network.isServer && !Network.isClient)
								ray.transform.parent.SendMessage("checkId", SendMessageOptions.DontRequireReceiver);
							else{
								if (Network.isServer)
									ray.transform.parent.SendMessage("checkNetworkId", false, SendMessageOptions.DontRequireReceiver);
								if (Network.isClient)
									ray.transform.parent.SendMessage("checkClientId", SendMessageOptions.DontRequireReceiver);
							}
								
						PlayerPrefs.SetFloat("playerX"+saveNum,transform.position.x);
						PlayerPrefs.SetFloat("playerY"+saveNum,transform.position.y);
						// checkedDist limits this to once per session, and the longJohnSilver key
						// checked in checkDistAchieve limits it to once across sessions.
						if (transform.position.x > 50020 && checkedDist == false){
							checkedDist = true;
							checkDistAchieve();
						}
					}
				}
				counter = 0;
			}
		}
	}
	
	public virtual void checkDistAchieve (){	
	    var gotIt = PlayerPrefs.GetInt("longJohnSilver");
        if (gotIt == 0){
            var achievementManager = GameObject.Find("achievementManager");
            if(achievementManager != null)
                achievementManager.SendMessage("completedAchievement", "longJohnSilver");
                    
            PlayerPrefs.SetInt("longJohnSilver", 1);
        }
    }
	
	public virtual void died (){
		isDead = true;
		enabled = false;
	}
}
