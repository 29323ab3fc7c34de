/*
 * Shows timed two-line tutorial hints over a GUITexture backdrop, fading them in and out. A hint
 * arrives through setTutorial as a Vector2 whose x picks the hint and whose y is an optional
 * delay. It fills the two GUIText lines, choosing controller or touch wording from a joystick flag
 * that is polled every two seconds, and then sets fadeIn. Update raises the alpha until the
 * backdrop reaches 0.5, setFadeOut holds the hint for five seconds, and Update then lowers the
 * alpha to zero, which frees canFade for the next hint. Some hints queue a follow-up six seconds
 * later, and forceOff clears everything at once.
 */
using System;
using System.Collections;

[Serializable]
public class tutorialManager : UnityEngine.MonoBehaviour
{

	public UnityEngine.GUIText line1;
	public UnityEngine.GUIText line2;

	/// <summary>
	/// fadeIn and fadeOut are the two phases Update animates. canFade is false from the moment a
	/// hint is accepted until its fade-out ends, so it works as a busy flag that makes setTutorial
	/// drop overlapping hints.
	/// </summary>
	private bool fadeIn  =  false;
	private bool fadeOut  =  false;
	private bool canFade  =  true;

	/// <summary>
	/// Written by CheckForControllers and read when a hint is built, to pick controller wording
	/// over touch wording.
	/// </summary>
	private bool connected = false;

	public virtual void  Start (){
		StartCoroutine_Auto(CheckForControllers());
		
		// GetInt returns 0 for a missing key, so tutorials show unless "tutorialSet" is 1. An
		// inactive object is not returned by GameObject.Find, so triggers then find no
		// tutorialBox.
		int tutSet  =  UnityEngine.PlayerPrefs.GetInt("tutorialSet");
		if (tutSet == 1){
			gameObject.SetActive(false);
		}
	}
	
	public virtual IEnumerator CheckForControllers (){
		// Runs for the object's lifetime. Plugging in or removing a pad changes the wording from
		// the next hint onward, within about two seconds.
		while (true){
			string[] controllers  =  UnityEngine.Input.GetJoystickNames();
			// An unplugged controller leaves an empty name in the list.
			if (Array.Exists(controllers, name => name != string.Empty)){
				connected = true;
			}else{
				connected = false;
			}
			yield return new UnityEngine.WaitForSeconds(2);
		}
	}

	public virtual void Update () {

		if (fadeIn){
			// The backdrop rises at 1.5 per second and the text at 3, so the text reaches full
			// opacity as the backdrop reaches 0.5. For example, at 60 fps each frame adds 0.025
			// and 0.05, and after about 0.33 s the alphas are 0.5 and 1.0.
			float clr  =  (GetComponent<UnityEngine.GUITexture>().color.a + UnityEngine.Time.deltaTime * 1.5f);
			UnityEngine.Color newColor  =  GetComponent<UnityEngine.GUITexture>().color;
			newColor.a = clr;
			GetComponent<UnityEngine.GUITexture>().color = newColor;
			
			float clr2  =  (line1.color.a + UnityEngine.Time.deltaTime * 3);
			UnityEngine.Color newColor2  =  line1.color;
			newColor2.a = clr2;
			line1.color = newColor2;
			
			// line2 copies line1's alpha, so the two lines always fade together.
			float newAlpha  =  line1.color.a;
			UnityEngine.Color newColor3  =  line2.color;
			newColor3.a = newAlpha;
			line2.color = newColor3;
			
			// The switch to fade-out is deferred through setFadeOut, which keeps the hint on
			// screen at peak opacity.
			if (GetComponent<UnityEngine.GUITexture>().color.a >= 0.5f){
				fadeIn = false;
				StartCoroutine_Auto(setFadeOut());
			}
		}
		
		if (fadeOut){
			// Both alphas fall at the same rates they rose, so the text, starting at about twice
			// the backdrop's alpha and falling twice as fast, reaches zero with it.
			float clr  =  (GetComponent<UnityEngine.GUITexture>().color.a - UnityEngine.Time.deltaTime * 1.5f);
			UnityEngine.Color newColor  =  GetComponent<UnityEngine.GUITexture>().color;
			newColor.a = clr;
			GetComponent<UnityEngine.GUITexture>().color = newColor;
			
			float clr2  =  (line1.color.a - UnityEngine.Time.deltaTime * 3);
			UnityEngine.Color newColor2  =  line1.color;
			newColor2.a = clr2;
			line1.color = newColor2;
			
			float newAlpha  =  line1.color.a;
			UnityEngine.Color newColor3  =  line2.color;
			newColor3.a = newAlpha;
			line2.color = newColor3;
			
			// canFade reopens only here, once the backdrop is fully transparent.
			if (GetComponent<UnityEngine.GUITexture>().color.a <= 0){
				fadeOut = false;
				canFade = true;
			}
		}
	}
	
	public virtual IEnumerator setTutorial ( UnityEngine.Vector2 type  ){
		// An x of 0 means no hint, and a positive y delays the hint by that many seconds.
		if (canFade && type.x != 0){
			if (type.y != 0){
				yield return new UnityEngine.WaitForSeconds(type.y);
				// A hint that started during the delay drops this one.
				if (!canFade){
					yield break;
				}
			}
			
			canFade = false;
	
			var usingSwipe  =  false;
			var usingButton  =  false;
			
			// Swipe wording applies when "swipeSet" is 0, including when it is unset, but a
			// "buttonSet" of 1 overrides it. If neither holds, hint 2 on touch leaves the lines'
			// previous text in place.
			if (UnityEngine.PlayerPrefs.GetInt("swipeSet") == 0){
				usingSwipe = true;
				usingButton = false;
			}
			if (UnityEngine.PlayerPrefs.GetInt("buttonSet") == 1){
				usingSwipe = false;
				usingButton = true;
			}
	
			if (type.x == 1){
				// Chains: hint 1 queues 5, 5 queues 6, 7 queues 8, 9 queues 10, and 13 queues 14.
				prePrepTutorial(5);
				if (connected){
					line1.text = "Press Y to open inventory";
					line2.text = "and manage items and powers.";
				}else{
					line1.text = "Press stats in the top left";
					line2.text = "corner to open inventory.";
				}
			}
	
			if (type.x == 2){
				if (connected){
					line1.text = "To attack, move toward an";
					line2.text = "enemy and press the X Button.";
				}else{
					if (usingSwipe){
						line1.text = "To attack, swipe left or";
						line2.text = "right in middle of screen.";
					}
					if (usingButton){
						// Asks the on-screen attack button to flash. DontRequireReceiver lets the
						// call pass silently if that object has no doFlash.
						UnityEngine.GameObject.Find("GUI/skill-mobile").SendMessage("doFlash",UnityEngine.SendMessageOptions.DontRequireReceiver);
						line1.text = "To attack, move toward an";
						line2.text = "enemy and press S button.";
					}
				}
			}
	
			if (type.x == 3){
				if (connected){
					line1.text = "Press down on controller to";
				}else{
					line1.text = "Tap middle of screen";
				}
				line2.text = "eat food and replenish hunger.";
			}
	
			if (type.x == 4){
				if (connected){
					line1.text = "Press down on controller to";
				 }else{
					line1.text = "Tap middle of screen";
				}
				line2.text = "interact with others.";
			}
	
			if (type.x == 5){
				prePrepTutorial(6);
				line1.text = "Assign items and powers to 1-6";
				line2.text = "slots in inventory.";
			}
	
			if (type.x == 6){
				if (connected){
					line1.text = "Use bumpers to select items";
				 }else{
					line1.text = "Press 1-6 to select items and";
				}
				
				if (connected){
					line2.text = "and powers. Press B to use.";
				}else{
					UnityEngine.GameObject.Find("GUI/power-mobile").SendMessage("doTextureFlash",UnityEngine.SendMessageOptions.DontRequireReceiver);
					line2.text = "powers. Press button to use.";
				}
			}
	
			if (type.x == 7){
				prePrepTutorial(8);
				line1.text = "You respawn as the baby if you";
				line2.text = "die! Keep them alive!";
			}
			
			if (type.x == 8){
				if (connected){
					line1.text = "Press down with controller next";
					line2.text = "to a baby to make them sit.";
				}else{
					line1.text = "While next to a baby, tap middle";
					line2.text = "of screen to make them sit";
				}
			}
			
			if (type.x == 9){
				prePrepTutorial(10);
				line1.text = "Assign powers to one of the";
				line2.text = "assign slots in inventory.";
			}
	
			if (type.x == 10){
				if (connected){
					line1.text = "Use bumpers to select powers,";
				}else{
					line1.text = "Click gold arrow below, select";
				}
				if (connected){
					line2.text = "then Press B to use.";
				}else{
					line2.text = "slot to choose items/powers.";
				}
			}
	
			if (type.x == 11){
				line1.text = "You found your first relic!";
				line2.text = "These can be placed in altars.";
			}
	
			if (type.x == 12){
				line1.text = "You'll respawn once a player";
				line2.text = "mates with a deer.";
			}
	
			if (type.x == 13){
				prePrepTutorial(14);
				if (connected){
					line1.text = "Use left joystick to move left";
				}else{
					line1.text = "Use left thumb on left side of";
				}
				if (connected){
					line2.text = "and right.";
				}else{
					line2.text = "screen to move left and right.";
				}
			}
	
			if (type.x == 14){
				if (connected){
					line1.text = "Press A to jump.";
				}else{
					line1.text = "Press large button on";
				}
				if (connected){
					line2.text = "";
				}else{
					UnityEngine.GameObject.Find("GUI/jump-mobile").SendMessage("doFlash",UnityEngine.SendMessageOptions.DontRequireReceiver);
					line2.text = "right side to jump.";
				}
			}

			// Fade-in starts for any accepted x, even one outside 1–14.
			fadeIn = true;
	
		}
	}
	
	public virtual IEnumerator setFadeOut (){
		yield return new UnityEngine.WaitForSeconds(5);
		fadeOut  =  true;
	}
	
	/// <summary>
	/// Hides a hint immediately by clearing both phases, zeroing all three alphas and reopening
	/// canFade.
	/// </summary>
	public virtual void forceOff (){
		fadeIn = false;
		fadeOut = false;
		canFade = true;
		UnityEngine.Color newColor = GetComponent<UnityEngine.GUITexture>().color;
		newColor.a = 0;
		GetComponent<UnityEngine.GUITexture>().color = newColor;
			
		UnityEngine.Color newColor2 = line1.color;
		newColor2.a = 0;
		line1.color = newColor2;
			
		UnityEngine.Color newColor3 = line2.color;
		newColor3.a = 0;
		line2.color = newColor3;
	}
	
	public virtual void prePrepTutorial ( int type  ){
		// Returns at once, so the caller goes on filling in the current hint while the follow-up
		// waits.
		StartCoroutine_Auto(prepPostTutorial(type));
	}
	
	public virtual IEnumerator prepPostTutorial ( int type  ){
		// Six seconds exceeds one hint cycle (about 0.33 s in, 5 s hold, 0.33 s out), so the
		// follow-up normally finds canFade true. Its y of 0 adds no further delay.
		yield return new UnityEngine.WaitForSeconds(6);
		StartCoroutine_Auto(setTutorial(new UnityEngine.Vector2(type,0)));
	}
}
