/*
 * Tests how blockId scripts on terrain blocks ask for nearby blocks and drop far ones as players
 * move. BlockAsks sits on MainTerrain under Generators and turns each checkBlock into "+n" and
 * each checkPreviousBlock into "-n". Its heard list, inherited from Recorder, gives the
 * removeBlockId values. Walker gives a player a NetworkView and a playerLocation, and NetBlocks
 * puts a NetworkView on each block for the server cases.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Hears the generator's block requests: "+n" for checkBlock, "-n" for checkPreviousBlock.</summary>
public class BlockAsks : Recorder
{
    public System.Collections.Generic.List<string> asks = new System.Collections.Generic.List<string>();
    void checkBlock(int n) => asks.Add("+" + n);
    void checkPreviousBlock(int n) => asks.Add("-" + n);
}

public class BlockStreamingTests : Game
{
    readonly BlockAsks gen;

    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets its own generator object.
    /// </summary>
    public BlockStreamingTests() =>
        gen = Make("MainTerrain", Vector3.zero, Make("Generators", Vector3.zero).transform).AddComponent<BlockAsks>();

    /// <summary>
    /// Gives the values of every removeBlockId the generator heard, in order of arrival.
    /// </summary>
    int[] Removed() => gen.heard.Where(h => h.message == "removeBlockId").Select(h => (int)h.value).ToArray();

    static blockId[] NetBlocks(int first, int count)
    {
        var blocks = Blocks(first, count);
        foreach (var b in blocks) b.gameObject.AddComponent<NetworkView>();
        return blocks;
    }

    static GameObject Walker(float x)
    {
        var player = Player(new Vector3(x, 0.5f, 0.5f));
        player.AddComponent<NetworkView>();
        player.AddComponent<playerLocation>();
        return player;
    }

    [Fact]
    public void WalkingRightAsksForBlocksThreeAheadAndDropsTheFarOnes()
    {
        Blocks(0, 5);
        var player = Walker(0);
        Walk(player, 10, 4.2f);
        // Walking right reaches block 4, which asks for 4 through 7, three ahead, and drops block
        // 0.
        Assert.Equal(new[] { "+4", "+5", "+6", "+7" }, gen.asks);
        Assert.Equal(new[] { 0 }, Removed());
        Assert.Null(GameObject.Find("Terrain/block0"));
        Assert.Equal(4, PlayerPrefs.GetInt("playerBlock0"));
    }

    [Fact]
    public void MovingBackAsksForThreeBehindAndKeepsSevenBlocks()
    {
        var b = Blocks(6, 9);
        b[4].SendMessage("checkId");
        // Blocks 6 to 14 with block 10 checked: 6 and 14 lie 4 away and are removed, which keeps 7
        // to 13, seven blocks.
        Assert.Equal(new[] { 6, 14 }, Removed());
        gen.heard.Clear();
        Run(Frame);
        b[3].SendMessage("checkId");
        // Block 9 asks for 13 and 6 and removes 13, which is 4 away.
        Assert.Equal(new[] { "+13", "-6" }, gen.asks);
        Assert.Equal(new[] { 13 }, Removed());
    }

    [Fact]
    public void ServerAsksForItsPlayerAndTheClientsFromTheBlockStoodOn()
    {
        Network.isServer = true;
        var b = NetBlocks(6, 9);
        Walk(Walker(90), 10, 1);
        b[3].SendMessage("checkClientId");
        b[4].SendMessage("checkClientId");
        b[3].SendMessage("checkClientId");
        b[3].SendMessage("checkNetworkId", false);
        // Server's player 0 to 9 to 10; the client's 0 to 9, 9 to 10, 10 back to 9 (asks 13 and 6 from
        // the block stood on, not 12 and 7 from its last one); server's back to 9.
        Assert.Equal(new[] { "+12", "+13", "+12", "+13", "-6", "-6" }, gen.asks);
        Assert.Equal(9, PlayerPrefs.GetInt("clientId0"));
        Network.isServer = false;
        b[5].SendMessage("checkNetworkId", false);
        // Once isServer is false, checkNetworkId adds no asks.
        Assert.Equal(6, gen.asks.Count);
    }

    [Fact]
    public void NetworkDestroyDropsABlockOnlyWhenBothPlayersAreFarFromIt()
    {
        NetBlocks(0, 31);
        // These are the blocks more than 3 from both 10 and 20: 0 to 6, 14 to 16 and 24 to 30.
        // Swapping server and client must give the same set.
        var far = Enumerable.Range(0, 31).Where(n => Math.Abs(n - 10) > 3 && Math.Abs(n - 20) > 3).ToArray();
        foreach (var (server, client) in new[] { (10, 20), (20, 10) })
        {
            PlayerPrefs.SetInt("playerBlock0", server);
            PlayerPrefs.SetInt("clientId0", client);
            gen.heard.Clear();
            GameObject.Find("Terrain").BroadcastMessage("networkDestroy");
            Assert.Equal(far, Removed());
        }
        // One frame lets the destroys take effect. Block 7 is within 3 of 10 and stays.
        Run(Frame);
        Assert.Null(GameObject.Find("Terrain/block0"));
        Assert.NotNull(GameObject.Find("Terrain/block7"));
    }

    [Fact]
    public void BlockTellsItsIdToAskersAndOnlyTheMatchingOneItsPosition()
    {
        var b = Blocks(4, 3);
        var deer = Make("deer", Vector3.zero).AddComponent<Recorder>();
        b[1].SendMessage("returnId", deer.gameObject);
        b[1].SendMessage("returnBabyId", deer.gameObject);
        GameObject.Find("Terrain").BroadcastMessage("returnMatchId", 6);
        // Block 5 answers both returnId and returnBabyId with its own id.
        Assert.Equal(5, deer.Last("receiveId"));
        Assert.Equal(5, deer.Last("setDeathId"));
        // Only block 6 matches, so the generator hears one matchedId carrying block 6's position
        // (60, 0, 0).
        Assert.Equal(new Vector3(60, 0, 0), gen.Last("matchedId"));
        Assert.Equal(1, gen.Count("matchedId"));
    }
}
