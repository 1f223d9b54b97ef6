using System.Linq;
using UnityEngine;
using Xunit;

public class SceneLifeTests : World
{
    [Fact]
    public void The_deer_walks_and_eats_on_home()
    {
        Boot();
        var deer = Find<DeerAnim>();
        float x = deer.rect.anchoredPosition.x;
        Wait(1);
        Assert.True(deer.rect.anchoredPosition.x > x);
        Assert.Equal("Walk", deer.animator.playing);
        bool ate = false;
        for (int i = 0; i < 24; i++)
        {
            Wait(0.5f);
            ate |= deer.animator.playing == "Eat";
        }
        Assert.True(ate);
    }

    [Fact]
    public void In_a_run_the_camera_follows_trees_move_ahead_hands_follow_the_drag_and_tiles_fly_in_and_sink()
    {
        Boot();
        CoreData.SetOpenTheme(2);
        CoreData.SetSelectedTheme(2);
        StartRun();
        var santa = Find<SantaAnim>();
        Vector2 start = santa.rect.anchoredPosition;
        Steer(2.3f);
        Assert.NotEqual(start, santa.rect.anchoredPosition);
        var camera = Spawner.s.followCamera.transform.position;
        Assert.InRange(Ball.b.transform.position.z - camera.z, 0, 12);
        Assert.Equal(Ball.b.transform.position.x, camera.x, 0);
        Steer(3);
        var trees = Engine.Objects().Where(o => o.CompareTag("Tree") && o.activeInHierarchy).Select(o => o.transform).ToList();
        Assert.All(trees, t => Assert.True(t.position.z > Spawner.s.followCamera.transform.position.z - 6));
        Assert.Contains(trees, t => t.position.z >= 120);

        var hands = Find<HandEffect>();
        Host.Drag(540 + 3 * 108);
        Wait(0.1f);
        Assert.Equal(1.8f, hands.right.emission.rateOverTime.constant);
        Assert.Equal(0f, hands.left.emission.rateOverTime.constant);

        float ahead = 0, sunk = 0;
        for (int i = 0; i < 60; i++)
        {
            Steer(1 / 60f);
            var tiles = Engine.FindAll<PlatformJoker>().ToList();
            ahead = System.Math.Max(ahead, tiles.Max(p => p.transform.position.z) - Ball.b.transform.position.z);
            sunk = System.Math.Min(sunk, tiles.Min(p => p.transform.position.y));
        }
        Assert.True(ahead > 60);
        Assert.True(sunk < -0.1f);
        Assert.True(GameController.controller.game);
    }
}
