/*
 * Drives the player deer's sprite. Each frame it picks a texture from one of six growth stages'
 * frame sets (idle, walk, push, run, jump, misc), using velocity and grounding, and it also flips
 * facing and runs the water and sand splash particles. The cur* arrays are the shared state:
 * Start, animationSwitch, networkSwitch and useToadTextures repoint them, and Update reads them
 * only once Start's intro sets canAnimate. One-shot animations such as attacks, deaths and eating
 * are coroutines that set isAttacking, isDead or canAnimate to hold Update off while they show
 * misc frames. Offline they run locally; when networked they go out as buffered RPCs, and the
 * stage index is saved in PlayerPrefs per save slot.
 */
using System;
using System.Collections;

[System.Serializable]
public class playerAnimator: UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Frame sets per growth stage, selected by deerType 0 (young) through 5 (elder). Misc indices
	/// read here are 0–3 for the lie-down and rise sequence, 6 for razor and eating, and 7 for
	/// dashes. Idle is read at indices 0 and 1.
	/// </summary>
	public UnityEngine.Texture[] youngIdle;
	public UnityEngine.Texture[] youngWalk;
	public UnityEngine.Texture[] youngPush;
	public UnityEngine.Texture[] youngRun;
	public UnityEngine.Texture[] youngJump;
	public UnityEngine.Texture[] youngMisc;

	public UnityEngine.Texture[] teenIdle;
	public UnityEngine.Texture[] teenWalk;
	public UnityEngine.Texture[] teenPush;
	public UnityEngine.Texture[] teenRun;
	public UnityEngine.Texture[] teenJump;
	public UnityEngine.Texture[] teenMisc;

	public UnityEngine.Texture[] teen1Idle;
	public UnityEngine.Texture[] teen1Walk;
	public UnityEngine.Texture[] teen1Push;
	public UnityEngine.Texture[] teen1Run;
	public UnityEngine.Texture[] teen1Jump;
	public UnityEngine.Texture[] teen1Misc;

	public UnityEngine.Texture[] teen2Idle;
	public UnityEngine.Texture[] teen2Walk;
	public UnityEngine.Texture[] teen2Push;
	public UnityEngine.Texture[] teen2Run;
	public UnityEngine.Texture[] teen2Jump;
	public UnityEngine.Texture[] teen2Misc;

	public UnityEngine.Texture[] adultIdle;
	public UnityEngine.Texture[] adultWalk;
	public UnityEngine.Texture[] adultPush;
	public UnityEngine.Texture[] adultRun;
	public UnityEngine.Texture[] adultJump;
	public UnityEngine.Texture[] adultMisc;

	public UnityEngine.Texture[] elderIdle;
	public UnityEngine.Texture[] elderWalk;
	public UnityEngine.Texture[] elderPush;
	public UnityEngine.Texture[] elderRun;
	public UnityEngine.Texture[] elderJump;
	public UnityEngine.Texture[] elderMisc;
	/// <summary>
	/// animationSwitch does not use this set. useToadTextures puts it in every cur* slot for 10 s,
	/// so each index any animation reads during that time (idle 1, misc 7) comes from it.
	/// </summary>
	public UnityEngine.Texture[] toadTextures;
	/// <summary>
	/// Update flips these particle objects' x scale to ±1 with facing. OnTriggerExit moves them
	/// briefly to local y -1 to emit the exit burst, then places them at -0.6.
	/// </summary>
	public UnityEngine.GameObject waterSplash;
	public UnityEngine.GameObject sandSplash;
	public UnityEngine.AudioClip waterSound;
	public UnityEngine.AudioClip sandSound;
	public UnityEngine.GameObject growParticle;
	public UnityEngine.GameObject razorParticle;
	public UnityEngine.Material normalMat;
	public UnityEngine.Material moonMat;
	/// <summary>
	/// getScale sets this child's local y per stage when unparented. Stage 5 and the parented case
	/// leave it where it was.
	/// </summary>
	public UnityEngine.GameObject movableObjects;
	public UnityEngine.GameObject polymorphParticle;
	/// <summary>
	/// Supplies velocity and grounding in place of the CharacterController for networked copies
	/// this peer does not own.
	/// </summary>
	public objectNetUpdate syncScript;
	/// <summary>
	/// checkKarmaState drives this object's material alpha from how far light karma leads dark.
	/// </summary>
	public UnityEngine.GameObject halo;

	/// <summary>
	/// The active frame sets, read by Update and the one-shot coroutines. They alias the stage
	/// arrays rather than copying them, so reassigning them switches an animation at once.
	/// </summary>
	private UnityEngine.Texture[] curIdle;
	private UnityEngine.Texture[] curWalk;
	private UnityEngine.Texture[] curPush;
	private UnityEngine.Texture[] curRun;
	/// <summary>
	/// Update splits this set in two: frames [0, Length/2) play while rising and [Length/2, Length)
	/// while falling. Integer division means that with an odd length the last frame is not reached.
	/// </summary>
	private UnityEngine.Texture[] curJump;
	private UnityEngine.Texture[] curMisc;

	private UnityEngine.CharacterController controller;
	private UnityEngine.GameObject cam;

	/// <summary>
	/// The attack coroutines set this for 0.2 s. While it is true, Update skips facing and frame
	/// choice, so the attack frame stays on screen.
	/// </summary>
	private bool isAttacking = false;

	/// <summary>
	/// Air frame clocks that advance 12 per second. Update zeroes them on ground or ramp contact,
	/// and resetJump zeroes them on request.
	/// </summary>
	private float jumpCounter = 0;
	private float fallCounter = 0;
	/// <summary>
	/// False until Start's intro ends, and false again during eatAnimation. It gates all of
	/// Update's facing and frame selection.
	/// </summary>
	private bool canAnimate = false;
	/// <summary>
	/// The death coroutines set this. died leaves it set, while fakeDeath clears it after about 3
	/// s.
	/// </summary>
	private bool isDead = false;

	/// <summary>
	/// True between entering and leaving a layer 4 or layer 14 trigger. Update then plays or stops
	/// the matching particles according to speed.
	/// </summary>
	private bool canSplash = false;
	private bool canSandSplash = false;

	private bool onRamp = false;

	/// <summary>
	/// Unsigned world x size recorded by getScale. Update signs it by the direction of travel and
	/// divides it by the parent's x scale when parented.
	/// </summary>
	private float xScale = 0.0f;

	/// <summary>
	/// Run threshold passed in through getSpeed. Speeds above speed - 0.5 play run frames, and
	/// lower non-zero speeds play walk frames.
	/// </summary>
	private float speed = 0.0f;
	/// <summary>
	/// counter is a fractional frame clock and i is the next frame index. Run, walk and push all
	/// use the same pair, and the pair is reset to 0 when counter passes the active set's length.
	/// </summary>
	private float counter = 0;
	private float idleCounter = 0;
	private float splashCounter = 0;
	private int i = 0;
	private int iJump = 0;
	/// <summary>
	/// Growth stage 0–5. It is loaded from the PlayerPrefs key "deerType"+saveNum, advanced by
	/// growUp and growElder, and selects frame sets, scale and run rate.
	/// </summary>
	private int deerType;

	private bool usedRazor = false;
	private bool isPushing = false;
	private bool onIce = false;
	private bool iceAnimate = false;
	/// <summary>
	/// Absolute x speed from the previous frame on ice. If speed drops by more than 0.01 in one
	/// frame, Update treats the deer as sliding to a halt.
	/// </summary>
	private float oldSpeed = 0.0f;

	/// <summary>
	/// Save slot index appended to the PlayerPrefs keys for stage and karma.
	/// </summary>
	private int saveNum = 0;

	/// <summary>
	/// Motion input for the current frame, taken from the CharacterController or from syncScript
	/// depending on ownership.
	/// </summary>
	private UnityEngine.Vector3 vel;
	private bool checkGrounded = true;
	/// <summary>
	/// Seconds since the last tint refresh. It makes checkKarmaState run about once a second
	/// instead of every frame.
	/// </summary>
	private float karmaCounter = 0;

	/// <summary>
	/// Loads the stage, applies its scale, then plays an intro. Misc frame 3 shows for 4 s, then
	/// frames 2, 1 and 0 and idle 0 show 0.1 s apart, which is the death sequence in reverse; after
	/// that canAnimate hands control to Update. The controller and camera are looked up before the
	/// first yield, so they are already set when Update first reads controller.velocity.
	/// </summary>
	public virtual IEnumerator Start()
	{
		StartCoroutine(checkElderAchieve());
		// Offline and owned copies read their stage from the save. A remote copy keeps deerType at
		// its default of 0 until a networkSwitch RPC sets it.
		if (UnityEngine.Network.isServer == false && UnityEngine.Network.isClient == false)
		{
			saveNum = UnityEngine.PlayerPrefs.GetInt("saveNum");
			deerType = UnityEngine.PlayerPrefs.GetInt("deerType" + saveNum);
		}
		else if (this.GetComponent<UnityEngine.NetworkView>().isMine)
		{
			saveNum = UnityEngine.PlayerPrefs.GetInt("saveNum");
			deerType = UnityEngine.PlayerPrefs.GetInt("deerType" + saveNum);
		}

		// The young sets are assigned here so cur* is filled before the intro reads curMisc. In
		// networked play animationSwitch only sends an RPC, so it may not have set them yet.
		curIdle = youngIdle;
		curWalk = youngWalk;
		curPush = youngPush;
		curRun = youngRun;
		curJump = youngJump;
		curMisc = youngMisc;

		// Sets the size for the stage and stores xScale, which the facing code in Update keeps.
		getScale(deerType);

		// With doRay false there is no grow effect and no flicker. Offline this branch never
		// yields, so the sets are in place as soon as the call returns.
		StartCoroutine(animationSwitch(false));

		cam = UnityEngine.GameObject.Find("001 - Camera/Gameplay Camera");
		controller = (UnityEngine.CharacterController)(this.GetComponent(typeof(UnityEngine.CharacterController)));

		this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curMisc[3];
		yield return new UnityEngine.WaitForSeconds(4.0f);
		this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curMisc[2];
		yield return new UnityEngine.WaitForSeconds(0.1f);
		this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curMisc[1];
		yield return new UnityEngine.WaitForSeconds(0.1f);
		this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curMisc[0];
		yield return new UnityEngine.WaitForSeconds(0.1f);
		this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curIdle[0];
		yield return new UnityEngine.WaitForSeconds(0.1f);
		canAnimate = true;
	}

	/// <summary>
	/// Stores the run threshold. Example: speed 6 makes any absolute x velocity above 5.5 count as
	/// running.
	/// </summary>
	public virtual void getSpeed(float theSpeed)
	{
		speed = theSpeed;
	}

	/// <summary>
	/// Every frame it chooses a velocity source, flips facing, picks an air, idle, run, walk or
	/// push frame, drives the splash particles, fires the razor landing effect, and refreshes the
	/// karma tint once a second. Facing and frame choice are skipped while attacking, while dead or
	/// before the intro ends. Splash, razor and karma handling still run in those cases.
	/// </summary>
	public virtual void Update()
	{		

		// Copies owned by another peer take velocity and grounding from syncScript. The owner and
		// offline play take them from the CharacterController.
		if (UnityEngine.Network.isClient || UnityEngine.Network.isServer)
		{			
			if (!this.GetComponent<UnityEngine.NetworkView>().isMine)
			{
				vel = syncScript.checkVelocity();
				checkGrounded = syncScript.checkGround();
			}
			else
			{
				vel = controller.velocity;
				checkGrounded = controller.isGrounded;
			}
		}
		else
		{
			vel = controller.velocity;
			checkGrounded = controller.isGrounded;
		}

		// Stays 0 when animation is gated. The splash blocks below therefore stop their particles
		// during attacks, death and the intro.
		float theSpeed = 0;

		if (isAttacking == false && canAnimate == true && isDead == false)
		{
			// Unparented, the signed x scale is ±xScale directly. The inequality checks make each
			// flip happen once rather than every frame, and zero x velocity keeps the current
			// facing.
			if (this.transform.parent == null)
			{
				if (vel.x < 0 && this.transform.localScale.x != -xScale)
				{
					this.transform.localScale = new UnityEngine.Vector3(-xScale, this.transform.localScale.y, this.transform.localScale.z);

					this.waterSplash.transform.localScale = new UnityEngine.Vector3(-1, this.waterSplash.transform.localScale.y, this.waterSplash.transform.localScale.z);
					sandSplash.transform.localScale = new UnityEngine.Vector3(-1, sandSplash.transform.localScale.y, sandSplash.transform.localScale.z);
				}

				if (vel.x > 0 && this.transform.localScale.x != xScale)
				{
					this.transform.localScale = new UnityEngine.Vector3(xScale, this.transform.localScale.y, this.transform.localScale.z);

					this.waterSplash.transform.localScale = new UnityEngine.Vector3(1, this.waterSplash.transform.localScale.y, this.waterSplash.transform.localScale.z);
					sandSplash.transform.localScale = new UnityEngine.Vector3(1, sandSplash.transform.localScale.y, sandSplash.transform.localScale.z);
				}
			}
			else
			{
				// Parented, local x is divided by the parent's x scale so the world size stays
				// xScale. Example: xScale 2.2 under a parent scaled 2 gives local x ±1.1.
				if (vel.x < 0 && this.transform.localScale.x != (-xScale / this.transform.parent.transform.localScale.x))
				{
					this.transform.localScale = new UnityEngine.Vector3(-xScale / this.transform.parent.transform.localScale.x, this.transform.localScale.y, this.transform.localScale.z);

					this.waterSplash.transform.localScale = new UnityEngine.Vector3(-1, this.waterSplash.transform.localScale.y, this.waterSplash.transform.localScale.z);
					sandSplash.transform.localScale = new UnityEngine.Vector3(-1, sandSplash.transform.localScale.y, sandSplash.transform.localScale.z);
				}

				if (vel.x > 0 && this.transform.localScale.x != (xScale / this.transform.parent.transform.localScale.x))
				{
					this.transform.localScale = new UnityEngine.Vector3(xScale / this.transform.parent.transform.localScale.x, this.transform.localScale.y, this.transform.localScale.z);

					this.waterSplash.transform.localScale = new UnityEngine.Vector3(1, this.waterSplash.transform.localScale.y, this.waterSplash.transform.localScale.z);
					sandSplash.transform.localScale = new UnityEngine.Vector3(1, sandSplash.transform.localScale.y, sandSplash.transform.localScale.z);
				}
			}

			// On a ramp the air frames are suppressed, and the grounded block below runs even
			// though the controller may not report ground.
			if (onRamp == false)
			{
					int jumpFrame = 0;
					// Rising faster than 2 units/s plays the first half of curJump at 12 frames
					// per second. After that the last rising frame holds, because the texture is
					// only set while the clock is under half the length. Example: 6 frames shows
					// indices 0–2 over 0.25 s.
					if (checkGrounded == false && vel.y > 2.0f)
					{
						jumpCounter = jumpCounter + (UnityEngine.Time.deltaTime * 12);
						if (jumpCounter < curJump.Length / 2)
						{
							jumpFrame = UnityEngine.Mathf.FloorToInt(jumpCounter);
							this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curJump[jumpFrame];
						}
					}
	
					// Any airborne speed below 2 units/s, including the slow top of an arc, counts
					// as falling and indexes the second half of curJump. Example: 6 frames shows
					// 3, 4 and 5, then holds 5. A vertical speed of exactly 2 matches neither
					// branch.
					if (checkGrounded == false && vel.y < 2.0f)
					{
	
						fallCounter = fallCounter + (UnityEngine.Time.deltaTime * 12);
						if (fallCounter < curJump.Length / 2)
						{
							jumpFrame = UnityEngine.Mathf.FloorToInt(fallCounter);
							this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curJump[jumpFrame + curJump.Length / 2];
						}
					}
			}

			// Only horizontal speed drives ground animation, so its sign is dropped here.
			theSpeed = vel.x;
			if (theSpeed < 0) theSpeed *= -1;

			// On ice, a falling speed means the deer is sliding to a halt. iceAnimate then forces
			// idle frame 0 at the end of the grounded block, over any run or walk frame chosen
			// this frame.
			if (onIce)
			{
				if (theSpeed < (oldSpeed - 0.01f))
					iceAnimate = true;
				else
					iceAnimate = false;

				oldSpeed = theSpeed;
			}

			// Standing still on the ground for more than 2 s switches from idle frame 0 to frame
			// 1. Any motion or pushing restarts the timer. The texture is only written when it
			// differs from the current one.
			if (theSpeed == 0 && isPushing == false)
			{
				idleCounter += UnityEngine.Time.deltaTime;
				if (checkGrounded && idleCounter < 2.0f && this.GetComponent<UnityEngine.Renderer>().material.mainTexture != curIdle[0])
					this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curIdle[0];
				if (checkGrounded && idleCounter > 2.0f && this.GetComponent<UnityEngine.Renderer>().material.mainTexture != curIdle[1])
					this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curIdle[1];
			}
			else
				idleCounter = 0;

			// Ground or ramp contact zeroes the air clocks, so the next jump starts again from
			// curJump[0].
			if (checkGrounded || onRamp)
			{
				jumpCounter = 0;
				fallCounter = 0;
				iJump = 0;

				// The run clock advances by speed times a stage factor, 4 for stage 0 and 1.5 for
				// the other stages. Example: speed 6 at stage 0 over 0.1 s adds 2.4 to counter.
				if (theSpeed > (speed - 0.5f))
				{
					if (deerType != 0)
						counter += UnityEngine.Time.deltaTime * theSpeed * 1.5f;
					else
						counter += UnityEngine.Time.deltaTime * theSpeed * 4;

					// Frame i is shown once counter passes i, then i moves on by one. At most one
					// frame therefore advances per Update, however far the clock has moved.
					if (counter < curRun.Length && counter > i && this.GetComponent<UnityEngine.Renderer>().material.mainTexture != curRun[i])
					{
						this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curRun[i];
						i++;
					}

					// After the last frame, the clock and the index restart together so the cycle
					// loops.
					if (counter > curRun.Length)
					{
						counter = 0;
						i = 0;
					}
				}

				// Walk uses a fixed factor of 3 at every stage and is skipped while pushing.
				// Because the gaits share counter and i, changing gait continues from the current
				// index.
				if (theSpeed > 0 && theSpeed < (speed - 0.5f) && isPushing == false)
				{
					counter += UnityEngine.Time.deltaTime * theSpeed * 3;

					if (counter < curWalk.Length && counter > i && this.GetComponent<UnityEngine.Renderer>().material.mainTexture != curWalk[i])
					{
						this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curWalk[i];
						i++;
					}

					if (counter > curWalk.Length)
					{
						counter = 0;
						i = 0;
					}
				}

				// Push plays at factor 6 whenever the deer moves inside a pushable trigger,
				// whatever its speed relative to the run threshold.
				if (theSpeed > 0 && isPushing == true)
				{
					counter += UnityEngine.Time.deltaTime * theSpeed * 6;

					if (counter < curPush.Length && counter > i && this.GetComponent<UnityEngine.Renderer>().material.mainTexture != curPush[i])
					{
						this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curPush[i];
						i++;
					}

					if (counter > curPush.Length)
					{
						counter = 0;
						i = 0;
					}
				}

				if (iceAnimate == true)
					this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curIdle[0];
			}
		}

		// In water the particles play while speed is over 0.25. The splash sound repeats at most
		// once per 0.5 s of accumulated time in the water.
		if (canSplash == true)
		{
			splashCounter += UnityEngine.Time.deltaTime;
			if (theSpeed > 0.25f)
			{
				this.waterSplash.GetComponent<UnityEngine.ParticleSystem>().Play();
				if (splashCounter > 0.5f)
				{
					doSplashSound();
					splashCounter = 0;
				}
			}
			else
				this.waterSplash.GetComponent<UnityEngine.ParticleSystem>().Stop();
		}
		else
			this.waterSplash.GetComponent<UnityEngine.ParticleSystem>().Stop();

		// Sand adds to the same splashCounter but plays no sound and never resets it. Only the
		// particles follow speed.
		if (canSandSplash == true)
		{
			splashCounter += UnityEngine.Time.deltaTime;
			if (theSpeed > 0.25f)
			{
				sandSplash.GetComponent<UnityEngine.ParticleSystem>().Play();
			}
			else
				sandSplash.GetComponent<UnityEngine.ParticleSystem>().Stop();
		}
		else
			sandSplash.GetComponent<UnityEngine.ParticleSystem>().Stop();

		// razorHoof and networkRazor keep usedRazor set for 0.7 s. The first grounded frame inside
		// that window spawns the impact effect half a unit below and shakes the camera, and
		// clearing the flag here keeps it to one impact.
		if (checkGrounded == true && usedRazor == true)
		{
			UnityEngine.Object.Instantiate(razorParticle, this.transform.position - new UnityEngine.Vector3(0, 0.5f, 0), UnityEngine.Quaternion.Euler(0, 0, 0));
			cam.SendMessage("startShaking", 0.25f, UnityEngine.SendMessageOptions.DontRequireReceiver);
			usedRazor = false;
		}

		karmaCounter += UnityEngine.Time.deltaTime;

		if (karmaCounter > 1.0f)
		{
			karmaCounter = 0;
			checkKarmaState();
		}
	}

	/// <summary>
	/// Tints the sprite by the difference between the slot's dark and light karma. If dark leads,
	/// green and blue drop equally and the halo is hidden. Otherwise green and blue go back to 1,
	/// and the halo fades in once light leads by more than 25.
	/// </summary>
	public virtual void checkKarmaState()
	{
		float darkKarma = UnityEngine.PlayerPrefs.GetFloat("darkKarma" + saveNum);
		float lightKarma = UnityEngine.PlayerPrefs.GetFloat("lightKarma" + saveNum);
		float dif = darkKarma - lightKarma;

		if (dif > 0)
		{
			// r is how far green and blue drop: 0.75 per 100 points of lead. Example: dark 60 and
			// light 20 give dif 40, r 0.3, and green and blue of 0.7. A lead above about 133 takes
			// them below 0.
			float r = dif / 100 * 0.75f;
			float g = 1 - r;

			// Color is a struct, so each channel is read, changed and written back through the
			// material.
			UnityEngine.Color color = this.GetComponent<UnityEngine.Renderer>().material.color;
			color.g = g;
			this.GetComponent<UnityEngine.Renderer>().material.color = color;
			float b = 1 - r;
			color = this.GetComponent<UnityEngine.Renderer>().material.color;
			color.b = b;
			this.GetComponent<UnityEngine.Renderer>().material.color = color;
			UnityEngine.Color haloColor = this.halo.GetComponent<UnityEngine.Renderer>().material.color;
			haloColor.a = 0;
			this.halo.GetComponent<UnityEngine.Renderer>().material.color = haloColor;
		}
		else
		{
			UnityEngine.Color color = this.GetComponent<UnityEngine.Renderer>().material.color;
			color.g = 1;
			this.GetComponent<UnityEngine.Renderer>().material.color = color;
			color = this.GetComponent<UnityEngine.Renderer>().material.color;
			color.b = 1;
			this.GetComponent<UnityEngine.Renderer>().material.color = color;

			// Example: light 80 and dark 30 give dif -50 and halo alpha (50 - 25) / 100 = 0.25.
			// Alpha reaches 1 at a lead of 125 and is not clamped here.
			if (dif < -25)
			{
				dif = -dif;
				float haloAlpha = (dif - 25) / 100;
				UnityEngine.Color haloColor = this.halo.GetComponent<UnityEngine.Renderer>().material.color;
				haloColor.a = haloAlpha;
				this.halo.GetComponent<UnityEngine.Renderer>().material.color = haloColor;
			}
			else
			{
				UnityEngine.Color haloColor = this.halo.GetComponent<UnityEngine.Renderer>().material.color;
				haloColor.a = 0;
				this.halo.GetComponent<UnityEngine.Renderer>().material.color = haloColor;
			}
		}
	}

	// general attacking animations

	public virtual IEnumerator dashed()
	{
		// Offline, shows misc frame 7 for 0.2 s while isAttacking holds Update off. Networked,
		// every peer runs networkDash through a buffered RPC, which is also replayed to peers that
		// connect later.
		if (UnityEngine.Network.isServer == false && UnityEngine.Network.isClient == false)
		{
			isAttacking = true;
			this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curMisc[7];
			yield return new UnityEngine.WaitForSeconds(0.2f);
			isAttacking = false;
		}

		else
			this.GetComponent<UnityEngine.NetworkView>().RPC("networkDash", UnityEngine.RPCMode.AllBuffered);
	}

	/// <summary>
	/// Same frame and timing as dashed, sent through the same networkDash RPC.
	/// </summary>
	public virtual IEnumerator smallAttack()
	{
		if (UnityEngine.Network.isServer == false && UnityEngine.Network.isClient == false)
		{
			isAttacking = true;
			this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curMisc[7];
			yield return new UnityEngine.WaitForSeconds(0.2f);
			isAttacking = false;
		}

		else
			this.GetComponent<UnityEngine.NetworkView>().RPC("networkDash", UnityEngine.RPCMode.AllBuffered);
	}

	/// <summary>
	/// RPC body shared by dashed and smallAttack. It runs on every peer, including the one that
	/// sent it.
	/// </summary>
	[UnityEngine.RPC]
	public virtual IEnumerator networkDash()
	{
		isAttacking = true;
		this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curMisc[7];
		yield return new UnityEngine.WaitForSeconds(0.2f);
		isAttacking = false;
	}
	// special attacking - cooler mainly

	public virtual IEnumerator razorHoof()
	{
		// usedRazor is set before the 0.2 s attack frame and kept for another 0.5 s. That gives
		// Update a window to fire the landing impact when the deer touches ground.
		if (UnityEngine.Network.isServer == false && UnityEngine.Network.isClient == false)
		{
			usedRazor = true;
			isAttacking = true;
			this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curMisc[6];

			yield return new UnityEngine.WaitForSeconds(0.2f);

			isAttacking = false;

			yield return new UnityEngine.WaitForSeconds(0.5f);

			usedRazor = false;
		}

		else
			this.GetComponent<UnityEngine.NetworkView>().RPC("networkRazor", UnityEngine.RPCMode.AllBuffered);
	}

	/// <summary>
	/// Peer-side copy of razorHoof's offline branch, so each peer plays the impact from its own
	/// grounding state.
	/// </summary>
	[UnityEngine.RPC]
	public virtual IEnumerator networkRazor()
	{
		usedRazor = true;
		isAttacking = true;
		this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curMisc[6];

		yield return new UnityEngine.WaitForSeconds(0.2f);

		isAttacking = false;

		yield return new UnityEngine.WaitForSeconds(0.5f);

		usedRazor = false;
	}
	// death

	public virtual IEnumerator died()
	{
		// The isDead guard makes repeat calls do nothing. Misc frames 0 to 3 play 0.1 s apart and
		// the last one stays; isDead is never cleared here, so Update stays off.
		if (UnityEngine.Network.isServer == false && UnityEngine.Network.isClient == false)
		{
			if (isDead == false)
			{
				isDead = true;
				this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curMisc[0];
				yield return new UnityEngine.WaitForSeconds(0.1f);
				this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curMisc[1];
				yield return new UnityEngine.WaitForSeconds(0.1f);
				this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curMisc[2];
				yield return new UnityEngine.WaitForSeconds(0.1f);
				this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curMisc[3];
			}
		}

		else
			this.GetComponent<UnityEngine.NetworkView>().RPC("networkDied", UnityEngine.RPCMode.AllBuffered);
	}

	/// <summary>
	/// Same guard and sequence as died's offline branch, run on each peer through a buffered RPC.
	/// </summary>
	[UnityEngine.RPC]
	public virtual IEnumerator networkDied()
	{
		if (isDead == false)
		{
			isDead = true;
			this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curMisc[0];
			yield return new UnityEngine.WaitForSeconds(0.1f);
			this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curMisc[1];
			yield return new UnityEngine.WaitForSeconds(0.1f);
			this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curMisc[2];
			yield return new UnityEngine.WaitForSeconds(0.1f);
			this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curMisc[3];
		}
	}

	public virtual IEnumerator fakeDeath()
	{
		// Plays the death frames, holds frame 3 for 2.5 s, plays the frames back to 0 and clears
		// isDead. Unlike died, it does not check isDead first.
		if (UnityEngine.Network.isServer == false && UnityEngine.Network.isClient == false)
		{
			isDead = true;

			this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curMisc[0];
			yield return new UnityEngine.WaitForSeconds(0.1f);
			this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curMisc[1];
			yield return new UnityEngine.WaitForSeconds(0.1f);
			this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curMisc[2];
			yield return new UnityEngine.WaitForSeconds(0.1f);
			this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curMisc[3];
			yield return new UnityEngine.WaitForSeconds(2.5f);
			this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curMisc[2];
			yield return new UnityEngine.WaitForSeconds(0.1f);
			this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curMisc[1];
			yield return new UnityEngine.WaitForSeconds(0.1f);
			this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curMisc[0];

			isDead = false;
		}

		else
			this.GetComponent<UnityEngine.NetworkView>().RPC("networkFakeDeath", UnityEngine.RPCMode.AllBuffered);
	}

	/// <summary>
	/// Peer-side copy of fakeDeath's sequence, which lasts 3 s in total: 0.3 s down, 2.5 s held and
	/// 0.2 s back.
	/// </summary>
	[UnityEngine.RPC]
	public virtual IEnumerator networkFakeDeath()
	{
		isDead = true;

		this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curMisc[0];
		yield return new UnityEngine.WaitForSeconds(0.1f);
		this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curMisc[1];
		yield return new UnityEngine.WaitForSeconds(0.1f);
		this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curMisc[2];
		yield return new UnityEngine.WaitForSeconds(0.1f);
		this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curMisc[3];
		yield return new UnityEngine.WaitForSeconds(2.5f);
		this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curMisc[2];
		yield return new UnityEngine.WaitForSeconds(0.1f);
		this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curMisc[1];
		yield return new UnityEngine.WaitForSeconds(0.1f);
		this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curMisc[0];

		isDead = false;
	}
	// eating hearts

	public virtual IEnumerator eatAnimation()
	{
		// Acts only when grounded: it clears canAnimate, shows misc frame 6 for 0.3 s, then hands
		// back to Update. Airborne offline calls do nothing.
		if (UnityEngine.Network.isServer == false && UnityEngine.Network.isClient == false)
		{
			if (checkGrounded == true)
			{
				canAnimate = false;
				this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curMisc[6];
				yield return new UnityEngine.WaitForSeconds(0.3f);
				canAnimate = true;
			}
		}

		else
			this.GetComponent<UnityEngine.NetworkView>().RPC("networkEat", UnityEngine.RPCMode.AllBuffered);
	}

	[UnityEngine.RPC]
	public virtual IEnumerator networkEat()
	{
		// Each peer tests its own checkGrounded, which for remote copies comes from syncScript.
		// Peers can therefore differ on whether the frame plays.
		if (checkGrounded == true)
		{
			canAnimate = false;
			this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curMisc[6];
			yield return new UnityEngine.WaitForSeconds(0.3f);
			canAnimate = true;
		}
	}
	// ramp movement
	public virtual void OnTriggerStay(UnityEngine.Collider other)
	{
		// Inside a ramp trigger the sprite is tilted to -10° about z, and OnTriggerExit restores
		// 0. Grounding is needed to set the tilt but not to keep it.
		if (other.tag == "Ramp" && checkGrounded == true)
		{

			onRamp = true;
			UnityEngine.Vector3 angles = this.transform.eulerAngles;
			angles.z = -10;
			this.transform.eulerAngles = angles;
		}
	}

	public virtual void OnTriggerEnter(UnityEngine.Collider other)
	{
		// Layer 4 is Unity's built-in Water layer. Entering it emits a 100-particle burst, plays a
		// sound and enables the per-frame splash in Update.
		if (other.gameObject.layer == 4)
		{
			canSplash = true;

			this.waterSplash.GetComponent<UnityEngine.ParticleSystem>().Emit(100);

			doSplashSound();
		}

		// Layer 14 gets the same handling with the sand particles and sound.
		if (other.gameObject.layer == 14)
		{
			canSandSplash = true;

			sandSplash.GetComponent<UnityEngine.ParticleSystem>().Emit(100);

			doSandSound();
		}

		// Push and ice state come from the tag "pushabletrigger" and the object name "ice". Both
		// flags are plain booleans, so leaving any matching trigger clears them.
		if (other.tag == "pushabletrigger")
			isPushing = true;

		if (other.name == "ice")
			onIce = true;
	}

	public virtual void OnTriggerExit(UnityEngine.Collider other)
	{
		if (other.gameObject.layer == 4)
		{
			// The exit burst is emitted from local y -1, then the emitter is placed at -0.6 for
			// later emission.
			UnityEngine.Vector3 splashPos = this.waterSplash.transform.localPosition;
			splashPos.y = -1;
			this.waterSplash.transform.localPosition = splashPos;
			this.waterSplash.GetComponent<UnityEngine.ParticleSystem>().Emit(100);

			splashPos = this.waterSplash.transform.localPosition;
			splashPos.y = -0.6f;
			this.waterSplash.transform.localPosition = splashPos;

			doSplashSound();

			canSplash = false;
		}

		if (other.gameObject.layer == 14)
		{
			UnityEngine.Vector3 sandPos = sandSplash.transform.localPosition;
			sandPos.y = -1;
			sandSplash.transform.localPosition = sandPos;
			sandSplash.GetComponent<UnityEngine.ParticleSystem>().Emit(100);

			sandPos = sandSplash.transform.localPosition;
			sandPos.y = -0.6f;
			sandSplash.transform.localPosition = sandPos;

			doSandSound();

			canSandSplash = false;
		}

		if (other.tag == "Ramp")
		{
			onRamp = false;
			UnityEngine.Vector3 angles = this.transform.eulerAngles;
			angles.z = 0;
			this.transform.eulerAngles = angles;
		}

		if (other.tag == "pushabletrigger")
			isPushing = false;

		// Leaving ice also clears iceAnimate, so the forced idle frame stops.
		if (other.name == "ice")
		{
			onIce = false;
			iceAnimate = false;
		}

	}

	/// <summary>
	/// Offline, points cur* at deerType's sets. With doRay it also starts the grow effect and
	/// flickers only the idle set between the previous and new stage 30 times at 0.015 s per half,
	/// about 0.9 s; the other sets switch at once. Networked, only the owner acts, sending its
	/// saved stage to every peer through networkSwitch.
	/// </summary>
	public virtual IEnumerator animationSwitch(bool doRay)
	{
		if (UnityEngine.Network.isServer == false && UnityEngine.Network.isClient == false)
		{
			UnityEngine.Texture[] oldIdle = null;
			UnityEngine.Texture[] oldWalk = null;
			UnityEngine.Texture[] oldPush = null;
			UnityEngine.Texture[] oldRun = null;
			UnityEngine.Texture[] oldJump = null;
			UnityEngine.Texture[] oldMisc = null;
			UnityEngine.Texture[] newIdle = null;
			UnityEngine.Texture[] newWalk = null;
			UnityEngine.Texture[] newPush = null;
			UnityEngine.Texture[] newRun = null;
			UnityEngine.Texture[] newJump = null;
			UnityEngine.Texture[] newMisc = null;

			if (doRay == true)
				StartCoroutine(spawnRay());


			// Each stage case also names the previous stage's sets as old. Stage 0 leaves them
			// null, and the flicker condition excludes stage 0. A deerType outside 0–5 leaves cur*
			// unchanged.
			if (deerType == 0)
			{
				curIdle = youngIdle;
				curWalk = youngWalk;
				curPush = youngPush;
				curRun = youngRun;
				curJump = youngJump;
				curMisc = youngMisc;
			}

			if (deerType == 1)
			{
				curIdle = teenIdle;
				curWalk = teenWalk;
				curPush = teenPush;
				curRun = teenRun;
				curJump = teenJump;
				curMisc = teenMisc;

				oldIdle = youngIdle;
				oldWalk = youngWalk;
				oldPush = youngPush;
				oldRun = youngRun;
				oldJump = youngJump;
				oldMisc = youngMisc;
			}

			if (deerType == 2)
			{
				curIdle = teen1Idle;
				curWalk = teen1Walk;
				curPush = teen1Push;
				curRun = teen1Run;
				curJump = teen1Jump;
				curMisc = teen1Misc;

				oldIdle = teenIdle;
				oldWalk = teenWalk;
				oldPush = teenPush;
				oldRun = teenRun;
				oldJump = teenJump;
				oldMisc = teenMisc;
			}

			if (deerType == 3)
			{
				curIdle = teen2Idle;
				curWalk = teen2Walk;
				curPush = teen2Push;
				curRun = teen2Run;
				curJump = teen2Jump;
				curMisc = teen2Misc;

				oldIdle = teen1Idle;
				oldWalk = teen1Walk;
				oldPush = teen1Push;
				oldRun = teen1Run;
				oldJump = teen1Jump;
				oldMisc = teen1Misc;
			}

			if (deerType == 4)
			{
				curIdle = adultIdle;
				curWalk = adultWalk;
				curPush = adultPush;
				curRun = adultRun;
				curJump = adultJump;
				curMisc = adultMisc;

				oldIdle = teen2Idle;
				oldWalk = teen2Walk;
				oldPush = teen2Push;
				oldRun = teen2Run;
				oldJump = teen2Jump;
				oldMisc = teen2Misc;
			}

			if (deerType == 5)
			{
				curIdle = elderIdle;
				curWalk = elderWalk;
				curPush = elderPush;
				curRun = elderRun;
				curJump = elderJump;
				curMisc = elderMisc;

				oldIdle = adultIdle;
				oldWalk = adultWalk;
				oldPush = adultPush;
				oldRun = adultRun;
				oldJump = adultJump;
				oldMisc = adultMisc;
			}

			// The chosen sets are captured here because the flicker loop overwrites curIdle.
			newIdle = curIdle;
			newWalk = curWalk;
			newPush = curPush;
			newRun = curRun;
			newJump = curJump;
			newMisc = curMisc;

			if (doRay == true && deerType != 0)
			{
				for (int i = 0; i < 30; i++)
				{
					curIdle = newIdle;
					yield return new UnityEngine.WaitForSeconds(0.015f);
					curIdle = oldIdle;
					yield return new UnityEngine.WaitForSeconds(0.015f);
				}
			}

			// Reapplied after the flicker so every set ends on the new stage, whichever side the
			// loop last left curIdle on.
			curIdle = newIdle;
			curWalk = newWalk;
			curPush = newPush;
			curRun = newRun;
			curJump = newJump;
			curMisc = newMisc;
		}

		else if (this.GetComponent<UnityEngine.NetworkView>().isMine)
		{
			// Rereads the stage from PlayerPrefs instead of deerType, so the value sent is the one
			// growUp or growElder just saved.
			int latestType = UnityEngine.PlayerPrefs.GetInt("deerType" + saveNum);
			this.GetComponent<UnityEngine.NetworkView>().RPC("networkSwitch", UnityEngine.RPCMode.AllBuffered, latestType, doRay);
		}
	}

	/// <summary>
	/// Peer-side version of animationSwitch's offline branch with the stage passed in. Each peer
	/// also stores the stage in its own deerType.
	/// </summary>
	[UnityEngine.RPC]
	public virtual IEnumerator networkSwitch(int type, bool doRay)
	{
		deerType = type;

		UnityEngine.Texture[] oldIdle = null;
		UnityEngine.Texture[] oldWalk = null;
		UnityEngine.Texture[] oldPush = null;
		UnityEngine.Texture[] oldRun = null;
		UnityEngine.Texture[] oldJump = null;
		UnityEngine.Texture[] oldMisc = null;
		UnityEngine.Texture[] newIdle = null;
		UnityEngine.Texture[] newWalk = null;
		UnityEngine.Texture[] newPush = null;
		UnityEngine.Texture[] newRun = null;
		UnityEngine.Texture[] newJump = null;
		UnityEngine.Texture[] newMisc = null;

		if (doRay == true)
			StartCoroutine(spawnRay());


		if (deerType == 0)
		{
			curIdle = youngIdle;
			curWalk = youngWalk;
			curPush = youngPush;
			curRun = youngRun;
			curJump = youngJump;
			curMisc = youngMisc;
		}

		if (deerType == 1)
		{
			curIdle = teenIdle;
			curWalk = teenWalk;
			curPush = teenPush;
			curRun = teenRun;
			curJump = teenJump;
			curMisc = teenMisc;
			oldIdle = youngIdle;
			oldWalk = youngWalk;
			oldPush = youngPush;
			oldRun = youngRun;
			oldJump = youngJump;
			oldMisc = youngMisc;
		}

		if (deerType == 2)
		{
			curIdle = teen1Idle;
			curWalk = teen1Walk;
			curPush = teen1Push;
			curRun = teen1Run;
			curJump = teen1Jump;
			curMisc = teen1Misc;
			oldIdle = teenIdle;
			oldWalk = teenWalk;
			oldPush = teenPush;
			oldRun = teenRun;
			oldJump = teenJump;
			oldMisc = teenMisc;
		}

		if (deerType == 3)
		{
			curIdle = teen2Idle;
			curWalk = teen2Walk;
			curPush = teen2Push;
			curRun = teen2Run;
			curJump = teen2Jump;
			curMisc = teen2Misc;
			oldIdle = teen1Idle;
			oldWalk = teen1Walk;
			oldPush = teen1Push;
			oldRun = teen1Run;
			oldJump = teen1Jump;
			oldMisc = teen1Misc;
		}

		if (deerType == 4)
		{
			curIdle = adultIdle;
			curWalk = adultWalk;
			curPush = adultPush;
			curRun = adultRun;
			curJump = adultJump;
			curMisc = adultMisc;
			oldIdle = teen2Idle;
			oldWalk = teen2Walk;
			oldPush = teen2Push;
			oldRun = teen2Run;
			oldJump = teen2Jump;
			oldMisc = teen2Misc;
		}

		if (deerType == 5)
		{
			curIdle = elderIdle;
			curWalk = elderWalk;
			curPush = elderPush;
			curRun = elderRun;
			curJump = elderJump;
			curMisc = elderMisc;
			oldIdle = adultIdle;
			oldWalk = adultWalk;
			oldPush = adultPush;
			oldRun = adultRun;
			oldJump = adultJump;
			oldMisc = adultMisc;
		}

		newIdle = curIdle;
		newWalk = curWalk;
		newPush = curPush;
		newRun = curRun;
		newJump = curJump;
		newMisc = curMisc;

		if (doRay == true && deerType != 0)
		{
			for (int j = 0; j < 30; j++)
			{
				curIdle = newIdle;
				yield return new UnityEngine.WaitForSeconds(0.015f);
				curIdle = oldIdle;
				yield return new UnityEngine.WaitForSeconds(0.015f);
			}
		}

		curIdle = newIdle;
		curWalk = newWalk;
		curPush = newPush;
		curRun = newRun;
		curJump = newJump;
		curMisc = newMisc;
	}

	/// <summary>
	/// Spawns three grow particles at the deer, 0.33 s apart, each rotated -90° about x and
	/// parented to the deer so it follows it. Offline this uses Object.Instantiate; networked it
	/// uses Network.Instantiate in group 0, which creates the object on connected peers too.
	/// </summary>
	public virtual IEnumerator spawnRay()
	{
		UnityEngine.GameObject growRay = null;
		UnityEngine.GameObject growRay2 = null;
		UnityEngine.GameObject growRay3 = null;

		if (UnityEngine.Network.isServer == false && UnityEngine.Network.isClient == false)
		{
			growRay = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(growParticle, this.transform.position, UnityEngine.Quaternion.Euler(-90, 0, 0));
			growRay.transform.parent = this.transform;

			yield return new UnityEngine.WaitForSeconds(0.33f);

			growRay2 = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(growParticle, this.transform.position, UnityEngine.Quaternion.Euler(-90, 0, 0));
			growRay2.transform.parent = this.transform;

			yield return new UnityEngine.WaitForSeconds(0.33f);

			growRay3 = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(growParticle, this.transform.position, UnityEngine.Quaternion.Euler(-90, 0, 0));
			growRay3.transform.parent = this.transform;
		}

		else
		{
			growRay = (UnityEngine.GameObject)UnityEngine.Network.Instantiate(growParticle, this.transform.position, UnityEngine.Quaternion.Euler(-90, 0, 0), 0);
			growRay.transform.parent = this.transform;

			yield return new UnityEngine.WaitForSeconds(0.33f);

			growRay2 = (UnityEngine.GameObject)UnityEngine.Network.Instantiate(growParticle, this.transform.position, UnityEngine.Quaternion.Euler(-90, 0, 0), 0);
			growRay2.transform.parent = this.transform;

			yield return new UnityEngine.WaitForSeconds(0.33f);

			growRay3 = (UnityEngine.GameObject)UnityEngine.Network.Instantiate(growParticle, this.transform.position, UnityEngine.Quaternion.Euler(-90, 0, 0), 0);
			growRay3.transform.parent = this.transform;
		}
	}

	/// <summary>
	/// Advances one stage, capped at 5, saves it to the slot and plays the switch with the grow
	/// effect. Reaching stage 4 schedules the adult achievement check. At stage 5 the stage stays
	/// the same but is still saved and the effect still replays. Scale is not changed here.
	/// </summary>
	public virtual void growUp()
	{
		if (deerType < 5)
			deerType = deerType + 1;

		if (deerType == 4)
			StartCoroutine(checkAdultAchieve());

		UnityEngine.PlayerPrefs.SetInt("deerType" + saveNum, deerType);

		StartCoroutine(animationSwitch(true));
	}

	/// <summary>
	/// Jumps straight to stage 5 from any lower stage, without the stage-4 achievement check.
	/// </summary>
	public virtual void growElder()
	{
		if (deerType < 5)
			deerType = 5;

		UnityEngine.PlayerPrefs.SetInt("deerType" + saveNum, deerType);

		StartCoroutine(animationSwitch(true));
	}

	/// <summary>
	/// After 4 s, awards "allGrownUp" once. The PlayerPrefs flag is shared across slots and is set
	/// even if no achievement manager is found, so the message is not sent again.
	/// </summary>
	public virtual IEnumerator checkAdultAchieve()
	{
		yield return new UnityEngine.WaitForSeconds(4);
		int checkNum = UnityEngine.PlayerPrefs.GetInt("allGrownUp");

		if (checkNum == 0)
		{
			UnityEngine.GameObject achObj = UnityEngine.GameObject.Find("achievementManager");

			if (achObj != null)
				achObj.SendMessage("completedAchievement", "allGrownUp");

			UnityEngine.PlayerPrefs.SetInt("allGrownUp", 1);
		}
	}

	/// <summary>
	/// Started only from Start, so it tests the stage as loaded, 6 s after spawn. Reaching stage 5
	/// later in the session through growUp or growElder does not start it.
	/// </summary>
	public virtual IEnumerator checkElderAchieve()
	{
		yield return new UnityEngine.WaitForSeconds(6);
		// Only the offline deer or the locally owned one earns it; a remote copy's stage is
		// another player's.
		bool isLocal = (UnityEngine.Network.isServer == false && UnityEngine.Network.isClient == false) || this.GetComponent<UnityEngine.NetworkView>().isMine;
		if (deerType == 5 && isLocal)
		{
			int checkNum = UnityEngine.PlayerPrefs.GetInt("chooseElder");

			if (checkNum == 0)
			{
				UnityEngine.GameObject achObj = UnityEngine.GameObject.Find("achievementManager");

				if (achObj != null)
					achObj.SendMessage("completedAchievement", "chooseElder");

				UnityEngine.PlayerPrefs.SetInt("chooseElder", 1);
			}
		}
	}

	/// <summary>
	/// Unparented, it lifts the deer 0.25 for stages above 0, sets a fixed uniform size per stage
	/// (2 up to 2.8) and the movableObjects height, then records xScale. Parented, it divides a
	/// separate size table for stages 0–3 by the parent's scale so the world size matches; stages 4
	/// and 5 keep the current scale and derive xScale from it. Example: stage 2 under a parent with
	/// x scale 2 gives local x 1.25 and xScale 2.5.
	/// </summary>
	public virtual void getScale(int type)
	{
		if (this.transform.parent == null)
		{
			// Every stage but 0 is lifted 0.25 world units, once per call.
			if (type != 0)
			{
				UnityEngine.Vector3 pos = this.transform.position;
				pos.y = this.transform.position.y + 0.25f;
				this.transform.position = pos;
			}

			if (type == 0)
			{
				this.transform.localScale = new UnityEngine.Vector3(2, 2, 1);
				UnityEngine.Vector3 movablePos = movableObjects.transform.localPosition;
				movablePos.y = -0.18f;
				movableObjects.transform.localPosition = movablePos;
			}

			if (type == 1)
			{
				this.transform.localScale = new UnityEngine.Vector3(2.2f, 2.2f, 1);
				UnityEngine.Vector3 movablePos = movableObjects.transform.localPosition;
				movablePos.y = 0.05f;
				movableObjects.transform.localPosition = movablePos;
			}

			if (type == 2)
			{
				this.transform.localScale = new UnityEngine.Vector3(2.3f, 2.3f, 1);
				UnityEngine.Vector3 movablePos = movableObjects.transform.localPosition;
				movablePos.y = 0.05f;
				movableObjects.transform.localPosition = movablePos;
			}

			if (type == 3)
			{
				this.transform.localScale = new UnityEngine.Vector3(2.45f, 2.45f, 1);
				UnityEngine.Vector3 movablePos = movableObjects.transform.localPosition;
				movablePos.y = 0.05f;
				movableObjects.transform.localPosition = movablePos;
			}

			if (type == 4)
			{
				this.transform.localScale = new UnityEngine.Vector3(2.6f, 2.6f, 1);
				UnityEngine.Vector3 movablePos = movableObjects.transform.localPosition;
				movablePos.y = 0.17f;
				movableObjects.transform.localPosition = movablePos;
			}

			if (type == 5)
				this.transform.localScale = new UnityEngine.Vector3(2.8f, 2.8f, 1);

			// Read back after setting, so xScale is the positive size that Update signs by
			// direction.
			xScale = this.transform.localScale.x;
		}

		else
		{
			if (type != 0)
			{
				UnityEngine.Vector3 pos = this.transform.position;
				pos.y = this.transform.position.y + 0.25f;
				this.transform.position = pos;
			}

			if (type == 0)
				this.transform.localScale = new UnityEngine.Vector3(2 / this.transform.parent.transform.localScale.x, 2 / this.transform.parent.transform.localScale.y, 1 / this.transform.parent.transform.localScale.z);

			if (type == 1)
				this.transform.localScale = new UnityEngine.Vector3(2.33f / this.transform.parent.transform.localScale.x, 2.33f / this.transform.parent.transform.localScale.y, 1 / this.transform.parent.transform.localScale.z);

			if (type == 2)
				this.transform.localScale = new UnityEngine.Vector3(2.5f / this.transform.parent.transform.localScale.x, 2.5f / this.transform.parent.transform.localScale.y, 1 / this.transform.parent.transform.localScale.z);

			if (type == 3)
				this.transform.localScale = new UnityEngine.Vector3(2.8f / this.transform.parent.transform.localScale.x, 2.8f / this.transform.parent.transform.localScale.y, 1 / this.transform.parent.transform.localScale.z);

			// World x size is the local scale times the parent's x scale. Example: stage 1 under a
			// parent scaled 0.5 gives local 4.66 and xScale 2.33.
			xScale = this.transform.localScale.x * this.transform.parent.transform.localScale.x;
		}
	}

	public virtual void doSplashSound()
	{
		// PlayOneShot layers the clip over anything already playing on this AudioSource.
		this.GetComponent<UnityEngine.AudioSource>().PlayOneShot(waterSound);
	}

	public virtual void doSandSound()
	{
		this.GetComponent<UnityEngine.AudioSource>().PlayOneShot(sandSound);
	}

	/// <summary>
	/// Swaps the tag to "invisible" and the whole material to moonMat. Update's texture writes and
	/// the karma tint then apply to the swapped material until removeMoonflower restores normalMat
	/// and the "Player" tag.
	/// </summary>
	public virtual void usedMoonflower()
	{
		this.transform.tag = "invisible";
		this.GetComponent<UnityEngine.Renderer>().material = moonMat;
	}

	public virtual void removeMoonflower()
	{
		this.transform.tag = "Player";
		this.GetComponent<UnityEngine.Renderer>().material = normalMat;
	}

	/// <summary>
	/// Restarts the air clocks so the next rising phase begins at curJump[0], as Update does on
	/// landing.
	/// </summary>
	public virtual void resetJump()
	{
		jumpCounter = 0;
		fallCounter = 0;
		iJump = 0;
	}

	/// <summary>
	/// Spawns the polymorph effect and points every cur* set at toadTextures for 10 s. It then
	/// spawns the effect again and restores the stage's sets through animationSwitch without the
	/// grow effect. It sends no RPC of its own.
	/// </summary>
	public virtual IEnumerator useToadTextures()
	{
		UnityEngine.Object.Instantiate(polymorphParticle, this.transform.position, UnityEngine.Quaternion.Euler(0, 0, 0));

		curIdle = toadTextures;
		curWalk = toadTextures;
		curPush = toadTextures;
		curRun = toadTextures;
		curJump = toadTextures;
		curMisc = toadTextures;

		// Restarts the looping gaits from the first frame of the new set.
		i = 0;
		counter = 0;

		yield return new UnityEngine.WaitForSeconds(10);

		UnityEngine.Object.Instantiate(polymorphParticle, this.transform.position, UnityEngine.Quaternion.Euler(0, 0, 0));

		StartCoroutine(animationSwitch(false));

		i = 0;
		counter = 0;
	}
}
