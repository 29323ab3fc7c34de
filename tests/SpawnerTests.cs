/*
 * Tests contentSpawner, elderManager, spawnDeer and tameAnimal. Block builds a spawner with one
 * Recorder-carrying prefab per kind and one child marker per kind. Spawned finds the "(Clone)"
 * objects of those prefabs. Elder resets the engine, writes slot-1 quest and power prefs, and
 * reports which of the eight elder clones stands at the spawn point.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SpawnerTests : Game
{
    static readonly string[] Kinds = { "Food", "Food2", "Enemy", "Enemy2", "LootContainer" };

    // A marker of each kind at x 0 to 4, and a prefab of the kind's name.
    static GameObject[] Block(float chance, bool used = false)
    {
        var s = Make("block", default).AddComponent<contentSpawner>();
        // Each spawner field takes an array, so every kind's prefab is wrapped in a one-element
        // array.
        var p = Kinds.Select(k => new[] { EngineHost.Prefab(k) }).ToArray();
        foreach (var k in p) k[0].AddComponent<Recorder>();
        (s.food, s.food2, s.enemies, s.enemies2, s.lootContainers) = (p[0], p[1], p[2], p[3], p[4]);
        s.foodChance = s.food2Chance = s.enemyChance = s.enemy2Chance = s.containerChance = chance;
        // alreadyUsed is sent before the markers exist.
        if (used) s.SendMessage("alreadyUsed");
        // Marker i sits at x i, so a clone's x tells which marker spawned it.
        return Kinds.Select((k, i) => Make(k, new Vector3(i, 2, 0), s.transform)).ToArray();
    }

    /// <summary>
    /// Kinds with no clone are dropped, so the length is the number of kinds spawned so far.
    /// </summary>
    static Recorder[] Spawned() => Kinds.Select(k => GameObject.Find(k + "(Clone)")?.GetComponent<Recorder>()).Where(r => r != null).ToArray();

    [Fact]
    public void EachMarkerInTurnSpawnsItsKindAndHides()
    {
        var markers = Block(100);
        Run(3 * Frame);
        // After three frames only two of the five exist, so markers are handled one after another
        // over time.
        Assert.Equal(2, Spawned().Length);
        Run(0.2f);
        // By 0.2 s every kind has a clone at its own marker's x, every marker is hidden, and no
        // clone received any message.
        Assert.Equal(new float[] { 0, 1, 2, 3, 4 }, Spawned().Select(r => r.transform.position.x));
        Assert.All(markers, m => Assert.False(m.activeSelf));
        Assert.All(Spawned(), r => Assert.Empty(r.heard));
    }

    [Fact]
    public void ServerPassesOnAlreadyUsedClientOrZeroChanceSpawnsNothing()
    {
        Network.isServer = true;
        Block(100, true);
        Run(0.2f);
        // As server, each of the five clones hears alreadyUsed exactly once.
        Assert.Equal(5, Spawned().Count(r => r.Count("alreadyUsed") == 1));
        foreach (var client in new[] { true, false })
        {
            EngineHost.Reset();
            Network.isClient = client;
            // A client at chance 100 and an offline spawner at chance 0 both spawn nothing, yet
            // still hide their markers.
            var markers = Block(client ? 100 : 0);
            Run(0.2f);
            Assert.Empty(Spawned());
            Assert.All(markers, m => Assert.False(m.activeSelf));
        }
    }

    // net: 0 offline, 1 server, 2 client.
    static string Elder(int quest, int stage, int net = 0, params string[] powers)
    {
        EngineHost.Reset();
        (Network.isServer, Network.isClient) = (net == 1, net == 2);
        // saveNum 1 makes every slot key end in 1, e.g. questNum1.
        PlayerPrefs.SetInt("saveNum", 1);
        PlayerPrefs.SetInt("questNum1", quest);
        PlayerPrefs.SetInt("questStage1", stage);
        // For example, "jump" sets jumpPower1 to 1.
        foreach (var p in powers) PlayerPrefs.SetInt(p + "Power1", 1);
        var m = Make("elders", default).AddComponent<elderManager>();
        var names = "e0 e1 e2 e3 m0 m1 m2 m3".Split();
        // e0 to e3 are the single-player elders and m0 to m3 the multiplayer ones.
        m.elders = names.Take(4).Select(EngineHost.Prefab).ToArray();
        m.multiplayerElders = names.Skip(4).Select(EngineHost.Prefab).ToArray();
        m.spawnPoint = Make("spawn", new Vector3(5, 2, 0));
        Run(Frame);
        // A clone at x 5 came from the spawn point. SingleOrDefault throws if two stand there, and
        // "-" means none did.
        return names.SingleOrDefault(n => GameObject.Find(n + "(Clone)")?.transform.position.x == 5) ?? "-";
    }

    [Fact]
    public void ElderOfTheQuestAppearsAtTheSpawnPoint() => Assert.Equal("e0", Elder(2, 3));

    [Fact]
    public void EachQuestOrFirstMissingServerPowerSpawnsItsElder()
    {
        var quests = new[] { (6, 3), (8, 1), (11, 2), (12, 1) };
        // Quest/stage pairs 6/3, 8/1, 11/2 and 12/1 give e1, e2, e3 and e3. One stage later gives
        // nothing, and a client gets no elder.
        Assert.Equal("e1 e2 e3 e3".Split(), quests.Select(q => Elder(q.Item1, q.Item2)));
        Assert.All(quests, q => Assert.Equal("-", Elder(q.Item1, q.Item2 + 1)));
        Assert.Equal("-", Elder(2, 3, 2));
        var powers = "jump dash razor antler".Split();
        // A server holding the first n powers gets elder m-n. For n = 2 (jump, dash) that is m2,
        // and with all four held none spawns.
        Assert.Equal("m0 m1 m2 m3 -".Split(), Enumerable.Range(0, 5).Select(n => Elder(2, 3, 1, powers.Take(n).ToArray())));
    }

    [Fact]
    public void DeerSpawnsUpRightAndGoesLeftAfterAQuarterSecond()
    {
        var s = Make("spawner", new Vector3(1, 2, 0)).AddComponent<spawnDeer>();
        (s.deer = EngineHost.Prefab("deer")).AddComponent<Recorder>();
        Run(0.24f);
        var deer = GameObject.Find("deer(Clone)").GetComponent<Recorder>();
        // From the spawner at (1, 2) the deer appears at (21, 6), 20 right and 4 up. goLeft has
        // not been sent by 0.24 s and is sent once by 0.28 s.
        Assert.Equal((21f, 6f, 0), (deer.transform.position.x, deer.transform.position.y, deer.Count("goLeft")));
        Run(0.04f);
        Assert.Equal(1, deer.Count("goLeft"));
    }

    [Fact]
    public void OnlyWhatEntersInTheFirstHalfSecondIsTamed()
    {
        Box(Make("tamer", default), new Vector3(4, 4, 4), true).gameObject.AddComponent<tameAnimal>();
        // Two targets start at x 9, outside the 4-unit tamer box around the origin.
        var animals = new[] { 0, 1 }.Select(_ => Player(new Vector3(9, 0, 0)).AddComponent<Recorder>()).ToArray();
        Run(0.4f);
        animals[0].transform.position = default;
        Run(0.2f);
        animals[1].transform.position = default;
        Run(0.2f);
        // The first enters at 0.4 s and is tamed once. The second enters at 0.6 s and is not.
        Assert.Equal(new[] { 1, 0 }, animals.Select(r => r.Count("gotTamed")));
    }
}
