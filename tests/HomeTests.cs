using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class HomeTests : World
{
    [Fact]
    public void Tabs_slide_in_with_the_background_crossfade_and_settings_move_the_top_bar()
    {
        Boot();
        var home = HomeManager.instance;
        Press("HomeManager.ShowThemeList");
        Wait(0.4f);
        Assert.True(home.styleList.activeSelf);
        Assert.False(home.homeContainer.activeSelf);
        Assert.Equal(0, home.styleList.transform.position.x, 2);
        Assert.True(home.bottomButtons[1].transform.GetChild(0).gameObject.activeSelf);
        Assert.False(home.bottomButtons[0].transform.GetChild(0).gameObject.activeSelf);
        Assert.Same(home.bgs[1], (home.bg1.gameObject.activeSelf ? home.bg1 : home.bg2).sprite);
        Press("HomeManager.ShowSettings");
        Wait(0.4f);
        Assert.Equal(-3, TopBar.instance.transform.position.x, 2);
        Press("HomeManager.ShowHome_Click");
        Wait(0.4f);
        Assert.Equal(0, TopBar.instance.transform.position.x, 2);
        Assert.True(home.homeContainer.activeSelf);
        Press("HomeManager.ShowTips", "1");
        Assert.True(home.tips.gameObject.activeSelf);
        Assert.False(home.homeContainer.activeSelf);
        Assert.False(TopBar.instance.diamondContainer.activeSelf);
    }

    [Fact]
    public void A_locked_row_buys_with_diamonds_once_there_are_enough_and_stays_open_after_a_restart()
    {
        Boot();
        Press("SongItem#1.ItemClick");
        Wait(0.5f);
        Assert.NotNull(Find<NeedDiamonds>());
        Press("NeedDiamonds.Close");
        Wait(0.5f);
        Assert.Null(Find<NeedDiamonds>());
        CoreData.instance.SetDiamonds(100);
        Press("SongItem#1.ItemClick");
        Wait(1);
        Assert.Equal(0, CoreData.instance.GetDiamonds());
        Assert.Contains("OpenedItem(Clone)/Name: Trap Hip Hop", Screen());
        Boot();
        Assert.Contains("OpenedItem(Clone)/Name: Trap Hip Hop", Screen());
        Press("SongItem#1.ItemClick");
        Wait(2);
        Assert.Equal("TrapHipHop.mp3", CoreData.instance.GetCurrentSong().path);
        Assert.Equal("Theme0", Engine.sceneName);
    }

    [Fact]
    public void Video_rows_open_through_a_watched_video_and_invite_rows_through_a_facebook_invite()
    {
        Boot();
        Press(Row("Timeflies.mp3") + ".ItemClick");
        Wait(1.2f);
        Assert.Equal(SONGTYPE.OPEN, Configuration.GetSongType("Timeflies.mp3", "VIDEO"));
        Assert.Contains("OpenedItem(Clone)/Name: Time Flies", Screen());
        Press(Row("TogetherAgain.mp3") + ".ItemClick");
        Wait(0.1f);
        Assert.Equal(SONGTYPE.OPEN, Configuration.GetSongType("TogetherAgain.mp3", "INVITE"));
        IronSource.watchToEnd = false;
        Press(Row("OceanDrive.mp3") + ".ItemClick");
        Wait(1.2f);
        Assert.Equal(SONGTYPE.VIDEO, Configuration.GetSongType("OceanDrive.mp3", "VIDEO"));
    }

    [Fact]
    public void A_rows_disk_previews_the_song_and_the_home_music_stops_and_comes_back()
    {
        Boot();
        var music = HomeManager.instance.groundMusic.source;
        Assert.True(music.isPlaying);
        Press("SongItem#0.ItemPlaySong");
        Assert.False(music.isPlaying);
        Wait(0.2f);
        Assert.True(SuperpoweredSDK.instance.IsPlaying());
        Assert.Equal(1f, SuperpoweredSDK.instance.GetVolume());
        Assert.False(SongItem.loadingImg.activeSelf);
        Press("SongItem#0.ItemPlaySong");
        Assert.False(SuperpoweredSDK.instance.IsPlaying());
        Assert.True(music.isPlaying);
        Press("SettingList.MusicToggle");
        Assert.False(music.isPlaying);
        Press("SongItem#0.ItemPlaySong");
        Wait(0.2f);
        Assert.Equal(0f, SuperpoweredSDK.instance.GetVolume());
    }

    [Fact]
    public void Balls_are_selected_bought_with_diamonds_or_unlocked_by_video_and_the_game_uses_the_selected_one()
    {
        Boot();
        Press("HomeManager.ShowBallList");
        Wait(0.4f);
        var list = BallList.instance;
        Press("BallList.Click", "3");
        Assert.True(list.purchaseBtn.activeSelf);
        Press("BallList.PayDiamonds");
        Wait(0.5f);
        Assert.NotNull(Find<NeedDiamonds>());
        Assert.False(CoreData.IsOpenBall(3));
        CoreData.instance.SetDiamonds(RemoteVariables.BallPrice);
        Press("BallList.PayDiamonds");
        Wait(0.5f);
        Assert.True(CoreData.IsOpenBall(3));
        Assert.Equal(3, CoreData.GetSelectedBall());
        Assert.Equal(0, CoreData.instance.GetDiamonds());
        Press("BallList.Click", "6");
        Assert.True(list.videoBtn.activeSelf);
        Press("BallList.PlayVideo");
        Wait(1.2f);
        Assert.True(CoreData.IsOpenBall(6));
        Press("BallList.Click", "3");
        Assert.Equal(3, CoreData.GetSelectedBall());
        StartRun();
        Assert.Equal("Balls/Materials/4", Ball.b.mr.material.name);
        Steer(3);
        Assert.True(Ball.b.mr.material.GetColor("_EmissionColor").r > 0.05f);
    }
}
