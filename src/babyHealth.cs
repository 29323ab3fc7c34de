/*
 * Holds a hit-point count. Each `OnDamage` call removes one point whatever the amount; at zero it
 * spawns the optional death effect and destroys the object. `addHealth` adds one point, capped at
 * the starting value, and `spikeHit` kills outright.
 */
using UnityEngine;

public class babyHealth : MonoBehaviour
{
    public int health = 5;
    public GameObject deathAnimation;
    private int origHealth;

	void Start()
    {
		origHealth = health;
    }
    [RPC]
    void networkDamage(bool mine, int amount)
    {
    	OnDamage(amount);
    }
    [RPC]
    void networkHit(int amount)
    {
    }
	void OnDamage(int amount)
	{
		health -= 1;
		if(health <= 0)
		{
			if(deathAnimation != null)
				Instantiate(deathAnimation,transform.position, Quaternion.Euler(0, 0, 0));
			Destroy(gameObject);

		}
	}
	void addHealth(int amount)
    {
    	health += 1;
    	if(health > origHealth)
    		health = origHealth;
    }
	void spikeHit()
	{
		if(deathAnimation != null)
			Instantiate(deathAnimation,transform.position, Quaternion.Euler(0, 0, 0));
		Destroy(gameObject);
	}
}
