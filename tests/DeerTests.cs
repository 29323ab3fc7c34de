/*
 * Tests for deerAnimator: walk frames and facing follow the deer's movement, idle frames play in
 * bursts separated by a random rest, and a remote network copy animates from the movement it is
 * given.
 */
using UnityEngine;
using Xunit;

public class DeerTests : Game
{
    static GameObject Deer()
    {
        var deer = Make("deer", new Vector3(0, 0.5f, 0.5f));
        deer.AddComponent<CharacterController>();
        deer.AddComponent<Renderer>();
        var animator = deer.AddComponent<deerAnimator>();
        animator.idleTextures = BabyDeerTests.T("idle", 3);
        animator.walkTextures = BabyDeerTests.T("walk", 4);
        return deer;
    }

    static string Tex(GameObject deer) => BabyDeerTests.Tex(deer);

    [Fact]
    public void WalkFramesAdvanceWithSpeedAndTheDeerFacesItsWay()
    {
        Floor();
        var deer = Deer();
        Run(Frame);
        // Walking at 4 for 0.1 s reaches walk1 and a scale of +2.5. Walking back at -4 reaches
        // walk3 and flips the scale to -2.5.
        Walk(deer, 4, 0.1f);
        Assert.Equal("walk1", Tex(deer));
        Assert.Equal(2.5f, deer.transform.localScale.x);
        Walk(deer, -4, 0.1f);
        Assert.Equal("walk3", Tex(deer));
        Assert.Equal(-2.5f, deer.transform.localScale.x);
    }

    [Fact]
    public void IdleFramesPlayInBurstsWithARestOfOneAndAHalfToFourSeconds()
    {
        var deer = Deer();
        Run(0.3f);
        Assert.Equal("idle2", Tex(deer));
        Run(0.1f);
        float rest = 0;
        // The loop counts 0.02 s frames until idle2 gives way, capped at 9 s. The rest must fall
        // between 1.5 and 4 s, within a frame or two either side.
        for (; Tex(deer) == "idle2" && rest < 9; rest += Frame) Run(Frame);
        Assert.InRange(rest, 1.45f, 4.05f);
        Assert.Equal("idle0", Tex(deer));
    }

    [Fact]
    public void RemoteCopyWalksAndFacesByItsSyncedMovement()
    {
        Network.isClient = true;
        var deer = Deer();
        deer.AddComponent<NetworkView>().isMine = false;
        deer.AddComponent<objectNetUpdate>();
        for (int i = 0; i < 10; i++)
        {
            // The position is moved directly at 4 units/s leftward, with no controller Move. The
            // remote copy must still pick walk frames and face left.
            deer.transform.position += new Vector3(-4 * Frame, 0, 0);
            Run(Frame);
        }
        Assert.StartsWith("walk", Tex(deer));
        Assert.Equal(-2.5f, deer.transform.localScale.x);
    }
}
