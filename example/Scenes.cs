/*
 * Builds the object hierarchies the scripts expect and wires their serialized fields: the
 * cross-scene singletons, the Home menu, one game scene per theme, and the prefabs that scripts
 * load by name. Register gives Engine a builder for each scene name and a factory for each prefab
 * name. Those run only when the name is asked for, so Register has to come before any load. Home
 * and the game scenes both use the same TopBar and MessagePopup builders, and the popups share
 * Popup<T>, whose "Window" child the other builders look up by name to add their contents. Images
 * and sprites come from Resources paths; most panels are created inactive and wait for their
 * scripts to show them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Build;

/// <summary>
/// Builds what the Unity editor would have saved: the objects that live across scenes, the "Home"
/// and "Theme0" to "Theme4" scenes, and the prefabs that the scripts load by name. Each holds the
/// objects, children and fields that the scripts use; the art is blank.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Sets the number of ball gradients in Persistent and the number of ball slots in BallsTab.
    /// </summary>
    public const int Balls = 8;
    /// <summary>
    /// Sets the number of game scenes, "Theme0" to "Theme4", and of items in the themes tab.
    /// </summary>
    public const int Themes = 5;

    public static void Register()
    {
        Engine.AddScene("Home", Home);
        for (int i = 0; i < Themes; i++)
        {
            // The loop variable is copied because the lambdas run later, at scene load. Each
            // lambda keeps its own theme number, 0 to 4.
            int theme = i;
            Engine.AddScene("Theme" + i, () => Game(theme));
        }
        Engine.AddPrefab("Shop", Shop);
        Engine.AddPrefab("FreeVideo", FreeVideo);
        Engine.AddPrefab("NeedDiamonds", NeedDiamonds);
        // The leaderboard prefab is built at the root and handed over as its GameObject; Home
        // builds another one for itself.
        Engine.AddPrefab("LeaderBoard", () => LeaderBoard(null).gameObject);
    }

    /// <summary>The objects that the first scene creates and keeps across scenes.</summary>
    public static void Persistent()
    {
        var gradients = new Gradient[Balls];
        for (int i = 0; i < Balls; i++)
        {
            gradients[i] = new Gradient();
            // Colour channels come from the bits of i. For i = 5 (binary 101) the colour is (1, 0,
            // 1.0); for i = 2 it is (0, 1, 0.5). Blue is therefore always 0.5 or 1.
            var c = new Color(i % 2, (i / 2) % 2, (i / 4) % 2 * 0.5f + 0.5f);
            // Each gradient fades from opaque white at the start to fully transparent ball colour
            // at the end.
            gradients[i].SetKeys(new[] { new GradientColorKey(Color.white, 0), new GradientColorKey(c, 1) },
                new[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(0, 1) });
        }
        // Add returns the component, so its field can be set in the same expression; these
        // singletons have no parent.
        Node("CoreData", null).Add<CoreData>().ballGradient = gradients;
        Node("Configuration", null).Add<Configuration>().defaultCurve = AnimationCurve.Linear(0, 0, 1, 1);
        Node("RemoteFilesData", null).Add<RemoteFilesData>();
        Node("LocalizationManager", null).Add<LocalizationManager>();
        Node("SuperpoweredSDK", null).Add<SuperpoweredSDK>();

        var fader = UI("SceneFader", null).Add<SceneFader>();
        // The fader's canvas starts hidden; the fader's text, image and loading bar all live under
        // it.
        var canvas = UI("Canvas", fader.transform).Hidden();
        fader.canvas = canvas;
        fader.img = Image("Fade", canvas.transform);
        fader.text = Text("Text", canvas.transform, "", "TIPS_LOADING");
        fader.curve = AnimationCurve.Linear(0, 0, 1, 1);
        // The loading bar starts hidden, with its Progress image and Percent text inside it.
        fader.loadingBar = UI("LoadingBar", canvas.transform).Hidden();
        fader.loadingProgress = Image("Progress", fader.loadingBar.transform);
        fader.percent = Text("Percent", fader.loadingBar.transform);

        Node("CoreUser", null).Add<CoreUser>();
        // The AudioSource is created with the node, and the manager's source field points at that
        // same component.
        var sound = Node("SoundManager", null, 0, 0, 0, typeof(AudioSource)).Add<SoundManager>();
        sound.source = sound.GetComponent<AudioSource>();
        // A clip not found under Resources leaves its field null.
        sound.buy = Resources.Load<AudioClip>("Sound/buy");
        sound.checkPoint = Resources.Load<AudioClip>("Sound/checkpoint");
        sound.coins = Resources.Load<AudioClip>("Sound/coins");
        sound.diamond = Resources.Load<AudioClip>("Sound/diamond");
        sound.die = Resources.Load<AudioClip>("Sound/die");
        sound.gameButton = Resources.Load<AudioClip>("Sound/button");
        sound.gameCompleted = Resources.Load<AudioClip>("Sound/completed");
        sound.impactExtend = Resources.Load<AudioClip>("Sound/impact");
        sound.select = Resources.Load<AudioClip>("Sound/select");
        sound.star = Resources.Load<AudioClip>("Sound/star");
        Node("AdsManager", null).Add<AdsManager>();
        Node("InAppPurchaser", null).Add<InAppPurchaser>();
        Node("TapstreamInit", null).Add<TapstreamInit>();
    }

    // ---------------------------------------------------------------- Home

    static void Home()
    {
        // Builds the Home scene. HomeManager sits on the root, and every tab, bar and popup below
        // hangs from its transform.
        var home = UI("Home", null).Add<HomeManager>();
        var t = home.transform;
        home.bg1 = Image("Background1", t);
        home.bg2 = Image("Background2", t);
        // Only Background1 shows at first; Background2 stays inactive until used.
        home.bg2.gameObject.SetActive(false);
        home.bgHome = Sprite("Backgrounds/home");
        home.bgDefault = Sprite("Backgrounds/default");
        home.bgBallList = Sprite("Backgrounds/balls");
        home.bgSettingTips = Sprite("Backgrounds/settings");
        // The order of bgs is home, default, balls, settings.
        home.bgs = new[] { home.bgHome, home.bgDefault, home.bgBallList, home.bgSettingTips };
        var deer = UI("Deer", t, -50, -300, typeof(Animator));
        var deerAnim = deer.Add<DeerAnim>();
        deerAnim.animator = deer.GetComponent<Animator>();
        deerAnim.rect = (RectTransform)deer.transform;
        // The deer's Image goes on the same object as its Animator and RectTransform.
        deerAnim.sr = deer.Add<Image>();

        // Tabs: 0 home, 1 themes, 2 balls, 3 settings. The others wait off screen at x = 8.
        var tabs = UI("Tabs", t).transform;
        home.homeContainer = HomeTab(home, tabs);
        home.styleList = ThemesTab(tabs);
        home.ballList = BallsTab(tabs);
        home.settings = SettingsTab(tabs);
        // The array order matches the tab numbers 0 to 3; the balls tab is stored as its
        // component, so its GameObject is used here.
        home.contentTabs = new[] { home.homeContainer, home.styleList, home.ballList.gameObject, home.settings };
        // The loop starts at 1, so the home tab stays at x = 0. Tabs 1 to 3 move to x = 8, past
        // the 7-unit limit of Host.Screen.
        for (int i = 1; i < 4; i++) home.contentTabs[i].transform.localPosition = Vector3.right * 8;

        TopBar(t);
        var bottom = UI("BottomBar", t).transform;
        string[] names = { "HomeButton", "ThemesButton", "BallsButton", "SettingsButton" };
        home.bottomButtons = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            home.bottomButtons[i] = UI(names[i], bottom);
            // Only the first bottom button shows as selected, matching the home tab that starts in
            // view.
            UI("Selected", home.bottomButtons[i].transform).SetActive(i == 0);
        }

        // Popup creates the "Window" child that the lines below find by name. Without it, Find
        // would return null and these texts would be built at the scene root.
        home.tips = Popup<Tips>("Tips", t);
        home.tips.title1 = Text("Title1", home.tips.transform.Find("Window"), "", "TIPS_TITLE").gameObject;
        home.tips.title2 = Text("Title2", home.tips.transform.Find("Window"), "", "TIPS_LOADING").gameObject;
        home.tips.closeBtn = UI("Close", home.tips.transform.Find("Window"));
        // The popup is hidden only after its children are added, so its texts exist before it is
        // first shown.
        home.tips.gameObject.SetActive(false);
        home.dailyGift = DailyGift(t);
        home.adsPurchase = Popup<AdsPurchase>("AdsPurchase", t);
        Text("Title", home.adsPurchase.transform.Find("Window"), "", "REMOVE_ADS");
        home.adsPurchase.gameObject.SetActive(false);
        home.languageSelection = LanguageSelection(t);
        home.messagePopup = MessagePopup(t);

        var board = UI("LeaderBoardUI", t).Add<LeaderBoardUI>();
        board.profileImage = Image("Profile", board.transform);
        board.profileText = Text("Rank", board.transform);
        board.loginText = Text("Login", board.transform, "", "LOGIN_FACEBOOK").gameObject;
        // The login text starts visible and the share text hidden.
        board.shareText = Text("Share", board.transform, "", "SHARE_FACEBOOK").gameObject.Hidden();
        // The board is built under Home and starts hidden; its root object is named "LeaderBoard".
        board.boardManager = LeaderBoard(t);
        board.boardManager.gameObject.SetActive(false);

        home.overlay = UI("Overlay", t).Hidden();
        // Home music comes from "Sound/home" and loops.
        var music = Node("GroundMusic", t, 0, 0, 0, typeof(AudioSource));
        home.groundMusic = music.Add<GroundMusic>();
        home.groundMusic.source = music.GetComponent<AudioSource>();
        home.groundMusic.source.clip = Resources.Load<AudioClip>("Sound/home");
        home.groundMusic.source.loop = true;
    }

    static GameObject HomeTab(HomeManager home, Transform tabs)
    {
        var tab = UI("HomeTab", tabs);
        // Local y = 300 puts the song name above the Play text at y = 200.
        home.songName = Text("SongName", tab.transform, "", null, 300);
        home.disk = Image("Disk", tab.transform);
        home.diskMain = Image("DiskMain", tab.transform);
        Text("Play", tab.transform, "", "PLAY", 200);

        // The song list gets four template rows under its Content, each returned hidden by
        // SongRow.
        var list = UI("SongList", tab.transform).Add<SongList>();
        var content = UI("Content", list.transform);
        list.container = (RectTransform)content.transform;
        list.facebookButton = Text("FacebookButton", content.transform, "", "SHARE_FACEBOOK").gameObject;
        // Only LockedItem is built with a visible price.
        list.openedItem = SongRow("OpenedItem", content.transform, false);
        list.lockedItem = SongRow("LockedItem", content.transform, true);
        list.videoItem = SongRow("VideoItem", content.transform, false);
        list.inviteItem = SongRow("InviteItem", content.transform, false);
        return tab;
    }

    static GameObject SongRow(string name, Transform parent, bool price)
    {
        var row = UI(name, parent);
        var item = row.Add<SongItem>();
        var t = row.transform;
        item.nameText = Text("Name", t);
        item.bestScoreText = Text("Best", t);
        // A Price text is always created, so priceText is never null; on rows without a price it
        // is hidden.
        item.priceText = price ? Text("Price", t) : Text("Price", t).gameObject.Hidden().GetComponent<Text>();
        item.rankPanel = UI("Rank", t);
        // The rank panel starts with "--" as its text.
        Text("Text", item.rankPanel.transform, "--");
        item.star1 = UI("Star1", t).Hidden();
        item.star2 = UI("Star2", t).Hidden();
        item.star3 = UI("Star3", t).Hidden();
        // The disk carries an Animation and a hidden Loading child. Play is visible and Pause
        // hidden.
        var disk = UI("Disk", t, 0, 0, typeof(Animation));
        item.diskAnim = disk.GetComponent<Animation>();
        UI("Loading", disk.transform).Hidden();
        UI("Play", t);
        UI("Pause", t).Hidden();
        // Rows are returned hidden, ready to be shown or copied.
        return row.Hidden();
    }

    static GameObject ThemesTab(Transform tabs)
    {
        var tab = UI("ThemesTab", tabs);
        var list = tab.Add<ThemeList>();
        list.scrollRect = tab.Add<ScrollRect>();
        list.panel = (RectTransform)UI("Panel", tab.transform).transform;
        list.scrollRect.content = list.panel;
        // The scroll rect's drag start and end call the list's own StartDrag and EndDrag.
        list.scrollRect.onBeginDrag.AddListener(list.StartDrag);
        list.scrollRect.onEndDrag.AddListener(list.EndDrag);
        list.center = (RectTransform)UI("Center", tab.transform).transform;
        list.bttn = new List<ThemeItem>();
        for (int i = 0; i < Themes; i++)
        {
            // Items sit 260 apart along x. For i = 3: object "Theme3", id 3, label "Theme 4", at x
            // = 780.
            var item = UI("Theme" + i, list.panel, 260 * i).Add<ThemeItem>();
            item.id = i;
            var name = Text("Name", item.transform, "Theme " + (i + 1));
            item.priceText = Text("Price", item.transform);
            var locked = UI("Lock", item.transform);
            var selected = UI("Selected", item.transform).Hidden();
            // The price text is listed among the locked icons, so whatever shows or hides the lock
            // does the same to the price.
            item.lockedIcons = new[] { locked, item.priceText.gameObject };
            item.selectedIcons = new[] { selected };
            item.texts = new[] { name, item.priceText };
            // The item's Image goes on the item object itself.
            item.images = new[] { item.gameObject.Add<Image>() };
            list.bttn.Add(item);
        }
        return tab;
    }

    static BallList BallsTab(Transform tabs)
    {
        var tab = UI("BallsTab", tabs);
        var list = tab.Add<BallList>();
        list.selected = Sprite("UI/selected");
        list.normal = Sprite("UI/normal");
        list.ballContainer = UI("Balls", tab.transform);
        for (int i = 0; i < Balls; i++)
        {
            var ball = UI("Ball" + i, list.ballContainer.transform, 0, 0, typeof(Image));
            // Each slot's icon sprite loads from "Balls/" plus its index, for example "Balls/5".
            Image("Icon", ball.transform).sprite = Sprite("Balls/" + i);
            UI("Lock", ball.transform);
            // Only balls 6 and 7 get a Video child; the FreeVideo prefab uses the same two
            // sprites.
            if (i >= 6) UI("Video", ball.transform);
        }
        // The video and purchase buttons start hidden; the selected button starts visible.
        list.videoBtn = UI("VideoButton", tab.transform).Hidden();
        list.purchaseBtn = UI("PurchaseButton", tab.transform).Hidden();
        list.priceText = Text("Price", list.purchaseBtn.transform);
        list.selectedBtn = UI("SelectedButton", tab.transform);
        return list;
    }

    static GameObject SettingsTab(Transform tabs)
    {
        var tab = UI("SettingsTab", tabs);
        var settings = tab.Add<SettingList>();
        settings.sound = Switch("Sound", tab.transform);
        settings.music = Switch("Music", tab.transform);
        settings.langText = Text("Language", tab.transform);
        settings.versionText = Text("Version", tab.transform);
        Text("RateUs", tab.transform, "", "RATE_US");
        Text("RemoveAds", tab.transform, "", "REMOVE_ADS");
        return tab;
    }

    /// <summary>
    /// A switch is an Image with a hidden "Off" child and an empty Text child.
    /// </summary>
    static Image Switch(string name, Transform parent)
    {
        var image = Image(name, parent);
        UI("Off", image.transform).Hidden();
        Text("Text", image.transform);
        return image;
    }

    /// <summary>
    /// Shared by Home and the game scenes. Only Home keeps no reference to the bar, and the game
    /// scene doesn't store it either.
    /// </summary>
    public static TopBar TopBar(Transform parent)
    {
        var bar = UI("TopBar", parent).Add<TopBar>();
        var t = bar.transform;
        bar.diamondContainer = UI("Diamonds", t);
        // The diamond count starts at "0"; the field keeps its spelling.
        bar.diamiondText = Text("Count", bar.diamondContainer.transform, "0");
        bar.diamondPlusText = Text("Plus", bar.diamondContainer.transform);
        // The "Plus" text starts hidden, with an Animation added to the same object.
        bar.diamondPlusText.gameObject.SetActive(false);
        bar.diamondPlusAnim = bar.diamondPlusText.gameObject.Add<Animation>();
        // The score group starts hidden and holds a White and a Black text, animated by one
        // Animation.
        var score = UI("Score", t).Hidden();
        bar.scoreTextWhite = Text("White", score.transform);
        bar.scoreTextBlack = Text("Black", score.transform);
        bar.scorePlusAnim = score.Add<Animation>();
        bar.highScoreAnim = UI("HighScore", t, 0, 0, typeof(Animation)).GetComponent<Animation>();
        bar.freeIcon = UI("FreeVideoButton", t);
        return bar;
    }

    /// <summary>
    /// Gives every popup a Background image and an empty "Window" child, which the callers fill by
    /// finding it by name.
    /// </summary>
    static T Popup<T>(string name, Transform parent) where T : PopupUI
    {
        var popup = UI(name, parent).Add<T>();
        popup.bg = Image("Background", popup.transform);
        UI("Window", popup.transform);
        return popup;
    }

    static DailyGift DailyGift(Transform parent)
    {
        var gift = Popup<DailyGift>("DailyGift", parent);
        var window = gift.transform.Find("Window");
        Text("Title", window, "", "DAILY_GIFT");
        // The gift has seven days: Day1 shows "10", Day2 "20", and so on. Day5, where i is 4, gets
        // an Image instead of a count.
        int[] diamonds = { 10, 20, 30, 50, 0, 70, 100 };
        gift.days = new Image[7];
        for (int i = 0; i < 7; i++)
        {
            gift.days[i] = Image("Day" + (i + 1), window);
            if (i == 4) Image("Image", gift.days[i].transform);
            else Text("diamond", gift.days[i].transform, diamonds[i].ToString());
        }
        // The sprite used for days already received loads from "UI/received".
        gift.receivedSprite = Sprite("UI/received");
        gift.diamonEffect = UI("Effect", window).Hidden();
        gift.claimBtn = UI("Claim", window);
        Text("Text", gift.claimBtn.transform, "", "CLAIM");
        gift.countDownText = Text("CountDown", window);
        // The ball preview is a root object with an Image and Sparkle particles, built by the
        // factory handed to Engine.Asset.
        gift.ballPreview = Engine.Asset(() =>
        {
            var preview = UI("BallPreview", null, 0, 0, typeof(Image));
            Particles("Sparkle", preview.transform);
            return preview;
        });
        gift.gameObject.SetActive(false);
        return gift;
    }

    static GameObject LanguageSelection(Transform parent)
    {
        var popup = Popup<LanguageSelection>("LanguageSelection", parent);
        var window = popup.transform.Find("Window");
        popup.langText = Text("Current", window);
        popup.langContainer = UI("Languages", window);
        // Each language button is built without a key, so it has no "Text" child. A "Name" text
        // shows the language, next to a "Deactive" child.
        foreach (var language in new[] { "English", "French", "Vietnamese" })
        {
            var button = Button(language, popup.langContainer.transform);
            Text("Name", button.transform, language);
            UI("Deactive", button.transform);
        }
        popup.langActive = UI("Active", window);
        // Returned hidden as a GameObject rather than as its script.
        return popup.gameObject.Hidden();
    }

    /// <summary>
    /// Shared by Home and the game scenes, hidden until a message is shown.
    /// </summary>
    public static MessagePopup MessagePopup(Transform parent)
    {
        var popup = UI("MessagePopup", parent).Add<MessagePopup>();
        popup.message = Text("Message", popup.transform);
        popup.gameObject.SetActive(false);
        return popup;
    }

    static BoardManager LeaderBoard(Transform parent)
    {
        var board = Popup<BoardManager>("LeaderBoard", parent);
        var t = board.transform;
        // All board sprites load from the "Board/" folder of Resources.
        board.bgMe = Sprite("Board/me");
        board.bgDefault = Sprite("Board/default");
        board.avatarDefault = Sprite("Board/avatar");
        board.rankBgDefault = Sprite("Board/rank");
        board.total_icon = Sprite("Board/total");
        board.total_rank1 = Sprite("Board/total1");
        board.total_rank2 = Sprite("Board/total2");
        board.total_rank3 = Sprite("Board/total3");
        board.song_icon = Sprite("Board/song");
        board.song_rank1 = Sprite("Board/song1");
        board.song_rank2 = Sprite("Board/song2");
        board.song_rank3 = Sprite("Board/song3");
        board.titleText = Text("Title", t);
        board.tab1Text = Text("FriendsTab", t, "", "FRIENDS");
        board.tab2Text = Text("GlobalTab", t, "", "GLOBAL");
        board.boardIcon = Image("Icon", t);
        board.activeTab = UI("ActiveTab", t);
        var content = UI("Content", t);
        board.container = (RectTransform)content.transform;
        // The row template sits under Content; the player's own "Me" row sits directly under the
        // board. Both start hidden.
        board.boardItem = BoardRow("Row", content.transform);
        board.boardItem.gameObject.SetActive(false);
        board.boardItemMe = BoardRow("Me", t);
        board.boardItemMe.gameObject.SetActive(false);
        // The loading indicator and the login prompt start hidden; the prompt carries the
        // LOGIN_FACEBOOK key.
        board.loading = UI("Loading", t).Hidden();
        board.facebookLogin = UI("FacebookLogin", t).Hidden();
        Text("Text", board.facebookLogin.transform, "", "LOGIN_FACEBOOK");
        return board;
    }

    static BoardItem BoardRow(string name, Transform parent)
    {
        var row = UI(name, parent).Add<BoardItem>();
        row.bg = row.gameObject.Add<Image>();
        row.avatarImage = Image("Avatar", row.transform);
        row.nameText = Text("Name", row.transform);
        row.scoreText = Text("Score", row.transform);
        row.rankBg = Image("RankBg", row.transform);
        row.rankText = Text("Rank", row.transform);
        return row;
    }

    // ---------------------------------------------------------------- prefabs

    static GameObject Shop()
    {
        // Prefabs are built with no parent; placing them is left to whoever loads them.
        var shop = Popup<Shop>("Shop", null);
        var window = shop.transform.Find("Window");
        Text("Title", window, "", "SHOP");
        int[] amounts = { 100, 500, 1200 };
        // The loop starts at 1 so the names run Package1 to Package3, and amounts[i - 1] picks the
        // count: Package2 shows "500".
        for (int i = 1; i <= amounts.Length; i++)
        {
            var package = UI("Package" + i, window);
            Text("Diamond", package.transform, amounts[i - 1].ToString());
        }
        Text("Video", window, "", "GET_FREE_X_DIAMONDS");
        return shop.gameObject;
    }

    static GameObject FreeVideo()
    {
        // Built without Popup<T>, so this popup has no "Window" child and its background is set
        // here directly.
        var popup = UI("FreeVideo", null).Add<FreeVideo>();
        popup.bg = Image("Background", popup.transform);
        Text("Title", popup.transform, "", "FREE_VIDEO");
        popup.ball1Sprite = Sprite("Balls/6");
        popup.ball2Sprite = Sprite("Balls/7");
        popup.diamondSprite = Sprite("UI/diamond");
        popup.themeSprite = Sprite("ThemeDisk/1");
        popup.musicSprite = Sprite("UI/music");
        var list = UI("List", popup.transform);
        var button = UI("Item", list.transform);
        var item = button.Add<FreeVideoItem>();
        item.title = Text("Title", button.transform);
        item.text = Text("Text", button.transform);
        item.bg = button.Add<Image>();
        UI("Play", button.transform).Hidden();
        // One hidden template item is kept in the list.
        popup.button = button.Hidden();
        return popup.gameObject;
    }

    static GameObject NeedDiamonds()
    {
        var popup = Popup<NeedDiamonds>("NeedDiamonds", null);
        Text("Text", popup.transform.Find("Window"), "", "NEED_DIAMONDS");
        return popup.gameObject;
    }

    // ---------------------------------------------------------------- game

    static void Game(int theme)
    {
        var controllerObject = Node("GameController", null);
        var controller = controllerObject.Add<GameController>();
        // Theme 2 gets "Snow" particles on the controller; every other theme gets "Streak".
        controller.streakPs = Particles(theme == 2 ? "Snow" : "Streak", controllerObject.transform);

        // The camera starts 3 up and 5 back from the origin, and Follow is later aimed at the
        // ball.
        var camera = Node("Camera", null, 0, 3, -5);
        var follow = camera.Add<Follow>();
        // The box child of the camera is kinematic and scaled to 20 × 20 × 10, so it moves with
        // the camera.
        var collector = Node("Colletor", camera.transform, 0, 0, 0, typeof(Rigidbody), typeof(BoxCollider));
        collector.GetComponent<Rigidbody>().isKinematic = true;
        collector.transform.localScale = new Vector3(20, 20, 10);
        collector.Add<Colletor>();

        // The ball sits on tile 0; the Physics2 that moves it waits disabled until the run starts.
        var ballObject = Node("Ball", null, 0, 0.2f, 0, typeof(MeshRenderer), typeof(SphereCollider), typeof(Rigidbody));
        // With the default sphere radius of 0.5, a scale of 0.4 gives a radius of 0.2. Placed at y
        // = 0.2, the ball's bottom is at y = 0, the same height as the top of a Square from Block:
        // y -0.1 plus half of 0.2.
        ballObject.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
        // Gravity is off, so the ball stays put until Physics2 is enabled.
        ballObject.GetComponent<Rigidbody>().useGravity = false;
        var physics = ballObject.Add<Physics2>();
        physics.enabled = false;
        physics.rb = ballObject.GetComponent<Rigidbody>();
        // The trail particles are built at the root, not under the ball, with a Smoke system
        // inside them.
        physics.trailParticleSystem = Particles("Trail", null);
        Particles("Smoke", physics.trailParticleSystem.transform);
        physics.roundLight = Node("Light", ballObject.transform, 0, 0, 0, typeof(Light)).GetComponent<Light>();
        var ball = ballObject.Add<Ball>();
        ball.ph = physics;
        ball.mr = ballObject.GetComponent<MeshRenderer>();
        // The broken effect sits at the root and starts hidden.
        ball.brokenEffect = Particles("BrokenEffect", null);
        ball.brokenEffect.gameObject.SetActive(false);
        follow.aim = ballObject;
        // The hand particles are children of the ball, and GameUI gets a reference to them below.
        var hands = Node("Hands", ballObject.transform).Add<HandEffect>();
        hands.left = Particles("Left", hands.transform);
        hands.right = Particles("Right", hands.transform);

        var spawner = Node("Spawner", null).Add<Spawner>();
        spawner.block = Block();
        // The diamond template starts hidden at the root; its gem sits 0.4 above it at 0.4 scale.
        spawner.diamond = Node("Diamond", null, 0, 0, 0).Hidden();
        var gem = Node("Gem", spawner.diamond.transform, 0, 0.4f, 0, typeof(BoxCollider), typeof(MeshRenderer));
        gem.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
        var diamond = gem.Add<Diamond>();
        diamond.mesh = gem.GetComponent<MeshRenderer>();
        diamond.effect = Particles("Effect", gem.transform);
        spawner.followCamera = camera;
        spawner.hitShadow = Node("HitShadow", null);
        spawner.brustEffect = Particles("BurstEffect", null);
        spawner.burnedEffect = Particles("BurnedEffect", null);
        spawner.burnedColor = new Color(0.2f, 0.1f, 0.1f);
        // Trees are built through Engine.Asset with the scene's theme number.
        spawner.trees = Engine.Asset(() => Trees(theme));
        spawner.colors = new[] { new Color(0.9f, 0.4f, 0.4f), new Color(0.4f, 0.9f, 0.4f), new Color(0.4f, 0.4f, 0.9f), new Color(0.9f, 0.9f, 0.4f) };

        var canvas = UI("Canvas", null);
        var backgrounds = UI("Backgrounds", canvas.transform);
        // One background image per tile colour, so four here.
        spawner.bgsIm = new Image[spawner.colors.Length];
        for (int i = 0; i < spawner.bgsIm.Length; i++) spawner.bgsIm[i] = Image("Background" + i, backgrounds.transform);
        // Theme 4 adds colorSub with four entries, one per colour, and an extra "Colory" image.
        if (theme == 4)
        {
            spawner.colorSub = new[] { Color.white, Color.gray, Color.black, Color.white };
            spawner.coloryImage = Image("Colory", backgrounds.transform);
        }
        // Theme 2 adds an animated Santa on the canvas.
        if (theme == 2)
        {
            var santa = UI("Santa", canvas.transform, 0, 0, typeof(Animator));
            var anim = santa.Add<SantaAnim>();
            anim.animator = santa.GetComponent<Animator>();
            anim.rect = (RectTransform)santa.transform;
        }

        var ui = canvas.Add<UIController>();
        var gameui = UI("GameUI", canvas.transform);
        gameui.Add<GameUI>().handEffect = hands;
        Text("TapToPlay", gameui.transform, "", "TAP_TO_PLAY");
        // Game UI, continue, tip and game-over panels all start hidden; the TopBar and message
        // popup go on the same canvas.
        ui.gameui = gameui.Hidden();
        ui.continueui = ContinueUI(canvas.transform);
        ui.tipui = TipUI(canvas.transform);
        ui.gameover = GameCompleted(canvas.transform);
        TopBar(canvas.transform);
        ui.messagePopup = MessagePopup(canvas.transform);

        // A death slab centred at y = -6: with the default box size of 1, it spans y -7 to -5,
        // 1000 wide and 1000000 long, under the whole track.
        Node("Death", null, 0, -6, 0, typeof(BoxCollider)).Add<DeathTrigger>().transform.localScale = new Vector3(1000, 2, 1000000);
    }

    /// <summary>A tile: the Square that the ball lands on, with its particles, its perfect
    /// animation and a banner text.</summary>
    static GameObject Block()
    {
        // Builds the tile template that Spawner receives. The tile root carries the joker and its
        // curves.
        var block = Node("Block", null);
        var joker = block.Add<PlatformJoker>();
        // Bump rises from 0 to 1 at the midpoint and falls back; the moving curve is a straight
        // 0-to-1 line.
        joker.curve = Bump();
        joker.curve_moving = AnimationCurve.Linear(0, 0, 1, 1);
        var square = Node("Square", block.transform, 0, -0.1f, 0, typeof(MeshRenderer), typeof(BoxCollider));
        // The tag is the enum member's name, "Block". That is the tag Host.Screen lists as "tile".
        square.tag = GAMETAG.Block.ToString();
        // The Square is 1.2 wide and deep and 0.2 thick, and sits 0.1 below the block, so its top
        // is level with the block.
        square.transform.localScale = new Vector3(1.2f, 0.2f, 1.2f);
        square.GetComponent<MeshRenderer>().sharedMaterial = Resources.Load<Material>("Materials/Block");
        // The PS particles and the Text are hidden at first; Perfect carries an Animator.
        Particles("PS", square.transform).gameObject.SetActive(false);
        Node("Perfect", square.transform, 0, 0, 0, typeof(Animator));
        Node("Text", block.transform, 0, 0, 0, typeof(TextMesh)).SetActive(false);
        return block;
    }

    static GameObject Trees(int theme)
    {
        var trees = Node("Trees", null);
        foreach (var side in new[] { -1, 1 })
        {
            var row = Node(side < 0 ? "Left" : "Right", trees.transform);
            for (int i = 0; i < 6; i++)
            {
                // Two rows at x = -6 and x = 6, with six trees each, 20 apart in z: Tree5 sits at
                // z = 100. Each tree is tagged Tree.
                var tree = Node("Tree" + i, row.transform, 6 * side, 0, 20 * i, typeof(SpriteRenderer), typeof(BoxCollider));
                tree.tag = GAMETAG.Tree.ToString();
            }
        }
        return trees;
    }

    static GameObject ContinueUI(Transform parent)
    {
        var panel = UI("ContinueUI", parent);
        var ui = panel.Add<ContinueUI>();
        ui.continueText = Text("Text", panel.transform);
        ui.countDownText = Text("CountDown", panel.transform);
        // The continue button gets a localized text child; the cancel button has none.
        ui.continueButton = Button("Continue", panel.transform, "CONTINUE_TEXT");
        ui.cancelButton = Button("Cancel", panel.transform);
        ui.countDownParts = new GameObject[4];
        // Four countdown parts, named Part0 to Part3.
        for (int i = 0; i < 4; i++) ui.countDownParts[i] = UI("Part" + i, panel.transform);
        return panel.Hidden();
    }

    static GameObject TipUI(Transform parent)
    {
        var panel = UI("TipUI", parent);
        var tip = panel.Add<TipUI>();
        // The tip's overlay Image is on the panel itself.
        tip.overlay = panel.Add<Image>();
        tip.title = Text("Title", panel.transform, "", "TIPS_TITLE");
        tip.text = Text("Text", panel.transform, "", "TIP_WRONG_PLAY");
        return panel.Hidden();
    }

    static GameObject GameCompleted(Transform parent)
    {
        var panel = UI("GameCompleted", parent);
        var ui = panel.Add<GameCompletedUI>();
        var t = panel.transform;
        ui.songName = Text("SongName", t);
        ui.scoreText = Text("Score", t);
        ui.bestScoreText = Text("Best", t);
        ui.rankText = Text("Rank", t);
        ui.menuButton = Button("Menu", t);
        // Listeners are wired here, so once the panel is active, "click Replay" from Host runs
        // ui.Replay.
        ui.menuButton.onClick.AddListener(ui.Back);
        ui.replayButton = Button("Replay", t, "REPLAY");
        ui.replayButton.onClick.AddListener(ui.Replay);
        ui.shareButton = Button("Share", t);
        ui.shareButton.onClick.AddListener(ui.Share);
        ui.unlockSong = UI("UnlockSong", t);
        ui.unlockSongName = Text("Name", ui.unlockSong.transform);
        ui.unlockSongAuthor = Text("Author", ui.unlockSong.transform);
        ui.unlockSongDesc = Text("Description", ui.unlockSong.transform);
        // The price text sits under a new "PriceButton". The purchase button below is added to
        // that same object through the text's parent.
        ui.unlockSongPrice = Text("Price", UI("PriceButton", ui.unlockSong.transform).transform);
        ui.unlockSongPlay = UI("PlayButton", ui.unlockSong.transform);
        ui.unlockVideo = UI("VideoButton", ui.unlockSong.transform);
        ui.unlockPurchase = UI("PurchaseButton", ui.unlockSongPrice.transform.parent);
        ui.star1 = UI("Star1", t).Hidden();
        ui.star2 = UI("Star2", t).Hidden();
        ui.star3 = UI("Star3", t).Hidden();
        ui.starExplo = UI("StarExplosion", t).Hidden();
        // The share scene is made a child of the canvas, not of the panel, so hiding the panel
        // doesn't hide it.
        ui.shareScene = UI("ShareScene", parent).Hidden();
        return panel.Hidden();
    }
}
