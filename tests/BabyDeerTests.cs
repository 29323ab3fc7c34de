using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class BabyDeerTests : Game
{
    /// <summary>
    /// Builds n textures named by name plus index. For example, T("sitTextures", 5) gives
    /// sitTextures0 through sitTextures4.
    /// </summary>
    internal static Texture[] T(string name, int n) => Enumerable.Range(0, n).Select(i => new Texture { name = name + i }).ToArray();
    /// <summary>
    /// Gives the name of the texture on the object's material, or null when the material has none.
    /// </summary>
    internal static string Tex(GameObject go) => go.GetComponent<Renderer>().material.mainTexture?.name;

    /// <summary>Spawns the baby prefab at x, as the game does near the player.</summary>
    static GameObject Baby(float x = 0, float run = 9)
    {
        var p = EngineHost.Prefab("babyDeer");
        p.AddComponent<CharacterController>();
        // The player trigger sits high, so low food touches only the controller.
        Box(p, new Vector3(4, 0.4f, 1), trigger: true).center = new Vector3(0, 0.8f, 0);
        p.AddComponent<Renderer>();
        var splash = Make("splash", Vector3.zero, p.transform);
        splash.AddComponent<ParticleSystem>();
        var baby = p.AddComponent<babyDeer>();
        baby.splash = splash;
        baby.runSpeed = run;
        var anim = p.AddComponent<babyAnimator>();
        // Each Texture[] field gets its own five textures. A field idleTextures2 therefore yields
        // idleTextures20 to idleTextures24, which is how the tests below tell frame sets apart.
        foreach (var f in typeof(babyAnimator).GetFields().Where(f => f.FieldType == typeof(Texture[])))
            f.SetValue(anim, T(f.Name, 5));
        anim.growParticle = EngineHost.Prefab("growRay");
        var death = EngineHost.Prefab("babyDeath");
        death.tag = "death";
        p.AddComponent<babyHealth>().deathAnimation = death;
        // Each call builds a fresh prefab and copies it, children and components included, to (x,
        // 0.5, 0.5).
        return (GameObject)Object.Instantiate(p, new Vector3(x, 0.5f, 0.5f), Quaternion.identity);
    }

    static float Most(float seconds, System.Func<float> f)
    {
        float most = float.MinValue;
        // The loop takes about seconds / Frame steps. The 1e-4 margin stops float rounding in t
        // from adding one extra step. With seconds near zero no step runs and float.MinValue comes
        // back.
        for (float t = 0; t < seconds - 1e-4f; t += Frame)
        {
            EngineHost.Step(Frame);
            most = System.Math.Max(most, f());
        }
        return most;
    }

    /// <summary>
    /// Only the x speed is read. Abs makes running left and running right count the same.
    /// </summary>
    static System.Func<float> Speed(GameObject baby) => () => System.Math.Abs(baby.GetComponent<CharacterController>().velocity.x);
    static float Dist(GameObject a, GameObject b) => Vector3.Distance(a.transform.position, b.transform.position);

    static Recorder Food(GameObject baby)
    {
        // The food is a 0.5 box centred 0.75 below the baby. Its Recorder hears what the baby
        // sends to it, such as stoleFood.
        var food = Make("berries", baby.transform.position + new Vector3(0, -0.75f, 0));
        food.tag = "Food";
        Box(food, Vector3.one * 0.5f, trigger: true);
        return food.AddComponent<Recorder>();
    }

    static void Feed(GameObject baby, int count)
    {
        for (int i = 0; i < count; i++)
        {
            var food = Food(baby);
            Run(0.3f);
            // Each food is removed after 0.3 s. The one extra frame lets the destroy take effect
            // before the next food is made.
            Object.Destroy(food.gameObject);
            Run(Frame);
        }
    }

    [Fact]
    public void SpawnedBabyRunsAfterThePlayerAndStopsWithinFive()
    {
        // Seeding fixes the random rolls, so the baby's speed and path repeat on every run.
        Random.InitState(3);
        Floor();
        var player = Player(new Vector3(14, 0.5f, 0.5f));
        var baby = Baby();
        Assert.True(Most(3.5f, Speed(baby)) > 8.9f);
        Assert.True(Dist(player, baby) < 5);
        player.transform.position = baby.transform.position + new Vector3(8, 0, 0);
        Run(3);
        Assert.True(Dist(player, baby) < 5);
    }

    [Fact]
    public void FifthBabyOfASaveSlotGrantsFamilyManOnce()
    {
        PlayerPrefs.SetInt("saveNum", 1);
        Floor();
        Player(new Vector3(3, 0.5f, 0.5f));
        var achievements = Make("achievementManager", Vector3.zero).AddComponent<Recorder>();
        // saveNum 1 selects the slot, so the count is kept under babyDeerCount1. The sixth baby
        // must not grant again, and the saved count must stay at 5.
        for (int i = 0; i < 4; i++) Baby();
        Assert.Equal(0, achievements.Count("completedAchievement"));
        Baby();
        Baby();
        Assert.Equal("familyMan", achievements.Last("completedAchievement"));
        Assert.Equal(1, achievements.Count("completedAchievement"));
        Assert.Equal(5, PlayerPrefs.GetInt("babyDeerCount1"));
    }

    [Fact]
    public void FollowsOnlyAPlayerWithinFifteen()
    {
        Floor();
        // The player starts 17.5 from the baby, beyond 15. Moving the player to 14.5 ahead brings
        // it within range.
        var player = Player(new Vector3(17.5f, 0.5f, 0.5f));
        var baby = Baby();
        // Before its first patrol roll at 0.5 s it only drifts toward the player, slowing down.
        Run(0.45f);
        Assert.True(Speed(baby)() < 3);
        player.transform.position = baby.transform.position + new Vector3(14.5f, 0, 0);
        Assert.True(Most(1.2f, Speed(baby)) > 8);
    }

    [Fact]
    public void TalkInputSitsAndStandsTheBabyOnlyWithThePlayerAtIt()
    {
        Floor();
        var player = Player(new Vector3(4, 0.5f, 0.5f));
        var baby = Baby();
        Talk(0.2f);
        Assert.Equal("idleTextures0", Tex(baby));
        // At x 4 talking has no effect, and at x 1 it makes the baby sit.
        player.transform.position = new Vector3(1, 0.5f, 0.5f);
        Talk(0.2f);
        Assert.Equal("sitTextures0", Tex(baby));
        // A held stick stands it up once; it must come back to rest before it sits it again.
        EngineHost.SetAxis("p1vertical", 1);
        Run(0.2f);
        Assert.Equal("idleTextures0", Tex(baby));
        EngineHost.SetAxis("p1vertical", 0);
        Run(Frame);
        EngineHost.SetAxis("p1vertical", 1);
        Run(Frame);
        Assert.Equal("sitTextures0", Tex(baby));
    }

    /// <summary>The x where a baby running from 0 toward a player at playerX first leaves the ground, or NaN.</summary>
    static float JumpX(float playerX, string ahead, bool trigger, float floorEnd = 500)
    {
        // Reset clears the scene because each test calls JumpX several times.
        EngineHost.Reset();
        // The 1000-wide floor is centred at floorEnd - 500, so it ends at floorEnd. With floorEnd
        // 5 the ground stops at x 5, above the pit at y -12.
        Box(Make("floor", new Vector3(floorEnd - 500, -1, 0)), new Vector3(1000, 1, 4));
        Box(Make("pit", new Vector3(0, -12, 0)), new Vector3(1000, 1, 4));
        Player(new Vector3(playerX, 0.5f, 0.5f));
        // The obstacle sits 0.68 of the way to the player. For playerX -14 that is x -9.52, and
        // the jump is expected between -7 and -2, before the baby reaches it.
        Box(Make(ahead, new Vector3(playerX * 0.68f, 0, 0.5f)), new Vector3(1, 2, 4), trigger);
        var baby = Baby(run: 12);
        for (int i = 0; i < 100; i++)
        {
            EngineHost.Step(Frame);
            // The baby starts at y 0.5, so rising above 0.8 counts as leaving the ground.
            if (baby.transform.position.y > 0.8f) return baby.transform.position.x;
        }
        return float.NaN;
    }

    [Fact]
    public void RunningBabyJumpsObstaclesAndFireAheadAndLongDrops()
    {
        Assert.InRange(JumpX(-14, "rock", false), -7, -2);
        Assert.True(float.IsNaN(JumpX(14, "bush", true)));
        // A trigger bush alone causes no jump, but the drop at x 5 does.
        Assert.InRange(JumpX(14, "bush", true, floorEnd: 5), 5, 6);
    }

    [Fact]
    public void BabyRunningRightJumpsFireFromAfarAsItDoesRunningLeft()
    {
        Assert.InRange(JumpX(-14, "forestfireSingle(Clone)", true), -7, -2);
        Assert.InRange(JumpX(14, "forestfireSingle(Clone)", true), 2, 7);
    }

    [Fact]
    public void InWaterTheBabySwimsSlowerAndIsPushedUp()
    {
        Floor();
        Player(new Vector3(10, 0.5f, 0.5f));
        // The water trigger is centred at y 10 and 21 tall, so it covers y -0.5 to 20.5, which
        // takes in the baby's whole run.
        Box(Make("underwater", new Vector3(0, 10, 0.5f)), new Vector3(100, 21, 4), trigger: true);
        var baby = Baby(run: 7);
        Run(1.2f);
        // With runSpeed 7 the x speed in water must be 2 to two decimal places.
        Assert.Equal(2, baby.GetComponent<CharacterController>().velocity.x, 2);
        Assert.True(baby.transform.position.y > 2);
        Assert.True(GameObject.Find("splash").GetComponent<ParticleSystem>().isPlaying);
    }

    [Fact]
    public void FoodHealsUpToTheStartAndEveryFifthGrowsTheBabyUpToThePlayersType()
    {
        PlayerPrefs.SetInt("saveNum", 2);
        PlayerPrefs.SetInt("deerType2", 1);
        Blocks(0, 3);
        Player(new Vector3(11, 0.5f, 0.5f));
        var baby = Baby(10);
        var health = baby.GetComponent<babyHealth>();
        Run(0.1f);
        baby.SendMessage("OnDamage", 1);
        var food = Food(baby);
        Run(0.3f);
        Assert.Equal(1, food.Count("stoleFood"));
        // After one hit, a single food brings health back to 5, and the three foods after it leave
        // it there.
        Assert.Equal(5, health.health);
        Object.Destroy(food.gameObject);
        Feed(baby, 3);
        Assert.Equal(5, health.health);
        Assert.Equal("idleTextures0", Tex(baby));
        Feed(baby, 1);
        // After the fifth food the frame is idleTextures20, frame 0 of the idleTextures2 field.
        Assert.Equal("idleTextures20", Tex(baby));
        Feed(baby, 5);
        // The growRay copies are counted among the baby's active children.
        Assert.Equal(3, baby.GetComponentsInChildren(typeof(Transform)).Count(t => t.name == "growRay(Clone)"));
        baby.SendMessage("setBlock");
        Run(0.6f);
        Assert.Equal(1, PlayerPrefs.GetInt("babyType2"));
        Assert.Equal(1, PlayerPrefs.GetInt("playerBlock2"));
        Assert.Equal(baby.transform.position.x, PlayerPrefs.GetFloat("playerX2"));
    }

    [Fact]
    public void EatFrameStaysForAFifthOfASecond()
    {
        Floor();
        Player(new Vector3(1, 0.5f, 0.5f));
        var baby = Baby();
        Run(0.2f);
        Food(baby);
        Run(0.1f);
        Assert.Equal("eatTextures0", Tex(baby));
        Run(0.2f);
        Assert.Equal("idleTextures0", Tex(baby));
    }

    [Fact]
    public void EachHitTakesOneAndAtZeroOrOnSpikesTheBabyDiesWithItsDeathAnimation()
    {
        Floor();
        Player(new Vector3(1, 0.5f, 0.5f));
        var baby = Baby();
        baby.GetComponent<babyHealth>().health = 2;
        Run(Frame);
        baby.SendMessage("OnDamage", 3);
        Run(Frame);
        // A hit of 3 takes only one point, so health 2 drops to 1 and no death copy appears yet.
        Assert.Equal(1, baby.GetComponent<babyHealth>().health);
        Assert.Empty(GameObject.FindGameObjectsWithTag("death"));
        baby.SendMessage("OnDamage", 1);
        Run(Frame);
        // The destroyed baby compares equal to null through Object's == operator.
        Assert.True(baby == null);
        var second = Baby();
        second.SendMessage("spikeHit");
        Run(Frame);
        Assert.True(second == null);
        // Both deaths, one by damage and one by spikes, leave a copy tagged death.
        Assert.Equal(2, GameObject.FindGameObjectsWithTag("death").Length);
    }
}
