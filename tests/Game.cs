using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Does the engine's part for a test: builds the common scene objects and runs frames. Each test
/// class derives from it, so every test starts on an empty engine.
/// </summary>
public abstract class Game
{
    public const float Frame = 0.02f;

    protected Game()
    {
        EngineHost.Reset();
    }

    public static void Run(float seconds)
    {
        for (float t = 0; t < seconds - 1e-4f; t += Frame) EngineHost.Step(Frame);
    }

    /// <summary>Runs frames while the player's movement controller moves it at the given speed.</summary>
    public static void Walk(GameObject who, float speedX, float seconds)
    {
        for (float t = 0; t < seconds - 1e-4f; t += Frame)
        {
            who.GetComponent<CharacterController>().Move(new Vector3(speedX * Frame, -2 * Frame, 0));
            EngineHost.Step(Frame);
        }
    }

    public static GameObject Make(string name, Vector3 position, Transform parent = null)
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.position = position;
        return go;
    }

    public static BoxCollider Box(GameObject go, Vector3 size, bool trigger = false)
    {
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>A long floor whose top is at y -0.5, where a player at y 0.5 stands.</summary>
    public static GameObject Floor()
    {
        var floor = Make("floor", new Vector3(0, -1, 0));
        Box(floor, new Vector3(1000, 1, 4));
        return floor;
    }

    public static GameObject Player(Vector3 position)
    {
        var player = Make("Player", position);
        player.tag = "Player";
        player.AddComponent<CharacterController>();
        return player;
    }

    /// <summary>Blocks of width 10 side by side, each with a ground child, under "Terrain".</summary>
    public static blockId[] Blocks(int first, int count)
    {
        var terrain = GameObject.Find("Terrain") ?? Make("Terrain", Vector3.zero);
        return Enumerable.Range(first, count).Select(n =>
        {
            var block = Make("block" + n, new Vector3(n * 10, 0, 0), terrain.transform);
            var id = block.AddComponent<blockId>();
            id.id = n;
            Box(Make("ground", new Vector3(n * 10, -1, 0), block.transform), new Vector3(10, 1, 4));
            return id;
        }).ToArray();
    }

    /// <summary>The dialogue box with its text, arrow, OK button and item bar.</summary>
    public static dialogueManager DialogueBox()
    {
        var box = Make("dialogueBox", Vector3.zero);
        box.SetActive(false);
        box.AddComponent<GUITexture>();
        box.AddComponent<AudioSource>();
        var manager = box.AddComponent<dialogueManager>();
        manager.dialogueText = Make("text", Vector3.zero, box.transform).AddComponent<GUIText>();
        manager.downArrow = Make("arrow", Vector3.zero, box.transform).AddComponent<GUITexture>();
        manager.okButton = Make("ok", Vector3.zero, box.transform).AddComponent<GUITexture>();
        manager.itemBar = Make("itemBar", Vector3.zero);
        manager.itemBar.AddComponent<Recorder>();
        box.SetActive(true);
        return manager;
    }

    /// <summary>Presses the talk button for one frame, then runs the given time.</summary>
    public static void Talk(float thenSeconds = Frame)
    {
        EngineHost.PressButton("key1down");
        Run(thenSeconds);
    }
}

/// <summary>
/// Stands in for the parts of the game outside this repository: records each message it gets,
/// with its value.
/// </summary>
public class Recorder : MonoBehaviour
{
    public List<(string message, object value)> heard = new List<(string, object)>();

    public object Last(string message) => heard.LastOrDefault(h => h.message == message).value;
    public int Count(string message) => heard.Count(h => h.message == message);

    void note(string message, object value = null) => heard.Add((message, value));

    void loadBlock(string text) => note("loadBlock", text);
    void spawnNewBlock(int n) => note("spawnNewBlock", n);
    void receiveLastEndPosition(Vector3 v) => note("receiveLastEndPosition", v);
    void removeBlockId(int n) => note("removeBlockId", n);
    void matchedId(Vector3 v) => note("matchedId", v);
    void receiveId(int n) => note("receiveId", n);
    void setDeathId(int n) => note("setDeathId", n);
    void updateDistanceLeaderboard(int n) => note("updateDistanceLeaderboard", n);
    void completedAchievement(string name) => note("completedAchievement", name);
    void stoppedTalking() => note("stoppedTalking");
    void startedTalking() => note("startedTalking");
    void cutShort() => note("cutShort");
    void recoverItemBar() => note("recoverItemBar");
    void dropItemBar() => note("dropItemBar");
    void savedGameFade() => note("savedGameFade");
    void deleteKey() => note("deleteKey");
    void questDone() => note("questDone");
    void gotHit(int n) => note("gotHit", n);
    void gotTamed() => note("gotTamed");
    void goLeft() => note("goLeft");
    void doEssence(Vector2 v) => note("doEssence", v);
    void subtractFood() => note("subtractFood");
    void stoleFood() => note("stoleFood");
    void startShaking(float f) => note("startShaking", f);
    void alreadyUsed() => note("alreadyUsed");
    void doFlash() => note("doFlash");
    void doTextureFlash() => note("doTextureFlash");
}
