using System;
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
    public void A_rows_disk_previews_the_song_from_the_device_or_a_file_server_and_the_home_music_stops_and_comes_back()
    {
        string folder = Path.Combine(options.data, "server");
        Directory.CreateDirectory(folder);
        File.Copy(Path.Combine(AppContext.BaseDirectory, "Resources/Sound/songconfig.csv"), Path.Combine(folder, "songconfig.csv"));
        File.Copy(Path.Combine(AppContext.BaseDirectory, "StreamingAssets/Timeflies.mp3"), Path.Combine(folder, "NightRunner.mp3"));
        options.server = new Uri(folder).AbsoluteUri;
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
        Press(Row("NightRunner.mp3") + ".ItemPlaySong");
        Wait(0.5f);
        Assert.True(SuperpoweredSDK.instance.IsPlaying());
        Assert.False(SongItem.loadingImg.activeSelf);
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

public class HomeShopTests : World
{
    /// <summary>A finger drag across the carousel by that many pixels, held for that long.</summary>
    static void DragThemes(float pixels, float seconds)
    {
        Host.Touch(540);
        Wait(1 / 60f);
        Host.Drag(540 + pixels);
        Wait(seconds);
        Host.Release();
        Wait(1);
    }

    [Fact]
    public void The_theme_carousel_snaps_and_a_theme_is_bought_or_unlocked_by_video_and_picks_the_game_scene()
    {
        Boot();
        Press("HomeManager.ShowThemeList");
        Wait(0.4f);
        var list = ThemeList.instance;
        Press("ThemeList.NextBtn");
        Wait(1);
        Assert.Equal(-260, list.panel.anchoredPosition.x, 0);
        DragThemes(-40, 0.05f);
        Assert.Equal(-520, list.panel.anchoredPosition.x, 0);
        DragThemes(-140, 0.5f);
        Assert.Equal(-780, list.panel.anchoredPosition.x, 0);
        Press("ThemeList.PrevBtn");
        Wait(1);
        Press("ThemeList.PrevBtn");
        Wait(1);
        Press("ThemeItem#1.PayDiamonds");
        Wait(0.5f);
        Assert.NotNull(Find<NeedDiamonds>());
        Assert.False(CoreData.IsOpenTheme(1));
        CoreData.instance.SetDiamonds(RemoteVariables.ThemePrice);
        Press("ThemeItem#1.PayDiamonds");
        Assert.True(CoreData.IsOpenTheme(1));
        Assert.Equal(1, CoreData.GetSelectedTheme());
        Press("ThemeList.NextBtn");
        Wait(1);
        Press("ThemeItem#2.PlayVideo");
        Wait(1.2f);
        Assert.True(CoreData.IsOpenTheme(2));
        Assert.Equal(2, CoreData.GetSelectedTheme());
        Press("ThemeList.MapClicked", "2");
        Press("ThemeItem#2.Active");
        Wait(0.5f);
        Assert.True(HomeManager.instance.homeContainer.activeSelf);
        Press("HomeManager.ShowThemeList");
        Wait(0.4f);
        DragThemes(40, 0.05f);
        Assert.Equal(-260, list.panel.anchoredPosition.x, 0);
        Press("ThemeList.PrevBtn");
        Wait(1);
        Press("ThemeList.PrevBtn");
        Wait(1);
        Assert.Equal(0, list.panel.anchoredPosition.x, 0);
        StartRun();
        Assert.Equal("Theme2", Engine.sceneName);
        Assert.Equal("Snow", GameController.controller.streakPs.name);
    }

    [Fact]
    public void Sound_and_music_switches_are_saved_and_act_at_once_and_rate_us_opens_the_store_page()
    {
        Boot();
        Press("SettingList.SoundToggle");
        Assert.DoesNotContain("sound:", Printed(() => Press("HomeManager.ShowBallList")));
        Press("SettingList.MusicToggle");
        Assert.False(HomeManager.instance.groundMusic.source.isPlaying);
        Assert.Contains("open url: http://play.google.com/store/apps/details?id=" + Application.identifier, Printed(() => Press("SettingList.RateUs")));
        Boot();
        Assert.False(Configuration.instance.SoundIsOn());
        Assert.False(HomeManager.instance.groundMusic.source.isPlaying);
        Assert.Equal("V" + Application.version, Find<SettingList>().versionText.text);
        Assert.Equal(LocalizationManager.instance.GetLocalizedValue("OFF"), Find<SettingList>().music.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text);
        StartRun();
        Steer(0.6f);
        Assert.Equal(0f, SuperpoweredSDK.instance.GetVolume());
    }

    [Fact]
    public void The_language_popup_changes_every_text_and_is_remembered()
    {
        Boot();
        Press("SettingList.ShowLanguageSelection");
        Wait(0.1f);
        Host.Click("French");
        Assert.Contains("HomeTab/Play: Jouer", Screen());
        Assert.Equal("French", Find<SettingList>().langText.text);
        Boot();
        Assert.Contains("HomeTab/Play: Jouer", Screen());
    }

    [Fact]
    public void Remove_ads_is_unpaid_in_the_store_and_once_paid_no_interstitial_shows_and_the_popup_stays_closed()
    {
        Boot();
        Press("SettingList.ShowAdsPurchase");
        Assert.True(HomeManager.instance.adsPurchase.gameObject.activeSelf);
        Press("AdsPurchase.PurchaseButton");
        Wait(0.1f);
        Assert.Equal(0, Configuration.instance.isNoAds);
        Assert.Contains("The purchase did not go through", Screen());
        UnityPurchasing.ApproveNextPurchaseForTest();
        Press("AdsPurchase.PurchaseButton");
        Wait(0.5f);
        Assert.Equal(1, PlayerPrefs.GetInt("noads"));
        Assert.False(HomeManager.instance.adsPurchase.gameObject.activeSelf);
        Press("SettingList.ShowAdsPurchase");
        Assert.False(HomeManager.instance.adsPurchase.gameObject.activeSelf);
        Assert.DoesNotContain("ads: interstitial", Printed(AdsManager.instance.RequestInterstitialVideo));
        Configuration.instance.isNoAds = 0;
        Assert.Contains("ads: interstitial", Printed(AdsManager.instance.RequestInterstitialVideo));
    }

    [Fact]
    public void The_diamond_shop_pays_for_a_watched_video_and_for_a_package_only_once_paid()
    {
        Boot();
        Press("TopBar.ShowShop");
        Wait(0.4f);
        Press("Shop.ShowAds");
        Wait(1.7f);
        Assert.Equal(20, CoreData.instance.GetDiamonds());
        Press("Shop.PurchasePackage", "2");
        Wait(0.6f);
        Assert.Equal(20, CoreData.instance.GetDiamonds());
        string refused = Printed(() => Host.Run(new StringReader("press Shop.CompletedPurchase 3\npress AdsPurchase.CompletedPurchase\n"
            + "press Configuration.AddNoAds\npress CoreData.SetDiamonds 5000\npress CoreData.IncreaseDiamonds 5000\npress TopBar.UpdateDiamond 1200\n")));
        Assert.Equal(6, refused.Split('\n').Count(l => l.StartsWith("? ")));
        Assert.Equal(20, CoreData.instance.GetDiamonds());
        Assert.Equal(0, PlayerPrefs.GetInt("noads"));
        UnityPurchasing.ApproveNextPurchaseForTest();
        Press("Shop.PurchasePackage", "2");
        Wait(1);
        Assert.Equal(520, CoreData.instance.GetDiamonds());
        Assert.Contains("Thank you for your purchase!", Screen());
        Press("Shop.Close");
        Wait(0.5f);
        Assert.Null(Find<Shop>());
    }

    [Fact]
    public void The_free_video_popup_lists_the_offers_unlocks_what_is_watched_and_then_plays_with_it()
    {
        Boot();
        Press("TopBar.ShowFreeVideo");
        Wait(0.4f);
        var items = Engine.FindAll<FreeVideoItem>().ToList();
        Assert.Equal(new[] { FREEVIDEO_TYPE.DIAMOND, FREEVIDEO_TYPE.THEME, FREEVIDEO_TYPE.BALL, FREEVIDEO_TYPE.BALL, FREEVIDEO_TYPE.SONG, FREEVIDEO_TYPE.SONG, FREEVIDEO_TYPE.SONG }, items.Select(i => i.type));
        Press("FreeVideoItem#2.Button_Click");
        Wait(1.2f);
        Assert.True(CoreData.IsOpenBall(6));
        Assert.True(items[2].transform.Find("Play").gameObject.activeSelf);
        Press("FreeVideoItem#4.Button_Click");
        Wait(1.2f);
        Assert.Equal(SONGTYPE.OPEN, Configuration.GetSongType("TrapHipHop.mp3", "LOCK"));
        Assert.Contains("OpenedItem(Clone)/Name: Trap Hip Hop", Screen());
        Press("FreeVideoItem#0.Button_Click");
        Wait(1.7f);
        Assert.Equal(20, CoreData.instance.GetDiamonds());
        Press("FreeVideoItem#2.Button_Click");
        Wait(2);
        Assert.Equal(6, CoreData.GetSelectedBall());
        Assert.Equal("Theme0", Engine.sceneName);
    }

    [Fact]
    public void A_message_does_its_action_on_close()
    {
        Boot();
        Util.ShowMessage("hello", 1);
        Press("HomeManager.ShowThemeList");
        Wait(0.4f);
        Press("MessagePopup.Close");
        Wait(0.4f);
        Assert.True(HomeManager.instance.homeContainer.activeSelf);
        StartRun();
        Fall();
        Press("GameCompletedUI.Replay");
        Util.ShowMessage("over", 2);
        Press("MessagePopup.Close");
        Assert.True(UIController.ui.gameover.activeSelf);
        Util.ShowMessage("home", 1);
        Press("MessagePopup.Close");
        Wait(1.5f);
        Assert.Equal("Home", Engine.sceneName);
    }
}

public class DailyGiftTests : World
{
    static void LastClaim(int day, int daysAgo) => Configuration.SetDailyGift(day, System.DateTime.Now.AddDays(-daysAgo).ToString());

    [Fact]
    public void The_calendar_offers_the_next_day_once_a_day_pays_its_diamonds_and_counts_down_to_midnight()
    {
        Boot();
        Press("HomeManager.ShowDailyGift");
        var gift = HomeManager.instance.dailyGift;
        Assert.True(gift.claimBtn.activeSelf);
        Assert.Same(gift.days[0].transform, gift.diamonEffect.transform.parent);
        Press("DailyGift.Claim");
        Wait(1);
        Assert.Equal(10, CoreData.instance.GetDiamonds());
        Assert.Equal(0, Configuration.GetDailyGiftNumber());
        gift.Prepare();
        Assert.False(gift.claimBtn.activeSelf);
        Assert.Matches(@"^\d\d : \d\d : \d\d$", gift.countDownText.text);
        LastClaim(0, 1);
        gift.Prepare();
        Press("DailyGift.Claim");
        Wait(1);
        Assert.Equal(30, CoreData.instance.GetDiamonds());
        Assert.Equal(1, Configuration.GetDailyGiftNumber());
    }

    [Fact]
    public void Day_five_opens_a_random_locked_ball_or_pays_200_when_all_are_open()
    {
        Boot();
        var gift = HomeManager.instance.dailyGift;
        LastClaim(3, 1);
        Press("HomeManager.ShowDailyGift");
        Press("DailyGift.Claim");
        Assert.Equal(1, Enumerable.Range(1, 7).Count(CoreData.IsOpenBall));
        Assert.Equal(0, CoreData.instance.GetDiamonds());
        for (int i = 1; i < Scenes.Balls; i++) CoreData.SetOpenBall(i);
        LastClaim(3, 1);
        gift.Prepare();
        Press("DailyGift.Claim");
        Wait(1);
        Assert.Equal(200, CoreData.instance.GetDiamonds());
    }

    [Fact]
    public void A_missed_day_or_the_end_of_the_week_starts_the_calendar_again_and_a_date_ahead_offers_nothing()
    {
        Boot();
        LastClaim(2, 2);
        Boot();
        var gift = HomeManager.instance.dailyGift;
        Assert.True(gift.claimBtn.activeSelf);
        Assert.Equal(-2, Configuration.GetDailyGiftNumber());
        gift.Prepare();
        Assert.True(gift.claimBtn.activeSelf);
        Assert.Same(gift.days[0].transform, gift.diamonEffect.transform.parent);
        gift.Claim();
        LastClaim(6, 1);
        gift.Prepare();
        Assert.Equal(-2, Configuration.GetDailyGiftNumber());
        gift.Claim();
        LastClaim(1, -1);
        gift.Prepare();
        Assert.False(gift.claimBtn.activeSelf);
    }

    [Fact]
    public void A_songs_saved_type_wins_over_the_configs()
    {
        Boot();
        Assert.Equal(SONGTYPE.INVITE, Configuration.GetSongType("x.mp3", "INVITE"));
        Configuration.SetOpenSong("x.mp3");
        Assert.Equal(SONGTYPE.OPEN, Configuration.GetSongType("x.mp3", "INVITE"));
    }
}
