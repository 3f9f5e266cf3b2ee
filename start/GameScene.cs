// The game's scene "Game", loaded additively when a game starts: the GameController with its camera, board
// holders and its in-game UI (inactive until GameController.Initialize), and the weather effects. The board
// itself (dashboards, decks, lanes, hands, cards) comes from the code and the Board/* and Cards/* prefabs.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Host;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Registers the builder GameScene under the scene name "Game", as the other Register methods
    /// do for their scenes.
    /// </summary>
    static partial void RegisterGame()
    {
        Add("Game", GameScene);
    }

    static void GameScene()
    {
        // The controller is made first, so its transform can be the root that the camera, holders
        // and HUD below are parented to.
        GameController gc = Object<GameController>("GameController");
        Transform root = gc.transform;

        // The board camera: top view over dashboards, lanes and hands; lane view over the combat lanes.
        GameCamera cam = Object<GameCamera>("GameCamera", root);
        // The tag lets Unity's Camera.main find this board camera.
        cam.gameObject.tag = "MainCamera";
        // TOP keeps the camera at x 0 with z between -60 and 0, over the dashboards, lanes and
        // hands. LANE looks down at 60 degrees from height 300, with z between -480 and -400, so
        // it covers the combat lane holders placed at z -400 below.
        cam.bounds.Add(new GameCamera.ModeView { mode = CameraMode.TOP, bounds = new CameraBounds { x = 0, minZ = -60, maxZ = 0 } });
        cam.bounds.Add(new GameCamera.ModeView { mode = CameraMode.LANE, bounds = new CameraBounds { x = 0, minZ = -480, maxZ = -400 }, height = 300, eulerAngles = new Vector3(60, 0, 0) });
        gc.gameCamera = cam;
        // The glow camera and the browsing view are children of the board camera, so they follow
        // it in both views.
        gc.glowCamera = Object<Camera>("GlowCamera", cam.transform);
        gc.browsingView = Object<ContainerBrowserView>("BrowsingView", cam.transform);
        // Local to the camera: 150 units in front of it and 30 below its centre.
        gc.browsingView.transform.localPosition = new Vector3(0, -30, 150);

        // Where the board's parts are laid: dashboards at the far end, then the lanes, hands and division cards.
        gc.waveDashboardHolder = GHolder("WaveDashboardHolder", root, new Vector3(0, 0, 180));
        // Rows by depth: wave dashboard at z 180, item dashboard at 120, lanes at 40, hands at
        // -100, division cards at -150. The current division sits apart at x -160, z -140.
        gc.itemDashboardHolder = GHolder("ItemDashboardHolder", root, new Vector3(0, 0, 120));
        gc.currentDivisionHolder = GHolder("CurrentDivisionHolder", root, new Vector3(-160, 0, -140));
        // Each array has four slots, and the loop below fills every index.
        gc.divisionHolders = new Transform[4];
        gc.laneHolders = new Transform[4];
        gc.handHolders = new Transform[4];
        gc.combatLaneHolders = new Transform[4];
        for (int i = 0; i < 4; i++)
        {
            // x = -120 + 80 * i gives -120, -40, 40 and 120, so lanes, hands and division cards of
            // the same index line up in one column.
            gc.laneHolders[i] = GHolder("LaneHolder" + i, root, new Vector3(-120 + 80 * i, 0, 40));
            gc.handHolders[i] = GHolder("HandHolder" + i, root, new Vector3(-120 + 80 * i, 0, -100));
            gc.divisionHolders[i] = GHolder("DivisionHolder" + i, root, new Vector3(-120 + 80 * i, 0, -150));
            // Combat lanes are spaced wider: -150 + 100 * i gives -150, -50, 50 and 150.
            gc.combatLaneHolders[i] = GHolder("CombatLaneHolder" + i, root, new Vector3(-150 + 100 * i, 0, -400));
        }
        // Raycasts for cards hit the Default and Card layers. Zoomed raycasts hit only Ability.
        gc.cardLayerMask = LayerMask.GetMask("Default", "Card");
        gc.zoomedLayerMask = LayerMask.GetMask("Ability");
        // The container and drag masks are complements: every layer except Card and Ability. Rays
        // using them go past cards and ability objects.
        gc.containerLayerMask = ~LayerMask.GetMask("Card", "Ability");
        gc.dragLayerMask = ~LayerMask.GetMask("Card", "Ability");

        // GameUI returns the HUD already deactivated.
        gc.inGameUI = GameUI(gc);

        // The weather manager is a root object, not a child of the controller. Its table and fog
        // renderers and its rain particles are its children.
        var weather = new GameObject("WeatherEffects").AddComponent<WeatherEffectManager>();
        weather.table = Object<MeshRenderer>("Table", weather.transform);
        weather.fog = Object<MeshRenderer>("Fog", weather.transform);
        weather.rain = Object<ParticleSystem>("Rain", weather.transform);
        // Builds the AchievementManager and its achievement prefabs in this scene too.
        Achievements();
    }

    static Transform GHolder(string name, Transform parent, Vector3 position)
    {
        // A bare transform that only marks a place on the board.
        Transform t = new GameObject(name).transform;
        // worldPositionStays false makes the localPosition below relative to the parent.
        t.SetParent(parent, false);
        t.localPosition = position;
        return t;
    }

    static T GRect<T>(string name, Transform parent) where T : Component
    {
        // The RectTransform is given at creation, so the UI component added next lays out in rect
        // space.
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    static Transform GPanel(string name, Transform parent)
    {
        // An empty rect container that only groups its children.
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go.transform;
    }

    static Text GText(string name, Transform parent, string text = "")
    {
        Text t = GRect<Text>(name, parent);
        t.text = text;
        return t;
    }

    static Button GButton(string name, Transform parent, string label, UnityAction click)
    {
        // The Image is added before the Button on the same object, as the button's clickable
        // graphic.
        Image image = GRect<Image>(name, parent);
        Button b = image.gameObject.AddComponent<Button>();
        // The label is a child named "Text". Callers find it later with
        // GetComponentInChildren<Text>.
        GText("Text", b.transform, label);
        // With a null click, no listener is added. The division panels below rely on this.
        if (click != null) b.onClick.AddListener(click);
        return b;
    }

    /// <summary>The in-game HUD under the controller, inactive until the game is set up.</summary>
    static InGameUI GameUI(GameController gc)
    {
        InGameUI ui = GRect<InGameUI>("InGameUI", gc.transform);
        GameObject go = ui.gameObject;
        // Canvas, scaler and raycaster sit on one object. The GraphicRaycaster is what lets the
        // HUD's buttons receive clicks.
        ui.canvas = go.AddComponent<Canvas>();
        ui.scaler = go.AddComponent<CanvasScaler>();
        go.AddComponent<GraphicRaycaster>();
        Transform t = go.transform;

        ui.waveLabel = GText("WaveLabel", t);
        ui.roundLabel = GText("RoundLabel", t);
        ui.baseHPLabel = GText("BaseHPLabel", t);
        // The phase label is a TextMeshPro text. The other labels are UI Text.
        ui.phaseLabel = GRect<TMPro.TextMeshProUGUI>("PhaseLabel", t);
        ui.playerNameLabel = GText("PlayerNameLabel", t);
        ui.handLabel = GText("HandLabel", t);
        ui.deckLabel = GText("DeckLabel", t);
        ui.trashLabel = GText("TrashLabel", t);

        // The button row (undo, view, cycle view, fight slider, done) and the zoom buttons.
        Transform row = GPanel("ButtonRow", t);
        ui.undoButton = GButton("UndoButton", row, "UNDO", gc.UndoClicked);
        ui.viewButton = GButton("ViewButton", row, "SWITCH VIEWS", gc.SwitchViews);
        ui.viewButtonText = ui.viewButton.GetComponentInChildren<Text>();
        ui.cycleViewButton = GButton("CycleViewButton", row, "CYCLE VIEW", gc.CycleView);
        ui.fightSlider = GRect<Slider>("FightSlider", row);
        ui.doneButton = GButton("DoneButton", row, "DONE", ui.DidClickDone);
        ui.doneButtonText = ui.doneButton.GetComponentInChildren<Text>();
        // The action button starts with an empty label that gets its text later. The HUD keeps its
        // GameObject and its label.
        Button action = GButton("ActionButton", t, "", ui.DidClickActionButton);
        ui.actionButton = action.gameObject;
        ui.actionButtonText = action.GetComponentInChildren<Text>();
        ui.nextButton = GButton("NextButton", t, ">", ui.DidClickNext).gameObject;
        ui.prevButton = GButton("PrevButton", t, "<", ui.DidClickPrev).gameObject;
        GButton("MenuButton", t, "MENU", ui.OnMenuClick);

        // Chat: the button and the panel that slides in.
        Button chatButton = GButton("ChatButton", t, "CHAT", ui.OnChatClick);
        ui.chatIcon = chatButton.image;
        ui.chatPanel = GRect<ChatPanel>("ChatPanel", t);
        // The chat panel gets enter and exit clips of 0.3 s each.
        Animated(ui.chatPanel.gameObject, null, Clip("GameChatPanelEnter", 0.3f), Clip("GameChatPanelExit", 0.3f));
        ui.chatPanel.chatInput = GRect<InputField>("ChatInput", ui.chatPanel.transform);
        ui.chatPanel.messagesLabel = GText("Messages", ui.chatPanel.transform);

        // Targeting help, and the panel of answers (yes/no or a number) for optional resolutions.
        ui.targetHelpPanel = GRect<Image>("TargetHelpPanel", t);
        ui.targetHelpText = GText("TargetHelpText", ui.targetHelpPanel.transform);
        ui.optionalPanel = GPanel("OptionalPanel", t).gameObject;
        Transform opt = ui.optionalPanel.transform;
        // YES/NO answers send "0" for NO and "1" for YES.
        ui.answerTexts = new[]
        {
            GButton("Answer0", opt, "NO", () => ui.DidClickOptionalButton("0")).GetComponentInChildren<Text>(),
            GButton("Answer1", opt, "YES", () => ui.DidClickOptionalButton("1")).GetComponentInChildren<Text>()
        };
        // The numeric set reuses these codes with other meanings: "0" is less, "1" is more and "2"
        // is OK. What a code means depends on which set is showing.
        ui.numericAnswerTexts = new[]
        {
            GButton("Less", opt, "-", () => ui.DidClickOptionalButton("0")).GetComponentInChildren<Text>(),
            GButton("More", opt, "+", () => ui.DidClickOptionalButton("1")).GetComponentInChildren<Text>(),
            GButton("Ok", opt, "OK", () => ui.DidClickOptionalButton("2")).GetComponentInChildren<Text>()
        };
        ui.numeric = GText("Numeric", opt);

        // Both overlays start hidden.
        ui.overlay = GRect<Image>("Overlay", t);
        ui.overlay.gameObject.SetActive(false);
        ui.overlay2 = GRect<Image>("Overlay2", t);
        ui.overlay2.gameObject.SetActive(false);

        // The own division (icon and exhausted-ability tokens) and one panel per other division.
        Transform own = GPanel("ActiveDivisionPanel", t);
        Button icon = GButton("ActiveDivisionIcon", own, "", ui.OnActiveDivisionClick);
        ui.activeDivisionIcon = icon.image;
        // Three ability tokens for the own division.
        ui.abilityTokens = new[] { GRect<Image>("AbilityToken0", own), GRect<Image>("AbilityToken1", own), GRect<Image>("AbilityToken2", own) };
        ui.divisionPanelsCanvasGroup = GRect<CanvasGroup>("DivisionPanels", t);
        // Three panels for the other divisions. With the own panel that makes four, one for each
        // of the four board slots.
        ui.divisionPanels = new DivisionPanel[3];
        for (int i = 0; i < 3; i++)
        {
            // No click is given, so the panel's own button gets no listener here.
            Button b = GButton("DivisionPanel" + i, ui.divisionPanelsCanvasGroup.transform, "", null);
            DivisionPanel p = b.gameObject.AddComponent<DivisionPanel>();
            p.divisionIcon = GRect<Image>("DivisionIcon", b.transform);
            p.checkMark = GRect<Image>("CheckMark", b.transform);
            p.divisionNameLabel = GText("DivisionName", b.transform);
            p.playerNameLabel = GText("PlayerName", b.transform);
            p.optionsPanel = GPanel("Options", b.transform).gameObject;
            GButton("HandButton", p.optionsPanel.transform, "HAND", p.DidClickHand);
            p.btMuteLabel = GButton("MuteButton", p.optionsPanel.transform, "MUTE", p.DidClickMute).GetComponentInChildren<Text>();
            p.btKick = GButton("KickButton", p.optionsPanel.transform, "KICK", p.DidClickKick);
            // A panel's HAND, MUTE and KICK options start hidden.
            p.optionsPanel.SetActive(false);
            ui.divisionPanels[i] = p;
        }

        ui.optionsMenu = GRect<InGameOptions>("InGameOptions", t);
        ui.optionsMenu.gameObject.AddComponent<CanvasGroup>();
        // The in-game options menu loads the same OptionsScreen prefab as the main menu's Options.
        ui.optionsMenu.optionsScreenPrefab = (OptionsScreen)Prefabs.Load("UI/OptionsScreen", typeof(OptionsScreen));
        ui.optionsMenu.gameObject.SetActive(false);
        // The HUD is deactivated only after all of it is wired, so its children are built while it
        // is active.
        go.SetActive(false);
        return ui;
    }
}
