/*
 * Tests for dialogueManager: lines are typed out six to a page, input advances pages, and closing
 * notifies the player and the talker and restores the item bar. In game mode 1 closing also saves.
 * Open builds a fresh box and starts each dialogue, and results are read from the text, the
 * GUITextures and the Recorders.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class DialogueBoxTests : Game
{
    /// <summary>
    /// Counts saveTerrainData messages, to check that closing in game mode 1 asks for exactly one
    /// save.
    /// </summary>
    public class Generators : MonoBehaviour
    {
        public int saves;
        void saveTerrainData(bool all) => saves++;
    }

    dialogueManager box;
    Recorder player, talker;

    string Text => box.dialogueText.text;
    static string[] Lines(int n) => Enumerable.Range(1, n).Select(i => "line " + i).ToArray();
    static string Page(int n, int page) => string.Join("\n", Lines(n).Skip(6 * page).Take(6));

    void Open(int lines)
    {
        player = Make("Player", Vector3.zero).AddComponent<Recorder>();
        player.tag = "Player";
        talker = Make("elk", Vector3.zero).AddComponent<Recorder>();
        box = DialogueBox();
        // One frame runs before startDialogue so the new box has been through a frame before the
        // first message.
        Run(Frame);
        box.SendMessage("startDialogue", Lines(lines));
        // finishedObject names the talker that gets stoppedTalking or cutShort at the end.
        box.SendMessage("finishedObject", talker.gameObject);
    }

    static void Tap(float x)
    {
        EngineHost.SetTouches(new Touch { position = new Vector2(x, 300) });
        Run(Frame);
    }

    [Fact]
    public void EightLinesShowAsTwoPagesThenTheBoxClosesAndSavesInGameModeOne()
    {
        PlayerPrefs.SetInt("saveNum", 2);
        PlayerPrefs.SetInt("gameMode2", 1);
        PlayerPrefs.SetFloat("playerX2", 41.5f);
        PlayerPrefs.SetFloat("playerY2", 3);
        PlayerPrefs.SetInt("playerBlock2", 4);
        var gui = Make("GUI", Vector3.zero).AddComponent<Recorder>();
        var generators = Make("Generators", Vector3.zero).AddComponent<Generators>();
        Open(8);
        Run(0.62f);
        // At 0.62 s only "lin" has been typed, the typing sound plays, and the box is at half
        // alpha.
        Assert.Equal("lin", Text);
        Assert.True(box.GetComponent<AudioSource>().isPlaying);
        Assert.Equal(0.5f, box.GetComponent<GUITexture>().color.a);
        // A talk press while typing completes the page at once.
        Talk(0.5f);
        Assert.Equal(Page(8, 0), Text);
        // The second page types out on its own and replaces the first.
        Talk(0.8f);
        Assert.Equal("line 7\nline 8", Text);
        Assert.False(box.GetComponent<AudioSource>().isPlaying);
        Assert.Equal(0, player.Count("stoppedTalking"));
        Talk(0.6f);
        Assert.Equal(1, player.Count("stoppedTalking"));
        Assert.Equal(1, talker.Count("stoppedTalking"));
        Assert.Equal(1, box.itemBar.GetComponent<Recorder>().Count("recoverItemBar"));
        Assert.Equal(0f, box.GetComponent<GUITexture>().color.a);
        // With saveNum 2 in game mode 1, closing copies playerX2, playerY2 and playerBlock2 into
        // the save keys and sends one savedGameFade and one save.
        Assert.Equal(41.5f, PlayerPrefs.GetFloat("saveX2"));
        Assert.Equal(3f, PlayerPrefs.GetFloat("saveY2"));
        Assert.Equal(4, PlayerPrefs.GetInt("saveBlock2"));
        Assert.Equal(1, gui.Count("savedGameFade"));
        Assert.Equal(1, generators.saves);
    }

    [Fact]
    public void JumpJoystickStickAndMiddleTouchesEachPressOncePerPush()
    {
        Open(18);
        Run(0.6f);
        Tap(200);
        Tap(800);
        Assert.NotEqual(Page(18, 0), Text);
        // Touches at x 200 and x 800 do not complete the page, but one at x 500 does.
        Tap(500);
        Run(0.3f);
        Assert.Equal(Page(18, 0), Text);
        EngineHost.SetTouches();
        Run(Frame);
        Tap(500);
        EngineHost.SetTouches();
        // A fresh middle tap after release moves to page 2, which starts typing from its first
        // line.
        Assert.StartsWith("l", Text);
        Assert.StartsWith(Text, Page(18, 1));
        EngineHost.PressButton("p1jump");
        Run(Frame);
        Assert.Equal(Page(18, 1), Text);
        EngineHost.SetAxis("p1vertical", 0.7f);
        Run(0.1f);
        // A vertical axis of 0.7 is not enough to act. A value of 1 advances to the partly typed
        // third page.
        Assert.Equal(Page(18, 1), Text);
        EngineHost.SetAxis("p1vertical", 1);
        Run(0.3f);
        Assert.StartsWith(Text, Page(18, 2));
        Assert.NotEqual(Page(18, 2), Text);
        EngineHost.SetAxis("p1vertical", 0);
        Run(Frame);
        EngineHost.SetAxis("win-dpad-vert", 1);
        Run(Frame);
        Assert.Equal(Page(18, 2), Text);
        EngineHost.SetAxis("win-dpad-vert", 0);
        // On the fully shown last page, joystick button 6 closes the box.
        EngineHost.PressKey(KeyCode.Joystick1Button6);
        Run(Frame);
        Assert.Equal(1, player.Count("stoppedTalking"));
    }

    [Fact]
    public void ArrowBlinksWhileMorePagesFollowAndOkShowsOnTheLast()
    {
        Open(7);
        Run(0.6f);
        Talk(0.3f);
        Assert.True(box.downArrow.enabled);
        // The down arrow toggles every 0.2 s while another page follows. On the last page it stays
        // off, and OK appears once typing ends.
        Run(0.2f);
        Assert.False(box.downArrow.enabled);
        Run(0.2f);
        Assert.True(box.downArrow.enabled);
        Assert.False(box.okButton.enabled);
        Talk(0.1f);
        Assert.False(box.downArrow.enabled);
        Run(0.7f);
        Assert.True(box.okButton.enabled);
        Assert.False(box.downArrow.enabled);
    }

    [Fact]
    public void CutShortAndEmptyDialoguesCloseWithoutPagesOrSavingOutsideGameModeOne()
    {
        // Game mode 2 for save 0 means closing must leave saveX0 at 0 even though playerX0 is set.
        PlayerPrefs.SetInt("gameMode0", 2);
        PlayerPrefs.SetFloat("playerX0", 5);
        Open(3);
        Run(1.7f);
        // proceed(false) cuts the dialogue short. The talker gets cutShort instead of
        // stoppedTalking, while the player and the item bar are still notified.
        box.SendMessage("proceed", false);
        Run(Frame);
        Assert.True(string.IsNullOrEmpty(Text));
        Assert.Equal(1, talker.Count("cutShort"));
        Assert.Equal(0, talker.Count("stoppedTalking"));
        Assert.Equal(1, player.Count("stoppedTalking"));
        Assert.Equal(1, box.itemBar.GetComponent<Recorder>().Count("recoverItemBar"));
        Assert.Equal(0f, PlayerPrefs.GetFloat("saveX0"));
        Talk(0.6f);
        Assert.True(string.IsNullOrEmpty(Text));
        // With no lines the box opens and closes, telling the player even when it is tagged invisible.
        player.tag = "invisible";
        box.SendMessage("startDialogue", new string[0]);
        Run(0.6f);
        Assert.True(string.IsNullOrEmpty(Text));
        Assert.Equal(2, player.Count("stoppedTalking"));
        Assert.Equal(1, talker.Count("stoppedTalking"));
        // Cut short while typing tells the invisible player too, then a new dialogue shows its own page only.
        box.SendMessage("startDialogue", Lines(3));
        Run(0.62f);
        box.SendMessage("proceed", false);
        Assert.Equal(3, player.Count("stoppedTalking"));
        box.SendMessage("startDialogue", new[] { "Good" });
        Run(1f);
        Assert.Equal("Good", Text);
    }
}
