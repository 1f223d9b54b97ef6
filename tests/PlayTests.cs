using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests : World
{
    [Fact]
    public void Play_copies_the_bundled_song_opens_the_theme_and_hops_on_the_beat_with_music_from_the_first_landing()
    {
        Boot();
        StartRun();
        Assert.True(File.Exists(Path.Combine(options.data, "abcplayground.mp3")));
        Assert.True(GameController.controller.game);
        Assert.False(SuperpoweredSDK.instance.IsPlaying());
        Steer(0.5f);
        Assert.Equal(1, GameController.controller.score);
        Assert.True(SuperpoweredSDK.instance.IsPlaying());
        Assert.InRange(Ball.b.transform.position.z, 4f, 5f);
        Steer(2);
        Assert.Equal(5, GameController.controller.score);
        Assert.Contains("Score/White: 5", Screen());
    }

    [Fact]
    public void Perfect_landings_grow_the_tiles_and_light_them_and_misses_in_a_row_shrink_them()
    {
        Boot();
        StartRun();
        Steer(2.6f);
        Assert.True(TileWidth() > 1.3f);
        Assert.Contains(Engine.FindAll<ParticleSystem>(), p => p.name == "PS" && p.isPlaying);
        float grown = TileWidth();
        Steer(2f, 0.5f);
        Assert.True(GameController.controller.game);
        Assert.True(TileWidth() < grown);
    }

    [Fact]
    public void A_long_run_speeds_up_shows_the_banner_and_goes_on_endless_with_the_music_restarted()
    {
        Boot();
        StartRun();
        int background = System.Array.FindIndex(Spawner.s.bgsIm, i => i.gameObject.activeSelf);
        Steer(12);
        Assert.True(GameController.controller.score > RemoteVariables.UpSpeedScore);
        Assert.True(Ball.b.ph.timeScale > 1);
        Steer(8);
        Assert.Contains("ENDLESS", string.Join(" ", Engine.Objects().Select(o => o.GetComponent<TextMesh>()).Where(t => t != null).Select(t => t.text)).ToUpper());
        Steer(4);
        Assert.True(GameController.controller.game);
        Assert.Equal(1, Ball.b.ph.endlessMode);
        Assert.True(SuperpoweredSDK.instance.IsPlaying());
        Assert.True(SuperpoweredSDK.instance.GetPosition() < SuperpoweredSDK.instance.musicLength / 2);
        Assert.True(Spawner.s.burnedEffect.gameObject.activeSelf);
        Assert.NotEqual(background, System.Array.FindIndex(Spawner.s.bgsIm, i => i.gameObject.activeSelf));
    }

    [Fact]
    public void Songs_that_are_not_open_in_the_config_bring_grid_rows_whose_clone_tiles_break_and_moving_tiles()
    {
        Boot();
        Configuration.SetOpenSong("TrapHipHop.mp3");
        CoreData.SetCurrentSong("TrapHipHop.mp3");
        StartRun();
        bool moved = false;
        for (int i = 0; i < 22 && GameController.controller.game; i++)
        {
            Steer(1);
            moved |= Engine.FindAll<PlatformJoker>().Any(p => p.transform.position.x != p.center && p.distance > 0 && p.transform.Find("Square").gameObject.activeSelf);
        }
        Assert.True(GameController.controller.game);
        Assert.Contains("clone tile", Screen());
        var clone = Engine.FindAll<BoxCollider>().First(c => c.CompareTag("BlockClone"));
        Ball.b.transform.position = clone.transform.position;
        Wait(1 / 60f);
        Assert.False(clone.transform.parent.gameObject.activeSelf);
        Assert.True(moved);
    }
}
