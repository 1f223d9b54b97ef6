/*
 * Persistent singleton that links Facebook login to Firebase authentication and the Firebase
 * Realtime Database. Start begins both SDKs, and AuthStateChanged runs on Firebase auth events and
 * after Facebook init completes. It builds a UserEntry only when none is held and both a Firebase
 * user and a Facebook token exist. On the device's first login, guarded by the bonus_fb_login
 * pref, it reads the user's record under Users to restore or create data; otherwise it uploads
 * local best scores. Friends come from the Graph friends list, are mapped to auth ids through
 * Links, and then have their Users records bound. Leaderboard ranking and score reporting read the
 * shared user and friendList.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Firebase;
using Firebase.Extensions;
using Firebase.Auth;
using Facebook.Unity;
using Firebase.Database;

public class CoreUser: MonoBehaviour
{
    /// <summary>
    /// Singleton set in Awake; the first instance survives scene loads.
    /// </summary>
    public static CoreUser instance;
    public DatabaseReference db;
    FirebaseAuth auth;
    public UserEntry user;
    public bool loadedFriend = false;
    /// <summary>
    /// Friends found through Links; filled by HandleLoadFriends and enriched by ReloadFriends.
    /// </summary>
    List<UserEntry> friendList = new List<UserEntry>();
    public delegate void FriendLoadedHandler();
    public event FriendLoadedHandler onFriendLoaded;
    public delegate void LoggedHandler();
    public event LoggedHandler onLogged;
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        if (instance != null)
        {
            // A duplicate from a reloaded scene destroys itself so that only one set of SDK
            // callbacks stays subscribed.
            Destroy(this.gameObject);
        }
    }

    void Start()
    {
        InitializeFacebook();
        Debug.Log("Firebase database init");
        // Facebook init is asynchronous, so Firebase may start first; OnInitFacebookComplete
        // re-runs AuthStateChanged once a Facebook token is available.
        InitializeFirebase();
    }

    void InitializeFacebook()
    {
        Debug.Log("Facebook Init");
        FB.Init(OnInitFacebookComplete, OnFacebookHideUnity);
    }

    void InitializeFirebase()
    {
        db = FirebaseDatabase.DefaultInstance.RootReference;
        auth = FirebaseAuth.DefaultInstance;
        // After subscribing, the handler is called once directly so that a session already
        // restored at startup is picked up without waiting for an event.
        auth.StateChanged+= AuthStateChanged;
        AuthStateChanged(this, null);
    }

    #region FACEBOOK
    public void FacebookLogin()
    {
        // Does nothing until InitializeFirebase has run.
        if (auth != null)
        {
            if (auth.CurrentUser == null)
            {
                var permissions = new List<string>() { "public_profile", "email", "user_friends" };
                FB.LogInWithReadPermissions(permissions, FacebookLoginHandleResult);
                if (HomeManager.instance != null)
                    HomeManager.instance.overlay.SetActive(true);
            }
            else
            {
                // When already signed in, the same button shares the app link instead of logging
                // in.
                FB.ShareLink(
                    new System.Uri(Util.GetAppUrl()), null, null, null, FacebookShareBonus);
            }
        }
    }

    public void FacebookInvite(bool isUnlockSong)
    {
        string appLinkUrl = "https://applink.example/invite";
        string appInviteImageUrl = "https://images.example/invite.png";
        if (isUnlockSong)
        {
            FB.Mobile.AppInvite(new System.Uri(appLinkUrl), new System.Uri(appInviteImageUrl), FacebookInviteResultUnlock);
        }
        else
        {
            FB.Mobile.AppInvite(new System.Uri(appLinkUrl), new System.Uri(appInviteImageUrl), FacebookInviteResultBonus);
        }
    }

    protected void FacebookShareBonus(IShareResult result)
    {
        // The share reward is paid once per device; the bonus_sharing pref is shared with the
        // invite bonus, so only one of the two ever pays.
        if (string.IsNullOrEmpty(result.Error) && !result.Cancelled
            && PlayerPrefs.GetInt("bonus_sharing", 0) == 0)
        {
            AnalysticHelper.FireEvent(FIRE_EVENT.Facebook_Share);
            TopBar.instance.UpdateDiamond(10);
            PlayerPrefs.SetInt("bonus_sharing", 1);
            if (SongList.instance != null)
            {
                SongList.instance.DisableFacebookButton();
            }
        }
    }

    protected void FacebookInviteResultUnlock(IAppInviteResult result)
    {
        if (string.IsNullOrEmpty(result.Error) && !result.Cancelled)
        {
            // Uses SongList.instance without a null check, so it assumes the song list screen is
            // open.
            SongList.instance.OpenSong(SongList.instance.currentTransform);
        }
    }

    protected void FacebookInviteResultBonus(IAppInviteResult result)
    {
        if (string.IsNullOrEmpty(result.Error) && !result.Cancelled
            && PlayerPrefs.GetInt("bonus_sharing", 0) == 0)
        {
            TopBar.instance.UpdateDiamond(10);
            PlayerPrefs.SetInt("bonus_sharing", 1);
        }
    }

    protected void FacebookLoginHandleResult(IResult result)
    {
        // check cancel
        if (FB.IsLoggedIn)
        {
            // Facebook login succeeded; the token is exchanged for a Firebase sign-in.
            AccessToken token = AccessToken.CurrentAccessToken;
            Debug.Log(token.UserId);
            FacebookLoginFireBase(token.TokenString);
        }
        else
        {
            Debug.Log("User cancelled login");
            if (HomeManager.instance != null)
                HomeManager.instance.overlay.SetActive(false);
        }
    }

    private void OnInitFacebookComplete()
    {
        if (AccessToken.CurrentAccessToken != null)
        {
            Debug.Log(AccessToken.CurrentAccessToken.ToString());
            // Re-checks auth now that a Facebook token exists, for the case where Firebase
            // restored its user before Facebook finished init.
            AuthStateChanged(this, null);
        }
    }

    private void OnFacebookHideUnity(bool isGameShown)
    {
        Debug.Log("Is game shown: " + isGameShown);
    }

    void FacebookLoginFireBase(string accessToken)
    {
        Credential credential =
            Firebase.Auth.FacebookAuthProvider.GetCredential(accessToken);
        // Only cancel and fault are handled here, and both hide the overlay. On success, Firebase
        // raises StateChanged, which drives AuthStateChanged, and the overlay is left for
        // CompletedLoadFriend to hide.
        auth.SignInWithCredentialAsync(credential).ContinueWithOnMainThread(task =>
        {
            if (task.IsCanceled)
            {
                Debug.Log("SignInWithCredentialAsync was canceled.");
                if (HomeManager.instance != null)
                    HomeManager.instance.overlay.SetActive(false);
                return;
            }
            if (task.IsFaulted)
            {
                Debug.Log("SignInWithCredentialAsync encountered an error: " + task.Exception);
                if (HomeManager.instance != null)
                    HomeManager.instance.overlay.SetActive(false);
                return;
            }
        });
    }

    void AuthStateChanged(object sender, System.EventArgs eventArgs)
    {
        Debug.Log("AuthStateChanged");
        // Because user must be null, a user is built at most once while one is held; it needs a
        // Firebase user and a Facebook token at the same time.
        if (user==null && auth!=null && (auth.CurrentUser) != null && AccessToken.CurrentAccessToken != null)
        {
            Debug.Log("Signed in " + auth.CurrentUser.UserId);
            Debug.Log("Facebook id "+ AccessToken.CurrentAccessToken.UserId);
            // The flag is read before the database call; it is set only after a successful read,
            // so a failed read retries on a later auth event.
            bool needRestore = PlayerPrefs.GetInt("bonus_fb_login", 0) == 0;
            // A provisional entry is made first so that auId is available for the lookup and the
            // new-user path.
            user = new UserEntry(auth.CurrentUser, AccessToken.CurrentAccessToken.UserId);
            if (needRestore)
            {
                // read db
                db.Child("Users").Child(user.auId).GetValueAsync().ContinueWithOnMainThread(task=> {
                    if (task.IsFaulted)
                    {
                        // Clearing user lets a later auth event try again.
                        user = null;
                        Util.ShowMessage("Can't load the user. Please restart the game!");
                    }
                    else
                    if (task.IsCompleted)
                    {
                        PlayerPrefs.SetInt("bonus_fb_login", 1);
                        DataSnapshot snapshot = task.Result;
                        if (snapshot.Value != null)
                        {
                            // back up
                            Debug.Log("existing user");
                            AnalysticHelper.FacebookLogin(LOGIN_TYPE.Existing_User);
                            // An existing record replaces the provisional entry, and its stored
                            // game data is written back locally.
                            user = new UserEntry(snapshot);
                            user.RestoreGameData();
                            ReloadUI();
                        } else
                        {
                            // create
                            Debug.Log("new user");
                            AnalysticHelper.FacebookLogin(LOGIN_TYPE.New_User);
                            // New user: local scores are uploaded, a backup is made, and a
                            // one-time 10 diamond bonus is given.
                            StartCoroutine(UpdateMyScores());
                            user.Backup();
                            TopBar.instance.UpdateDiamond(10);
                        }
                        FB.API("/me/friends", HttpMethod.GET, HandleLoadFriends);
                    }
                });
            }
            else
            {
                StartCoroutine(UpdateMyScores());
                FB.API("/me/friends", HttpMethod.GET, HandleLoadFriends);
            }
            // onLogged fires right away, before the asynchronous restore above has finished.
            if (onLogged != null)
            {
                onLogged();
            }
        }
    }

    private void ReloadUI()
    {
        if (SongList.instance != null)
            SongList.instance.ReloadSongs();
        TopBar.instance.diamiondText.text = CoreData.instance.GetDiamonds().ToString();
    }

    IEnumerator UpdateMyScores()
    {
        // Waits one frame at a time until the remote song list has loaded.
        while (RemoteFilesData.instance.songList.Count==0)
        {
            yield return null;
        }
        // calculate scores
        user.scores = new Dictionary<string, int>();
        int totalScore = 0;
        foreach (var it in RemoteFilesData.instance.songList.Values)
        {
            SONGTYPE songType = Configuration.GetSongType(it.path, it.type);
            // Only open songs with a positive best score are counted; for example, open songs
            // scoring 120 and 0 give one board entry plus Total 120.
            if (songType==SONGTYPE.OPEN)
            {
                int score = CoreData.GetBestScore(it.path);
                if (score > 0)
                {
                    user.scores[Util.SongToBoardId(it.path)] = score;
                    totalScore += score;
                }
            }
        }
        user.scores["Total"] = totalScore;


        // upload to firebase
        user.SaveProfiles();
    }

    private void HandleLoadFriends(IGraphResult result)
    {
        Debug.Log("HandleLoadFriends");
        if (string.IsNullOrEmpty(result.Error))
        {
            friendList = new List<UserEntry>();
            var resultDictionary = result.ResultDictionary;
            // The Graph result's data entry is cast to a list of dictionaries, one per friend.
            var friends = (List<object>)resultDictionary["data"];
            if (friends.Count==0)
            {
                CompletedLoadFriend();
                return;
            }
            // The counter rises in every callback, whether it fails or finds nothing, so
            // ReloadFriends runs once after all lookups return. Friends with no Links entry are
            // left out.
            int count = 0;
            foreach (var friend in friends)
            {
                var entry = (Dictionary<string, object>)friend;
                Debug.Log("Add friend: "+entry["id"].ToString());

                db.Child("Links").Child(entry["id"].ToString()).GetValueAsync().ContinueWithOnMainThread(task =>
                {
                    count++;
                    if (task.IsFaulted)
                    {
                    }
                    else
                    if (task.IsCompleted)
                    {
                            DataSnapshot snapshot = task.Result;
                            if (snapshot != null && snapshot.Value != null)
                            {
                                UserEntry foundFriend = new UserEntry();
                                foundFriend.fbId = snapshot.Key;
                                foundFriend.auId = snapshot.Value.ToString();
                                friendList.Add(foundFriend);
                            }
                    }
                    if (count == friends.Count)
                    {
                        // Forced, because loadedFriend is still false on the first load.
                        ReloadFriends(true);
                    }
                });
            }
        }
    }

    public void ReloadFriends(bool force = false)
    {
        // Unless forced, reloads happen only after a first load has completed.
        if (!loadedFriend && !force)
            return;
        // Shared by all callbacks below; completion fires when every friend's read has returned.
        int count = 0;
        if (friendList.Count > 0)
        {
            foreach (var friend in friendList)
            {
                //load friend
                db.Child("Users").Child(friend.auId).GetValueAsync().ContinueWithOnMainThread(task =>
                {
                    count++;
                    if (task.IsFaulted)
                    {
                    }
                    else
                    if (task.IsCompleted)
                    {
                        DataSnapshot snapshot = task.Result;
                            if (snapshot.Value != null)
                            {
                                friend.Bind(snapshot);
                            }
                        }
                        if (count == friendList.Count)
                        {
                            CompletedLoadFriend();
                        }
                });
            }
        }
        else
        {
            CompletedLoadFriend();
        }
    }

    public void CompletedLoadFriend()
    {
        if (HomeManager.instance != null)
            HomeManager.instance.overlay.SetActive(false);
        // Set before listeners run, so they see the loaded state.
        loadedFriend = true;
        if (onFriendLoaded != null)
            onFriendLoaded();
        if (LeaderBoardUI.instance != null)
            LeaderBoardUI.instance.FriendLoadedTrigger();
    }

    public void ReportScore(int score, string songID)
    {
        CoreData.SetBestScore(score, songID);
        // calculate total score
        int totalScore = 0;
        // The total sums best scores over every song key in the list, unlike UpdateMyScores, which
        // counts only open songs.
        foreach (var songPath in RemoteFilesData.instance.songList.Keys)
        {
            totalScore += CoreData.GetBestScore(songPath);
        }
        // The total is stored locally under the key Total, the same key used on the server scores
        // map.
        CoreData.SetBestScore(totalScore, "Total");
        // report
        if (user != null)
        {
            // Upload happens only while signed in; the local best score is saved either way.
            user.SaveScores(Util.SongToBoardId(songID), score, totalScore);
        }
    }

    public List<UserEntry> GetFriendList(string boardId)
    {
        List<UserEntry> list = new List<UserEntry>();
        // The player is listed only if they have a score on this board.
        if (user!=null && user.scores!=null)
        {
            if (user.scores.ContainsKey(boardId))
            {
                list.Add(user);
            }
        }
        for (int i = 0; i < friendList.Count; i++)
        {
            if (friendList[i].scores!=null)
            {
                if (friendList[i].scores.ContainsKey(boardId))
                {
                    list.Add(friendList[i]);
                }
            }
        }
       // Sorts descending by score on this board; each entry listed has that key, so the lookups
       // cannot miss.
       list.Sort((x,y)=> {
            return -1 * x.scores[boardId].CompareTo(y.scores[boardId]);
        }) ;
        // Ranks are 1-based in sorted order; for example, scores 300 and 150 get ranks 1 and 2.
        for (int i = 0; i < list.Count; i++)
        {
            list[i].ranks[boardId] = i + 1;
        }
        return list;
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // When the app is paused, the user is backed up and the intro is turned off.
        if (pauseStatus)
        {
            if (user != null)
            {
                user.Backup();
            }
            Configuration.SetIntroOff();
        }
    }
    #endregion
}
