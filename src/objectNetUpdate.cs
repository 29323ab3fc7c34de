using UnityEngine;

/// <summary>
/// Sits on a networked character. On the copies this peer does not own, the animators read from
/// here the velocity and grounding worked out from how the synced transform moves each frame.
/// </summary>
public class objectNetUpdate : MonoBehaviour
{
	private Vector3 lastPosition;
	private Vector3 velocity;

	public virtual void Start()
	{
		lastPosition = transform.position;
	}

	public virtual void Update()
	{
		if (Time.deltaTime > 0)
			velocity = (transform.position - lastPosition) / Time.deltaTime;
		lastPosition = transform.position;
	}

	public virtual Vector3 checkVelocity()
	{
		return velocity;
	}

	/// <summary>
	/// No vertical movement since the last frame counts as standing on ground.
	/// </summary>
	public virtual bool checkGround()
	{
		return velocity.y == 0;
	}
}
