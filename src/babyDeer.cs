/*
 * Drives a small follower deer with a CharacterController. It wanders at random, chases the player
 * within range, jumps obstacles found by raycasts, and swims with scaled-down speeds in water.
 * When the player stands in its trigger, the player can toggle it between sitting and standing by
 * input or touch. Horizontal motion is blended: each new target `vel` is paired with the current
 * velocity in `oldVel` and `goTime` reset to 0, and Update's Move interpolates between them over
 * one second. A block id below the deer arrives through `getBlockId`/`receiveId` messaging and is
 * written to PlayerPrefs by `setBlock`/`setDeathId`.
 */
using UnityEngine;
using System.Collections;

public class babyDeer : MonoBehaviour
{
	/// <summary>
	/// Upward speed given to `vel.y` on a jump, divided by `speedDivisor`: 14 on land, 14 / 3.5 = 4
	/// in water.
	/// </summary>
	public float jumpHeight = 14;
	public float runSpeed = 9f;
	public float walkSpeed = 3f;
	public GameObject splash;
	private RaycastHit ray;
	private CharacterController controller;
	private GameObject target;
	/// <summary>
	/// Update moves by `Lerp(oldVel.x, vel.x, goTime)`, so after a change the deer ramps from the
	/// old speed to the new one as `goTime` climbs from 0 to 1.
	/// </summary>
	private Vector3 oldVel;
	private Vector3 vel;
	private Vector3 origPos;
	private float origX;
	private float gravity = 1f;
	private float transSpeed = 3f;
	private float goTime;
	private float playerX;
	/// <summary>
	/// Seconds left until the next random patrol choice.
	/// </summary>
	private float patrolCounter = 0.5f;
	private int myId;
	private float checkIdCounter;
	private bool onPatrol = true;
	private bool isAggro;
	private bool dir;
	private bool isClose;
	private RaycastHit rayRight;
	private RaycastHit rayLeft;
	private RaycastHit rayDown;
	private float jumpCounter;
	private bool canMove = true;
	private float groundCounter;
	private bool isSitting;
	private bool playerHere;
	private bool canDown = true;
	private int saveNum;
	private int foodCount;
	private int babyType;
	/// <summary>
	/// 1 on land and 3.5 in water; every speed, jump and gravity term is divided by it.
	/// </summary>
	private float speedDivisor = 1f;
	private bool inWater;
	private float waterJumpCounter;
	private int idleCount;
	private bool mobilePressed;

	void Awake()
	{
		// The slot number is appended to every per-save key read or written here.
		saveNum = PlayerPrefs.GetInt("saveNum");
		int checkAchieve = PlayerPrefs.GetInt("familyMan");
		// Until the flag is set, each Awake counts one more baby deer for this slot. At a count of
		// 5 it reports the achievement and sets the flag, which stops further counting.
		if(checkAchieve == 0)
		{
			PlayerPrefs.SetInt("babyDeerCount" + saveNum, PlayerPrefs.GetInt("babyDeerCount" + saveNum) + 1);
			if(PlayerPrefs.GetInt("babyDeerCount" + saveNum) >= 5)
			{
				GameObject achievementManager = GameObject.Find("achievementManager");
				if(achievementManager != null)
					achievementManager.SendMessage("completedAchievement", "familyMan");
				PlayerPrefs.SetInt("familyMan", 1);
			}
		}
		
		transform.name = "babyDeer";
		// Turns off collisions with every Friendly-tagged object other than itself.
		foreach (GameObject friendly in GameObject.FindGameObjectsWithTag("Friendly"))
		{
			if(transform.GetComponent<Collider>() != null && friendly.transform != transform)
				Physics.IgnoreCollision(friendly.GetComponent<Collider>(), GetComponent<Collider>());
		}
		target = GameObject.FindGameObjectWithTag("Player");
		if(target != null)
		{
			// Seeds `oldVel` toward the player at 4, so the first blend begins moving that way.
			if(target.transform.position.x <= transform.position.x)
	    		oldVel.x = -4;
			else
				oldVel.x = 4;
		}
	    Physics.IgnoreCollision(target.GetComponent<Collider>(), GetComponent<Collider>());
		controller = (CharacterController)GetComponent(typeof(CharacterController));
		origPos = transform.position;
		origX = transform.localScale.x;
		// The block below may answer with its id through `receiveId`.
		getBlockId();
	}
    void Update()
    {
    	if(playerHere)
	    {
	    	// Toggles sitting on a key press or a vertical stick/d-pad push above 0.75. `canDown`
	    	// stops a held axis from toggling again on every frame.
	    	if(Input.GetButtonDown("key1down") || Input.GetAxis("p1vertical") > 0.75f && canDown || Input.GetAxis("win-dpad-vert") > 0.75f && canDown || Input.GetAxis("lin-dpad-vert") > 0.75f && canDown || Input.GetKeyDown(KeyCode.Joystick1Button6))
	    	{
				if(isSitting == false)
				{
		    		canDown = false;
		    		isSitting = true;
		    		BroadcastMessage("sitDown");
			    }
			    else
			    {
			    	canDown = false;
			    	isSitting = false;
			    	BroadcastMessage("standUp");
			    }
		    }
		    // Re-arms the axis toggle only once all three vertical axes are back at zero or below.
		    if(Input.GetAxis("p1vertical") <= 0 && Input.GetAxis("win-dpad-vert") <= 0 && Input.GetAxis("lin-dpad-vert") <= 0)
		    	canDown = true;
		    	
		    // Only a touch that ends in the middle third of the screen toggles sitting. With a
		    // width of 900, that is x between 300 and 600. After a toggle, `mobilePressed` blocks
		    // further touch toggles until a frame with no touches clears it.
		    if(Input.touchCount > 0)
		    {
			    if(mobilePressed == false)
			    {
				    foreach (Touch touch in Input.touches)
					{
						if(touch.position.x <= Screen.width/3)
						{
							mobilePressed = false;
						}
						else
						if(touch.position.x >= (Screen.width/3)*2)
						{
							mobilePressed = false;
						}
						else
						{
							if(touch.phase == TouchPhase.Ended)
							{
								mobilePressed = true;
					    		if(isSitting == false)
					    		{
						    		canDown = false;
						    		isSitting = true;
						    		BroadcastMessage("sitDown");
							    }
							    else
							    {
							    	canDown = false;
							    	isSitting = false;
							    	BroadcastMessage("standUp");
							    }
							}
						}
					}
				}
			}
			else
				mobilePressed = false;
		}

		// Mirrors the sprite and the splash emitter to face the direction of motion. At zero
		// horizontal velocity the facing is left as it was.
		if(controller.velocity.x < 0)
		{
			Vector3 scale = transform.localScale;
			scale.x = (-origX);
			transform.localScale = scale;
			Vector3 splashScale = splash.transform.localScale;
			splashScale.x = -1;
			splash.transform.localScale = splashScale;
		}
		if(controller.velocity.x > 0)
		{
			Vector3 scale = transform.localScale;
			scale.x = (origX);
			transform.localScale = scale;
			Vector3 splashScale = splash.transform.localScale;
			splashScale.x = 1;
			splash.transform.localScale = splashScale;
		}
		
		float dist = Vector3.Distance(target.transform.position, transform.position);
		Vector3 pos = transform.position;
		// Pins depth to 0.5 so the deer stays on the play plane.
		pos.z = 0.5f;
		transform.position = pos;
		if(isSitting == false)
		{
			if(onPatrol)
			{
				patrolCounter -= Time.deltaTime;
				if(patrolCounter < 0)
				{
					// The integer range excludes 5, giving 0 to 4. A 0 walks left, a 1 walks
					// right, and 2 to 4 stand still (3 chances in 5) with a longer 1.5–4 s wait.
					// The second idle in a row sends `doIdle`.
					var randMove = Random.Range(0, 5);
					patrolCounter = Random.Range(1.0f, 3f);
					if(randMove == 0)
					{
						idleCount = 0;
						dir = false;
						oldVel = controller.velocity;
						// -4 on land, and -4 / 3.5 ≈ -1.14 in water.
						vel = new Vector3( (-4/speedDivisor), vel.y , 0);
						goTime = 0;
					}
					if(randMove == 1)
					{
						idleCount = 0;
						dir = true;
						oldVel = controller.velocity;
						vel = new Vector3( (4/speedDivisor), vel.y , 0);
						goTime = 0;
					}
					if(randMove >= 2)
					{
						idleCount++;
						patrolCounter = Random.Range(1.5f, 4f);
						oldVel = controller.velocity;
						vel = new Vector3( (0/speedDivisor), vel.y , 0);
						goTime = 0;
						if(idleCount == 2)
							BroadcastMessage("doIdle", SendMessageOptions.DontRequireReceiver);
					}
				}
			}

			// Engages within 15 units and lets go beyond 16; the one-unit gap stops it flipping at
			// the border. `dir` is deliberately set to the side away from the player, so the run
			// checks below see a mismatch and start the chase.
			if(isAggro == false && dist < 15)
			{
				dir = true;
				onPatrol = false;
				isAggro = true;
				if(target.transform.position.x > transform.position.x && dir == true)
				{
					dir = false;
				}
				else
				{
					dir = true;
				}
				
			}
			if(isAggro == true && dist > 16)
			{
				// With both flags false, neither the patrol nor the chase code changes `vel.x`, so
				// the last target speed stays until it re-engages.
				onPatrol = false;
				isAggro = false;
			}
	  		
	  		if(isAggro == true && canMove == true)
	  		{
	  			// While standing still during a chase, it turns to face the player.
	  			if(controller.velocity.x == 0)
	  			{
	  				if(target.transform.position.x > transform.position.x)
	    			{
						if(transform.localScale.x != origX)
						{
							Vector3 scale = transform.localScale;
							scale.x = origX;
							transform.localScale = scale;
						}
					}
					if(target.transform.position.x < transform.position.x)
	    			{
						if(transform.localScale.x != -origX)
						{
							Vector3 scale = transform.localScale;
							scale.x = -origX;
							transform.localScale = scale;
						}
					}
	  			}
	  		
		    	// `dir` records which way the current run target heads. A new run target is set
		    	// only when the player is on the other side, so `goTime` is not reset every frame
		    	// and the blend can finish.
		    	if(target.transform.position.x < transform.position.x && dir == true && isClose == false)
		    	{
		    		dir = false;
					oldVel = controller.velocity;
					vel = new Vector3( (-runSpeed/speedDivisor), vel.y , 0);
					goTime = 0;
				}
		    	if(target.transform.position.x > transform.position.x && dir == false && isClose == false)
		    	{
		    		dir = true;
					oldVel = controller.velocity;
					vel = new Vector3( (runSpeed/speedDivisor), vel.y , 0);
					goTime = 0;
				}
				
				
				// Within 5 units it stops and goes back to patrolling. Beyond 6 the chase
				// restarts: `dir` is set away from the player, so the run checks fire on the next
				// frame.
				if(dist < 5 && isClose == false)
			   	{
				  	onPatrol = true;
				  	isClose = true;
					oldVel = controller.velocity;
					vel = new Vector3( 0, vel.y , 0);
					goTime = 0;
			   	}
		   	
			   	if(dist > 6 && isClose == true)
			   	{
			   		isClose = false;
			   		onPatrol = false;
					if(target.transform.position.x < transform.position.x)
			    	{
			    		dir = true;
					}
					else
					{
			    		dir = false;
			    }
			  	}
			  	
			  	// Within 2.5 units while patrolling, any patrol step is overridden with a stop.
			  	if(dist < 2.5 && onPatrol)
			   	{
					oldVel = controller.velocity;
					vel = new Vector3( 0, vel.y , 0);
					goTime = 0;
			   	}
			}
		}
		else
		{
			// Sitting zeroes both horizontal speeds, so Move gives no sideways motion.
			vel.x = 0;
			oldVel.x = 0;
		}
			
		// Moves only within 20 units of the player; beyond that it freezes, vertical motion and
		// block-id refresh included. Lerp clamps `goTime` at 1. Example: with `oldVel.x` 0,
		// `vel.x` 9 and `goTime` 0.5, the step is 4.5 × deltaTime.
		if(dist < 20)
		{
	    	goTime += Time.deltaTime;
		    controller.Move(new Vector3(((Mathf.Lerp(oldVel.x*Time.deltaTime, vel.x*Time.deltaTime, goTime))), (vel.y*Time.deltaTime), 0));
		    checkIdCounter += Time.deltaTime;
		    // Re-queries the block id once per second.
		    if(checkIdCounter > 1)
		    {
		    	checkIdCounter = 0;
		    	getBlockId();
		    }
		}
		
	    // Raycast jumps need this cooldown, reset to 1.5 s, to have expired.
	    jumpCounter -= Time.deltaTime;
	    
		if(isSitting == false)
		{   
		    // A jump needs to be grounded with the cooldown expired, plus one of two conditions.
		    // Either a hit within 6 while moving faster than 10, or a hit within 0.75 while the
		    // player is more than 5 away. Hits tagged Player, invisible or Food and trigger
		    // colliders are skipped, but an object named forestfireSingle(Clone) counts even as a
		    // trigger.
		    if(dir == true)
		    {
		    	if(Physics.Raycast(transform.position, transform.right, out rayRight))
		    	{
				    if(rayRight.distance < 6 && controller.velocity.x > 10 && rayRight.transform.tag != "Player" && rayRight.transform.tag != "invisible" && rayRight.transform.tag != "Food" && rayRight.collider.isTrigger == false)
			   		{
				   		if(controller.isGrounded && jumpCounter <= 0)
					    {
						    vel.y = jumpHeight/speedDivisor;
						    jumpCounter = 1.5f;
				    	}
				    }
				    if(rayRight.distance < 6 && controller.velocity.x > 10 && rayRight.transform.name == "forestfireSingle(Clone)")
			   		{
				   		if(controller.isGrounded && jumpCounter <= 0)
					    {
						    vel.y = jumpHeight/speedDivisor;
						    jumpCounter = 1.5f;
				    	}
				    }
				    
				    if(rayRight.distance < 0.75f && dist > 5 && rayRight.transform.tag != "Player" && rayRight.transform.tag != "invisible" && rayRight.transform.tag != "Food" && rayRight.collider.isTrigger == false)
			   		{
				   		if(controller.isGrounded && jumpCounter <= 0)
					    {
						    vel.y = jumpHeight/speedDivisor;
						    jumpCounter = 1.5f;
				    	}
				    }
				    if(rayRight.distance < 0.75f && dist > 5 && rayRight.transform.name == "forestfireSingle(Clone)")
			   		{
				   		if(controller.isGrounded && jumpCounter <= 0)
					    {
						    vel.y = jumpHeight/speedDivisor;
						    jumpCounter = 1.5f;
				    	}
				    }
				     
		    	}
		    }
		    // Mirror of the rightward checks, using the left ray and velocity below -10.
		    if(dir == false)
		    {
		    	if(Physics.Raycast(transform.position, -transform.right, out rayLeft))
		    	{   
				    if(rayLeft.distance < 6 && controller.velocity.x < -10 && rayLeft.transform.tag != "Player" && rayLeft.transform.tag != "Food" && rayLeft.transform.tag != "invisible" && rayLeft.collider.isTrigger == false)
			   		{
				   		if(controller.isGrounded && jumpCounter <= 0)
					    {
						    vel.y = jumpHeight/speedDivisor;
						    jumpCounter = 1.5f;
				    	}
				    }
				    if(rayLeft.distance < 6 && controller.velocity.x < -10 && rayLeft.transform.name == "forestfireSingle(Clone)")
			   		{
				   		if(controller.isGrounded && jumpCounter <= 0)
					    {
						    vel.y = jumpHeight/speedDivisor;
						    jumpCounter = 1.5f;
				    	}
				    }
				    
				    if(rayLeft.distance < 0.75f && dist > 5 && rayLeft.transform.tag != "Player" && rayLeft.transform.tag != "Food"  && rayLeft.transform.tag != "invisible" && rayLeft.collider.isTrigger == false)
			   		{
				   		if(controller.isGrounded && jumpCounter <= 0)
					    {
						    vel.y = jumpHeight/speedDivisor;
						    jumpCounter = 1.5f;
				    	}
				    }
				    if(rayLeft.distance < 0.75f && dist > 5 && rayLeft.transform.name == "forestfireSingle(Clone)")
			   		{
				   		if(controller.isGrounded && jumpCounter <= 0)
					    {
						    vel.y = jumpHeight/speedDivisor;
						    jumpCounter = 1.5f;
				    	}
				    }
			   }
		    }
		    
		    
		    if(inWater)
		    {
		    	waterJumpCounter += Time.deltaTime;
		    	// While in water, pushes upward every 0.2 s. Dividing by half of speedDivisor
		    	// makes this stronger than a normal swim jump.
		    	if(waterJumpCounter > 0.2f)
		    	{
		    		BroadcastMessage("resetJump", SendMessageOptions.DontRequireReceiver);
		    		waterJumpCounter = 0;
				    vel.y = jumpHeight/(speedDivisor/2);
			   	}
		    }
	    
		    // During the first 0.15 s airborne, if the ground below is more than 5 away, upward
		    // speed is applied each frame. This carries it over deep drops.
		    if(Physics.Raycast(transform.position, -transform.up, out rayDown))
		    {
			    if(groundCounter < 0.15f && rayDown.distance > 5)
			    {
				    vel.y = jumpHeight/speedDivisor;
			    }
		    }
		}
		
	    if(controller.isGrounded == false)
	    {
		    // Gravity is 50 per second² on land and 50 / 3.5 ≈ 14.3 in water. In water, falling is
		    // capped at 4.
		    vel.y -= ((gravity * 50) * Time.deltaTime)/speedDivisor;
		    groundCounter += Time.deltaTime;
		    if(inWater)
		    {
				if(vel.y < -4)
			    	vel.y = -4;
			}
	    }
	    else
	    {
		    groundCounter = 0;
		    // On the ground, downward speed is held at 1.5 so it keeps pressing into the ground
		    // instead of building up.
		    if(vel.y < -1.5f)
		    	vel.y = -1.5f;
	    }
    }
    /// <summary>
    /// Sends this GameObject to the parent of whatever lies directly below via `returnId`. The
    /// parent may reply through `receiveId`.
    /// </summary>
    void getBlockId()
    {
    	if(Physics.Raycast(transform.position, -transform.up, out ray))
    	{
    		if(ray.transform.parent != null)
    			ray.transform.parent.SendMessage("returnId", gameObject, SendMessageOptions.DontRequireReceiver);
    	}
    }
    void receiveId(int theId)
    {
    	myId = theId;
    }
    /// <summary>
    /// Saves `babyType` for the slot. With ground below, it asks that block's parent through
    /// `returnBabyId`; otherwise it saves the last known `myId` after a delay.
    /// </summary>
    void setBlock()
    {
    	PlayerPrefs.SetInt("babyType" + saveNum, babyType);
    	if(Physics.Raycast(transform.position, -transform.up, out ray))
    	{
   		 	if(ray.transform.parent != null)
	    		ray.transform.parent.SendMessage("returnBabyId", gameObject, SendMessageOptions.DontRequireReceiver);
    	}
    	else
	    	StartCoroutine(setDeathId(myId));
    }
    
    /// <summary>
    /// After 0.5 s, writes the block id and position under the player keys. In game mode 1 it
    /// copies them into the save keys only if this x is further right than the stored `saveX`, then
    /// fades in the GUI save notice.
    /// </summary>
    IEnumerator setDeathId(int theId)
    {
    	yield return new WaitForSeconds (0.5f);
    	PlayerPrefs.SetInt("playerBlock" + saveNum, theId);
    	PlayerPrefs.SetFloat("playerX" + saveNum, transform.position.x);
    	PlayerPrefs.SetFloat("playerY" + saveNum, transform.position.y);

		int checkMode = PlayerPrefs.GetInt("gameMode" + saveNum);
		if(checkMode == 1)
		{
			float checkX = PlayerPrefs.GetFloat("saveX" + saveNum);
			if(checkX < transform.position.x)
			{
		    	PlayerPrefs.SetFloat("saveX" + saveNum, PlayerPrefs.GetFloat("playerX" + saveNum));
		    	PlayerPrefs.SetFloat("saveY" + saveNum, PlayerPrefs.GetFloat("playerY" + saveNum));
		    	PlayerPrefs.SetInt("saveBlock" + saveNum, PlayerPrefs.GetInt("playerBlock" + saveNum));
		    }
			GameObject gui = GameObject.Find("GUI");
			gui.BroadcastMessage("savedGameFade", SendMessageOptions.DontRequireReceiver);
		}
    }
    /// <summary>
    /// Re-applies the run speed in the current `dir` with the current `speedDivisor`, blending from
    /// the present velocity. `goTime` is left unchanged.
    /// </summary>
    void checkWaterSpeed()
    {
    	if(dir == false)
    	{
			oldVel = controller.velocity;
			vel = new Vector3( (-runSpeed/speedDivisor), vel.y , 0);
		}
    	if(dir == true)
    	{
			oldVel = controller.velocity;
			vel = new Vector3( (runSpeed/speedDivisor), vel.y , 0);
		}
    	
    }
    
	/// <summary>
	/// Runs as a coroutine so eating can pause motion for 0.2 s. With `goTime` at 1, Move jumps
	/// straight to the stop instead of ramping.
	/// </summary>
	IEnumerator OnTriggerEnter(Collider other)
	{
		if(other.tag == "Player" || other.tag == "invisible")
			playerHere = true;
		if(other.tag == "Food")
		{
			canMove = false;
			oldVel = controller.velocity;
			vel = new Vector3( 0, vel.y , 0);
			goTime = 1;
			BroadcastMessage("eatAnimation", SendMessageOptions.DontRequireReceiver);
			BroadcastMessage("addHealth", 1, SendMessageOptions.DontRequireReceiver);
			other.SendMessage("stoleFood", SendMessageOptions.DontRequireReceiver);
			yield return new WaitForSeconds (0.2f);
			canMove = true;
			// Resumes the velocity the deer had on contact, ramping from its paused speed.
			vel = oldVel;
			oldVel = controller.velocity;
			goTime = 0;
			foodCount++;
		}
		// Each fifth food grows it one stage, up to the slot's `deerType`. The count resets even
		// when no growth happens.
		if(foodCount >= 5)
		{
			foodCount = 0;
			int checkType = PlayerPrefs.GetInt("deerType" + saveNum);
			if(babyType < checkType)
			{
				babyType++;
				BroadcastMessage("grow", babyType);
			}
		}
		// Entering water plays the splash, sets the divisor to 3.5 and cuts vertical speed to one
		// eighth. Example: 8 becomes 1.
		if(other.transform.name == "underwater")
		{
			splash.GetComponent<ParticleSystem>().Play();
			inWater = true;
			speedDivisor = 3.5f;
			vel.y = vel.y * 0.125f;
			checkWaterSpeed();
		}
	}
	void OnTriggerExit(Collider other)
	{
		if(other.tag == "Player" || other.tag == "invisible")
			playerHere = false;
		// Leaving water restores land speeds through the divisor of 1 and re-applies the run
		// speed.
		if(other.name == "underwater")
		{
			splash.GetComponent<ParticleSystem>().Play();
			inWater = false;
			speedDivisor = 1;
			checkWaterSpeed();
		}
	}
}
