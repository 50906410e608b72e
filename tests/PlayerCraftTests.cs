using UnityEngine;
using Xunit;

/// <summary>Arena play, on the arena the example builds (ArenaScene).</summary>
public class ArenaTests : SceneTest
{
    [Fact]
    public void J01_Flight()
    {
        Arena a = ArenaScene.Build(waves: false, music: false);
        Host.Step();   // Start: GameManager puts the craft on the arena's starting position
        Assert.Equal(a.StartingPosition, a.Player.transform.position);

        Input.SetAxis("Horizontal", 1);
        Host.Run(1);
        Vector3 p = a.Player.transform.position;
        Assert.True(p.x > 5 && p.x < Arena.HalfWidth - 1, "thrust with drag moves the craft right: x = " + p.x);
        Assert.Equal(0, p.y, 3);
        Assert.False(a.Gravity.RightWalled);

        Host.Run(3);
        Assert.True(a.Gravity.RightWalled);
        Assert.False(a.Gravity.LeftWalled);
        Assert.Equal(Arena.HalfWidth - a.Gravity.HalfBounds.x, a.Player.transform.position.x, 3);
    }
}
