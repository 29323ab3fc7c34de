/*
 * Spawns a collectible that, on the host or offline, pops out with a random velocity, falls under
 * its own gravity and is removed once nothing lies below it. It ignores physical collisions with
 * other pickups, the player and enemies, so only its trigger reacts. After a half-second delay,
 * the first player contact sends the essence message, spawns the take effect and destroys the
 * pickup.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class essencePickup : MonoBehaviour
{
	public GameObject takeParticle;
	private GameObject cam;
	private bool canPickup;
	private GameObject target;
	private CharacterController controller;
	private Vector3 vel;
	private float goTime;
	
	public virtual IEnumerator Start (){
		if (!Network.isClient){
			controller = (CharacterController)GetComponent(typeof(CharacterController));
			// Launch velocity is sideways between -9 and 9 and upward between 10 and 17. Only the
			// side that moves the pickup needs it.
			vel = new Vector3(Random.Range(-9.0f,9.0f),Random.Range(10.0f,17.0f),0);
		}
		GameObject[] allPickups = GameObject.FindGameObjectsWithTag("pickup");
		foreach (GameObject pickup in allPickups){
			if (pickup.transform != transform)
				Physics.IgnoreCollision(pickup.GetComponent<Collider>(), GetComponent<Collider>());
		}
		target = GameObject.FindGameObjectWithTag("Player");
		if (target == null)
			target = GameObject.FindGameObjectWithTag("invisible");
		if (target != null)
			Physics.IgnoreCollision(target.GetComponent<Collider>(), GetComponent<Collider>());
		
		cam = GameObject.Find("001 - Camera/Gameplay Camera");
		// The delay keeps a pickup from being collected the instant it spawns on top of the
		// player.
		yield return new WaitForSeconds(0.5f);
			canPickup = true;
	}
	
	
	public virtual void Update (){
		if (!Network.isClient){
			// goTime grows by 2 per second, so the Lerp below fades the sideways speed to zero
			// over 0.5 s. Vertical speed drops by 40 per second, so a launch of 12 peaks after 0.3
			// s.
			goTime += Time.deltaTime*2;
			vel.y = vel.y - Time.deltaTime*40;
			controller.Move(new Vector3(Mathf.Lerp(vel.x,0,goTime)*Time.deltaTime,vel.y*Time.deltaTime,0));
		}
		RaycastHit ray;
		// With no collider below, the pickup has fallen off the world and is destroyed. On a
		// network only the server does this, through Network.Destroy.
		if (Physics.Raycast(transform.position, -transform.up, out ray))
			return;
		else{
				if (Network.isServer || Network.isClient){
					if (Network.isServer)
						Network.Destroy(gameObject);
				}else{
					Destroy (gameObject);
				}
		}
	}
	
	[RPC]
	public virtual void networkHit(int amount){
	}
	public virtual void OnTriggerEnter (Collider other){
		if (other.tag == "Player" && canPickup == true || other.tag == "invisible" && canPickup == true){
			// Cleared first so that a second trigger in the same frame cannot award the essence
			// twice.
			canPickup = false;
			other.BroadcastMessage("doEssence",new Vector2(16,16),SendMessageOptions.DontRequireReceiver);
			var targetPos = cam.GetComponent<Camera>().WorldToScreenPoint (transform.position);
			targetPos.x = targetPos.x / Screen.width;
			targetPos.y = targetPos.y / Screen.height;
			targetPos.z = 0;
			Instantiate(takeParticle,transform.position,Quaternion.Euler(0,0,0));
			Destroy(gameObject);
		}
		if (other.tag == "Enemy" || other.tag == "Friendly")
			Physics.IgnoreCollision(other.GetComponent<Collider>(), GetComponent<Collider>());
	}
	
	public virtual void alreadyUsed (){
		Destroy(gameObject);
	}
}
