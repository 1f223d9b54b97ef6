/*
 * Plays the game through the test World: Boot, StartRun, Steer and Fall move the ball over the
 * spawned tiles. The tests check score, music, tiles, the continue and tip screens, and the
 * completed screen with its stars, unlocks and buttons. PlayTests covers running play,
 * LoadFailureTests a song file that does not decode, GameOverTests what a fall leads to, and
 * CompletedTests the screen after a run. Several tests set RemoteVariables, Configuration or
 * CoreData values before StartRun to pick a theme, song or threshold, and those settings must come
 * before the run they shape.
 */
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
        Assert.DoesNotContain("Tap to play", Screen());
        // Orders the Block colliders by depth and takes their x, so the list gives lane positions
        // from the first tile onward.
        var lanes = Engine.FindAll<BoxCollider>().Where(c => c.CompareTag("Block")).OrderBy(c => c.transform.position.z).Select(c => c.transform.position.x).ToList();
        // The first three tiles sit in the centre lane; the fourth is pushed sideways by one less
        // than Block_MaxDistance, to either side.
        Assert.Equal(new[] { 0f, 0f, 0f }, lanes.Take(3));
        Assert.Equal(RemoteVariables.Block_MaxDistance - 1, System.Math.Abs(lanes[3]));
        Assert.True(File.Exists(Path.Combine(options.data, "abcplayground.mp3")));
        Assert.True(GameController.controller.game);
        // The music is silent until the first landing, so IsPlaying turns true only after the
        // first half-second of steering.
        Assert.False(SuperpoweredSDK.instance.IsPlaying());
        Steer(0.5f);
        Assert.Equal(1, GameController.controller.score);
        Assert.True(SuperpoweredSDK.instance.IsPlaying());
        // One hop puts the ball between z 4 and 5, and Jump reports false once it has landed.
        Assert.InRange(Ball.b.transform.position.z, 4f, 5f);
        Assert.False(Ball.b.ph.Jump());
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
        // Perfect landings must push the width past 1.3, and the PS particle system playing is the
        // light.
        Assert.True(TileWidth() > 1.3f);
        Assert.Contains(Engine.FindAll<ParticleSystem>(), p => p.name == "PS" && p.isPlaying);
        float grown = TileWidth();
        // The second steering pass must leave the run alive and the tiles narrower than the grown
        // width.
        Steer(2f, 0.5f);
        Assert.True(GameController.controller.game);
        Assert.True(TileWidth() < grown);
    }

    [Fact]
    public void A_long_run_speeds_up_shows_the_banner_and_goes_on_endless_with_the_music_restarted()
    {
        Boot();
        CoreData.SetOpenTheme(1);
        CoreData.SetSelectedTheme(1);
        StartRun();
        // Remembers which background image is active in theme 1, so the change after the speed-up
        // can be detected.
        int background = System.Array.FindIndex(Spawner.s.bgsIm, i => i.gameObject.activeSelf);
        Steer(12);
        // Twelve seconds of steering take the score past UpSpeedScore, and the ball's physics
        // timeScale must then exceed 1.
        Assert.True(GameController.controller.score > RemoteVariables.UpSpeedScore);
        Assert.True(Ball.b.ph.timeScale > 1);
        string printed = Printed(() => Steer(8));
        // Gathers the text of every TextMesh in the scene, upper-cased, to find the endless
        // banner.
        Assert.Contains("ENDLESS", string.Join(" ", Engine.Objects().Select(o => o.GetComponent<TextMesh>()).Where(t => t != null).Select(t => t.text)).ToUpper());
        printed += Printed(() => Steer(4));
        Assert.Contains("sound: Sound/checkpoint", printed);
        Assert.True(GameController.controller.game);
        Assert.Equal(1, Ball.b.ph.endlessMode);
        Assert.True(SuperpoweredSDK.instance.IsPlaying());
        // A position under half the music length shows the music started again rather than running
        // on.
        Assert.True(SuperpoweredSDK.instance.GetPosition() < SuperpoweredSDK.instance.musicLength / 2);
        Assert.True(Spawner.s.burnedEffect.gameObject.activeSelf);
        Assert.NotEqual(background, System.Array.FindIndex(Spawner.s.bgsIm, i => i.gameObject.activeSelf));

        // A new game shows its first background in full, though the change faded it out.
        Fall();
        Host.Click("Cancel");
        Host.Click("Replay");
        // Alpha 1 on the first background after the replay shows the fade from the change did not
        // carry into the new game.
        Assert.Equal(1, Spawner.s.bgsIm[background].canvasRenderer.GetAlpha());
    }

    [Fact]
    public void Songs_that_are_not_open_in_the_config_bring_grid_rows_whose_clone_tiles_break_and_moving_tiles()
    {
        Boot();
        Configuration.SetOpenSong("TrapHipHop.mp3");
        CoreData.SetCurrentSong("TrapHipHop.mp3");
        StartRun();
        bool moved = false;
        // Steers one second at a time for up to 22 rounds, stopping early only if the run ends. It
        // records whether any moving tile was ever seen off its centre with its Square shown.
        for (int i = 0; i < 22 && GameController.controller.game; i++)
        {
            Steer(1);
            moved |= Engine.FindAll<PlatformJoker>().Any(p => p.transform.position.x != p.center && p.distance > 0 && p.transform.Find("Square").gameObject.activeSelf);
        }
        Assert.True(GameController.controller.game);
        Assert.Contains("clone tile", Screen());
        var clone = Engine.FindAll<BoxCollider>().First(c => c.CompareTag("BlockClone"));
        // Putting the ball on a clone tile for one frame must deactivate that tile's parent.
        Ball.b.transform.position = clone.transform.position;
        Wait(1 / 60f);
        Assert.False(clone.transform.parent.gameObject.activeSelf);
        Assert.True(moved);

        // A continue brings back only the clones of the rows ahead.
        Fall();
        Host.Click("Continue");
        Wait(1.2f);
        // After the continue, no clone tile may remain at or behind the ball's z.
        Assert.DoesNotContain(Engine.FindAll<BoxCollider>(), c => c.CompareTag("BlockClone") && c.transform.position.z <= Ball.b.transform.position.z);
    }
}

public class LoadFailureTests : World
{
    [Fact]
    public void A_song_that_does_not_load_is_deleted_shows_download_failed_and_goes_back_home()
    {
        Boot();
        // Overwrites the copied song with text so that loading it fails.
        File.WriteAllText(Path.Combine(options.data, "abcplayground.mp3"), "not an mp3");
        Press("HomeManager.Play");
        // Six seconds let the failed load finish and return to Home.
        Wait(6);
        Assert.Equal("Home", Engine.sceneName);
        Assert.False(File.Exists(Path.Combine(options.data, "abcplayground.mp3")));
        Assert.Contains("Message: Download failed. Please try again!", Screen());
        Press("MessagePopup.Close");
        // The second Play copies the song again and reaches the Theme0 scene.
        Press("HomeManager.Play");
        Wait(2);
        Assert.Equal("Theme0", Engine.sceneName);
    }
}

public class GameOverTests : World
{
    [Fact]
    public void Falling_ends_the_run_saves_the_best_with_the_total_and_opens_the_completed_screen()
    {
        Boot();
        StartRun();
        Steer(3);
        int score = GameController.controller.score;
        Fall();
        Assert.False(GameController.controller.game);
        Assert.True(UIController.ui.gameover.activeSelf);
        Assert.False(Ball.b.gameObject.activeSelf);
        // One run sets both the song's best and the Total best to the same score.
        Assert.Equal(score, CoreData.GetBestScore("abcplayground.mp3"));
        Assert.Equal(score, CoreData.GetBestScore("Total"));
        Assert.Equal(0, GameController.controller.stars);
        // A touch after the fall must not restart the game.
        Host.Touch(540);
        Wait(1.5f);
        Assert.False(GameController.controller.game);
        Assert.Contains("GameCompleted/Score: " + score, Screen());
        Assert.Contains("GameCompleted/Best: Best: " + score, Screen());
    }

    [Fact]
    public void Past_Block_Total_a_watched_video_continues_on_the_nearest_tile_with_the_music_where_it_stopped()
    {
        Boot();
        StartRun();
        Steer(6.2f);
        int score = GameController.controller.score;
        // The continue offer needs a score above Block_Total, so the run must pass it first.
        Assert.True(score > RemoteVariables.Block_Total);
        Fall();
        Assert.True(UIController.ui.continueui.activeSelf);
        Assert.Contains("ContinueUI/CountDown: 5", Screen());
        Host.Touch(540);
        Wait(1 / 60f);
        Assert.False(GameController.controller.game);
        Host.Release();
        // The music position saved at the fall; after the continue, playback resumes within one
        // decimal of it.
        float stoppedAt = Spawner.s.savedMusicTime;
        Host.Click("Continue");
        Wait(1.2f);
        Assert.False(UIController.ui.continueui.activeSelf);
        Assert.True(Ball.b.gameObject.activeSelf);
        // The nearest tile after the continue is in the centre lane, at x 0.
        Assert.Equal(0, Ball.b.transform.position.x, 3);
        Assert.Contains("Tap to play", Screen());
        Host.Touch(540);
        Wait(1 / 60f);
        Assert.True(GameController.controller.game);
        Assert.DoesNotContain("Tap to play", Screen());
        Assert.Equal(stoppedAt, SuperpoweredSDK.instance.GetPosition(), 1);
        Steer(2);
        Assert.True(GameController.controller.score >= score + 3);
        Fall();
        Assert.True(UIController.ui.gameover.activeSelf);
    }

    [Fact]
    public void A_skipped_video_a_cancel_or_the_count_down_running_out_open_the_completed_screen_instead()
    {
        Boot();
        // Lowering Block_Total to 2 lets two seconds of steering earn the continue offer.
        RemoteVariables.Block_Total = 2;
        StartRun();
        Steer(2);
        Fall();
        // With watchToEnd false the video counts as skipped, so Continue leads to the completed
        // screen.
        IronSource.watchToEnd = false;
        Host.Click("Continue");
        Wait(1.2f);
        Assert.True(UIController.ui.gameover.activeSelf);
        Assert.False(UIController.ui.continueui.activeSelf);

        Host.Click("Replay");
        Assert.False(UIController.ui.gameover.activeSelf);
        Assert.Equal(0, GameController.controller.score);
        Host.Touch(540);
        Wait(0.1f);
        Steer(2);
        Fall();
        Host.Click("Cancel");
        Assert.True(UIController.ui.gameover.activeSelf);

        Press("GameCompletedUI.Replay");
        Host.Touch(540);
        Wait(0.1f);
        Steer(2);
        Fall();
        // The count down starts at 5, so three seconds leave 2, and 2.1 more run it out.
        Wait(3);
        Assert.Contains("CountDown: 2", Screen());
        Wait(2.1f);
        Assert.True(UIController.ui.gameover.activeSelf);
        Assert.False(UIController.ui.continueui.activeSelf);
    }

    [Fact]
    public void Releases_in_the_jump_rhythm_under_30_show_the_tip_then_the_completed_screen()
    {
        Boot();
        StartRun();
        // Three rounds of a half-second steer, a release and a touch make the jump rhythm the tip
        // responds to.
        for (int i = 0; i < 3; i++)
        {
            Steer(0.5f);
            Host.Release();
            Wait(1 / 60f);
            Host.Touch(540);
        }
        Fall();
        Assert.True(UIController.ui.tipui.activeSelf);
        Assert.False(UIController.ui.gameover.activeSelf);
        // The short run leaves the wrong-play flag at ON; after 3.1 seconds the tip gives way to
        // the completed screen.
        Assert.Equal("ON", Configuration.GetWrongPlay());
        Wait(3.1f);
        Assert.True(UIController.ui.gameover.activeSelf);
        Assert.False(UIController.ui.tipui.activeSelf);
    }

    [Fact]
    public void A_score_of_30_clears_the_wrong_play_flag_and_a_flag_set_off_shows_no_tip()
    {
        Boot();
        StartRun();
        Configuration.SetWrongPlay("ON");
        // A score of 30 at GameStop turns the flag OFF, so no tip shows.
        GameController.controller.score = 30;
        GameController.controller.GameStop();
        Assert.Equal("OFF", Configuration.GetWrongPlay());
        Assert.False(UIController.ui.tipui.activeSelf);
    }

    [Fact]
    public void Stars_follow_the_share_of_the_song_played()
    {
        Boot();
        StartRun();
        var controller = GameController.controller;
        // full is fullTime divided by time, rounded up. With full at 200, the four scores are 58,
        // 63, 123 and 200, giving 0, 1, 2 and 3 stars.
        int full = (int)System.Math.Ceiling(Spawner.s.fullTime / Spawner.s.time);
        foreach (var (score, stars) in new[] { (full * 29 / 100, 0), (full * 31 / 100 + 1, 1), (full * 61 / 100 + 1, 2), (full, 3) })
        {
            // Each round sets game back to true and a new score before calling GameStop.
            controller.game = true;
            controller.score = score;
            controller.GameStop();
            Assert.Equal(stars, controller.stars);
        }
    }
}

public class CompletedTests : World
{
    /// <summary>Returns the first star's size on the frame it shows.</summary>
    float EndARunWithOneStar()
    {
        Boot();
        StartRun();
        Steer(6.8f);
        Fall();
        Host.Click("Cancel");
        var star = UIController.ui.gameover.GetComponent<GameCompletedUI>().star1;
        // WaitFor gives the first star up to 1.5 seconds to appear, and its scale is read on that
        // same frame.
        WaitFor(() => star.activeSelf, 1.5f);
        float shown = star.transform.localScale.x;
        Wait(1);
        return shown;
    }

    [Fact]
    public void The_completed_screen_counts_up_shows_the_stars_pays_the_first_star_and_offers_the_next_song()
    {
        Assert.Equal(13, EndARunWithOneStar());
        Assert.Equal(1, GameController.controller.stars);
        Assert.True(UIController.ui.gameover.GetComponent<GameCompletedUI>().star1.activeSelf);
        Assert.Equal(1, CoreData.GetBestStars("abcplayground.mp3"));
        Wait(0.5f);
        // The diamonds equal StarBonus, so the fresh game starts from none and the first star pays
        // exactly that.
        Assert.Equal(RemoteVariables.StarBonus, CoreData.instance.GetDiamonds());
        var screen = Screen();
        Assert.Contains("UnlockSong/Name: Time Flies", screen);
        Assert.True(UIController.ui.gameover.GetComponent<GameCompletedUI>().unlockVideo.activeSelf);

        Press("GameCompletedUI.UnlockNextSong");
        Wait(1.2f);
        // The video unlock turns Time Flies from VIDEO to OPEN.
        Assert.Equal(SONGTYPE.OPEN, Configuration.GetSongType("Timeflies.mp3", "VIDEO"));
        Assert.Contains("Description: Song unlocked!", Screen());
        Press("GameCompletedUI.PlayNextSong");
        Wait(2);
        Assert.Equal("Timeflies.mp3", CoreData.instance.GetCurrentSong().path);
        Assert.Equal(100f, Spawner.s.bmp);
    }

    [Fact]
    public void A_locked_next_song_is_bought_with_diamonds_when_there_are_enough()
    {
        Boot();
        // Opening Time Flies and Ocean Drive makes Trap Hip Hop the next song offered.
        Configuration.SetOpenSong("Timeflies.mp3");
        Configuration.SetOpenSong("OceanDrive.mp3");
        CoreData.instance.SetDiamonds(150);
        StartRun();
        Fall();
        Assert.Contains("UnlockSong/Name: Trap Hip Hop", Screen());
        Press("GameCompletedUI.UnlockNextSong");
        Wait(0.5f);
        // 150 minus 100: buying the next song costs 100 diamonds.
        Assert.Equal(50, CoreData.instance.GetDiamonds());
        Assert.Equal(SONGTYPE.OPEN, Configuration.GetSongType("TrapHipHop.mp3", "LOCK"));
    }

    [Fact]
    public void Share_rank_and_back_do_what_their_buttons_say()
    {
        EndARunWithOneStar();
        Host.Click("Share");
        Wait(1.1f);
        // Share writes screenshot.png and closes the share scene within 1.1 seconds.
        Assert.True(File.Exists(Path.Combine(options.data, "screenshot.png")));
        Assert.False(UIController.ui.gameover.GetComponent<GameCompletedUI>().shareScene.activeSelf);

        Press("GameCompletedUI.Rank_Click");
        Wait(0.5f);
        Assert.Contains("LeaderBoard(Clone)/Title: ABC Playground", Screen());
        // The board opened from Rank must show its Facebook login.
        Assert.NotNull(Find<BoardManager>().facebookLogin.activeSelf ? Find<BoardManager>() : null);
        Press("BoardManager.Close");
        Wait(0.5f);
        // Close removes the board, so Find returns null.
        Assert.Null(Find<BoardManager>());

        Host.Click("Menu");
        Wait(1.5f);
        Assert.Equal("Home", Engine.sceneName);
    }
}
