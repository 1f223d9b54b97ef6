/*
 * Drives the game through the shared World helpers and checks what moves on screen: on Home the
 * deer walks and later eats, and in a run the camera, trees, hint hands and tiles move as the game
 * intends. Each test boots a fresh world, advances simulated time with Wait or Steer, then reads
 * positions, animator states and particle emission from the components it finds.
 */
using System.Collections.Generic;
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
        // The x position is taken before any frames run, so a larger x one second later shows the
        // deer walked right.
        float x = deer.rect.anchoredPosition.x;
        Wait(1);
        Assert.True(deer.rect.anchoredPosition.x > x);
        Assert.Equal("Walk", deer.animator.playing);
        bool ate = false;
        // The 24 half-second waits give the deer 12 seconds to reach Eat; because ate is combined
        // with |=, it stays true once any sample saw Eat.
        for (int i = 0; i < 24; i++)
        {
            Wait(0.5f);
            ate |= deer.animator.playing == "Eat";
        }
        Assert.True(ate);
    }

    [Fact]
    public void In_a_run_the_camera_follows_trees_move_ahead_hands_hint_the_drag_and_tiles_fly_in_and_sink()
    {
        Boot();
        // Theme 2 is opened and selected before Play, so that is the theme the run loads.
        CoreData.SetOpenTheme(2);
        CoreData.SetSelectedTheme(2);
        Press("HomeManager.Play");
        Wait(2);
        // The hands hint at the drag while "Tap to play" shows: each emits on the side it moves to.
        var hands = Find<HandEffect>();
        // The hands move one unit right and one frame passes, so only the right emitter should
        // emit, at 1.8 per second, while the left emits nothing.
        hands.transform.position += Vector3.right;
        Wait(1 / 60f);
        Assert.Equal(1.8f, hands.right.emission.rateOverTime.constant);
        Assert.Equal(0f, hands.left.emission.rateOverTime.constant);
        // Touching the screen centre starts the run, and the left hand's particles stop.
        Host.Touch(540);
        Wait(0.1f);
        Assert.False(hands.left.isPlaying);
        var santa = Find<SantaAnim>();
        Vector2 start = santa.rect.anchoredPosition;
        Steer(2.3f);
        Assert.NotEqual(start, santa.rect.anchoredPosition);
        var camera = Spawner.s.followCamera.transform.position;
        // The camera stays 0 to 12 units behind the ball in z and matches its x to zero decimal
        // places.
        Assert.InRange(Ball.b.transform.position.z - camera.z, 0, 12);
        Assert.Equal(Ball.b.transform.position.x, camera.x, 0);
        Steer(3);
        var trees = Engine.Objects().Where(o => o.CompareTag("Tree") && o.activeInHierarchy).Select(o => o.transform).ToList();
        // No active tree lies more than 6 units behind the camera, and at least one already stands
        // at z 120 or beyond.
        Assert.All(trees, t => Assert.True(t.position.z > Spawner.s.followCamera.transform.position.z - 6));
        Assert.Contains(trees, t => t.position.z >= 120);

        // Over 60 frames, ahead keeps the farthest any tile got in front of the ball and sunk
        // keeps the lowest y any tile reached.
        float ahead = 0, sunk = 0;
        var lastZ = new Dictionary<PlatformJoker, float>();
        var rises = new Dictionary<PlatformJoker, int>();
        int longestRise = 0;
        for (int i = 0; i < 60; i++)
        {
            Steer(1 / 60f);
            var tiles = Engine.FindAll<PlatformJoker>().ToList();
            ahead = System.Math.Max(ahead, tiles.Max(p => p.transform.position.z) - Ball.b.transform.position.z);
            sunk = System.Math.Min(sunk, tiles.Min(p => p.transform.position.y));
            foreach (var tile in tiles)
            {
                // A tile jumps ahead when it is moved and again when its fly-in starts, then only comes closer.
                rises[tile] = lastZ.TryGetValue(tile, out float z) && tile.transform.position.z > z ? rises.GetValueOrDefault(tile) + 1 : 0;
                longestRise = System.Math.Max(longestRise, rises[tile]);
                lastZ[tile] = tile.transform.position.z;
            }
        }
        Assert.True(ahead > 60);
        // A rise count resets to 0 whenever a tile holds still or comes closer. A tile moved
        // forward and then starting its fly-in gives counts 1 and 2 before dropping back, so a
        // count of 3 would mean a third jump.
        Assert.InRange(longestRise, 1, 2);
        Assert.True(sunk < -0.1f);
        Assert.True(GameController.controller.game);
    }
}
