/*
 * Checks start-up, localization and CSV parsing on a world with no server, then, in ServerTests,
 * the song list, language refresh and song downloads against a local SongServer. Each test boots a
 * fresh world and reads the result from the screen text, the data folder or the loaded song list.
 * ServerTests points options.server at its server before any boot and seeds it with a two-song
 * config and a copy of the bundled song under another name.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests : World
{
    [Fact]
    public void Boot_opens_home_with_the_bundled_songs_the_current_song_and_the_diamonds()
    {
        // Printed captures the console while Boot runs, and the session line must appear in it.
        string printed = Printed(Boot);
        Assert.Contains("tapstream: session", printed);
        Assert.Equal("Home", Engine.sceneName);
        // With no server set, the bundled list of seven songs is loaded.
        Assert.Equal(7, RemoteFilesData.instance.songList.Count);
        var screen = Screen();
        Assert.Contains("HomeTab/SongName: ABC Playground", screen);
        Assert.Contains("TopBar/Diamonds/Count: 0", screen);
        Assert.Contains("HomeTab/Play: Play", screen);
    }

    [Fact]
    public void The_texts_follow_the_saved_language_else_the_system_language_else_english_and_a_missing_key_shows_spaced()
    {
        Boot();
        // With no saved language, the system language decides, so Vietnamese is shown.
        Application.systemLanguage = SystemLanguage.Vietnamese;
        LocalizationManager.instance.GetDictionary(RemoteFilesData.GetLanguageData());
        Assert.Contains("HomeTab/Play: Chơi", Screen());
        // A saved language takes precedence over the system language.
        Configuration.SetLanguageID("French");
        LocalizationManager.instance.GetDictionary(RemoteFilesData.GetLanguageData());
        Assert.Contains("HomeTab/Play: Jouer", Screen());
        // Clearing the saved language and choosing an unsupported system language falls back to
        // English.
        Configuration.SetLanguageID("");
        Application.systemLanguage = SystemLanguage.Korean;
        LocalizationManager.instance.GetDictionary(RemoteFilesData.GetLanguageData());
        Assert.Contains("HomeTab/Play: Play", Screen());
        // A missing key comes back with its underscores shown as spaces.
        Assert.Equal("NOT THERE", LocalizationManager.instance.GetLocalizedValue("NOT_THERE"));
        Assert.Equal(new[] { "Key", "English", "French", "Vietnamese" }, LocalizationManager.instance.supportedList);
        // The second argument picks the column by its header, so PLAY reads from the French
        // column.
        LocalizationManager.instance.GetDictionary("Key,,English,French\nPLAY,,Go,Aller\n", "French");
        Assert.Equal("Aller", LocalizationManager.instance.GetLocalizedValue("PLAY"));
    }

    [Fact]
    public void The_csv_grid_is_column_by_line_with_a_spare_index_and_quoted_cells()
    {
        // The grid is indexed column first, then line. The widest line holds three cells, yet the
        // column bound is 3, which is the spare index. Quoted commas and doubled quotes are
        // unescaped, and the one-cell second line leaves column 1 empty.
        var grid = CSVReader.SplitCsvGrid("a,\"b,c\",\"say \"\"hi\"\"\"\nd\n\n", true);
        Assert.Equal(3, grid.GetUpperBound(0));
        Assert.Equal(2, grid.GetUpperBound(1));
        Assert.Equal("b,c", grid[1, 0]);
        Assert.Equal("say \"hi\"", grid[2, 0]);
        Assert.Equal("", grid[1, 1]);
        // Text that is not a config, such as an HTML error page, gives an empty list.
        Assert.Empty(CSVReader.GetConfig("<html>not found</html>"));
        // Keys keep file order, the row with an empty path is dropped, a quoted name keeps its
        // comma, and numbers parse as written.
        var songs = CSVReader.GetConfig("path,name,type,diamonds,bmp,startTime\nb.mp3,\"B, the song\",LOCK,300,128.5,0.25\n,skipped,,,,\na.mp3,A,OPEN,0,120,0.5");
        Assert.Equal(new[] { "b.mp3", "a.mp3" }, songs.Keys);
        Assert.Equal("B, the song", songs["b.mp3"].name);
        Assert.Equal(300, songs["b.mp3"].diamonds);
        Assert.Equal(128.5f, songs["b.mp3"].bmp);
    }
}

public class ServerTests : World, IDisposable
{
    readonly SongServer server = new SongServer();
    static string Song => Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "abcplayground.mp3");
    const string config = "path,name,type,diamonds,bmp,startTime\nabcplayground.mp3,ABC Playground,OPEN,0,120,0.5\nNightRunner.mp3,Night Runner,OPEN,0,120,0.5\n";

    public ServerTests()
    {
        options.server = server.url;
        server.Put("songconfig.csv", config);
        // NightRunner.mp3 exists only on the server, so choosing it has to download the bundled
        // song's bytes.
        server.Put("NightRunner.mp3", File.ReadAllBytes(Song));
    }

    [Fact]
    public void The_song_list_comes_from_the_server_is_cached_and_used_when_the_server_is_down_else_the_bundled_one()
    {
        Boot();
        Assert.Equal(new[] { "abcplayground.mp3", "NightRunner.mp3" }, RemoteFilesData.instance.songList.Keys);
        // The downloaded config is cached unchanged in the data folder.
        Assert.Equal(config, File.ReadAllText(Path.Combine(options.data, "songconfig.csv")));
        // With the server stopped, the cached two-song config is used; with the cache deleted as
        // well, the seven bundled songs return.
        server.Dispose();
        Boot();
        Assert.Equal(2, RemoteFilesData.instance.songList.Count);
        File.Delete(Path.Combine(options.data, "songconfig.csv"));
        Boot();
        Assert.Equal(7, RemoteFilesData.instance.songList.Count);
    }

    [Fact]
    public void Update_language_and_download_config_refresh_from_the_server_when_the_file_changed()
    {
        Boot();
        // WaitFor keeps running frames for up to 20 seconds until the new text shows.
        server.Put("localization.csv", "Key,English\nPLAY,Go\n");
        Press("RemoteFilesData.UpdateLanguage");
        WaitFor(() => Screen().Contains("HomeTab/Play: Go"));
        Assert.Contains("HomeTab/Play: Go", Screen());
        Assert.True(File.Exists(Path.Combine(options.data, "localization.csv")));
        var changed = new DateTime(2030, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        server.Put("songconfig.csv", config + "Timeflies.mp3,Time Flies,VIDEO,0,100,0.6\n");
        // Setting a Last-Modified time marks the file as changed, so the third song loads.
        File.SetLastWriteTimeUtc(Path.Combine(server.folder, "songconfig.csv"), changed);
        Press("RemoteFilesData.DownloadConfigFile");
        WaitFor(() => RemoteFilesData.instance.songList.Count == 3);
        Assert.Equal(3, RemoteFilesData.instance.songList.Count);
        server.Put("songconfig.csv", "path,name,type,diamonds,bmp,startTime\nabcplayground.mp3,ABC Playground,OPEN,0,120,0.5\n");
        // The content changes but the Last-Modified time stays the same, so the list stays at
        // three songs: a refresh follows the modification time, not the content.
        File.SetLastWriteTimeUtc(Path.Combine(server.folder, "songconfig.csv"), changed);
        Press("RemoteFilesData.DownloadConfigFile");
        Wait(0.5f);
        Assert.Equal(3, RemoteFilesData.instance.songList.Count);
    }

    [Fact]
    public void A_song_not_on_the_device_downloads_with_the_progress_bar_then_plays_and_a_failed_download_goes_back_home()
    {
        Boot();
        Press(Row("NightRunner.mp3") + ".ItemClick");
        // The tips and the loading bar are shown while the download runs.
        Assert.True(HomeManager.instance.tips.gameObject.activeSelf);
        Assert.True(SceneFader.instance.loadingBar.activeSelf);
        WaitFor(() => Engine.sceneName == "Theme0");
        Assert.Equal("100%", SceneFader.instance.percent.text);
        Assert.True(File.Exists(Path.Combine(options.data, "NightRunner.mp3")));
        Assert.Equal("Theme0", Engine.sceneName);
        // A length over 19 seconds shows the downloaded file was loaded as music.
        Assert.True(SuperpoweredSDK.instance.musicLength > 19);

        File.Delete(Path.Combine(options.data, "NightRunner.mp3"));
        // The server has no Gone.mp3, so its download gets a 404 and fails.
        server.Put("songconfig.csv", config + "Gone.mp3,Gone,OPEN,0,120,0.5\n");
        Boot();
        Press(Row("Gone.mp3") + ".ItemClick");
        WaitFor(() => HomeManager.instance.messagePopup.gameObject.activeSelf);
        Assert.Contains("Message: Download failed. Please try again!", Screen());
        // Closing the failure message leaves the game on Home with the tips hidden.
        Press("MessagePopup.Close");
        Wait(0.5f);
        Assert.Equal("Home", Engine.sceneName);
        Assert.True(HomeManager.instance.homeContainer.activeSelf);
        Assert.False(HomeManager.instance.tips.gameObject.activeSelf);
    }

    /// <summary>
    /// The server closes first, then World's Dispose deletes the data folder and fails the test if
    /// any script threw.
    /// </summary>
    void IDisposable.Dispose()
    {
        server.Dispose();
        Dispose();
    }
}
