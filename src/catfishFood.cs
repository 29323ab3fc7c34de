/*
 * Fish food that can be eaten only after half a second; eating it spawns the particle object,
 * tells its ancestors to subtract food, and destroys it.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class catfishFood : MonoBehaviour
{
    public GameObject particleObject;
    private bool canEat;

    public virtual IEnumerator Start()
    {
        yield return new WaitForSeconds(0.5f);
        canEat = true;
    }

    public virtual void eatFishFood()
    {
        if (!canEat)
            return;
        Instantiate(particleObject, transform.position, Quaternion.Euler(0.0f, 0.0f, 0.0f));
        SendMessageUpwards("subtractFood", SendMessageOptions.DontRequireReceiver);
        Destroy(gameObject);
    }
}
