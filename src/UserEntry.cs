/*
 * Models one player record for the Firebase Realtime Database leaderboards. It is filled from a
 * signed-in FirebaseUser, from a user node read by Bind, or from a single leaderboard entry whose
 * key is the user and whose value is the score. Saves send several paths in one
 * UpdateChildrenAsync call, so the user's own score map and each board's leaderboard node get the
 * same numbers. Game progress travels as a JSON string: Backup builds it from PlayerPrefs, and
 * RestoreGameData parses the stored copy back into PlayerPrefs and CoreData.
 */
using System;
using System.Collections.Generic;
using Firebase.Auth;
using Firebase.Database;
using Facebook.Unity;
using System.Linq;
using UnityEngine;

public class UserEntry
{
    public string auId;
    public string fbId;
    public string name;
    public string photoUrl;
    public string gameData;
    /// <summary>
    /// Keyed by board id; the "Total" key holds the overall score that SaveScores writes.
    /// </summary>
    public Dictionary<string, int> scores = new Dictionary<string, int>();
    /// <summary>
    /// Rank per board id; a missing entry or 0 makes GetMyRank request it again.
    /// </summary>
    public Dictionary<string, long> ranks = new Dictionary<string, long>();

    public UserEntry()
    {

    }

    public UserEntry(DataSnapshot snapshot, string boardid, long rank)
    {
        // Leaderboard nodes are stored as /LeaderBoards/<board>/<auId> = score, so here the key is
        // the user and the value the score; a non-integer value makes int.Parse throw.
        this.auId = snapshot.Key;
        ranks[boardid] = rank;
        scores[boardid] = int.Parse(snapshot.Value.ToString());
    }

    public UserEntry(FirebaseUser user, string fbId)
    {
        this.auId = user.UserId;
        this.fbId = fbId;
        this.name = user.DisplayName;
        // With no photo, photoUrl stays null and that null is what LeaderBoardUI receives below.
        if (user.PhotoUrl != null)
        {
            this.photoUrl = user.PhotoUrl.AbsoluteUri;
            Debug.Log("SetProfilePhoto");
        }
        if (LeaderBoardUI.instance != null)
        {
            LeaderBoardUI.instance.SetProfilePhoto(this.photoUrl);
        }
    }

    public UserEntry(DataSnapshot snapshot)
    {   // get user from snapshot
        Bind(snapshot);
    }

    public void Bind(DataSnapshot snapshot)
    {
        // A snapshot with no value leaves every field as it was.
        if (snapshot.Value != null)
        {
            this.auId = snapshot.Key;
            Debug.Log("Bind friend:  " + this.auId);

            if (snapshot.Child("fbId").Value != null)
            {
                this.fbId = snapshot.Child("fbId").Value.ToString();
            }

            if (snapshot.Child("name").Value != null)
            {
                this.name = snapshot.Child("name").Value.ToString();
            }

            if (snapshot.Child("photoUrl").Value != null)
            {
                this.photoUrl = snapshot.Child("photoUrl").Value.ToString();
            }
            if (snapshot.Child("score").Value != null)
            {   // score
                // The cast throws unless the score node is a string-keyed map; a board whose value
                // fails int.Parse is logged and skipped while the rest still load.
                Dictionary<string, object> childs = (Dictionary<string, object>)snapshot.Child("score").Value;
                foreach (var pair in childs)
                {   // scores
                    try
                    {
                        this.scores[pair.Key] = int.Parse(pair.Value.ToString());
                    }
                    catch (Exception e)
                    {
                        Debug.Log(e.ToString());
                    }
                }

            }
            if (snapshot.Child("gameData").Value != null)
            {
                this.gameData = snapshot.Child("gameData").Value.ToString();
            }
        }
    }

    public void SaveProfiles()
    {   // Save user profile name, photoUrl and fbId to Firebase Database
        // Nothing is written without an auth id.
        if (this.auId != null)
        {
            Dictionary<string, object> childUpdates = new Dictionary<string, object>();
            string key = "/Users/" + this.auId;
            childUpdates[key + "/name"] = this.name;
            if (this.fbId != null)
            {
                childUpdates[key + "/fbId"] = this.fbId;
                // Also writes a mapping under /Links from the Facebook id to the auth id.
                childUpdates["/Links/" + this.fbId] = this.auId;
            }
            if (this.photoUrl != null)
            {
                childUpdates[key + "/photoUrl"] = this.photoUrl;
            }
            // save scores
            if (this.scores != null)
            {
                var scoredic = new Dictionary<string, object>();
                foreach (KeyValuePair<string, int> pair in this.scores)
                {
                    scoredic[pair.Key] = pair.Value;
                    // Each score goes both to its board's leaderboard node and into the map saved
                    // under the user.
                    childUpdates["/LeaderBoards/" + pair.Key + "/" + this.auId] = pair.Value;
                }
                childUpdates[key + "/score"] = scoredic;
            }
            // The returned task is not awaited, so the method returns before the write completes.
            CoreUser.instance.db.UpdateChildrenAsync(childUpdates);
        }
    }

    public void SaveScores(string boardId, int score, int total)
    {
        // The in-memory scores change first, then the same two numbers go to both the leaderboard
        // paths and the user's score paths.
        scores[boardId] = score;
        scores["Total"] = total;

        // save to firebase
        Dictionary<string, object> childUpdates = new Dictionary<string, object>();
        childUpdates["/LeaderBoards/" + boardId + "/" + this.auId] = score;
        childUpdates["/LeaderBoards/Total/" + this.auId] = total;
        childUpdates["/Users/" + this.auId + "/score/" + boardId] = score;
        childUpdates["/Users/" + this.auId + "/score/Total"] = total;
        CoreUser.instance.db.UpdateChildrenAsync(childUpdates);
        // WriteMyRank
        SetMyRank(boardId);
        // Both the board and Total ranks are requested again; SetMyRank hands each off to
        // CoreUser.GetFriendList.
        SetMyRank("Total");
    }

    public void Backup()
    {
        Dictionary<string, object> childUpdates = new Dictionary<string, object>();
        childUpdates["/Users/" + this.auId + "/gameData"] = GetGameData();
        CoreUser.instance.db.UpdateChildrenAsync(childUpdates);
    }

    public long GetMyRank(string boardID)
    {
        // A missing or zero rank triggers a new request; the value returned is whatever ranks
        // holds once that call returns, or 0.
        if (!ranks.ContainsKey(boardID) || ranks[boardID] == 0)
        {
            SetMyRank(boardID);
        }
        if (ranks.ContainsKey(boardID))
        {
            return ranks[boardID];
        }
        else
        {
            return 0;
        }
    }

    public void SetMyRank(string boardID)
    {
        CoreUser.instance.GetFriendList(boardID);
    }

    string GetGameData()
    {
        // Gathers the fixed progress keys, then for each song whose type is OPEN its best stars
        // and the string saved under its path, and serialises the whole map to JSON.
        Dictionary<string, object> childUpdates = new Dictionary<string, object>();
        childUpdates["noads"] = PlayerPrefs.GetInt("noads");
        childUpdates["bonus_fb_login"] = PlayerPrefs.GetInt("bonus_fb_login");
        childUpdates["bonus_sharing"] = PlayerPrefs.GetInt("bonus_sharing");
        childUpdates["diamonds"] = PlayerPrefs.GetInt("diamonds");
        childUpdates["themes"] = PlayerPrefs.GetString("themes");
        childUpdates["selected_theme"] = PlayerPrefs.GetInt("selected_theme");
        childUpdates["balls"] = PlayerPrefs.GetString("balls");
        childUpdates["selected_ball"] = PlayerPrefs.GetInt("selected_ball");
        childUpdates["dailygift_number"] = PlayerPrefs.GetInt("dailygift_number");
        childUpdates["dailygift_date"] = PlayerPrefs.GetString("dailygift_date");

        foreach (Item item in RemoteFilesData.instance.songList.Values) {
            if (Configuration.GetSongType(item.path, item.type) == SONGTYPE.OPEN) {
                childUpdates["beststars" + item.path] = PlayerPrefs.GetInt("beststars" + item.path);
                childUpdates[item.path] = PlayerPrefs.GetString(item.path);
            }
        }
        return Facebook.Unity.Utilities.ToJson(childUpdates);
    }

    public void RestoreGameData()
    {
        if (this.gameData != null)
        {
            // A null parse result restores nothing at all.
            object returnobj = Facebook.MiniJSON.Json.Deserialize(this.gameData);
            if (returnobj != null)
            {
                if (this.scores != null)
                {
                    foreach (Item item in RemoteFilesData.instance.songList.Values) {
                        // Local best scores, stars and song strings are erased for every song,
                        // then best scores are rebuilt from the board scores through
                        // Util.BoardToSongId.
                        PlayerPrefs.DeleteKey("bestscore" + item.path);
                        PlayerPrefs.DeleteKey("beststars" + item.path);
                        PlayerPrefs.DeleteKey(item.path);
                    }

                    foreach (var pair in this.scores)
                    {
                        PlayerPrefs.SetInt("bestscore" + Util.BoardToSongId(pair.Key), pair.Value);
                    }
                }
                // The cast requires the JSON top level to be an object.
                Dictionary<string, object> childUpdates = (Dictionary<string, object>)returnobj;
                foreach (var pair in childUpdates)
                {
                    int intdata = 0;
                    switch (pair.Key)
                    {
                        // Diamonds go through CoreData instead of straight into PlayerPrefs.
                        case "diamonds":
                            if (Int32.TryParse(pair.Value.ToString(), out intdata))
                            {
                                CoreData.instance.SetDiamonds(intdata);
                            }
                            break;
                        case "noads":
                        case "bonus_fb_login":
                        case "bonus_sharing":
                        case "selected_theme":
                        case "selected_ball":
                        case "dailygift_number":
                            DataUpdate_Int(pair);
                            break;
                        default:
                            // Other keys containing beststars or bestscore are stored as ints;
                            // every remaining key, such as themes, balls, the daily gift date and
                            // song entries, is stored as a string.
                            if (pair.Key.Contains("beststars") || pair.Key.Contains("bestscore"))
                            {
                                DataUpdate_Int(pair);
                            }
                            else
                            {
                                PlayerPrefs.SetString(pair.Key, pair.Value.ToString());
                            }
                            break;
                    }
                }
            }
        }
    }

    void DataUpdate_Int(KeyValuePair<string, object> pair)
    {
        int intdata = 0;
        // A value that does not parse as an int is skipped, leaving that key as it was.
        if (Int32.TryParse(pair.Value.ToString(), out intdata))
        {
            PlayerPrefs.SetInt(pair.Key, intdata);
        }
    }
}
