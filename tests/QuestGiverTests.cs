using UnityEngine;
using Xunit;

public class QuestGiverTests : Game
{
    static npcManager QuestGiver(Vector3 at, params string[] firstDialogue)
    {
        var npc = Make("elk", at);
        npc.SetActive(false);
        Box(npc, new Vector3(4, 4, 4), trigger: true);
        var quest = npc.AddComponent<npcManager>();
        quest.requiredItem = "acorn";
        quest.questId = 3;
        quest.firstDialogue = firstDialogue;
        quest.activateItem = Make("acornTree", at);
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
        Walk(player, 5, 1.6f);
        Talk(1f);
        Talk();
        Assert.Equal("Hello.\nFind me an acorn.\nThanks.", box.dialogueText.text);
        Assert.Equal(0, PlayerPrefs.GetInt("questNum0"));
        Talk(0.5f);
        Assert.Equal(3, PlayerPrefs.GetInt("questNum0"));
        Assert.Equal(1, PlayerPrefs.GetInt("questStage0"));
        Assert.True(quest.activateItem.activeSelf);
    }
}
