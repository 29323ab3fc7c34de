/*
 * Moves a CharacterController back and forth along the x axis at a random speed, and turns it
 * around when it touches something at its sides. It mirrors its x scale so it faces the way it
 * moves. After each turn, a quarter-second cooldown stops the same contact from flipping it again.
 * Trigger contact with a Player, Friendly or Enemy collider turns off physical collision between
 * the two. Every trigger contact, whatever its tag, is asked to eat fish food.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class catfishBehavior : MonoBehaviour
{
    private float speed;
    private CharacterController controller;
    private bool goingLeft;
    private bool canSwitch = true;
    private float switchCounter;
    private float origX;

    public virtual void Start()
    {
        // Captured once, so facing is always set to exactly -origX or origX rather than flipping
        // the sign again each frame.
        origX = transform.localScale.x;
        controller = (CharacterController) GetComponent(typeof(CharacterController));
        speed = UnityEngine.Random.Range(1.75f, 3f);
        // The integer Range excludes its upper bound, so this yields 0 or 1, an even chance of
        // starting left.
        if (UnityEngine.Random.Range(0, 2) == 0)
            goingLeft = true;
        else
            goingLeft = false;
    }

    public virtual void Update()
    {
        if (goingLeft)
        {
            if (canSwitch && (controller.collisionFlags & CollisionFlags.Sides) != 0)
            {
                goingLeft = false;
                canSwitch = false;
            }
            controller.Move(new Vector3(-speed * Time.deltaTime, 0.0f, 0.0f));
            Vector3 localScale = transform.localScale;
            localScale.x = -origX;
            transform.localScale = localScale;
        }
        // Not an else, so a turn made above also runs this branch in the same frame; canSwitch is
        // already false, so it cannot flip back.
        if (!goingLeft)
        {
            if (canSwitch && (controller.collisionFlags & CollisionFlags.Sides) != 0)
            {
                goingLeft = true;
                canSwitch = false;
            }
            controller.Move(new Vector3(speed * Time.deltaTime, 0.0f, 0.0f));
            Vector3 localScale = transform.localScale;
            localScale.x = origX;
            transform.localScale = localScale;
        }
        if (canSwitch)
            return;
        // Counts up until past 0.25 s; at 60 fps that takes 16 frames (16 × 0.0167 ≈ 0.267), then
        // switching is allowed again.
        switchCounter += Time.deltaTime;
        if (switchCounter <= 0.25f)
            return;
        switchCounter = 0f;
        canSwitch = true;
    }

    public virtual void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player" || other.tag == "Friendly" || other.tag == "Enemy")
        {
            // Compared with its own collider so the object never ignores collision with itself.
            if (other.GetComponent<Collider>() != GetComponent<Collider>())
                Physics.IgnoreCollision(other.GetComponent<Collider>(), GetComponent<Collider>());
        }
        other.BroadcastMessage("eatFishFood", SendMessageOptions.DontRequireReceiver);
    }
}
