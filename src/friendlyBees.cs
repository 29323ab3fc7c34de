/*
 * Drives a bee swarm that drifts rightwards, tracking the player's height, until an enemy enters
 * its wide trigger sphere. The swarm then locks onto that enemy, chases it and hits it on contact.
 * The sphere radius doubles as the state switch: 10 while searching and 0.4 while attacking, so
 * trigger-stay fires only at contact. Idle time and hit count both lead to setupDeath, which stops
 * the particles and destroys the swarm a second later. Movement runs offline, or on the instance
 * that owns the network view.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class friendlyBees : MonoBehaviour
{
	public GameObject beeParticle;
	private GameObject target;
	private bool isAggro = false;
	private SphereCollider col;
	private float hurtCounter;
	private bool canHurt = true;
	private int damageCounter;
	private CharacterController controller;
	private float deathCounter;
	private GameObject player;
	
	public virtual void Start (){
		col = (SphereCollider)GetComponent(typeof(SphereCollider));
		controller = (CharacterController)GetComponent(typeof(CharacterController));
		player = GameObject.Find("Player");
		Physics.IgnoreCollision(player.transform.GetComponent<Collider>(), GetComponent<Collider>());
	}
	
	public virtual void Update (){
		if (!Network.isServer && !Network.isClient || (Network.isServer && GetComponent<NetworkView>().isMine || Network.isClient && GetComponent<NetworkView>().isMine)){
				if (isAggro && target != null){
					// A hit is re-armed every 0.5 s, and the chase speed is 5 units per second.
					hurtCounter += Time.deltaTime;
					if (hurtCounter > 0.5f){
						canHurt = true;
						hurtCounter = 0;
					}
					var dir = (target.transform.position - transform.position).normalized;
					var move = dir*5*Time.deltaTime;
					controller.Move(move);
				}
				// The target was destroyed, so the bees go back to searching with the wide radius.
				if (isAggro && target == null){
					isAggro = false;
					col.radius = 10;
				}
				
				if (!isAggro){
					
					// Only idle time counts here. OnTriggerEnter resets it when an enemy is found,
					// so ten idle seconds end the swarm.
					deathCounter += Time.deltaTime;
					// Vertical follow with a 0.5 dead band: a player 2 above moves the bees up at
					// 1 unit/s, and a player within 0.5 moves them only right. Horizontal speed
					// stays 3 in every case.
					if (player.transform.position.y > transform.position.y+0.5f)
						controller.Move(new Vector3(3*Time.deltaTime,1*Time.deltaTime,0));
					if (player.transform.position.y < transform.position.y-0.5f)
						controller.Move(new Vector3(3*Time.deltaTime,-1*Time.deltaTime,0));
					if (player.transform.position.y > transform.position.y-0.5f && player.transform.position.y < transform.position.y+0.5f)
						controller.Move(new Vector3(3*Time.deltaTime,0,0));
					if (deathCounter > 10f)
						StartCoroutine_Auto (setupDeath());
				}
		}
	}
	
	public virtual void OnTriggerEnter ( Collider other ){
		if (other.tag == "Enemy" && !isAggro){
			deathCounter = 0;
			isAggro = true;
			target = other.gameObject;
			col.radius = 0.4f;
		}
	}
	public virtual void OnTriggerStay ( Collider other ){
		if (other.tag == "Enemy" && canHurt){
			other.BroadcastMessage("gotHit",1,SendMessageOptions.DontRequireReceiver);
			canHurt = false;
			hurtCounter = 0;
			damageCounter++;
			// A count above 10 means the eleventh hit retires the swarm.
			if (damageCounter > 10)
				StartCoroutine_Auto (setupDeath());
		}
	}
	
	public virtual IEnumerator setupDeath(){
		beeParticle.GetComponent<ParticleSystem>().Stop();
		// The wait lets particles already emitted play out before the object is destroyed.
		yield return new WaitForSeconds(1.0f);
		Destroy(gameObject);	
	}
}
