/*
 * Tests check where the player is placed and what position it saves (playerLocation), and when the
 * firstTerrain pieces hide. Each test builds objects with the Game helpers, writes slot-0
 * PlayerPrefs, then advances simulated time with Run and Walk before asserting positions, saved
 * prefs and messages. Spawn adds the player's components while the object is inactive, so their
 * start-up code sees the configured settings. Ground puts a wide floor under the spawn point.
 */
using UnityEngine;
using Xunit;

public class PlayerPositionTests : Game
{
    /// <summary>A wide ground with a parent, as a terrain block's is.</summary>
    static void Ground(float x) => Box(Make("ground", new Vector3(x, -1, 0), Make("block", Vector3.zero).transform), new Vector3(1000, 1, 4));

    /// <summary>
    /// Deactivating first defers Unity's Awake and OnEnable until forceNewPos is set. The single
    /// Frame lets the component's start-up move the player.
    /// </summary>
    static GameObject Spawn(float x, bool forceNewPos = false)
    {
        var player = Player(new Vector3(x, 0.5f, 0.5f));
        player.SetActive(false);
        player.AddComponent<NetworkView>();
        player.AddComponent<playerLocation>().forceNewPos = forceNewPos;
        player.SetActive(true);
        Run(Frame);
        return player;
    }

    [Fact]
    public void PlayerSpawnsAtTheLastPositionAndRecordsWhereItStands()
    {
        Ground(0);
        PlayerPrefs.SetFloat("playerX0", 30);
        PlayerPrefs.SetFloat("playerY0", 2);
        var player = Spawn(0);
        // The saved x of 30 is used. Saved y 2 becomes 3, one unit higher, and z keeps the 0.5 the
        // player was created at.
        Assert.Equal(new Vector3(30, 3, 0.5f), player.transform.position);
        Walk(player, 10, 1.5f);
        Run(0.2f);
        // After walking right and settling, playerX0 equals the current x. playerY0 records the
        // standing height 0.5, to three decimals.
        Assert.Equal(player.transform.position.x, PlayerPrefs.GetFloat("playerX0"));
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("playerY0"), 3);
    }

    [Fact]
    public void SpawnPlaceFollowsGameModeForceNewPosAndAZeroX()
    {
        // Resets the engine, writes one slot-0 setup with save-point y 1 and last y 4, spawns at x
        // -9, and returns where the player ends up.
        Vector3 At(int mode, float saveX, float lastX, bool force = false, bool server = false)
        {
            EngineHost.Reset();
            Network.isServer = server;
            PlayerPrefs.SetInt("gameMode0", mode);
            PlayerPrefs.SetFloat("saveX0", saveX);
            PlayerPrefs.SetFloat("saveY0", 1);
            PlayerPrefs.SetFloat("playerX0", lastX);
            PlayerPrefs.SetFloat("playerY0", 4);
            return Spawn(-9, force).transform.position;
        }
        // The spawn position itself, expected whenever no saved place applies.
        var stays = new Vector3(-9, 0.5f, 0.5f);
        // Mode 1 uses the save point: x 7, y 1 + 1 = 2.
        Assert.Equal(new Vector3(7, 2, 0.5f), At(1, 7, 30));
        // Mode 2 uses the last position: x 30, y 4 + 1 = 5.
        Assert.Equal(new Vector3(30, 5, 0.5f), At(2, 7, 30));
        // forceNewPos puts the player 500 past the last x: 30 + 500 = 530.
        Assert.Equal(new Vector3(530, 5, 0.5f), At(0, 7, 30, force: true));
        // A zero save x, a zero last x, or running as server leaves the player where it spawned.
        Assert.Equal(stays, At(1, 0, 30));
        Assert.Equal(stays, At(0, 7, 0));
        Assert.Equal(stays, At(0, 7, 30, server: true));
    }

    [Fact]
    public void DistanceAchievementIsSentOnceAndNotAfterDying()
    {
        Ground(50000);
        var achievements = Make("achievementManager", Vector3.zero).AddComponent<Recorder>();
        var player = Spawn(50000);
        Run(0.2f);
        // After "died", walking no longer updates playerX0, and no achievement is sent.
        player.SendMessage("died");
        Walk(player, 10, 3);
        Assert.Equal(50000, PlayerPrefs.GetFloat("playerX0"));
        Assert.Equal(0, achievements.Count("completedAchievement"));
        Object.Destroy(player);
        // A fresh player walking right, back and right again earns longJohnSilver. A third player
        // afterwards at 50030 does not send it a second time.
        player = Spawn(50000);
        Walk(player, 10, 3);
        Walk(player, -10, 2);
        Walk(player, 10, 2);
        Assert.Equal("longJohnSilver", achievements.Last("completedAchievement"));
        Object.Destroy(player);
        Spawn(50030);
        Run(0.5f);
        Assert.Equal(1, achievements.Count("completedAchievement"));
    }

    /// <summary>
    /// The same inactive-then-active order as Spawn, so first and second are assigned before the
    /// component starts.
    /// </summary>
    static firstTerrain FirstTerrain()
    {
        var go = Make("firstTerrain", new Vector3(100, 0, 0));
        go.SetActive(false);
        var first = go.AddComponent<firstTerrain>();
        first.first = Make("first", Vector3.zero);
        first.second = Make("second", Vector3.zero);
        go.SetActive(true);
        return first;
    }

    [Fact]
    public void FirstTerrainHidesOncePassedAndShowsAgainOnGoingBack()
    {
        var player = Player(new Vector3(110, 0, 0));
        var t = FirstTerrain();
        // The player at x 110 is already past the firstTerrain at 100, so both pieces hide within
        // 0.3 s.
        Run(0.3f);
        Assert.False(t.first.activeSelf || t.second.activeSelf);
        player.transform.position = new Vector3(90, 0, 0);
        // After moving back to x 90, first is still hidden at 4.5 s and both show again by 5.1 s.
        Run(4.5f);
        Assert.False(t.first.activeSelf);
        Run(0.6f);
        Assert.True(t.first.activeSelf && t.second.activeSelf);
    }

    [Fact]
    public void FirstTerrainStaysInNetworkedGames()
    {
        // As server and as client alike, both pieces stay active.
        foreach (var server in new[] { true, false })
        {
            EngineHost.Reset();
            Network.isServer = server;
            Network.isClient = !server;
            Player(new Vector3(110, 0, 0));
            var t = FirstTerrain();
            Run(1);
            Assert.True(t.first.activeSelf && t.second.activeSelf);
        }
    }
}
