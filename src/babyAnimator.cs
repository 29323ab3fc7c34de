/// <summary>
/// Swaps the renderer's main texture each frame to play flipbook idle, walk, run, jump and fall
/// animations, choosing them from the CharacterController's horizontal speed, vertical speed and
/// grounded state. There are five stages of idle, walk, run and jump frames. Start points the cur
/// arrays at the base set, and grow points them at another set and also spawns three particle
/// bursts. The sit and eat frames come from arrays indexed by the same stage number. sitDown and
/// standUp toggle a flag that makes Update show the sit frame instead, and eatAnimation pauses
/// Update briefly.
/// </summary>
[System.Serializable]
public class babyAnimator : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Sets how fast walk frames advance, and run frames at stage 0: counter grows by deltaTime *
    /// speed * frameRate / 6, so at speed 6 it advances frameRate frames per second.
    /// </summary>
    public float frameRate = 12.0f;
    public UnityEngine.Texture[] idleTextures;
    public UnityEngine.Texture[] walkTextures;

    public UnityEngine.Texture[] runTextures;
    /// <summary>
    /// Rising frames fill the first half of each jump array and falling frames fill the second
    /// half.
    /// </summary>
    public UnityEngine.Texture[] jumpTextures;

    public UnityEngine.Texture[] idleTextures2;
    public UnityEngine.Texture[] walkTextures2;

    public UnityEngine.Texture[] runTextures2;
    public UnityEngine.Texture[] jumpTextures2;

    public UnityEngine.Texture[] idleTextures3;
    public UnityEngine.Texture[] walkTextures3;

    public UnityEngine.Texture[] runTextures3;
    public UnityEngine.Texture[] jumpTextures3;

    public UnityEngine.Texture[] idleTextures4;
    public UnityEngine.Texture[] walkTextures4;

    public UnityEngine.Texture[] runTextures4;
    public UnityEngine.Texture[] jumpTextures4;

    public UnityEngine.Texture[] idleTextures5;
    public UnityEngine.Texture[] walkTextures5;

    public UnityEngine.Texture[] runTextures5;
    public UnityEngine.Texture[] jumpTextures5;

    /// <summary>
    /// Indexed directly by stage number, so each array needs an entry for every stage that grow can
    /// select.
    /// </summary>
    public UnityEngine.Texture[] sitTextures;
    public UnityEngine.Texture[] eatTextures;

    public UnityEngine.GameObject growParticle;

    private bool canAnimate = true;
    private UnityEngine.CharacterController controller;
    /// <summary>
    /// Fractional position in the current walk or run cycle. i is the next frame index to show and
    /// trails behind it.
    /// </summary>
    private float counter = 0;
    private float jumpCounter = 0;
    private float fallCounter = 0;
    /// <summary>
    /// Counts seconds at zero horizontal speed. After 2 s the idle frame switches from curIdle[0]
    /// to curIdle[1].
    /// </summary>
    private float idleCounter = 0;
    private bool jumpAtk = false;
    private bool groundAtk = false;
    private int iJump = 0;
    private int i = 0;
    private bool isSitting = false;
    private int babyType = 0;
    /// <summary>
    /// Update reads these frame sets. Assigning them only copies the array reference, so they alias
    /// the serialized arrays.
    /// </summary>
    private UnityEngine.Texture[] curIdle;
    private UnityEngine.Texture[] curWalk;
    private UnityEngine.Texture[] curRun;
    private UnityEngine.Texture[] curJump;

    public virtual void Start()
    {
        // Update reads velocity and isGrounded from this controller every frame, so the object
        // needs a CharacterController.
        controller = (UnityEngine.CharacterController)this.GetComponent(typeof(UnityEngine.CharacterController));
        curIdle = this.idleTextures;
        curWalk = this.walkTextures;
        curRun = this.runTextures;
        curJump = this.jumpTextures;
    }

    // Update is called once per frame
    public virtual void Update()
    {
        // While eating, the eat frame stays until eatAnimation sets canAnimate again.
        if (!canAnimate)
        {
            return;
        }

        // Only horizontal speed drives walking and running. The sign is dropped so that both
        // directions animate alike.
        float velocity = controller.velocity.x;
        if (velocity < 0)
        {
            velocity = velocity * -1;
        }

        int jumpFrame = 0;

        // Rising faster than 2 units/s plays the first half of curJump at a fixed 12 frames per
        // second. The last rising frame stays once the counter passes the half.
        if (!controller.isGrounded && controller.velocity.y > 2)
        {
            jumpCounter = jumpCounter + UnityEngine.Time.deltaTime * 12;
            // Integer division: with 7 frames the half is 3, so rising shows frames 0 to 2 and
            // falling shows 3 to 5.
            if (jumpCounter < curJump.Length / 2)
            {
                jumpFrame = UnityEngine.Mathf.FloorToInt(jumpCounter);
                this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curJump[jumpFrame];
            }
        }

        // With 8 frames, fallCounter 1.5 floors to 1 and shows curJump[1 + 4], which is frame 5.
        if (!controller.isGrounded && controller.velocity.y < 2)
        {
            fallCounter = fallCounter + UnityEngine.Time.deltaTime * 12;
            if (fallCounter < curJump.Length / 2)
            {
                jumpFrame = UnityEngine.Mathf.FloorToInt(fallCounter);
                this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curJump[jumpFrame + curJump.Length / 2];
            }
        }

        if (!isSitting)
        {
            if (velocity == 0)
            {
                idleCounter = idleCounter + UnityEngine.Time.deltaTime;
                // The texture comparisons skip reassigning a frame that is already showing.
                if (controller.isGrounded && idleCounter < 2.0f && this.GetComponent<UnityEngine.Renderer>().material.mainTexture != curIdle[0])
                {
                    this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curIdle[0];
                }

                if (controller.isGrounded && idleCounter > 2.0f && this.GetComponent<UnityEngine.Renderer>().material.mainTexture != curIdle[1])
                {
                    this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curIdle[1];
                }
            }
            else
            {
                idleCounter = 0;
            }

            // Landing clears the jump and fall counters, so the next jump starts from its first
            // frame.
            if (controller.isGrounded)
            {
                jumpCounter = 0;
                fallCounter = 0;
                iJump = 0;
                // Speeds below 6 play the walk cycle and speeds above 6 play the run cycle. At
                // exactly 6 neither runs and the current frame stays.
                if (velocity < 6)
                {
                    counter = counter + UnityEngine.Time.deltaTime * velocity * (frameRate / 6);
                    // A frame is shown once counter passes its index, and then i advances. For
                    // example, frameRate 12 at speed 3 adds 6 per second, so a 4-frame cycle takes
                    // about 0.67 s.
                    if (counter < curWalk.Length && counter > i && this.GetComponent<UnityEngine.Renderer>().material.mainTexture != curWalk[i])
                    {
                        this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curWalk[i];
                        i++;
                    }

                    // Once counter passes the end, counter and i both restart, so the cycle loops
                    // from frame 0.
                    if (counter > curWalk.Length)
                    {
                        counter = 0;
                        i = 0;
                    }
                }

                if (velocity > 6)
                {
                    // Grown stages use a fixed 1.5 per unit of speed instead of frameRate / 6. At
                    // speed 8 that adds 12 per second.
                    if (babyType == 0)
                    {
                        counter = counter + UnityEngine.Time.deltaTime * velocity * (frameRate / 6);
                    }
                    else
                    {
                        counter = counter + UnityEngine.Time.deltaTime * velocity * 1.5f;
                    }

                    if (counter < curRun.Length && counter > i && this.GetComponent<UnityEngine.Renderer>().material.mainTexture != curRun[i])
                    {
                        this.GetComponent<UnityEngine.Renderer>().material.mainTexture = curRun[i];
                        i++;
                    }

                    if (counter > curRun.Length)
                    {
                        counter = 0;
                        i = 0;
                    }
                }
            }
        }
        else
        {
            // Sitting suspends walk, run and idle, but the jump and fall blocks above still run
            // before this line on every frame.
            this.GetComponent<UnityEngine.Renderer>().material.mainTexture = sitTextures[babyType];
        }
    }

    /// <summary>
    /// Restarts the rising jump frames and the walk/run index. counter and fallCounter keep their
    /// values.
    /// </summary>
    public virtual void resetJump()
    {
        UnityEngine.MonoBehaviour.print("GOT RESET");
        jumpCounter = 0;
        i = 0;
    }

    /// <summary>
    /// Must be started with StartCoroutine. A plain call only creates the enumerator and runs none
    /// of the body.
    /// </summary>
    public virtual System.Collections.IEnumerator eatAnimation()
    {
        canAnimate = false;
        // Update leaves the eat frame alone for 0.2 s while canAnimate is false.
        this.GetComponent<UnityEngine.Renderer>().material.mainTexture = eatTextures[babyType];
        yield return new UnityEngine.WaitForSeconds(0.2f);
        canAnimate = true;
    }

    public virtual void sitDown()
    {
        isSitting = true;
    }

    public virtual void standUp()
    {
        isSitting = false;
    }

    public virtual void grow(int type)
    {
        // Stages above 4 are clamped to the last set, and that value is also the index used for
        // the sit and eat frames.
        if (type > 4)
        {
            type = 4;
        }

        babyType = type;
        // The particle coroutine starts before the frame sets are swapped. Its bursts follow over
        // the next 0.66 s.
        this.StartCoroutine_Auto(spawnRay());
        if (babyType == 0)
        {
            curIdle = this.idleTextures;
            curWalk = this.walkTextures;
            curRun = this.runTextures;
            curJump = this.jumpTextures;
        }

        if (babyType == 1)
        {
            curIdle = this.idleTextures2;
            curWalk = this.walkTextures2;
            curRun = this.runTextures2;
            curJump = this.jumpTextures2;
        }

        if (babyType == 2)
        {
            curIdle = this.idleTextures3;
            curWalk = this.walkTextures3;
            curRun = this.runTextures3;
            curJump = this.jumpTextures3;
        }

        if (babyType == 3)
        {
            curIdle = this.idleTextures4;
            curWalk = this.walkTextures4;
            curRun = this.runTextures4;
            curJump = this.jumpTextures4;
        }

        if (babyType == 4)
        {
            curIdle = this.idleTextures5;
            curWalk = this.walkTextures5;
            curRun = this.runTextures5;
            curJump = this.jumpTextures5;
        }
    }

    public virtual System.Collections.IEnumerator spawnRay()
    {
        // Spawns a copy of growParticle here and then two more 0.33 s apart, each rotated -90
        // degrees about x and parented so that it follows the character.
        UnityEngine.GameObject growRay = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(growParticle, this.transform.position, UnityEngine.Quaternion.Euler(-90, 0, 0));
        growRay.transform.parent = this.transform;
        yield return new UnityEngine.WaitForSeconds(0.33f);
        UnityEngine.GameObject growRay2 = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(growParticle, this.transform.position, UnityEngine.Quaternion.Euler(-90, 0, 0));
        growRay2.transform.parent = this.transform;
        yield return new UnityEngine.WaitForSeconds(0.33f);
        UnityEngine.GameObject growRay3 = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(growParticle, this.transform.position, UnityEngine.Quaternion.Euler(-90, 0, 0));
        growRay3.transform.parent = this.transform;
    }
}
