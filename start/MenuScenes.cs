// The boot and menu scenes: AppController, Managers, IntroMovie, Xeno (the menus) and OBBDownloader.
// Buttons call their menu through persistent calls: a button named after a menu shows that menu.
using System.Linq;
using RentaBex.CrossPromo.Plugin.Manager;
using RentaBex.CrossPromo.Plugin.View;
using TorsaNix.Foundation;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Host;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>The game's version, as the network and the main menu's label show it.</summary>
    public const string Version = "1.0.0";

    static partial void RegisterMenus()
    {
        // Single-object scenes are built by lambdas. Managers and Xeno have their own builders.
        Add("AppController", () => Object<AppController>("AppController"));
        Add("Managers", Managers);
        Add("IntroMovie", () => Object<IntroMovie>("IntroMovie"));
        Add("Xeno", Xeno);
        Add("OBBDownloader", () => Object<OBBDownloader>("OBBDownloader"));
    }

    /// <summary>The managers that outlive every scene, and the SDK's root object.</summary>
    static void Managers()
    {
        Object<NordadexManager>("NordadexManager");
        Object<ExpansionManager>("ExpansionManager").expansions =
            Prefabs.LoadAll("Expansions", typeof(Expansion)).Cast<Expansion>().ToList();
        // The network and the analytics version text both get the same Version constant.
        Object<NetworkManager>("NetworkManager").versionNumber = Version;
        CoreApplication core = Object<CoreApplication>("CoreApplication");
        core.AnalyticsManager = core.gameObject.AddComponent<AnalyticsManager>();
        // The version reaches analytics as a TextAsset named "version" whose text is Version.
        core.AnalyticsManager.version = new TextAsset { name = "version", m_Text = Version };
    }

    // ---------------------------------------------------------------- UI helpers
    static GameObject UI(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name, typeof(RectTransform));
        // A null parent leaves the object at the scene root, as the menu canvas is.
        if (parent != null) go.transform.SetParent(parent, false);
        // Active state is set after parenting. Unity defers an inactive object's Awake until it is
        // first activated.
        go.SetActive(active);
        return go;
    }

    static Text Label(string name, Transform parent, string text)
    {
        Text t = UI(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>A button with its label in a child Text, calling method(argument) on target when clicked.</summary>
    static Button Btn(string name, Transform parent, string label, Component target = null, string method = "OnButtonClick", string argument = null)
    {
        // The Image comes before the Button, and the label is added as the first child. LabelOf
        // depends on that order.
        GameObject go = UI(name, parent);
        go.AddComponent<Image>();
        Button b = go.AddComponent<Button>();
        Label("Text", go.transform, label);
        // Without a target, no call is stored, as with the Report, Buddy and template buttons.
        // Otherwise, a click calls method(argument) on target. The method defaults to
        // OnButtonClick.
        if (target != null) b.onClick.calls.Add(new PersistentCall { target = target, method = method, argument = argument });
        return b;
    }

    /// <summary>
    /// Child 0 is the label that Btn adds first. This works only for buttons made by Btn.
    /// </summary>
    static Text LabelOf(Button b) { return b.transform.GetChild(0).GetComponent<Text>(); }

    /// <summary>A menu: its fades need a CanvasGroup and an Animation; it hides itself after its exit.</summary>
    static T Menu<T>(Transform parent, string name, string title, string previous, bool hidesMain = false) where T : Menu
    {
        // CanvasGroup and Animation are added before the Menu component, so they already exist
        // when it is added.
        GameObject go = UI(name, parent);
        go.AddComponent<CanvasGroup>();
        go.AddComponent<Animation>();
        T m = go.AddComponent<T>();
        m.previousMenu = previous;
        m.hidesMainElements = hidesMain;
        m.autoDisable = true;
        m.entranceAnim = Fade(name + "_entrance", 0, 1, 1 / 3f);   // the fades Menu makes itself when none is set
        // Both fades animate the CanvasGroup's alpha over a third of a second, from 0 to 1 on
        // entrance and from 1 to 0 on exit.
        m.exitAnim = Fade(name + "_exit", 1, 0, 1 / 3f);
        if (title != null) Label("Title", go.transform, title);
        // Back calls OnButtonClick(previous) on the menu itself. A null or empty previous gives no
        // Back button.
        if (!string.IsNullOrEmpty(previous)) Btn("Back", go.transform, "BACK", m, argument: previous);
        return m;
    }

    /// <summary>
    /// The argument is the button's own name, so a button must be named after the menu it opens.
    /// For example, MenuButton(main, "NewGame", ...) sends "NewGame", the name of the NEW GAME
    /// menu.
    /// </summary>
    static Button MenuButton(Menu menu, string name, string label) { return Btn(name, menu.transform, label, menu, argument: name); }

    static AnimationClip Fade(string name, float from, float to, float length = 0.5f)
    {
        // The clip is marked legacy so the Animation component on menus and main elements can play
        // it.
        var clip = new AnimationClip { name = name, legacy = true };
        // Linear change of CanvasGroup alpha from from to to over length seconds, 0.5 s unless
        // given.
        clip.SetCurve("", typeof(CanvasGroup), "m_Alpha", AnimationCurve.Linear(0, from, length, to));
        return clip;
    }

    /// <summary>A logo or the exit button: fades in and out with its Enter and Exit clips.</summary>
    static GameObject MainElement(GameObject go, string clips)
    {
        // The CanvasGroup gives the Fade clips an alpha to drive.
        go.AddComponent<CanvasGroup>();
        // The clip names come from the clips argument. For example, "Logo" gives "LogoEnter" and
        // "LogoExit".
        Animated(go, null, Fade(clips + "Enter", 0, 1), Fade(clips + "Exit", 1, 0));
        return go;
    }

    static T Panel<T>(Transform parent, string name) where T : LobbyPlayerPanel
    {
        // Generic, so one layout serves both SoloPlayerPanel and LobbyPlayerPanel.
        T p = UI(name, parent).AddComponent<T>();
        Transform t = p.transform;
        p.nameLabel = Label("Name", t, "");
        p.divisionHolder = (RectTransform)UI("Division", t).transform;
        // The division name label is the Select button's label, which starts as "RANDOM".
        p.divisionName = LabelOf(Btn("Select", p.divisionHolder, "RANDOM", p, "SelectDivision"));
        p.slotButton = Btn("Slot", t, "OPEN SLOT", p, "Toggle");
        p.slotButtonText = LabelOf(p.slotButton);
        p.kickButton = Btn("Kick", t, "REMOVE", p, "Kick");
        p.muteButton = Btn("Mute", t, "MUTE", p, "Mute");
        p.muteButtonText = LabelOf(p.muteButton);
        // REPORT gets no target, so clicking it calls nothing.
        p.reportButton = Btn("Report", t, "REPORT");
        p.readyLabel = Label("Ready", t, "READY");
        p.btInvite = Btn("Invite", t, "INVITE", p, "OnBtInviteClick");
        return p;
    }

    // ---------------------------------------------------------------- online: account, lobby, game lobby
    /// <summary>A text input calling method(text) on target when edited, or at every change.</summary>
    static InputField Field(string name, Transform parent, Component target, string method, bool onChange = false)
    {
        GameObject go = UI(name, parent);
        go.AddComponent<Image>();
        InputField f = go.AddComponent<InputField>();
        // The cast gives both branches of the conditional one type. onChange true stores the call
        // on every edit, as the join filter uses. Otherwise the call is stored only when editing
        // ends.
        if (target != null) (onChange ? (UnityEventBase)f.onValueChanged : f.onEndEdit).calls.Add(new PersistentCall { target = target, method = method });
        return f;
    }

    /// <summary>The chat log and its input, whose line goes to send on target.</summary>
    static ChatPanel ChatOf(Transform parent, Component target, string send)
    {
        // A null target, as in the game lobby, leaves the chat input with no call.
        ChatPanel chat = UI("Chat", parent).AddComponent<ChatPanel>();
        chat.messagesLabel = Label("Messages", chat.transform, "");
        chat.chatInput = Field("Input", chat.transform, target, send);
        return chat;
    }

    /// <summary>
    /// Loads the prefab on each call. The online lobby instantiates it as a template, and the join
    /// menu keeps it as a prefab.
    /// </summary>
    static GamePanel GamePanelPrefab() { return (GamePanel)Prefabs.Load("UI/GamePanel", typeof(GamePanel)); }

    /// <summary>The account's profile, hidden until opened: name, e-mail, id, partner icons, stats and the account buttons.</summary>
    static GameObject Profile(Transform parent, RentaBex.Common.Plugin.UI.Popup message)
    {
        // Made inactive, so the profile stays hidden until it is opened.
        NordadexProfile p = UI("Profile", parent, false).AddComponent<NordadexProfile>();
        Transform t = p.transform;
        // The message popup passed in is the login's, so login and profile share one popup.
        var ui = p.ui = new NordadexProfile.ProfileUIElements { PopupMessage = message };
        Label("Title", t, "PROFILE");
        ui.imgAvatar = UI("Avatar", t).AddComponent<Image>();
        ui.lblPlayerName = Label("Name", t, "");
        ui.lblEmail = Label("Email", t, "");
        ui.lblID = Label("ID", t, "");
        ui.lblWins = Label("Wins", t, "");
        ui.lblLosses = Label("Losses", t, "");
        ui.lblWinRate = Label("WinRate", t, "");
        // The icon names map in order to indices 0 to 3, which the next lines assign.
        GameObject[] icons = new[] { "GameCenter", "Steam", "GooglePlay", "Facebook" }.Select(n => UI(n, t)).ToArray();
        foreach (GameObject i in icons) i.AddComponent<Image>();
        ui.iconGameCenter = icons[0]; ui.iconSteam = icons[1]; ui.iconGooglePlay = icons[2]; ui.iconFacebook = icons[3];
        ui.btLogout = Btn("Logout", t, "LOG OUT", p, "OnLogoutClick");
        ui.btReset = Btn("Reset", t, "RESET PASSWORD", p, "OnResetClick");
        ui.btAccountInfo = Btn("AccountInfo", t, "MY ACCOUNT", p, "OnAccountInfoClick");
        Btn("Done", t, "DONE", p, "OnDoneClick");
        return p.gameObject;
    }

    /// <summary>The game lobby's invitation list (hidden until shown): a row with a toggle per player, friends only, invite.</summary>
    static InvitePanel InvitePanelOf(Transform parent)
    {
        // Made inactive, hidden until shown.
        InvitePanel p = UI("InvitePanel", parent, false).AddComponent<InvitePanel>();
        Transform t = p.transform;
        p.lblFilterType = Label("Filter", t, "");
        p.toggleFriendsOnly = UI("FriendsOnly", t).AddComponent<Toggle>();
        Label("Label", p.toggleFriendsOnly.transform, "FRIENDS ONLY");
        p.toggleFriendsOnly.onValueChanged.calls.Add(new PersistentCall { target = p, method = "OnFrindsOnlyToggle" });
        // The player row is nested under a "Players" container. The row itself carries the invite
        // toggle and serves as the entry template.
        GameObject row = UI("Player", UI("Players", t).transform);
        p.playerEntryTemplate = new InvitePanel.PlayerEntry { root = row, playerName = Label("Name", row.transform, ""), toggleInvite = row.AddComponent<Toggle>() };
        p.btInvite = Btn("Invite", t, "INVITE", p, "OnBtInviteClick");
        Btn("Close", t, "CLOSE", p, "Hide");
        return p;
    }

    // ---------------------------------------------------------------- the menu scene
    static void Xeno()
    {
        var app = new GameObject("XenoShyftApp");   // first, so its Awake wakes the menu canvas
        var cam = Object<Camera>("MenuCam");
        // The canvas is a root object. MenuController lives on it, and every menu below is its
        // child.
        GameObject canvas = UI("MenuCanvas", null);
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<CanvasScaler>();
        canvas.AddComponent<GraphicRaycaster>();
        MenuController mc = canvas.AddComponent<MenuController>();
        Transform c = canvas.transform;
        app.AddComponent<XenoShyftApp>().menuController = mc;
        mc.menuCam = cam;
        mc.background = UI("Background", c).AddComponent<Image>();
        mc.logo = MainElement(UI("Logo", c), "Logo").AddComponent<Image>();
        mc.logoBlur = MainElement(UI("LogoBlur", c), "LogoBlur").AddComponent<Image>();
        // The publisher logo is a button that fades in and out like the logos.
        mc.dordatorLogo = MainElement(Btn("PublisherLogo", c, "PUBLISHER", mc, "OnDORDATORClicked").gameObject, "DORDATORLogo");
        // The exit button keeps only the Image that Btn put on it.
        mc.exitButton = MainElement(Btn("ExitButton", c, "EXIT", mc, "OnExitClicked").gameObject, "ExitButton").GetComponent<Image>();
        mc.versionLabel = Label("Version", c, "");

        // The main menu has neither title nor previous, so Menu gives it no Back button.
        MainMenu main = Menu<MainMenu>(c, "MainMenu", null, null);
        main.acceptInvitations = true;
        MenuButton(main, "NewGame", "PLAY");
        MenuButton(main, "Tutorial", "TUTORIAL");
        MenuButton(main, "CardLibrary", "CARD LIBRARY");
        main.storeButton = MenuButton(main, "Xenostore", "XENOSTORE");
        MenuButton(main, "Options", "OPTIONS");
        MenuButton(main, "Extras", "EXTRAS");
        MenuButton(main, "MoreGames", "MORE GAMES");
        main.crossPromoView = main.gameObject.AddComponent<CrossPromoView>();
        Btn("NordadexLogo", main.transform, "NORDADEX", mc, "OnNordadexClicked");

        NewGameMenu newGame = Menu<NewGameMenu>(c, "NewGame", "NEW GAME", "MainMenu");
        newGame.acceptInvitations = true;
        MenuButton(newGame, "Tutorial", "TUTORIAL");
        MenuButton(newGame, "SoloPlay", "SOLO PLAY");
        // Only the ONLINE and PROFILE buttons get a XenoButton and are listed as networked.
        foreach (Button b in new[] { MenuButton(newGame, "NordadexLobby", "ONLINE"), MenuButton(newGame, "Profile", "PROFILE") })
            newGame.networkedButtons.Add(b.gameObject.AddComponent<XenoButton>());
        // The login comes from its prefab under the canvas. Renaming it drops the "(Clone)" suffix
        // that Instantiate adds.
        newGame.login = UnityEngine.Object.Instantiate((NordadexLogin)Prefabs.Load("UI/NordadexLogin", typeof(NordadexLogin)), c);
        newGame.login.name = "NordadexLogin";
        newGame.profile = Profile(c, newGame.login.ui.PopupMessage);

        // No previous menu, so the loading screen has no Back button.
        LoadingMenu loading = Menu<LoadingMenu>(c, "Loading", "LOADING", null);
        loading.hintLabel = Label("Hint", loading.transform, "");
        // Each hint gets an empty disallowedPlatforms list.
        loading.hints = new[] { "Buy troops and items in the acquire phase, then deploy them to your lanes.",
            "Each wave brings stronger enemies: keep resources for the next one.",
            "Combat can advance by itself: turn on auto skip combat in the options." }
            .Select(h => new Hint { text = h, disallowedPlatforms = new System.Collections.Generic.List<RuntimePlatform>() }).ToList();

        // SoloLobby hides the main elements. Its four player panels are named Slot1 to Slot4.
        SoloLobby solo = Menu<SoloLobby>(c, "SoloLobby", "SOLO GAME", "NewGame", true);
        for (int i = 1; i <= 4; i++) solo.playerPanels.Add(Panel<SoloPlayerPanel>(solo.transform, "Slot" + i));
        solo.startButton = MenuButton(solo, "StartGame", "START GAME");
        solo.startButtonText = LabelOf(solo.startButton);
        MenuButton(solo, "QuitGame", "QUIT");

        // BACK returns to NordadexLobby rather than to NewGame.
        GameLobby lobby = Menu<GameLobby>(c, "GameLobby", "GAME LOBBY", "NordadexLobby", true);
        for (int i = 1; i <= 4; i++) lobby.playerPanels.Add(Panel<LobbyPlayerPanel>(lobby.transform, "Slot" + i));
        lobby.startButton = MenuButton(lobby, "StartGame", "START GAME");
        lobby.startButtonText = LabelOf(lobby.startButton);
        MenuButton(lobby, "QuitGame", "QUIT");
        // Null target and method: chat lines typed here trigger no persistent call.
        lobby.chatPanel = ChatOf(lobby.transform, null, null);
        lobby.invitePanel = InvitePanelOf(lobby.transform);

        OptionsMenu options = Menu<OptionsMenu>(c, "Options", null, null);   // its screen holds the title and Back
        // previousMenu is set only after Menu has run, so no Back button or title is made while
        // the menu still knows where to return.
        options.previousMenu = "MainMenu";
        options.optionsPrefab = (OptionsScreen)Prefabs.Load("UI/OptionsScreen", typeof(OptionsScreen));

        CreditsMenu credits = Menu<CreditsMenu>(c, "Credits", "CREDITS", "Extras");
        credits.scrollPanel = UI("Scroll", credits.transform).AddComponent<ScrollRect>();
        Label("Text", credits.scrollPanel.transform, "A card game of the Nortec divisions against the hive.\nMade by its designers, artists and programmers.\nThank you for playing.");

        ExtrasMenu extras = Menu<ExtrasMenu>(c, "Extras", "EXTRAS", "MainMenu");
        extras.btAchievements = MenuButton(extras, "Achievements", "ACHIEVEMENTS");
        MenuButton(extras, "Rulebook", "RULEBOOK");
        MenuButton(extras, "Support", "SUPPORT");
        MenuButton(extras, "Credits", "CREDITS");

        CardLibraryMenu library = Menu<CardLibraryMenu>(c, "CardLibrary", "CARD LIBRARY", "MainMenu", true);
        // The crumb and category buttons are layout templates with no target.
        library.breadcrumbTemplate = Btn("Crumb", UI("Breadcrumbs", library.transform).transform, "CARDS>");
        library.categoryTemplate = Btn("Category", UI("Categories", library.transform).transform, "");
        library.indexText = Label("Index", library.transform, "");
        // PREV and NEXT call OnButtonClick("Prev") and OnButtonClick("Next") on the library.
        foreach (string b in new[] { "Prev", "Next" }) MenuButton(library, b, b.ToUpper());
        library.cardPosition = UI("Card", library.transform).transform;
        library.cardLayerMask = LayerMask.GetMask("Default", "Card");   // a double click on the card zooms it
        Button zoom = Btn("Zoom", library.transform, "CLOSE", library, "CloseZoom");
        // The CLOSE button's Image serves as the zoom overlay, hidden until a card is zoomed.
        library.zoomOverlay = zoom.GetComponent<Image>();
        zoom.gameObject.SetActive(false);
        // Labels come from the first four letters. For example, "PrevZoom" gives "Prev" and then
        // "PREV".
        foreach (string b in new[] { "PrevZoom", "NextZoom" }) Btn(b, zoom.transform, b.Substring(0, 4).ToUpper(), library, argument: b);

        XenostoreMenu store = Menu<XenostoreMenu>(c, "Xenostore", "XENOSTORE", "MainMenu", true);
        store.buttonPrefab = (ExpansionSelectionButton)Prefabs.Load("UI/ExpansionSelectionButton", typeof(ExpansionSelectionButton));
        store.buttonsHolder = UI("Expansions", store.transform).transform;
        ExpansionDetailDialog details = store.detailDialog = UI("Details", store.transform).AddComponent<ExpansionDetailDialog>();
        details.expansionCoverArt = UI("Cover", details.transform).AddComponent<Image>();
        details.title = Label("Title", details.transform, "");
        details.scrollRect = UI("Scroll", details.transform).AddComponent<ScrollRect>();
        details.description = Label("Description", details.scrollRect.transform, "");
        // UNLOCK calls the store's OnButtonClick("Unlock"), not the dialog itself.
        details.unlockButton = Btn("Unlock", details.transform, "UNLOCK", store, argument: "Unlock");
        details.unlockButtonText = LabelOf(details.unlockButton);
        Btn("Close", details.transform, "CLOSE", details, "Close");
        store.btRestorePurchases = MenuButton(store, "Restore", "RESTORE PURCHASES");

        NordadexLobby online = Menu<NordadexLobby>(c, "NordadexLobby", "ONLINE LOBBY", "NewGame", true);
        online.acceptInvitations = true;
        // The game panel template is an instance under "Games", renamed without the clone suffix.
        online.gamePanelTemplate = UnityEngine.Object.Instantiate(GamePanelPrefab(), UI("Games", online.transform).transform);
        online.gamePanelTemplate.name = "GamePanel";
        GameObject row = UI("Player", UI("Players", online.transform).transform);
        // The player entry template holds a name label and BUDDY, IGNORE and REMOVE buttons, none
        // with a stored call.
        online.playerEntryTemplate = new NordadexLobby.PlayerEntry { root = row, playerName = Label("Name", row.transform, ""),
            btBuddy = Btn("Buddy", row.transform, "BUDDY"), btIgnore = Btn("Ignore", row.transform, "IGNORE"), btRemove = Btn("Remove", row.transform, "REMOVE") };
        // Chat input calls Chat_OnEndEdit on the online lobby when editing ends.
        online.chatPanel = ChatOf(online.transform, online, "Chat_OnEndEdit");
        online.joinGameButton = MenuButton(online, "JoinGame", "JOIN");
        MenuButton(online, "CreateGame", "CREATE GAME");
        MenuButton(online, "JoinGameMenu", "BROWSE GAMES");

        JoinGameMenu join = Menu<JoinGameMenu>(c, "JoinGameMenu", "JOIN GAME", "NordadexLobby", true);
        join.joinGameButton = MenuButton(join, "JoinGame", "JOIN");
        join.panelPrefab = GamePanelPrefab().gameObject;
        // The filter calls FilterChanged on every change, not only when editing ends.
        join.filterField = Field("Filter", join.transform, join, "FilterChanged", true);
        join.scrollRect = UI("Games", join.transform).AddComponent<ScrollRect>();
        join.contentPanel = (RectTransform)UI("Content", join.scrollRect.transform).transform;

        StatusPanel status = UI("StatusPanel", c).AddComponent<StatusPanel>();
        // The status panel slides with half-second enter and exit clips.
        Animated(status.gameObject, null, Clip("NewsPanelEnter", 0.5f), Clip("NewsPanelExit", 0.5f));
        status.statusLabel = Label("Status", status.transform, "");
        // Four message colours: white, yellow, green and red.
        status.messageColors = new[] { Color.white, Color.yellow, Color.green, Color.red };
        status.news.AddRange(new[] { "Welcome, commander.", "New here? Play the tutorial from PLAY." });

        // Twelve menus. The profile, login and status panel are built above but are not in this
        // list.
        mc.menus = new Menu[] { main, newGame, loading, solo, lobby, options, credits, extras, library, store, online, join };
    }
}
