/*
 * Lets the player drag this object horizontally between two limits. A left press while the cursor
 * is over it starts the drag, and a release anywhere ends it.
 */
using System;

[Serializable]
public class volumeMouse : UnityEngine.MonoBehaviour
{

	public virtual void  OnMouseEnter (){
		over  =  true;
	}
	
	public virtual void  OnMouseExit (){
		over  =  false;
	}
	
	private bool over = false;
	private bool draggingVolume = false;
	
	public virtual void  Update (){
		if (UnityEngine.Input.GetMouseButtonDown(0) && over){
			draggingVolume  =  true;
		}
		if (UnityEngine.Input.GetMouseButtonUp(0)){
			draggingVolume = false;
		}
		
		
		if (draggingVolume){
		
			// x becomes the cursor's fraction of screen width, clamped to 0.3875–0.6125. For
			// example, on an 800-pixel screen, cursor x 200 gives 0.25, which is raised to 0.3875.
			var newX  =  UnityEngine.Input.mousePosition.x / UnityEngine.Screen.width;
			
			var pos  =  transform.position;
			pos.x = newX;
			transform.position = pos;
				
			if (UnityEngine.Input.mousePosition.x / UnityEngine.Screen.width < 0.3875f){
				newX = 0.3875f;
				var pos2  =  transform.position;
				pos2.x = newX;
				transform.position = pos2;
			}
			
			
			if (UnityEngine.Input.mousePosition.x / UnityEngine.Screen.width > 0.6125f){
				newX = 0.6125f;
				var pos2  =  transform.position;
				pos2.x = newX;
				transform.position = pos2;
			}
		
		}
	}
}
