/*
 * Tests npcManager quest givers. QuestGiver builds an inactive "elk" with a trigger box and quest
 * 3 that needs an acorn, then activates it last so its start-up sees every field. Each test walks
 * the player into the trigger and uses Talk to open and close the DialogueBox. It then checks
 * slot-0 questNum0 and questStage0, whether activateItem is on, which rewards and particles are
 * spawned, and which messages the elk receives, recorded by a Recorder.
 */
using UnityEngine;
using Xunit;

public class QuestGiverTests : Game
{
    static npcManager QuestGiver(Vector3 at, params string[] firstDialogue)
    {
        var npc = Make("elk", at);
        npc.SetActive(false);
        // The 4-unit trigger box is what the walking player enters to start a talk.
        Box(npc, new Vector3(4, 4, 4), trigger: true);
        var quest = npc.AddComponent<npcManager>();
        quest.requiredItem = "acorn";
        quest.questId = 3;
        quest.firstDialogue = firstDialogue;
        quest.activateItem = Make("acornTree", at);
        // Hidden at first; the first finished talk is expected to switch it on.
        quest.activateItem.SetActive(false);
        npc.SetActive(true);
        return quest;
    }

    [Fact]
    public void FirstTalkSavesTheQuestAtItsFirstStageAndTurnsOnTheItem()
    {
        Floor();
        var box = DialogueBox();
        var player = Player(new Vector3(0, 0.5f, 0.5f));
        var quest = QuestGiver(new Vector3(8, 0.5f, 0.5f), "Hello.", "Find me an acorn.", "Thanks.");
        // Brings the player from x 0 into the elk's trigger at x 8.
        Walk(player, 5, 1.6f);
        Talk(1f);
        Talk();
        // All first-dialogue lines appear together, joined by newlines, and nothing is saved while
        // the box is open.
        Assert.Equal("Hello.\nFind me an acorn.\nThanks.", box.dialogueText.text);
        Assert.Equal(0, PlayerPrefs.GetInt("questNum0"));
        Talk(0.5f);
        // Closing the dialogue saves quest 3 at stage 1 and shows the acorn tree.
        Assert.Equal(3, PlayerPrefs.GetInt("questNum0"));
        Assert.Equal(1, PlayerPrefs.GetInt("questStage0"));
        Assert.True(quest.activateItem.activeSelf);
    }

    static GameObject Item(string name)
    {
        var item = EngineHost.Prefab(name);
        // Tagged so the test can count rewards with FindGameObjectsWithTag.
        item.tag = "Item";
        return item;
    }

    [Fact]
    public void TheRequiredItemGivesTheRewardOnceThenOnlyThePostDialogue()
    {
        Floor();
        var box = DialogueBox();
        var player = Player(new Vector3(0, 0.5f, 0.5f));
        var quest = QuestGiver(new Vector3(8, 0.5f, 0.5f), "Find me an acorn.");
        quest.completedDialogue = new[] { "Thank you!" };
        quest.postDialogue = new[] { "Hi again." };
        quest.rewardObject = Item("antler");
        quest.itemParticle = EngineHost.Prefab("sparkle");
        quest.postBroadcast = "questDone";
        var heard = quest.gameObject.AddComponent<Recorder>();
        Talk(1.2f);
        // Talking before reaching the elk shows nothing.
        Assert.Equal(string.Empty, box.dialogueText.text);
        // The player picks up the acorn after the scene has started.
        PlayerPrefs.SetInt("acorn0", 1);
        Walk(player, 5, 1.6f);
        Talk(1.2f);
        // With acorn0 set, the completed dialogue replaces the first dialogue.
        Assert.Equal("Thank you!", box.dialogueText.text);
        Talk(0.3f);
        // Closing gives exactly one Item and a sparkle clone, saves stage 2 of quest 3, and sends
        // deleteKey and the postBroadcast once each.
        Assert.Single(GameObject.FindGameObjectsWithTag("Item"));
        Assert.NotNull(GameObject.Find("sparkle(Clone)"));
        Assert.Equal(3, PlayerPrefs.GetInt("questNum0"));
        Assert.Equal(2, PlayerPrefs.GetInt("questStage0"));
        Assert.Equal(1, heard.Count("deleteKey"));
        Assert.Equal(1, heard.Count("questDone"));
        // A later quest giver saves the next quest; a post talk here leaves that save alone.
        PlayerPrefs.SetInt("questNum0", 4);
        PlayerPrefs.SetInt("questStage0", 1);
        Talk(1.2f);
        // Only the post dialogue shows. No new Item appears, the saved quest 4 stage 1 stays, and
        // neither message repeats.
        Assert.Equal("Hi again.", box.dialogueText.text);
        Talk(0.3f);
        Assert.Single(GameObject.FindGameObjectsWithTag("Item"));
        Assert.Equal(4, PlayerPrefs.GetInt("questNum0"));
        Assert.Equal(1, PlayerPrefs.GetInt("questStage0"));
        Assert.Equal(1, heard.Count("deleteKey"));
        Assert.Equal(1, heard.Count("questDone"));
    }

    [Fact]
    public void FinishedAndEarlierQuestsGiveOnlyPostDialogueAndAnItemHeldAtStartCompletesItsQuest()
    {
        // The save is already at quest 3 stage 2, and the feather was held before the scene began.
        PlayerPrefs.SetInt("questNum0", 3);
        PlayerPrefs.SetInt("questStage0", 2);
        PlayerPrefs.SetInt("feather0", 1);
        Floor();
        var box = DialogueBox();
        var player = Player(new Vector3(0, 0.5f, 0.5f));
        var done = QuestGiver(new Vector3(12, 0.5f, 0.5f), "First A.");
        var earlier = QuestGiver(new Vector3(24, 0.5f, 0.5f), "First B.");
        // Quest 2 is below the saved quest 3, so this giver counts as earlier.
        earlier.questId = 2;
        foreach (var npc in new[] { done, earlier })
        {
            npc.postDialogue = new[] { "Later " + npc.questId };
            // Each loop walks on to the next giver, at x 12 and then 24.
            Walk(player, 5, 2.4f);
            Talk(1.2f);
            // Both givers give only their post line, leave the save at 3/2 and keep their item
            // hidden.
            Assert.Equal("Later " + npc.questId, box.dialogueText.text);
            Talk(0.3f);
            Assert.Equal(3, PlayerPrefs.GetInt("questNum0"));
            Assert.Equal(2, PlayerPrefs.GetInt("questStage0"));
            Assert.False(npc.activateItem.activeSelf);
        }
        // The feather was picked up before the scene loaded; its open quest still completes.
        var held = QuestGiver(new Vector3(36, 0.5f, 0.5f), "First C.");
        held.questId = 5;
        held.requiredItem = "feather";
        held.completedDialogue = new[] { "Thanks C." };
        Walk(player, 5, 2.4f);
        Talk(1.2f);
        Assert.Equal("Thanks C.", box.dialogueText.text);
        Talk(0.3f);
        // The held feather completes quest 5 at stage 2 straight away, without a stage-1 talk
        // first.
        Assert.Equal(5, PlayerPrefs.GetInt("questNum0"));
        Assert.Equal(2, PlayerPrefs.GetInt("questStage0"));
    }
}
