/// <summary>
/// Keeps this object 100 units above its parent and 10 units to the side, with the side set by the
/// sign of the parent's x scale. When teleport runs, it casts a ray straight down from there and
/// moves the parent onto the surface it hits. On a surface tagged spikes, the parent is shifted and
/// teleport runs again. In a networked session, the parent's renderer is hidden on copies this view
/// does not own and is shown again 0.25 s later.
/// </summary>
[System.Serializable]
public class teleportRaycast : UnityEngine.MonoBehaviour
{
    public UnityEngine.GameObject teleportParticle;

    private UnityEngine.RaycastHit hit;
    private UnityEngine.RaycastHit hit2;
    private UnityEngine.GameObject target;

    public virtual void Start()
    {
        target = this.transform.parent.gameObject;
    }

    // Update is called once per frame
    public virtual void Update()
    {

        if (target.transform.localScale.x > 0)
        {
            // Moving the parent carries this child with it, which the spike retry in teleport
            // relies on.
            this.transform.position = (target.transform.position + new UnityEngine.Vector3(10,100,0));
        }
        else
        {
            this.transform.position = (target.transform.position + new UnityEngine.Vector3(-10, 100, 0));
        }
    }

    [UnityEngine.RPC]
    public virtual System.Collections.IEnumerator teleport()
    {
        // Only copies this NetworkView does not own are hidden, but the wait and re-enable below
        // run on every networked peer.
        if (UnityEngine.Network.isServer || UnityEngine.Network.isClient)
        {
            if (!this.GetComponent<UnityEngine.NetworkView>().isMine)
            {
                this.transform.parent.GetComponent<UnityEngine.Renderer>().enabled = false;
            }
        }

        if (UnityEngine.Physics.Raycast(this.transform.position, -this.transform.up, out this.hit))
        {
            if (!(this.hit.transform.tag == "spikes"))
            {
                target.transform.position = this.hit.point + new UnityEngine.Vector3(0, 1.5f, 0);
                UnityEngine.GameObject teleparticle = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(teleportParticle, target.transform.position, UnityEngine.Quaternion.Euler(0, 0, 0));
                teleparticle.transform.parent = target.transform;
                teleparticle.transform.localPosition = UnityEngine.Vector3.zero;
            }
            else
            {
                // Because this object is a child of the target, this move also shifts the ray
                // origin 3 units right, so the retry tests a new spot.
                target.transform.position = this.hit.point + new UnityEngine.Vector3(3, 4.0f, 0);
                this.redoTeleport();
            }
        }

        if (UnityEngine.Network.isServer || UnityEngine.Network.isClient)
        {
            yield return new UnityEngine.WaitForSeconds(0.25f);
            this.transform.parent.GetComponent<UnityEngine.Renderer>().enabled = true;
        }
    }


    public virtual void redoTeleport()
    {
        this.StartCoroutine_Auto(this.teleport());
    }
}
