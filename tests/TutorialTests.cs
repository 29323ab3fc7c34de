/*
 * Tests tutorialManager hints and tutorialTrigger. Box builds the hint box inactive, with a
 * transparent panel and two transparent lines, then activates it and adds three touch buttons
 * under GUI that record messages. Show sends setTutorial with the hint type in x and then advances
 * time. Trigger builds a thin trigger box for a hint type with a delay. Tests assert the line text
 * and the alpha values as hints fade in, hold and fade out.
 */
using UnityEngine;
using Xunit;

public class TutorialTests : Game
{
    /// <summary>
    /// White at zero alpha, so every fade starts invisible.
    /// </summary>
    static readonly Color Clear = new Color(1, 1, 1, 0);
    tutorialManager tut;
    GUITexture panel;

    /// <summary>The hidden box with its two lines, and the touch buttons the hints flash.</summary>
    Recorder Box(string flashed = "skill-mobile")
    {
        var box = Make("tutorialBox", Vector3.zero);
        box.SetActive(false);
        panel = box.AddComponent<GUITexture>();
        panel.color = Clear;
        tut = box.AddComponent<tutorialManager>();
        tut.line1 = Line(box);
        tut.line2 = Line(box);
        box.SetActive(true);
        var gui = Make("GUI", Vector3.zero);
        Recorder hit = null;
        foreach (var name in new[] { "skill-mobile", "power-mobile", "jump-mobile" })
        {
            var r = Make(name, Vector3.zero, gui.transform).AddComponent<Recorder>();
            // Only the recorder of the button named by flashed is returned, for counting flashes.
            if (name == flashed) hit = r;
        }
        return hit;
    }

    static GUIText Line(GameObject box)
    {
        var line = Make("line", Vector3.zero, box.transform).AddComponent<GUIText>();
        line.color = Clear;
        return line;
    }

    void Show(int type, float then = 0.5f)
    {
        tut.SendMessage("setTutorial", new Vector2(type, 0));
        Run(then);
    }

    static GameObject Trigger(float x, int type, float delay)
    {
        var t = Make("trigger", new Vector3(x, 0.5f, 0.5f));
        Box(t, new Vector3(1, 4, 4), trigger: true);
        var tt = t.AddComponent<tutorialTrigger>();
        tt.tutorialType = type;
        tt.delay = delay;
        return t;
    }

    [Fact]
    public void WalkingIntoATriggerFadesItsHintInAfterTheDelayHoldsItThenFadesOut()
    {
        Floor();
        Box();
        var player = Player(new Vector3(0, 0.5f, 0.5f));
        var trigger = Trigger(4, 3, 1);
        Walk(player, 5, 0.7f);
        // Walking into the trigger destroys it, which Unity's == null reports, and the panel is
        // still invisible during the delay.
        Assert.True(trigger == null);
        Assert.Equal(0, panel.color.a);
        Run(1.4f);
        // After the 1 s delay, hint 3 shows. The panel fades to about 0.5 alpha and the lines to
        // about 1.
        Assert.Equal("Tap middle of screen", tut.line1.text);
        Assert.Equal("eat food and replenish hunger.", tut.line2.text);
        Assert.InRange(panel.color.a, 0.5f, 0.55f);
        Assert.InRange(tut.line2.color.a, 0.99f, 1.1f);
        Run(4.8f);
        // The hint is still held 4.8 s later and is fully faded out 0.6 s after that.
        Assert.InRange(panel.color.a, 0.5f, 0.55f);
        Run(0.6f);
        Assert.True(panel.color.a <= 0);
        Assert.True(tut.line1.color.a <= 0);
    }

    [Fact]
    public void WordingFollowsAConnectedControllerElseTheTouchSetting()
    {
        var skill = Box();
        EngineHost.SetJoystickNames("pad");
        Run(0.1f);
        Show(2);
        // A connected controller gives button wording.
        Assert.Equal("enemy and press the X Button.", tut.line2.text);
        EngineHost.SetJoystickNames();
        // The 6 s gaps let each earlier hint finish before the next is shown.
        Run(6);
        Show(2, 6);
        // With no controller and the touch settings off, swipe wording shows and nothing flashes.
        Assert.Equal("To attack, swipe left or", tut.line1.text);
        Assert.Equal(0, skill.Count("doFlash"));
        PlayerPrefs.SetInt("swipeSet", 1);
        PlayerPrefs.SetInt("buttonSet", 1);
        Show(2);
        // swipeSet and buttonSet at 1 give S-button wording and flash skill-mobile once.
        Assert.Equal("enemy and press S button.", tut.line2.text);
        Assert.Equal(1, skill.Count("doFlash"));
    }

    [Fact]
    public void ChainingHintsShowTheirFollowUpSixSecondsLater()
    {
        var power = Box("power-mobile");
        foreach (var (first, next) in new[] { (1, "Assign items and powers to 1-6"), (7, "While next to a baby, tap middle"),
            (9, "Click gold arrow below, select"), (13, "Press large button on") })
        {
            // Hints 1, 7, 9 and 13 each bring their follow-up line after more than 5.9 s and by
            // 6.1 s. The extra 12 s clears the follow-up before the next pair.
            Show(first, 5.9f);
            Assert.NotEqual(next, tut.line1.text);
            Run(0.2f);
            Assert.Equal(next, tut.line1.text);
            Run(12);
        }
        // Over the four chains, power-mobile receives doTextureFlash exactly once.
        Assert.Equal(1, power.Count("doTextureFlash"));
    }

    [Fact]
    public void AHintArrivingWhileOneShowsIsDropped()
    {
        Box();
        Show(3, 1);
        // Hint 4 arrives 1 s into hint 3, so hint 3's text remains and then fades out.
        Show(4, 6);
        Assert.Equal("eat food and replenish hunger.", tut.line2.text);
        Assert.True(panel.color.a <= 0);
    }

    [Fact]
    public void ForceOffHidesTheHintAtOnceAndLetsTheNextOneIn()
    {
        Box();
        Show(3, 1);
        tut.SendMessage("forceOff");
        // forceOff zeroes every alpha at once, and the next hint then fades in normally.
        Assert.Equal(0, panel.color.a);
        Assert.Equal(0, tut.line1.color.a);
        Assert.Equal(0, tut.line2.color.a);
        Show(4);
        Assert.Equal("interact with others.", tut.line2.text);
        Assert.True(panel.color.a >= 0.5f);
    }

    [Fact]
    public void TutorialSetOneTurnsTheBoxOffAndTriggersStay()
    {
        PlayerPrefs.SetInt("tutorialSet", 1);
        Floor();
        Box();
        Run(0.1f);
        // tutorialSet 1 turns the box off within 0.1 s, and a trigger walked into is not
        // destroyed.
        Assert.False(tut.gameObject.activeSelf);
        var player = Player(new Vector3(0, 0.5f, 0.5f));
        var trigger = Trigger(4, 3, 0);
        Walk(player, 5, 1);
        Assert.True(trigger != null);
    }
}
