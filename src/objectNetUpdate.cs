using UnityEngine;

/// <summary>
/// Sits on a networked character. On the copies this peer does not own, the animators read from
/// here the velocity and grounding worked out from how the synced transform moves each frame.
/// </summary>
public class objectNetUpdate : MonoBehaviour
{
	private Vector3 lastPosition;
	private Vector3 velocity;
	private bool grounded = true;

	public virtual void Start()
	{
		lastPosition = transform.position;
	}

	public virtual void Update()
	{
		if (Time.deltaTime > 0)
			velocity = (transform.position - lastPosition) / Time.deltaTime;
		// No vertical movement since the last frame counts as standing on ground.
		grounded = velocity.y == 0;
		lastPosition = transform.position;
	}

	public virtual Vector3 checkVelocity()
	{
		return velocity;
	}

	public virtual bool checkGround()
	{
		return grounded;
	}
}
