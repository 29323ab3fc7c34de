/*
 * Tests for a catfish, essence pickups, bees, a teleport probe and a volume handle. Each test
 * builds a scene with the Game helpers and advances it in 0.02 s frames through Run. It then
 * checks positions, the sign of localScale.x (which way a creature faces), messages counted on
 * Recorder components, and spawned clones.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CreatureTests : Game
{
    static float X(Component c) => c.transform.position.x;
    static float Y(Component c) => c.transform.position.y;
    static Vector3 V(float x, float y = 0) => new Vector3(x, y, 0);

    /// <summary>
    /// Names the object after its tag and sets the tag through its new CharacterController, so the
    /// object can be found by either name or tag.
    /// </summary>
    static GameObject Body(string tag, float x, float y = 0)
    {
        var go = Make(tag, V(x, y));
        go.AddComponent<CharacterController>().tag = tag;
        return go;
    }

    // With seed 0 a catfish sets off right.
    static Transform Fish(params float[] walls)
    {
        // Each wall is a solid box 1 unit wide and 4 high, centred on y 0. Fish(-1, 1) therefore
        // leaves the fish half a unit of room on each side.
        foreach (var x in walls) Box(Make("wall", V(x)), new Vector3(1, 4, 4));
        return Body("catfish", 0).AddComponent<catfishBehavior>().transform;
    }

    [Fact]
    public void CatfishSwimsThroughCharactersAndTurnsAtAWall()
    {
        var fish = Fish(5);
        // The player is a 2-unit trigger at x 2, in the fish's path. After 1 s the fish is between
        // 1.74 and 3.01 and still faces right, so meeting the player did not turn it.
        Box(Player(V(2)), Vector3.one * 2, true);
        Run(1);
        Assert.InRange(X(fish), 1.74f, 3.01f);
        Assert.True(fish.localScale.x > 0);
        Run(2);
        // By 3 s the fish has reached the wall at x 5, whose near face is at 4.5, and faces left.
        Assert.True(fish.localScale.x < 0);
    }

    [Fact]
    public void CatfishTurnsAtMostOnceAQuarterSecond()
    {
        var fish = Fish(-1, 1);
        // Where is lazy, so the 50 one-frame runs happen only when Assert.Equal enumerates flips.
        // Each kept index is a frame after which the sign of localScale.x changed.
        var flips = Enumerable.Range(0, 50).Where(f => { float s = fish.localScale.x; Run(Frame); return s != fish.localScale.x; });
        // Turns 0.26 s apart; a turn to the left shows a frame late.
        Assert.Equal(new[] { 2, 14, 28, 40 }, flips);
    }

    [Fact]
    public void CatfishEatsTouchedFoodOnlyAfterItsDelay()
    {
        // The pellets are children of the bowl, and the test expects exactly one subtractFood on
        // the bowl's Recorder.
        var bowl = Make("bowl", V(0)).AddComponent<Recorder>();
        var food = new[] { 0f, 3f }.Select(x => Make("pellet", V(x), bowl.transform)).ToArray();
        foreach (var p in food) Box(p, Vector3.one, true).gameObject.AddComponent<catfishFood>().particleObject = EngineHost.Prefab("crumbs");
        Fish();
        Run(1.5f);
        // After 1.5 s the pellet at x 0, touched from the first frame, is still there, while the
        // one at x 3 is gone. Contact alone does not eat a pellet.
        Assert.True(food[0] != null && food[1] == null && GameObject.Find("crumbs(Clone)") != null);
        Assert.Equal(1, bowl.Count("subtractFood"));
    }

    [Fact]
    public void EssenceFallsAndGoesToThePlayerTouchingItAfterHalfASecond()
    {
        Floor();
        Make("Gameplay Camera", V(0), Make("001 - Camera", V(0)).transform).AddComponent<Camera>();
        var player = Player(V(30, 0.5f)).AddComponent<Recorder>();
        var e = new[] { 0, 600 }.Select(x => Box(Body("pickup", x, 0.5f), Vector3.one, true)).ToArray();
        foreach (var b in e) b.gameObject.AddComponent<essencePickup>().takeParticle = EngineHost.Prefab("sparkle");
        Run(0.3f);
        // The player is moved onto the first pickup at 0.3 s. After a further 0.1 s it has not
        // been handed over, and nothing has reached the player's Recorder.
        player.transform.position = e[0].transform.position;
        Run(0.1f);
        Assert.True(Y(e[0]) > 1 && e[1] == null && player.heard.Count == 0);
        player.transform.position = V(30);
        Run(1);
        Assert.Equal(0.5f, Y(e[0]), 3);
        Assert.InRange(X(e[0]), 0.01f, 2.3f);
        player.transform.position = e[0].transform.position;
        Run(Frame);
        // Touched again after the half second, the pickup sends doEssence (16, 16) to the player
        // and gives way to a sparkle clone.
        Assert.Equal(new Vector2(16, 16), player.Last("doEssence"));
        Assert.True(e[0] == null && GameObject.Find("sparkle(Clone)") != null);
    }

    static Transform Bee(float x, float y)
    {
        var bee = Body("bees", x, y);
        var body = bee.GetComponent<CharacterController>();
        body.radius = body.height = 0.2f;
        var sight = bee.AddComponent<SphereCollider>();
        (sight.isTrigger, sight.radius) = (true, 10);
        var f = bee.AddComponent<friendlyBees>();
        (f.beeParticle = Make("trail", V(0), bee.transform)).AddComponent<ParticleSystem>();
        return bee.transform;
    }

    [Fact]
    public void BeesEscortThePlayerAndAttackTheFirstEnemyTillItGoes()
    {
        Player(V(0, 3));
        var bee = Bee(0, 0);
        Run(3);
        // After 3 s the bee is about 9 units right of the player at (0, 3) and within 0.5 of its
        // height. Precision 0 rounds X to a whole unit.
        Assert.Equal(9, X(bee), 0);
        Assert.InRange(Y(bee), 2.5f, 3.5f);
        // Wasps appear 5 units either side of the bee, and only the one at +5 is hit. One frame
        // after both are destroyed, the bee covers 1.5 units in 0.5 s.
        var wasps = new[] { 5, -5 }.Select(dx => Body("Enemy", X(bee) + dx, Y(bee)).AddComponent<Recorder>()).ToArray();
        Run(1.2f);
        Assert.Equal(new[] { 1, 0 }, wasps.Select(w => w.Count("gotHit")));
        foreach (var w in wasps) Object.Destroy(w.gameObject);
        Run(Frame);
        float x = X(bee);
        Run(0.5f);
        Assert.Equal(x + 1.5f, X(bee), 1);
        Run(8);
        Assert.True(bee != null);
    }

    [Fact]
    public void BeesHitEveryHalfSecondDieAfterElevenHitsOrTenIdleSeconds()
    {
        Player(V(-50));
        var fighter = Bee(0, 0);
        var wasp = Body("Enemy", 1).AddComponent<Recorder>();
        var idle = Bee(-50, 100);
        Run(5);
        // Ten hits in 5 s is one every half second. The fighter is still alive at 5.9 s and gone
        // by 6.5 s. The idle bee, 100 units from everything, is still there at 10.9 s and gone by
        // 11.1 s.
        Assert.Equal(10, wasp.Count("gotHit"));
        Run(0.9f);
        Assert.True(fighter != null);
        Run(0.6f);
        Assert.True(fighter == null);
        Run(4.4f);
        Assert.True(idle != null);
        Run(0.2f);
        Assert.True(idle == null);
    }

    [Fact]
    public void TeleportPutsThePlayerOnGroundBelowTheProbePastSpikes()
    {
        Floor();
        var player = Player(V(0, 0.5f)).transform;
        // The probe is a child of the player. One frame later it sits 10 units ahead of the player
        // and 100 units above, at (10, 100.5).
        var probe = Make("probe", V(0), player).AddComponent<teleportRaycast>();
        probe.teleportParticle = EngineHost.Prefab("flash");
        Run(Frame);
        Assert.Equal((10f, 100.5f), (X(probe), Y(probe)));
        // SendMessage runs teleport within the call, with no frame run. The player lands at (10,
        // 1), below the probe, and a flash clone is parented to it.
        probe.SendMessage("teleport");
        Assert.Equal((10f, 1f), (X(player), Y(player)));
        Assert.Equal(player, GameObject.Find("flash(Clone)").transform.parent);
        player.localScale = new Vector3(-1, 1, 1);
        Run(Frame);
        Assert.Equal(0, X(probe));
        // Facing left puts the probe at x 0, over a spike box that spans x -1 to 1. The teleport
        // lands at x -7 instead, past the spikes.
        Box(Make("spikes", V(0)), new Vector3(2, 1, 4)).tag = "spikes";
        probe.SendMessage("teleport");
        Assert.Equal((-7f, 1f), (X(player), Y(player)));
    }

    [Fact]
    public void VolumeHandleFollowsTheMouseWithinItsEndsWhileDragged()
    {
        var handle = Make("volume", V(0.5f, 0.5f)).AddComponent<volumeMouse>();
        handle.gameObject.AddComponent<GUITexture>();
        handle.transform.localScale = V(0.05f, 0.05f);
        // Drag places the pointer at pixel x, runs one frame and returns the handle's viewport x.
        // For example, 520 px maps to 520/1024 ≈ 0.508.
        float Drag(float x) { EngineHost.SetMousePosition(V(x, 384)); Run(Frame); return X(handle); }
        EngineHost.PressMouseButton(0);
        // The handle covers 0.475 to 0.525. The first press, with the pointer at 450 px (0.439),
        // misses it.
        Assert.Equal(0.5f, Drag(450));
        EngineHost.PressMouseButton(0);
        // A press at 520 px, inside the handle, grabs it. The handle then follows the pointer back
        // out to 450 px, and drags beyond the limits stop at 0.3875 and 0.6125 until the button is
        // released.
        Assert.Equal(520 / 1024f, Drag(520));
        Assert.Equal(450 / 1024f, Drag(450));
        Assert.Equal(0.3875f, Drag(100));
        Assert.Equal(0.6125f, Drag(1000));
        EngineHost.ReleaseMouseButton(0);
        Assert.Equal(0.6125f, Drag(500));
    }
}
