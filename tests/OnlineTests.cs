/*
 * Drives the online features through the test World. Each test writes a Facebook account file and
 * a Firebase database file under options.data, boots, and presses the login button. It then checks
 * local progress, database values read back through Db, and the leaderboard rows built from the
 * seeded scores. Database seeds Bob, Cid and a chosen number of other players into Users and into
 * both the Total and abcplayground boards; Ann, the logged-in account, gets a record only when a
 * test passes one. Db reads only make sense after LogIn has written these files and booted.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook.Unity;
using Firebase.Database;
using UnityEngine;
using Xunit;

public class OnlineTests : World
{
    /// <summary>
    /// Ann's account lists three friends, but Database links only 1002 and 1003 under Links, so
    /// friend 1009 has no linked user.
    /// </summary>
    const string Account = "{\"id\":\"1001\",\"name\":\"Ann\",\"friends\":[{\"id\":\"1002\",\"name\":\"Bob\"},{\"id\":\"1003\",\"name\":\"Cid\"},{\"id\":\"1009\",\"name\":\"Nobody\"}]}";

    /// <summary>
    /// Builds one comma-joinable Users entry keyed uid_ followed by the Facebook id. Its photo URL
    /// names a file that does not exist, and the friends board test expects these players to keep
    /// the default avatar.
    /// </summary>
    static string Player(string name, string fb, int total, int song) =>
        $"\"uid_{fb}\":{{\"name\":\"{name}\",\"fbId\":\"{fb}\",\"photoUrl\":\"file:///no/such/photo.png\",\"score\":{{\"Total\":{total},\"abcplayground\":{song}}}}}";

    /// <summary>Bob and Cid are Ann's friends; twelve other players fill the global boards.</summary>
    string Database(string annRecord = null, int count = 12)
    {
        // Player i gets the name P{i}, the id 2000+i and the score 100+10i. With the default 12,
        // the others run from P0 at 100 to P11 at 210, all above Ann's 42 and Bob's 60.
        var others = Enumerable.Range(0, count).Select(i => ($"P{i}", (2000 + i).ToString(), 100 + i * 10)).ToList();
        var users = new List<string> { Player("Bob", "1002", 60, 60), Player("Cid", "1003", 5, 5) };
        users.AddRange(others.Select(o => Player(o.Item1, o.Item2, o.Item3, o.Item3)));
        // Ann's record goes only into Users, so she has no board entry or Link until the game
        // writes them.
        if (annRecord != null) users.Add(annRecord);
        // Both boards get the same entries: Bob 60, Cid 5 and each other player's score. With
        // count 12, that is 14 seeded rows; once Ann's 42 is uploaded she is 15th on the list but
        // ranks 14th, below the twelve others and Bob.
        var board = string.Join(",", new[] { "\"uid_1002\":60", "\"uid_1003\":5" }.Concat(others.Select(o => $"\"uid_{o.Item2}\":{o.Item3}")));
        var json = "{\"Users\":{" + string.Join(",", users) + "},\"Links\":{\"1002\":\"uid_1002\",\"1003\":\"uid_1003\"},"
            + "\"LeaderBoards\":{\"Total\":{" + board + "},\"abcplayground\":{" + board + "}}}";
        Directory.CreateDirectory(options.data);
        var file = Path.Combine(options.data, "firebase.json");
        File.WriteAllText(file, json);
        return file;
    }

    void LogIn(string annRecord = null, int players = 12, bool offline = false)
    {
        Directory.CreateDirectory(options.data);
        // LogIn always points options.facebook at a fresh file, so tests that skip LogIn boot
        // without this account.
        options.facebook = Path.Combine(options.data, "facebook.json");
        // Ann's photo: the head of a PNG 40 pixels wide and 20 high.
        var photo = Path.Combine(options.data, "ann.png");
        File.WriteAllBytes(photo, new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 40, 0, 0, 0, 20 });
        // Puts the photo's file URI into the account JSON by replacing Ann's name field; the first
        // test reads the profile sprite's size back from this file.
        File.WriteAllText(options.facebook, Account.Replace("\"name\":\"Ann\"", "\"name\":\"Ann\",\"photo\":\"" + new System.Uri(photo).AbsoluteUri + "\""));
        options.firebase = Database(annRecord, players);
        // Boot runs after both files are written. Offline is set after Boot but before the login
        // press, so the login's database reads see the chosen state.
        Boot();
        FirebaseDatabase.DefaultInstance.offline = offline;
        Press("LeaderBoardUI.FacebookLogin_Click");
        // The overlay is up right after the press while the login is still running; the
        // half-second wait lets it finish.
        Assert.True(HomeManager.instance.overlay.activeSelf);
        Wait(0.5f);
    }

    /// <summary>
    /// Reads one database path synchronously by blocking on the task's Result; numbers come back as
    /// long, hence the 42L and (long) comparisons.
    /// </summary>
    static object Db(string path) => FirebaseDatabase.DefaultInstance.RootReference.Child(path).GetValueAsync().Result.Value;

    [Fact]
    public void A_new_user_logs_in_uploads_its_scores_gets_ten_diamonds_and_loads_its_friends()
    {
        // The best score is set in a first boot, so the login, which boots again, finds 42 to
        // upload.
        Boot();
        CoreData.SetBestScore(42, "abcplayground.mp3");
        LogIn();
        Assert.False(HomeManager.instance.overlay.activeSelf);
        Assert.Equal("uid_1001", CoreUser.instance.user.auId);
        Assert.Equal(10, CoreData.instance.GetDiamonds());
        Assert.Equal(42L, Db("LeaderBoards/abcplayground/uid_1001"));
        Assert.Equal(42L, Db("Users/uid_1001/score/Total"));
        Assert.Equal("uid_1001", Db("Links/1001"));
        Assert.NotNull(Db("Users/uid_1001/gameData"));
        Assert.True(CoreUser.instance.loadedFriend);
        // Sorted by Total, the list is Bob 60, Ann 42, Cid 5, so Ann ranks 2. Friend 1009 has no
        // Link, so only three users appear.
        Assert.Equal(new[] { "uid_1002", "uid_1001", "uid_1003" }, CoreUser.instance.GetFriendList("Total").Select(u => u.auId));
        Assert.Equal("2", Find<LeaderBoardUI>().profileText.text);
        Assert.Contains("OpenedItem(Clone)/Rank/Text: 2", Screen());
        Assert.True(Find<LeaderBoardUI>().shareText.activeSelf);
        var photo = Find<LeaderBoardUI>().profileImage.sprite.texture;
        Assert.Equal((40, 20), (photo.width, photo.height));
    }

    [Fact]
    public void A_login_while_the_database_is_offline_shows_that_the_user_could_not_load()
    {
        LogIn(offline: true);
        Assert.Null(CoreUser.instance.user);
        Assert.Contains("Message: Can't load the user. Please restart the game!", Screen());
    }

    [Fact]
    public void An_existing_user_gets_what_its_backup_saved_restored_and_its_rows_move_up_for_the_share_bonus()
    {
        // A first run, on a fresh device, backs up a new user's progress.
        LogIn();
        StartRun();
        Steer(2);
        Fall();
        int score = GameController.controller.score;
        Host.Click("Menu");
        Wait(1.5f);
        Press(Row("Timeflies.mp3") + ".ItemClick");
        Wait(1.2f);
        Host.Pause();
        Host.Resume();
        // Serializes Ann's whole database record so it can be seeded as her record for the second
        // device.
        string record = System.Text.Json.JsonSerializer.Serialize(Db("Users/uid_1001"));

        // A second run, on another fresh device, logs in as that user.
        string first = options.data;
        // A subfolder gives the second boot empty local data, so everything asserted below comes
        // from the restored record; options.data is set back at the end.
        options.data = Path.Combine(first, "second");
        LogIn("\"uid_1001\":" + record);
        Assert.False(HomeManager.instance.overlay.activeSelf);
        Assert.Equal(10, CoreData.instance.GetDiamonds());
        Assert.Equal("10", TopBar.instance.diamiondText.text);
        Assert.Equal(score, CoreData.GetBestScore("abcplayground.mp3"));
        Assert.True(CoreData.IsOpenBall(0));
        Assert.True(CoreData.IsOpenTheme(RemoteVariables.DefaultTheme));
        Assert.Contains("OpenedItem(Clone)/Name: Time Flies", Screen());
        Assert.Contains("OpenedItem(Clone)/Name: ABC Playground", Screen());
        Assert.Contains(CoreUser.instance.GetFriendList("Total"), u => u.auId == "uid_1002");
        Press("HomeManager.ShowDailyGift");
        Assert.True(HomeManager.instance.dailyGift.gameObject.activeSelf);

        // The rows, restored and then one unlocked by video, move up together for the share bonus.
        Press(Row("OceanDrive.mp3") + ".ItemClick");
        Wait(1.2f);
        Press("LeaderBoardUI.FacebookLogin_Click");
        Wait(1);
        var rows = Engine.FindAll<SongItem>().Select(r => r.transform.localPosition.y).OrderByDescending(y => y).ToList();
        float top = Find<SongList>().openedItem.transform.localPosition.y - 350;
        // Seven rows spaced 105 apart, the first 350 below the opened item: top, top-105, and so
        // on down to top-630.
        Assert.Equal(Enumerable.Range(0, 7).Select(i => top - 105f * i), rows);
        options.data = first;
    }

    [Fact]
    public void A_login_without_an_account_is_cancelled_and_clears_the_overlay()
    {
        // No LogIn here, so no account file is written for this boot and the login is cancelled.
        Boot();
        Press("LeaderBoardUI.FacebookLogin_Click");
        Wait(0.1f);
        Assert.False(HomeManager.instance.overlay.activeSelf);
        Assert.Null(CoreUser.instance.user);
    }

    [Fact]
    public void The_friends_board_ranks_the_player_and_friends_and_the_global_board_reads_the_ordered_scores_with_ranks()
    {
        Boot();
        CoreData.SetBestScore(42, "abcplayground.mp3");
        LogIn();
        Press("HomeManager.ShowLeaderBoard");
        Wait(0.5f);
        var rows = Engine.FindAll<BoardItem>().Where(b => b.name != "Me").ToList();
        Assert.Equal(new[] { "Bob", "Ann", "Cid" }, rows.Select(r => r.nameText.text));
        Assert.Equal("Score: 60", rows[0].scoreText.text);
        Assert.Same(Find<BoardManager>().total_rank1, rows[0].rankBg.sprite);
        Assert.Same(Find<BoardManager>().avatarDefault, rows[0].avatarImage.sprite);

        Press("BoardManager.ShowGlobalBoard");
        Wait(0.5f);
        rows = Engine.FindAll<BoardItem>().Where(b => b.name != "Me").ToList();
        // Bob, Cid, Ann and the twelve others make 15 rows. Ranks 1 to 3 show no number, then 4 to
        // 15 appear as text.
        Assert.Equal(15, rows.Count);
        Assert.Equal(new[] { "P11", "P10", "P9" }, rows.Take(3).Select(r => r.nameText.text));
        Assert.Equal(Enumerable.Range(1, 15).Select(i => i > 3 ? i.ToString() : ""), rows.Select(r => r.rankText.text));
        var me = Find<BoardManager>().boardItemMe;
        // Ann's 42 sits below the twelve others and Bob, so her own row reads 14.
        Assert.Equal("14", me.rankText.text);
        Assert.Equal("Score: 42", me.scoreText.text);

        Press("BoardManager.Close");
        Wait(0.5f);
        Press(Row("abcplayground.mp3") + ".ShowBoard");
        Wait(0.5f);
        Assert.Contains("LeaderBoard/Title: ABC Playground", Screen());
    }

    [Fact]
    public void The_global_tab_clears_its_loading_when_the_read_fails_or_the_board_is_empty_and_tries_again()
    {
        LogIn();
        // Going offline after the login makes only the board read fail.
        FirebaseDatabase.DefaultInstance.offline = true;
        Press("HomeManager.ShowLeaderBoard");
        Press("BoardManager.ShowGlobalBoard");
        Wait(0.5f);
        var board = Find<BoardManager>();
        Assert.False(board.loading.activeSelf);
        FirebaseDatabase.DefaultInstance.offline = false;
        Press("BoardManager.ShowGlobalBoard");
        Wait(0.5f);
        Assert.Equal(15, Engine.FindAll<BoardItem>().Count(b => b.name != "Me"));

        Press("BoardManager.Close");
        Wait(0.5f);
        // The seeded database has no TrapHipHop board, so this read finds nothing and Ann's rank
        // shows "--".
        Press(Row("TrapHipHop.mp3") + ".ShowBoard");
        Wait(0.5f);
        Press("BoardManager.ShowGlobalBoard");
        Wait(0.5f);
        Assert.False(board.loading.activeSelf);
        Assert.Equal("--", board.boardItemMe.rankText.text);
    }

    [Fact]
    public void Far_down_a_song_board_the_global_tab_shows_the_ten_players_above_and_those_below()
    {
        Boot();
        CoreData.SetBestScore(42, "abcplayground.mp3");
        // With 60 others scoring 100 to 690, Ann has 61 players above her and ranks 62.
        LogIn(null, 60);
        Press(Row("abcplayground.mp3") + ".ShowBoard");
        Wait(0.5f);
        Press("BoardManager.ShowGlobalBoard");
        Wait(0.5f);
        var rows = Engine.FindAll<BoardItem>().Where(b => b.name != "Me").ToList();
        // Ranks 52 to 63 are shown. The ten above Ann start at P8 (rank 52, score 180) and end
        // with Bob at 61; then come Ann at 62 and Cid at 63.
        Assert.Equal(Enumerable.Range(52, 12).Select(i => i.ToString()), rows.Select(r => r.rankText.text));
        Assert.Equal(new[] { "P8", "P7" }, rows.Take(2).Select(r => r.nameText.text));
        Assert.Equal(new[] { "Bob", "Ann", "Cid" }, rows.Skip(9).Select(r => r.nameText.text));
        Assert.Equal("62", Find<BoardManager>().boardItemMe.rankText.text);
    }

    [Fact]
    public void A_new_best_is_written_to_the_record_and_both_boards_and_pause_backs_up_the_progress()
    {
        LogIn();
        StartRun();
        Steer(3);
        string printed = Printed(Fall);
        int score = GameController.controller.score;
        Assert.Contains("firebase: set LeaderBoards/abcplayground/uid_1001 " + score, printed);
        Assert.Equal("2", UIController.ui.gameover.GetComponent<GameCompletedUI>().rankText.text);
        Assert.Equal((long)score, Db("LeaderBoards/abcplayground/uid_1001"));
        Assert.Equal((long)score, Db("LeaderBoards/Total/uid_1001"));
        Assert.Equal((long)score, Db("Users/uid_1001/score/abcplayground"));
        CoreData.instance.SetDiamonds(123);
        // Printed captures the log output of the pause, which must include the gameData write.
        printed = Printed(Host.Pause);
        Assert.Contains("\"diamonds\":123", (string)Db("Users/uid_1001/gameData"));
        Assert.Contains("firebase: set Users/uid_1001/gameData {", printed);
        Assert.False(Configuration.IntroIsOn());
        Host.Resume();
    }

    [Fact]
    public void Sharing_the_app_link_or_inviting_pays_ten_diamonds_once()
    {
        LogIn();
        Wait(1);
        Press("LeaderBoardUI.FacebookLogin_Click");
        Wait(1);
        // A new user's ten diamonds plus ten for the share made by pressing the login button again
        // once logged in.
        Assert.Equal(20, CoreData.instance.GetDiamonds());
        Assert.False(Find<SongList>().facebookButton.activeSelf);
        // After the invite, another share press pays nothing more, so the total stays at 20.
        Press("CoreUser.FacebookInvite", "false");
        Press("LeaderBoardUI.FacebookLogin_Click");
        Wait(1);
        Assert.Equal(20, CoreData.instance.GetDiamonds());
    }
}
