// The example: does the engine's part for one scene, in code, on the engine stand-in. The player
// walks right over a row of terrain blocks to a quest giver, talks, and presses through the pages;
// it prints what the game's scripts did.
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// A stand-in for the terrain generator, a part of the game not in this repository: it prints
/// what the save file manager asks of it.
/// </summary>
class terrainGenerator : MonoBehaviour
{
    void receiveLastEndPosition(Vector3 position) => Console.WriteLine("generator: last end position " + position);
    void loadBlock(string text) => Console.WriteLine("generator: load " + text);
    void spawnNewBlock(int number) => Console.WriteLine("generator: make new block " + number);
}

static class Program
{
    const float Frame = 0.02f;

    static GameObject Make(string name, float x, float y, Transform parent = null)
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.position = new Vector3(x, y, 0.5f);
        return go;
    }

    static void Main()
    {
        EngineHost.Reset();
        // Save slot 0 in game mode 1, with a save point on block 0 and a save file of four blocks.
        PlayerPrefs.SetInt("saveNum", 0);
        PlayerPrefs.SetInt("gameMode0", 1);
        PlayerPrefs.SetFloat("saveX0", 4);
        PlayerPrefs.SetFloat("saveY0", 0.5f);
        string file = Path.Combine(Application.persistentDataPath, "SaveData0.xml");
        File.WriteAllText(file, "<0><type>meadow</type></0>\n<1><type>meadow</type></1>\n<2><type>pond</type></2>\n<3><type>forest</type></3>\n<lastEndPosition><x>39.5</x><y>0</y></lastEndPosition>");

        var generator = Make("MainTerrain", 0, 0, Make("Generators", 0, 0).transform);
        generator.AddComponent<terrainGenerator>();
        generator.AddComponent<xmlManager>();
        Make("Inventory", 0, 0, Make("GUI", 0, 0).transform).AddComponent<inventoryManager>();

        var box = Make("dialogueBox", 0, 0);
        box.SetActive(false);
        box.AddComponent<GUITexture>();
        box.AddComponent<AudioSource>();
        var dialogue = box.AddComponent<dialogueManager>();
        dialogue.dialogueText = Make("text", 0, 0, box.transform).AddComponent<GUIText>();
        dialogue.downArrow = Make("arrow", 0, 0, box.transform).AddComponent<GUITexture>();
        dialogue.okButton = Make("ok", 0, 0, box.transform).AddComponent<GUITexture>();
        dialogue.itemBar = Make("itemBar", 0, 0);
        box.SetActive(true);

        var terrain = Make("Terrain", 0, 0);
        for (int n = 0; n < 4; n++)
        {
            var row = Make("block" + n, n * 10, 0, terrain.transform);
            row.AddComponent<blockId>().id = n;
            var ground = Make("ground", n * 10, -1, row.transform).AddComponent<BoxCollider>();
            ground.size = new Vector3(10, 1, 4);
        }

        var player = Make("Player", 0, 0.5f);
        player.tag = "Player";
        var controller = player.AddComponent<CharacterController>();
        player.AddComponent<playerLocation>();

        var elk = Make("elk", 30, 0.5f);
        elk.SetActive(false);
        var trigger = elk.AddComponent<BoxCollider>();
        trigger.size = new Vector3(4, 4, 4);
        trigger.isTrigger = true;
        var quest = elk.AddComponent<npcManager>();
        quest.requiredItem = "acorn";
        quest.questId = 1;
        quest.firstDialogue = new[] { "Welcome, little deer.", "The forest is wide,", "and the winters are long.", "Eat what you find,", "and mind the wolves.", "Grow strong.", "Bring me an acorn", "from the old oak." };
        elk.SetActive(true);

        int block = -1;
        string page = null;
        // Walks to the quest giver, then presses talk every 0.8 s until the quest is saved.
        for (int frame = 0; frame < 1000 && PlayerPrefs.GetInt("questNum0") == 0; frame++)
        {
            if (player.transform.position.x < 30)
                controller.Move(new Vector3(6 * Frame, -2 * Frame, 0));
            else if (frame % 40 == 0)
                EngineHost.PressButton("key1down");
            EngineHost.Step(Frame);
            if (PlayerPrefs.GetInt("playerBlock0") != block)
            {
                block = PlayerPrefs.GetInt("playerBlock0");
                Console.WriteLine($"standing on block {block} at x {player.transform.position.x:F1}");
            }
            string text = dialogue.dialogueText.text;
            if (text != page && (dialogue.okButton.enabled || dialogue.downArrow.enabled))
            {
                page = text;
                Console.WriteLine("page shown:\n  " + page.Replace("\n", "\n  "));
            }
        }
        Console.WriteLine($"quest {PlayerPrefs.GetInt("questNum0")} at stage {PlayerPrefs.GetInt("questStage0")}");
        Console.WriteLine($"saved position: x {PlayerPrefs.GetFloat("saveX0"):F1}, y {PlayerPrefs.GetFloat("saveY0"):F1}, block {PlayerPrefs.GetInt("saveBlock0")}");
        Console.WriteLine("save file written:\n" + File.ReadAllText(file));
    }
}
