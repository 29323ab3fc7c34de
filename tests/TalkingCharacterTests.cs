/*
 * Tests dialogueOnly characters. Character creates the dialogue box and player on its first call,
 * then builds an inactive fox with a trigger, quest 2 stage 1, one dialogue line, the post line
 * "Bye." and a feather reward tagged Item. TalkTo opens a talk, checks the shown text and closes
 * it. Items counts Item-tagged objects to show whether a reward was given.
 */
using UnityEngine;
using Xunit;

public class TalkingCharacterTests : Game
{
    dialogueManager box;
    GameObject player;

    dialogueOnly Character(float x, string itemKey, string line)
    {
        // ??= keeps a single box and player when a test builds several characters.
        box ??= DialogueBox();
        player ??= Player(new Vector3(0, 0.5f, 0.5f));
        var go = Make("fox", new Vector3(x, 0.5f, 0.5f));
        go.SetActive(false);
        Box(go, new Vector3(4, 4, 4), trigger: true);
        var fox = go.AddComponent<dialogueOnly>();
        fox.questId = 2;
        fox.questStage = 1;
        fox.itemString = itemKey;
        fox.dialogue = new[] { line };
        fox.postDialogue = new[] { "Bye." };
        fox.itemAfterTalking = EngineHost.Prefab("feather");
        fox.itemAfterTalking.tag = "Item";
        go.AddComponent<Recorder>();
        go.SetActive(true);
        return fox;
    }

    void TalkTo(string expected)
    {
        // 1.2 s of talking opens the dialogue and 0.3 s more closes it.
        Talk(1.2f);
        Assert.Equal(expected, box.dialogueText.text);
        Talk(0.3f);
    }

    static int Items => GameObject.FindGameObjectsWithTag("Item").Length;

    [Fact]
    public void TalkSavesProgressAtOnceAndGivesTheItemAndMessageOnceWhenItEnds()
    {
        Floor();
        var fox = Character(12, "feather", "Take this.");
        fox.itemParticle = EngineHost.Prefab("sparkle");
        fox.messageAfterTalking = "questDone";
        fox.getOnlyOnce = true;
        var heard = fox.GetComponent<Recorder>();
        Walk(player, 5, 2.4f);
        Talk(1.2f);
        Assert.Equal("Take this.", box.dialogueText.text);
        // Opening the talk saves quest 2 stage 1 at once, before any item is given.
        Assert.Equal(2, PlayerPrefs.GetInt("questNum0"));
        Assert.Equal(1, PlayerPrefs.GetInt("questStage0"));
        Assert.Equal(0, Items);
        Talk(0.3f);
        // Closing gives one feather and a sparkle and sends questDone once.
        Assert.Equal(1, Items);
        Assert.NotNull(GameObject.Find("sparkle(Clone)"));
        Assert.Equal(1, heard.Count("questDone"));
        // Talking again repeats the line, but getOnlyOnce gives no second item or message.
        TalkTo("Take this.");
        Assert.Equal(1, Items);
        Assert.Equal(1, heard.Count("questDone"));
    }

    [Fact]
    public void TalkOnlyOnceAnItemKeyAtOneAndALaterQuestLeaveOnlyThePostDialogue()
    {
        // The acorn is held before any character exists.
        PlayerPrefs.SetInt("acorn0", 1);
        Floor();
        var once = Character(12, "feather", "Hello.");
        once.talkOnlyOnce = true;
        once.getOnlyOnce = true;
        var held = Character(24, "acorn", "Bring an acorn.");
        held.questId = 4;
        Walk(player, 5, 2.4f);
        // talkOnlyOnce: the first talk shows its line and every later talk shows only "Bye.".
        TalkTo("Hello.");
        TalkTo("Bye.");
        Walk(player, 5, 2.4f);
        // The acorn holder shows only "Bye." and receives deleteKey once. The save stays at quest
        // 2, and the feather from the first character is the only Item.
        TalkTo("Bye.");
        Assert.Equal(2, PlayerPrefs.GetInt("questNum0"));
        Assert.Equal(1, Items);
        Assert.Equal(1, held.GetComponent<Recorder>().Count("deleteKey"));
        Assert.Equal(0, once.GetComponent<Recorder>().Count("deleteKey"));
        // A save on a later quest, even at a lower stage, leaves only the post dialogue too.
        PlayerPrefs.SetInt("questNum0", 4);
        var passed = Character(36, "pinecone", "Take a cone.");
        passed.questStage = 2;
        Walk(player, 5, 2.4f);
        // Quest 2 stage 2 is behind the saved quest 4. It gives only "Bye.", keeps the save at 4
        // and adds no item.
        TalkTo("Bye.");
        Assert.Equal(4, PlayerPrefs.GetInt("questNum0"));
        Assert.Equal(1, Items);
    }
}
