/*
 * Swaps textures to animate a deer sprite and mirrors it toward its horizontal velocity. That
 * velocity comes from the local controller, or from `objectNetUpdate` on copies this peer does not
 * own. Frames advance by a counter: frame i is shown once the counter passes i. Idle cycles are
 * followed by a random 1.5–4 s pause from `resetIdle`.
 */
using UnityEngine;
using System.Collections;

public class deerAnimator : MonoBehaviour
{
    public Texture[] idleTextures;
    public Texture[] walkTextures;
    public float frameRate = 8.0f;
    public bool canWalk = true;
    
    private CharacterController controller;
    private float counter;
    private int i = 0;
    private float origX;
    private bool canIdle = true;
	private objectNetUpdate syncScript;
	private bool checkGrounded;
	private Vector3 vel;

    void Start()
    {
    	origX = transform.localScale.x;
		controller = (CharacterController)GetComponent(typeof(CharacterController));
		syncScript = (objectNetUpdate)GetComponent(typeof(objectNetUpdate));
    }
    
    void Update()
    {
	    // In a networked session the owning peer reads its own controller; other peers read the
	    // synced velocity and grounded state.
	    if(Network.isClient || Network.isServer)
	    {
		    if(this.GetComponent<NetworkView>().isMine)
		    {
		    	vel = controller.velocity;
		    	checkGrounded = controller.isGrounded;
		    }
		    else
		    {
		    	vel = syncScript.checkVelocity();
		    	checkGrounded = syncScript.checkGround();
		    }
	    }
	    else
	    {
	    	vel = controller.velocity;
	    	checkGrounded = controller.isGrounded;
	    }
	
    	float x = vel.x;
    	if(x < 0)
    		x *= -1;
    	
		// Mirrors to a fixed ±2.5 scale rather than the stored `origX`.
		if(vel.x < 0)
		{
			Vector3 scale = transform.localScale;
			scale.x = (-2.5f);
			transform.localScale = scale;
		}
		if(vel.x > 0)
		{
			Vector3 scale = transform.localScale;
			scale.x = (2.5f);
			transform.localScale = scale;
		}
    	if(canWalk == true)
    	{
		    // Walk frames advance in proportion to speed. Example: at 4 units/s with frameRate 8,
		    // the counter gains 4 × 4 = 16 per second.
		    counter += Time.deltaTime * x * (frameRate/2);
		    if(x == 0 && canIdle == true)
		    {
			    counter += Time.deltaTime * frameRate;
			    // Shows every idle texture once. After a cycle, idling pauses for 1.5–4 s in
			    // resetIdle.
			    if(counter < idleTextures.Length && counter > i)
			    {
		        	GetComponent<Renderer>().material.mainTexture = idleTextures[i];
		        	i++;
		        }
			    if(counter > idleTextures.Length)
			    {
				    counter = 0;
				    i =  0;
				    canIdle = false;
					StartCoroutine(resetIdle());
			    }
		    }
	        // Shows a frame only when it differs from the current texture, then wraps to the first
	        // walk frame after the last.
	        if(x > 0.1f)
	        {
		    	if(counter < walkTextures.Length && counter > i)
		    	{
		    		if(GetComponent<Renderer>().material.mainTexture != walkTextures[i])
		    		{
			    		GetComponent<Renderer>().material.mainTexture = walkTextures[i];
			        	i++;
			        }
			    }
		    	if(counter > walkTextures.Length)
		    	{
		    		counter = 0;
		    		i = 0;
		    	}
	        }
        }
        else
        {
		    // With walking off, only the idle cycle plays, until `finished` turns walking back on.
		    if(canIdle == true)
		    {
			    counter += Time.deltaTime * frameRate;
			    if(counter < idleTextures.Length && counter > i)
			    {
		        	GetComponent<Renderer>().material.mainTexture = idleTextures[i];
		        	i++;
		        }
			    if(counter > idleTextures.Length)
			    {
				    counter = 0;
				    i =  0;
				    canIdle = false;
					StartCoroutine(resetIdle());
			    }
		    }
	    }
    }

	void finished()
	{
		canWalk = true;
	}
	
	IEnumerator resetIdle()
	{
		var idleTime = Random.Range(1.5f, 4f);
    	yield return new WaitForSeconds (idleTime);
    	canIdle = true;
	}
}
