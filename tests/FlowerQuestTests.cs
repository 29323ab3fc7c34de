/*
 * Plays out a flower quest. The player walks through a flower trigger, the woman holds the flower,
 * and a lostFlower message breaks the man's heart and opens the church. The couple then follow the
 * player, and entering the church sets quest prefs and moves the couple to the door.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class FlowerQuestTests : Game
{
    static fancyPeople Person(string name, float x)
    {
        var p = Make(name, V(x));
        p.AddComponent<CharacterController>();
        // Each person carries a 30-unit-wide trigger box.
        Box(p, new Vector3(30, 4, 4), true);
        p.AddComponent<Renderer>();
        var look = p.AddComponent<fancyAnimator>();
        look.runTextures = look.idleTextures = new[] { new Texture() };
        return p.AddComponent<fancyPeople>();
    }

    static Vector3 V(float x) => new Vector3(x, 0.5f, 0);

    static Texture Shown(Component c) => c.GetComponent<Renderer>().material.mainTexture;

    [Fact]
    public void LostFlowerBreaksTheHeartAndTheCoupleFollowIntoTheChurch()
    {
        Floor();
        var player = Player(V(0));
        var (man, woman) = (Person("man", 12), Person("woman", 10));
        var hold = woman.GetComponent<fancyAnimator>().holdTexture = new Texture();
        var heart = Make("heart", default, man.transform).AddComponent<heartBroken>();
        var shown = heart.gameObject.AddComponent<Renderer>();
        var broken = heart.heartTextures = new[] { new Texture(), new Texture() };
        (man.hasHeart, man.heartObject) = (true, heart.gameObject);
        var church = Box(Make("church", V(-20)), new Vector3(2, 4, 4), true).gameObject;
        church.SetActive(false);
        var doors = church.AddComponent<moveFancyPeople>();
        (doors.fancyMan, doors.fancyWoman, doors.spawnPoint) = (man.gameObject, woman.gameObject, Make("door", V(-40)));
        (doors.questId, doors.questStage, doors.requiredTask) = (7, 2, "gift");
        (woman.holdingFlower, woman.heartHolder, woman.churchTrigger) = (true, man.gameObject, church);
        (woman.flowerItem = Make("flowerItem", default, woman.transform)).SetActive(false);
        var flower = Box(Make("flower", V(4)), Vector3.one, true).gameObject.AddComponent<flowerTrigger>();
        (flower.triggerObject, flower.takeParticle) = (woman.gameObject, EngineHost.Prefab("petals"));
        var relay = Make("relay", default).AddComponent<messageSender>();
        (relay.targetObject, relay.message) = (woman.gameObject, "lostFlower");

        // Walking right at 5 for 1 s passes the flower at x 4. The flower is taken, the woman
        // shows her hold texture, and the heart stays hidden for about another second.
        Walk(player, 5, 1);
        Assert.True(flower == null && woman.flowerItem.activeSelf && Shown(woman) == hold && !shown.enabled);
        Run(1);
        Assert.True(shown.enabled);

        // lostFlower shows the first broken-heart texture. Within 0.5 s the heart is removed, the
        // woman drops the hold texture and the church activates.
        relay.sendTheMessage();
        Run(Frame);
        Assert.Equal(broken[0], Shown(heart));
        Run(0.5f);
        Assert.True(heart == null && Shown(woman) != hold && church.activeSelf);
        Walk(player, -5, 3);
        // After 3 s walking left, the woman is between -7 and -5 and faces left, behind the
        // player.
        Assert.True(woman.transform.position.x is > -7 and < -5 && woman.transform.localScale.x < 0);

        Walk(player, -5, 2);
        // Reaching the church stores quest 7, stage 2 and the gift task under save 0. After 2.3 s
        // the church is gone and the couple stand between -36 and -33 facing right.
        Assert.Equal(new[] { 7, 2, 1 }, new[] { "questNum0", "questStage0", "gift0" }.Select(PlayerPrefs.GetInt));
        Run(2.3f);
        Assert.True(church == null);
        Assert.All(new[] { man, woman }, p => Assert.True(p.transform.position.x is > -36 and < -33 && p.transform.localScale.x > 0));
    }
}
