/*
 * Offline only, checks every five seconds whether the player has passed this object on the x axis.
 * It turns first and second off when the player is to the right and back on when the player
 * returns to the left. Because the counter starts at 4.75, the first check runs about a quarter
 * second after start.
 */
using UnityEngine;

public class firstTerrain : MonoBehaviour
{
	public	GameObject	first;
	public	GameObject	second;
	
	private	GameObject	player;
	private	float		checkCounter = 4.75f;
	private	bool		isActive = true;
	
	public virtual void Start()
	{
		player = GameObject.FindGameObjectWithTag ("Player");
		if (Network.isClient || Network.isServer)
		{
			enabled = false;
		}
	}
	
	public virtual void Update()
	{
		if (player != null)
		{
			checkCounter += Time.deltaTime;
			if (checkCounter > 5.0f)
			{
				checkCounter = 0;
				if (player.transform.position.x > transform.position.x && isActive)
				{
					isActive = false;
					first.SetActive(false);
					second.SetActive(false);
				}
				
				if (player.transform.position.x < transform.position.x && !isActive)
				{
					isActive = true;
					first.SetActive(true);
					second.SetActive(true);
				}
			}
		}
	}
}
