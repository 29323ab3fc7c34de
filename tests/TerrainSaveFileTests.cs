/*
 * Tests xmlManager's handling of slot 2's SaveData2.xml. Open resets the engine, points
 * persistentDataPath at a per-test temporary directory, writes a file made of B blocks and
 * optional End entries, and sets the mode and block prefs. It then builds MainTerrain under
 * Generators with a Recorder standing in for the generator, plus Inventory and achievementManager
 * objects, and runs five frames. Loaded lists the block text sent with loadBlock, SaveFile reads
 * the file back, and Dispose deletes the directory.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class TerrainSaveFileTests : Game, IDisposable
{
    /// <summary>
    /// xUnit makes a new instance per test, so each test gets its own directory.
    /// </summary>
    readonly string dir = Directory.CreateTempSubdirectory().FullName;
    Recorder generator, achievements;
    GameObject main;

    /// <summary>
    /// B(3) is "&lt;3&gt;&lt;type&gt;t3&lt;/type&gt;&lt;/3&gt;", an element named by its block
    /// number.
    /// </summary>
    static string B(int n) => $"<{n}><type>t{n}</type></{n}>";
    static string Lines(params int[] blocks) => string.Join("\n", blocks.Select(B));
    static string End(float x, float y) => $"<lastEndPosition><x>{x}</x><y>{y}</y></lastEndPosition>";
    string SaveFile => File.ReadAllText(Path.Combine(dir, "SaveData2.xml"));
    /// <summary>
    /// Only loadBlock messages count, and their payload is the block's XML text.
    /// </summary>
    string[] Loaded => generator.heard.Where(h => h.message == "loadBlock").Select(h => (string)h.value).ToArray();

    /// <summary>Slot 2's save file and prefs, then the scene, run until the blocks are loaded.</summary>
    void Open(string file, int mode, int saveBlock, int playerBlock)
    {
        EngineHost.Reset();
        Application.persistentDataPath = dir;
        File.WriteAllText(Path.Combine(dir, "SaveData2.xml"), file);
        PlayerPrefs.SetInt("saveNum", 2);
        PlayerPrefs.SetInt("gameMode2", mode);
        PlayerPrefs.SetInt("saveBlock2", saveBlock);
        PlayerPrefs.SetInt("playerBlock2", playerBlock);
        // MainTerrain sits under Generators.
        main = Make("MainTerrain", Vector3.zero, Make("Generators", Vector3.zero).transform);
        generator = main.AddComponent<Recorder>();
        main.AddComponent<xmlManager>();
        Make("Inventory", Vector3.zero, Make("GUI", Vector3.zero).transform).AddComponent<inventoryManager>();
        achievements = Make("achievementManager", Vector3.zero).AddComponent<Recorder>();
        // Five frames give the loader time to send the end position and every block.
        Run(5 * Frame);
    }

    public void Dispose() => Directory.Delete(dir, true);

    [Fact]
    public void SceneStartSendsTheLastEndPositionThenLoadsTheSavedBlocksAroundThePlayersBlock()
    {
        Open(Lines(Enumerable.Range(0, 13).ToArray()) + "\n" + End(39.5f, 2), 0, 1, 6);
        // receiveLastEndPosition comes first and carries (39.5, 2, 0). Then blocks 3 to 9 load,
        // three either side of player block 6.
        Assert.Equal("receiveLastEndPosition", generator.heard[0].message);
        Assert.Equal(new Vector3(39.5f, 2, 0), generator.Last("receiveLastEndPosition"));
        Assert.Equal(Enumerable.Range(3, 7).Select(B), Loaded);
    }

    [Fact]
    public void GameModeOneStartsAtTheSavePointBlockOtherModesAtThePlayersBlock()
    {
        var file = Lines(Enumerable.Range(0, 16).ToArray());
        Open(file, 1, 10, 4);
        // Mode 1 centres on save block 10, loading 7 to 13. Mode 2 centres on player block 4,
        // loading 1 to 7.
        Assert.Equal(Enumerable.Range(7, 7).Select(B), Loaded);
        Open(file, 2, 10, 4);
        Assert.Equal(Enumerable.Range(1, 7).Select(B), Loaded);
    }

    [Fact]
    public void SaveWithoutLastEndPositionSendsTheDefault()
    {
        Open(Lines(0, 1), 0, 0, 0);
        // With no lastEndPosition in the file, (111.5, 0, 0) is sent.
        Assert.Equal(new Vector3(111.5f, 0, 0), generator.Last("receiveLastEndPosition"));
    }

    [Fact]
    public void MissingPlayersBlockFallsBackToTheHighestSavedBlocks()
    {
        // Blocks 0 to 9: the first missing is 10, four back is 6, so 3 to 9 load.
        Open(Lines(Enumerable.Range(0, 10).ToArray()), 0, 0, 20);
        Assert.Equal(Enumerable.Range(3, 7).Select(B), Loaded);
        // Both the player block and the save block are rewritten to the fallback block 6.
        Assert.Equal(6, PlayerPrefs.GetInt("playerBlock2"));
        Assert.Equal(6, PlayerPrefs.GetInt("saveBlock2"));
        // Too few blocks to step back four: from block 0.
        Open(Lines(0, 1, 2), 1, 7, 7);
        Assert.Equal(new[] { B(0), B(1), B(2) }, Loaded);
        // The save block is reset to 0.
        Assert.Equal(0, PlayerPrefs.GetInt("saveBlock2"));
    }

    [Fact]
    public void CheckBlockLoadsASavedBlockAndAsksForANewOne()
    {
        Open(Lines(0, 1, 2, 3), 0, 0, 0);
        PlayerPrefs.SetInt("currentBlock2", 3);
        generator.heard.Clear();
        main.BroadcastMessage("checkBlock", 2);
        // A saved block 2 is loaded and currentBlock stays 3.
        Assert.Equal(new[] { B(2) }, Loaded);
        Assert.Equal(3, PlayerPrefs.GetInt("currentBlock2"));
        main.BroadcastMessage("checkBlock", 4);
        // A block missing from the file is requested with spawnNewBlock, currentBlock becomes 4,
        // and nothing more is loaded.
        Assert.Equal(4, generator.Last("spawnNewBlock"));
        Assert.Equal(4, PlayerPrefs.GetInt("currentBlock2"));
        Assert.Single(Loaded);
    }

    [Fact]
    public void NewBlocksAndOneLastEndPositionAreWrittenWithTheDistanceAndModeOneSavePoint()
    {
        // The file holds two end positions between its blocks.
        Open(B(0) + "\n" + End(9.5f, 1) + "\n" + B(1) + "\n" + End(19.5f, 2) + "\n" + B(2), 1, 0, 2);
        // CreateXML appends block 3, and the second replaceLastPos overrides the first.
        main.SendMessage("CreateXML", B(3));
        main.SendMessage("replaceLastPos", new Vector3(29.5f, 3, 0));
        main.SendMessage("replaceLastPos", new Vector3(39.5f, 3, 0));
        PlayerPrefs.SetFloat("playerX2", 37.8f);
        PlayerPrefs.SetFloat("playerY2", 1.5f);
        PlayerPrefs.SetInt("playerBlock2", 3);
        main.SendMessage("saveTerrainData", false);
        // The rewritten file keeps all blocks and only the last end position, (39.5, 3). Blank
        // lines are collapsed before comparing.
        Assert.Equal(Lines(0, 1, 2, 3) + "\n" + End(39.5f, 3), SaveFile.Replace("\n\n", "\n"));
        // Player x 37.8 is reported to the distance leaderboard as 37.
        Assert.Equal(37, achievements.Last("updateDistanceLeaderboard"));
        PlayerPrefs.SetInt("gameMode2", 0);
        main.SendMessage("saveTerrainData", true);
        // A save in mode 0 leaves the save-point prefs untouched.
        Assert.Equal(0, PlayerPrefs.GetInt("saveBlock2"));
        Assert.Equal(0f, PlayerPrefs.GetFloat("saveX2"));
        PlayerPrefs.SetInt("gameMode2", 1);
        main.SendMessage("saveTerrainData", true);
        // In mode 1 the save point takes player block 3 and position (37.8, 1.5).
        Assert.Equal(3, PlayerPrefs.GetInt("saveBlock2"));
        Assert.Equal(37.8f, PlayerPrefs.GetFloat("saveX2"));
        Assert.Equal(1.5f, PlayerPrefs.GetFloat("saveY2"));
    }

    [Fact]
    public void ProphecySaveWritesTheFileAndLoadsTheProphecyLevel()
    {
        Open(Lines(0, 1), 1, 0, 1);
        PlayerPrefs.SetInt("playerBlock2", 1);
        main.SendMessage("CreateXML", B(2));
        main.SendMessage("doProphecySave");
        // The file gains block 2, the save block takes player block 1, and the "prophecy" level is
        // loaded.
        Assert.Equal(Lines(0, 1, 2), SaveFile);
        Assert.Equal(1, PlayerPrefs.GetInt("saveBlock2"));
        Assert.Equal("prophecy", Application.loadedLevelName);
    }

    [Fact]
    public void BlocksBelowZeroAreSkippedAndAMissingBlockPrintsAnError()
    {
        var output = new StringWriter();
        var was = Console.Out;
        // Console output is captured to check the error line. finally restores it even if Open
        // throws.
        Console.SetOut(output);
        try { Open(Lines(0, 1, 3, 4), 0, 0, 1); }
        finally { Console.SetOut(was); }
        // Around player block 1, blocks -2 and -1 are skipped, the missing block 2 prints the
        // error once, and 0, 1, 3 and 4 load.
        Assert.Equal(new[] { B(0), B(1), B(3), B(4) }, Loaded);
        Assert.Single(output.ToString().Split('\n'), l => l.Trim() == "ERROR, NO PREVIOUS BLOCK WAS FOUND.");
    }
}
