/*
 * When an object tagged Player or invisible enters, sends tutorialType and delay as setTutorial's
 * Vector2 to tutorialBox, then destroys itself. It stays in place if tutorialBox isn't found.
 */
using System;

[Serializable]
public class tutorialTrigger : UnityEngine.MonoBehaviour
{

	public int tutorialType;
	public float delay;
	
	public virtual void  Start (){
	}
	
	public virtual void  OnTriggerEnter ( UnityEngine.Collider other  ){
		if (other.tag == "Player" || other.tag == "invisible"){
			var tutorialBox  =  UnityEngine.GameObject.Find("tutorialBox");
			
			if (tutorialBox != null){
				tutorialBox.SendMessage("setTutorial",new UnityEngine.Vector2(tutorialType,delay),UnityEngine.SendMessageOptions.DontRequireReceiver);
				UnityEngine.Object.Destroy(gameObject);
			}
		}
	}
}
