/*
 * Tests for playerAnimator on the player deer: waking, walk/run/jump frames, growth stages,
 * attacks, deaths, splashes, ramps, karma tint and network play. Deer builds an animator whose
 * fields are filled by reflection, and Seen moves the controller and returns each distinct texture
 * name in order. Camera shakes and achievements arrive on the cam and ach Recorders.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerDeerTests : Game
{
    readonly Recorder cam, ach;

    public PlayerDeerTests()
    {
        // The camera Recorder sits under the same names the animator sends startShaking to. Every
        // test also gets a floor.
        cam = Make("Gameplay Camera", Vector3.zero, Make("001 - Camera", Vector3.zero).transform).AddComponent<Recorder>();
        ach = Make("achievementManager", Vector3.zero).AddComponent<Recorder>();
        Floor();
    }

    // Texture arrays get 8 frames named by field ("teenRun3"); *Particle fields are prefabs.
    static GameObject Deer(int stage, Transform parent = null, float x = 0)
    {
        // The saved stage for save 0 decides the texture set: 0 young, 1 teen, 2 teen1, 3 teen2, 4
        // adult, 5 elder.
        PlayerPrefs.SetInt("deerType0", stage);
        var p = Player(new Vector3(x, 3, 0));
        p.transform.parent = parent;
        // The deer stays inactive until every field is set, so the animator sees them all when it
        // is activated.
        p.SetActive(false);
        p.AddComponent<Renderer>();
        p.AddComponent<AudioSource>();
        p.AddComponent<NetworkView>();
        var a = p.AddComponent<playerAnimator>();
        // Texture[] fields get eight textures named after the field. Material fields get new
        // materials, and other non-GameObject fields keep their values. GameObject fields ending
        // in Particle get a prefab. Any other GameObject field becomes a ParticleSystem child at
        // the deer.
        foreach (var f in typeof(playerAnimator).GetFields())
            f.SetValue(a, f.FieldType == typeof(Texture[]) ? Names(f.Name, 0, 8).Select(n => new Texture { name = n }).ToArray()
                : f.FieldType == typeof(Material) ? new Material()
                : f.FieldType != typeof(GameObject) ? f.GetValue(a)
                : f.Name.EndsWith("Particle") ? EngineHost.Prefab(f.Name)
                : Make(f.Name, p.transform.position, p.transform).AddComponent<ParticleSystem>().gameObject);
        // The halo needs its own Renderer so the karma test can read its material alpha.
        a.halo.AddComponent<Renderer>();
        p.SetActive(true);
        p.SendMessage("getSpeed", 4f);
        return p;
    }

    static string[] Names(string prefix, int from, int n) => Enumerable.Range(from, n).Select(i => prefix + i).ToArray();
    static string Tex(GameObject p) => p.GetComponent<Renderer>().material.mainTexture?.name;
    static playerAnimator Anim(GameObject p) => p.GetComponent<playerAnimator>();

    // Moves the controller at (vx, vy); returns each new frame shown.
    static List<string> Seen(GameObject p, float vx, float vy, float seconds)
    {
        var seen = new List<string>();
        for (float t = 0; t < seconds - 1e-4f; t += Frame)
        {
            p.GetComponent<CharacterController>().Move(new Vector3(vx, vy, 0) * Frame);
            EngineHost.Step(Frame);
            // A name is added only when it differs from the last one added. A frame held for a
            // second appears once.
            if (seen.LastOrDefault() != Tex(p)) seen.Add(Tex(p));
        }
        return seen;
    }

    static (float, float, float) Facing(GameObject p) => (p.transform.localScale.x, Anim(p).waterSplash.transform.localScale.x, Anim(p).sandSplash.transform.localScale.x);
    static int Rays(GameObject p) => p.GetComponentsInChildren(typeof(Transform)).Count(t => t.name == "growParticle(Clone)");
    /// <summary>
    /// Waking takes 3.9 s on the last misc frame plus 0.6 s stepping back to idle, so 4.5 s of
    /// falling ends in idle.
    /// </summary>
    static void Wake(GameObject p) => Seen(p, 0, -20, 4.5f);

    static void Trigger(Vector3 at, string name, string tag = "Untagged", int layer = 0)
    {
        var box = Box(Make(name, at), new Vector3(4, 4, 4), true).gameObject;
        (box.tag, box.layer) = (tag, layer);
    }

    [Fact]
    public void SpawnsAtSavedStageWakesThenWalksRunsAndFaces()
    {
        var p = Deer(1);
        EngineHost.Step(Frame);
        // One step after spawning, the teen deer has scale 2.2 and has moved from y 3 to 3.25.
        Assert.Equal((2.2f, 3.25f), (p.transform.localScale.x, p.transform.position.y));
        Assert.Equal(new[] { "teenMisc3" }, Seen(p, 0, -20, 3.9f));
        Assert.Equal(new[] { "teenMisc3", "teenMisc2", "teenMisc1", "teenMisc0", "teenIdle0" }, Seen(p, 0, -20, 0.6f));
        // Moving at 2 (below getSpeed 4 - 0.5) shows the first six walk frames in 0.9 s.
        Assert.Equal(Names("teenWalk", 0, 6), Seen(p, 2, -2, 0.9f));
        // Above getSpeed - 0.5 it runs, going on from the walk's frame index.
        Assert.Equal(new[] { "teenWalk5", "teenRun6", "teenRun7", "teenRun0", "teenRun1", "teenRun2" }, Seen(p, -3.6f, -2, 1));
        // Facing left flips the deer and both splash children to negative x scale, and one frame
        // moving right flips them back.
        Assert.Equal((-2.2f, -1f, -1f), Facing(p));
        Seen(p, 2, -2, Frame);
        Assert.Equal((2.2f, 1f, 1f), Facing(p));
    }

    [Fact]
    public void UnderAParentKeepsWorldSizeWhenTurning()
    {
        var boat = Make("boat", Vector3.zero);
        boat.transform.localScale = new Vector3(2, 2, 1);
        var p = Deer(0, boat.transform);
        Wake(p);
        Seen(p, 3, 0, 0.1f);
        // Under a parent scaled 2, the deer's local x scale is 1, so its world width stays 2.
        // Turning gives -2 in world space.
        Assert.Equal((1f, 2f), (p.transform.localScale.x, p.transform.lossyScale.x));
        Seen(p, -3, 0, 0.1f);
        Assert.Equal(-2f, p.transform.lossyScale.x);
    }

    [Fact]
    public void IdleFrameOneAfterTwoSecondsAndJumpHalvesRiseThenFall()
    {
        var p = Deer(0);
        Wake(p);
        Seen(p, 2, -2, 0.3f);
        // The idle frame holds for about 2 s before idle1. Rising at 5 shows jump frames 0-3 and
        // falling shows 4-7.
        Assert.Equal(new[] { "youngIdle0" }, Seen(p, 0, -2, 1.9f));
        Assert.Equal(new[] { "youngIdle0", "youngIdle1" }, Seen(p, 0, -2, 0.3f));
        Assert.Equal(Names("youngJump", 0, 4), Seen(p, 0, 5, 0.5f));
        Assert.Equal(Names("youngJump", 4, 4), Seen(p, 0, -1, 0.5f));
    }

    [Fact]
    public void GrowingSavesStageFlickersSpawnsRaysAndGivesAchievements()
    {
        var p = Deer(3);
        Wake(p);
        p.SendMessage("growUp");
        Assert.Equal(4, PlayerPrefs.GetInt("deerType0"));
        // Growing from stage 3 saves 4 and flickers between the teen2 and adult idle frames. After
        // the rays it settles on adult.
        Assert.Equal(new[] { "adultIdle0", "teen2Idle0" }, Seen(p, 0, -2, 0.2f).Distinct().OrderBy(n => n));
        Seen(p, 0, -2, 1.1f);
        Assert.Equal(3, Rays(p));
        Assert.Equal(new[] { "adultIdle0" }, Seen(p, 0, -2, 0.1f));
        p.SendMessage("growElder");
        Assert.Equal(5, PlayerPrefs.GetInt("deerType0"));
        Run(3);
        // growElder saves stage 5 and, within 3 s, reports chooseElder then allGrownUp.
        Assert.Equal(new object[] { "chooseElder", "allGrownUp" }, ach.heard.Select(h => h.value));
        Assert.StartsWith("elderIdle", Tex(p));
    }

    [Fact]
    public void AttacksHoldPoseAndRazorLandingShakesCameraOnce()
    {
        var p = Deer(0);
        Wake(p);
        p.SendMessage("dashed");
        Assert.Equal(new[] { "youngMisc7" }, Seen(p, 2, -2, 0.18f));
        Assert.StartsWith("youngWalk", Seen(p, 2, -2, 0.2f).Last());
        p.SendMessage("razorHoof");
        // A razorHoof with no vertical movement holds misc6 without shaking. Falling then sends
        // one 0.25 shake and places the razor clone 0.5 below the deer.
        Assert.Equal(new[] { "youngMisc6" }, Seen(p, 0, 0, 0.1f));
        Assert.Equal(0, cam.Count("startShaking"));
        Seen(p, 0, -2, 0.1f);
        Assert.Equal(0.25f, cam.Last("startShaking"));
        Assert.Equal(p.transform.position.y - 0.5f, GameObject.Find("razorParticle(Clone)").transform.position.y);
        p.SendMessage("razorHoof");
        Seen(p, 0, 0, 0.8f);
        Seen(p, 0, -2, 0.1f);
        // A second razorHoof followed by 0.8 s still and a fall adds no shake.
        Assert.Equal(1, cam.Count("startShaking"));
    }

    [Fact]
    public void FakeDeathGetsUpButDeathStaysDown()
    {
        var p = Deer(0);
        Wake(p);
        p.SendMessage("fakeDeath");
        var seen = Seen(p, 2, -2, 3.1f);
        // A fake death plays misc 0-3 then 2-0 back and walks again by 3.1 s. A real death stops
        // at misc3, and a second died keeps it there.
        Assert.Equal(Names("youngMisc", 0, 4).Concat(Names("youngMisc", 0, 3).Reverse()), seen.Take(7));
        Assert.StartsWith("youngWalk", seen.Last());
        p.SendMessage("died");
        Assert.Equal(Names("youngMisc", 0, 4), Seen(p, 2, -2, 1));
        p.SendMessage("died");
        Assert.Equal(new[] { "youngMisc3" }, Seen(p, 2, -2, 0.5f));
    }

    [Fact]
    public void WaterAndSandSplashWhileMovingInThem()
    {
        var p = Deer(0);
        Wake(p);
        var water = Anim(p).waterSplash.GetComponent<ParticleSystem>();
        var sand = Anim(p).sandSplash.GetComponent<ParticleSystem>();
        Trigger(p.transform.position, "water", layer: 4);
        Trigger(p.transform.position + new Vector3(10, 0, 0), "sand", layer: 14);
        Seen(p, 2, -2, 0.1f);
        // In the water trigger (layer 4), moving at 2 emits 100 particles and plays, and standing
        // still stops it. Leaving the water ends with 200 particles, stopped, and the splash at
        // local y -0.6.
        Assert.Equal((100, true), (water.particleCount, water.isPlaying));
        Seen(p, 0, -2, 0.1f);
        Assert.False(water.isPlaying);
        Seen(p, 5, -2, 1);
        Assert.Equal((200, false, -0.6f), (water.particleCount, water.isPlaying, water.transform.localPosition.y));
        Seen(p, 5, -2, 0.6f);
        Assert.Equal((100, true), (sand.particleCount, sand.isPlaying));
    }

    [Fact]
    public void RampTiltsKeepingGaitPushUsesPushFramesIceSlides()
    {
        var p = Deer(0);
        Wake(p);
        Trigger(p.transform.position, "ramp", "Ramp");
        Seen(p, 0, -2, 0.06f);
        // Touching a Ramp trigger tilts the deer to 350° within 0.06 s. Walk frames continue on
        // the ramp, and the tilt returns to 0 once the deer leaves it.
        Assert.Equal(350, p.transform.eulerAngles.z, 2);
        Assert.All(Seen(p, 2, 0, 0.3f), n => Assert.StartsWith("youngWalk", n));
        Seen(p, 5, -2, 1);
        Assert.Equal(0, p.transform.eulerAngles.z, 2);
        Trigger(p.transform.position, "crate", "pushabletrigger");
        var last = Seen(p, 2, -2, 0.3f).Last();
        Assert.StartsWith("youngPush", last);
        // In a pushabletrigger the deer shows push frames and holds the last one when stopped.
        Assert.Equal(new[] { last }, Seen(p, 0, -2, 0.1f));
        Seen(p, 5, -2, 1);
        Trigger(p.transform.position, "ice");
        Seen(p, 3, -2, 0.2f);
        // After the ice trigger, one frame moving at 2 still shows youngIdle0.
        Assert.Equal(new[] { "youngIdle0" }, Seen(p, 2, -2, Frame));
    }

    [Fact]
    public void DarkKarmaTintsRedLightKarmaShowsHalo()
    {
        var p = Deer(0);
        var halo = Anim(p).halo.GetComponent<Renderer>().material;
        PlayerPrefs.SetFloat("darkKarma0", 40);
        Run(1.1f);
        var c = p.GetComponent<Renderer>().material.color;
        // Dark karma 40 tints the deer to (1, 0.7, 0.7) with the halo hidden. Light karma 115
        // restores green and blue and shows the halo at half alpha.
        Assert.Equal((1f, 0.7f, 0.7f, 0f), (c.r, c.g, c.b, halo.color.a));
        PlayerPrefs.SetFloat("lightKarma0", 115);
        Run(1);
        c = p.GetComponent<Renderer>().material.color;
        Assert.Equal((1f, 1f, 0.5f), (c.g, c.b, halo.color.a));
    }

    [Fact]
    public void MoonflowerEatOnGroundAndToadFramesForTenSeconds()
    {
        var p = Deer(0);
        Wake(p);
        p.SendMessage("usedMoonflower");
        Assert.Equal(("invisible", Anim(p).moonMat), (p.tag, p.GetComponent<Renderer>().material));
        p.SendMessage("removeMoonflower");
        Assert.Equal(("Player", Anim(p).normalMat), (p.tag, p.GetComponent<Renderer>().material));
        p.SendMessage("eatAnimation");
        Assert.Equal(new[] { "youngMisc6" }, Seen(p, 2, -2, 0.28f));
        Seen(p, 0, 0, 0.1f);
        p.SendMessage("eatAnimation");
        // An eat started mid-air, with no vertical movement, does not show misc6.
        Assert.NotEqual("youngMisc6", Tex(p));
        p.SendMessage("useToadTextures");
        Assert.NotNull(GameObject.Find("polymorphParticle(Clone)"));
        // Toad frames last just under ten seconds, and walk frames return within half a second
        // after that.
        Assert.All(Seen(p, 2, -2, 9.9f), n => Assert.StartsWith("toadTextures", n));
        Assert.StartsWith("youngWalk", Seen(p, 2, -2, 0.5f).Last());
    }

    [Fact]
    public void OnlineMessagesRunAsRpcsAndRemoteCopyFollowsSync()
    {
        // As a server, each message runs as an RPC with the same visible effects. For example,
        // growUp from stage 1 saves 2 and died shows teen1Misc0.
        Network.isServer = true;
        var r = Deer(1, null, 20);
        r.GetComponent<NetworkView>().isMine = false;
        Anim(r).syncScript = r.AddComponent<objectNetUpdate>();
        var p = Deer(1);
        Wake(p);
        p.SendMessage("dashed");
        Assert.Equal("teenMisc7", Tex(p));
        Seen(p, 0, -2, 0.3f);
        p.SendMessage("razorHoof");
        Seen(p, 0, -2, Frame);
        Assert.Equal(1, cam.Count("startShaking"));
        p.SendMessage("growUp");
        Assert.Equal(2, PlayerPrefs.GetInt("deerType0"));
        Run(0.7f);
        Assert.Equal(3, Rays(p));
        p.SendMessage("died");
        Assert.Equal("teen1Misc0", Tex(p));
        // A remote copy keeps young frames, and walks by its sync when its transform moves.
        Assert.Equal("youngIdle0", Tex(r));
        // Each pass moves the remote copy 0.04 left, then steps a frame: 2 units/s over 0.3 s, so
        // it walks and faces left at scale -2.
        for (int k = 0; k < 15; k++, EngineHost.Step(Frame))
            r.transform.position += Vector3.right * -0.04f;
        Assert.StartsWith("youngWalk", Tex(r));
        Assert.Equal(-2, r.transform.localScale.x);
        // Another player's elder stage reaches its remote copy; the elder achievement isn't ours.
        r.GetComponent<NetworkView>().RPC("networkSwitch", RPCMode.AllBuffered, 5, false);
        // An elder switch sent to the remote copy stages no chooseElder achievement on this
        // machine.
        Run(0.5f);
        Assert.DoesNotContain("chooseElder", ach.heard.Select(h => h.value));
    }
}
