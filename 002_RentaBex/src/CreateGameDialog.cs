/*
 * Builds and submits a new-game request. ShowDialog spawns the dialog, Start picks a default room
 * name, and InitExpansions fills the core-game and enemy dropdowns from the available expansions.
 * Choosing a core picks its enemy, and choosing an enemy rebuilds the add-on expansion buttons
 * that fit both; toggling an add-on adds or removes the buttons of expansions that list it as
 * required. CreateGame asks NetworkManager for a room with a suffixed name. The room callbacks
 * then hand the core, enemy, selected expansion ids and difficulty to Game.Initialize and dismiss
 * the dialog, and the close button returns to the "NewGame" menu.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CreateGameDialog : DialogBox
{
    public ExpansionSelectionButton expansionButtonPrefab;
    public RectTransform expansionsHolder;
    public Button btOk;

    /// <summary>
    /// Set once in Start; CreateGame refuses an empty or null value and appends a hash suffix
    /// before using it as the room name.
    /// </summary>
    private string gameName;
    /// <summary>
    /// Live add-on buttons; ClearExpansionButtons destroys them all, and OnCreatedRoom reads their
    /// selected flags.
    /// </summary>
    private List<ExpansionSelectionButton> expansionButtons = new List<ExpansionSelectionButton>();
    /// <summary>
    /// Dropdown indexes map straight into enemyTypes and coreBoxes, so their order must match the
    /// options added in InitExpansions.
    /// </summary>
    private List<EnemyType> enemyTypes = new List<EnemyType>();
    private List<ExpansionID> coreBoxes = new List<ExpansionID>();
    public Dropdown coreGameDropdown, enemyDropdown, difficultyDropdown;
    public Toggle privateCheckbox;
    public GameObject multiplayerElements;
    public VerticalLayoutGroup layoutGroup;

    /// <summary>
    /// ShowDialog sets this after Instantiate has run Awake but before Start runs, so Start sees
    /// the requested mode.
    /// </summary>
    private bool soloMode = false;
    public bool SoloMode
    {
        get { return soloMode; }
    }

    private EnemyType enemyType;
    private ExpansionID coreGame;
    private GameDifficulty difficulty;

    public static CreateGameDialog ShowDialog(bool soloMode = false)
    {
        CreateGameDialog prefab = Resources.Load<CreateGameDialog>("UI/CreateGameDialog");
        prefab = Instantiate<CreateGameDialog>(prefab);
        prefab.soloMode = soloMode;
        return prefab;
    }

    protected override void Awake()
    {
        base.Awake();

        // The base close button only raises onClosed, so this handler is what actually dismisses
        // the dialog.
        onClosed += () =>
        {
            MenuController.ShowMenu("NewGame");
            Dismiss();
        };
    }

    private void Start()
    {
        if (soloMode)
        {
            multiplayerElements.SetActive(false);
            // The spacing of 100 and the height of 570 lay out the shorter dialog that remains
            // once the multiplayer controls are hidden.
            layoutGroup.spacing = 100;
            // The solo name is built here; only the other modes take the name from the checks
            // below.
            gameName = "Solo Game for " + Xenoshyft.Player.LocalPlayerName + "---" +
                              ExtensionMethods.Extensions.Md5Sum(Time.realtimeSinceStartup.ToString());
            layoutGroup.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 570);
        }
        else if (!string.IsNullOrEmpty(Xenoshyft.Player.LocalPlayerName))
        {
            // Builds a possessive: a name ending in lowercase 's', such as "Rangers", gives
            // "Rangers' Game", while "Echo" gives "Echo's Game"; an uppercase final 'S' is not
            // matched.
            gameName = Xenoshyft.Player.LocalPlayerName + (Xenoshyft.Player.LocalPlayerName[
                                      Xenoshyft.Player.LocalPlayerName.Length - 1] == 's' ? "' Game" : "'s Game");
        }
        else
        {
            gameName = "Game";
        }

        InitExpansions();

        // CreateGame disables these buttons while a request is pending, and
        // OnPhotonCreateRoomFailed turns them back on.
        btClose.interactable = btOk.interactable = true;
    }

    /// <summary>
    /// Enemy types are deduplicated and NONE is left out, while cores are kept in the order they
    /// are met, without deduplication.
    /// </summary>
    void InitExpansions()
    {
        ClearExpansionButtons();

        coreGameDropdown.ClearOptions();
        enemyDropdown.ClearOptions();

        coreBoxes.Clear();
        enemyTypes.Clear();

        foreach (Expansion expansion in ExpansionManager.AvailableExpansions())
        {
            if (expansion.enemyType != EnemyType.NONE && !enemyTypes.Contains(expansion.enemyType))
            {
                enemyTypes.Add(expansion.enemyType);
            }

            if (expansion.IsCore)
            {
                coreBoxes.Add(expansion.id);
            }
        }
        // Option i shows coreBoxes[i] as an uppercased enum name, which keeps dropdown indexes and
        // list indexes in step.
        coreGameDropdown.AddOptions(coreBoxes.ConvertAll<string>((id) => id.ToString().ToUpper()));

        enemyDropdown.AddOptions(enemyTypes.ConvertAll<string>((type) => type.ToString().ToUpper()));

        // The shown core is applied with CoreGameChanged (a dropdown set to its current value fires
        // no change), which chooses the matching enemy and in turn filters the expansions.
        if (coreBoxes.Contains(ExpansionID.DREADMIRE))
        {
            CoreGameChanged(coreGameDropdown.value = coreBoxes.IndexOf(ExpansionID.DREADMIRE));
        }
        else
        {
            // If DREADMIRE is absent, the shown core (ONSLAUGHT) is applied with the HIVE enemy.
            // With no core at all, the lookup in CoreGameChanged throws.
            CoreGameChanged(coreGameDropdown.value);
        }

        // No change event has fired yet, so the difficulty is read from the dropdown's current
        // value.
        SetDifficulty();
    }

    /// <summary>
    /// ONSLAUGHT selects HIVE and DREADMIRE selects BROOD; any other core leaves the enemy and the
    /// expansion list unchanged. If the matching enemy is not in enemyTypes, IndexOf returns -1 and
    /// the lookup in EnemyTypeChanged throws.
    /// </summary>
    public void CoreGameChanged(int value)
    {
        coreGame = coreBoxes[value];
        switch (coreGame)
        {
            case ExpansionID.ONSLAUGHT:
                EnemyTypeChanged(enemyDropdown.value = enemyTypes.IndexOf(EnemyType.HIVE));
                break;
            case ExpansionID.DREADMIRE:
                EnemyTypeChanged(enemyDropdown.value = enemyTypes.IndexOf(EnemyType.BROOD));
                break;
            default:
                break;
        }
    }

    public void EnemyTypeChanged(int value)
    {
        enemyType = enemyTypes[value];
        FilterExpansions();
    }

    /// <summary>
    /// An expansion is skipped when it is the core itself, when it is a non-core expansion for
    /// another enemy, when it needs a different core, or when its required list omits the current
    /// core. For example, with DREADMIRE and BROOD selected, a HIVE add-on is hidden. An expansion
    /// that requires only another add-on stays hidden until that add-on is toggled on.
    /// </summary>
    public void FilterExpansions()
    {
        ClearExpansionButtons();

        foreach (Expansion expansion in ExpansionManager.AvailableExpansions())
        {
            if (expansion.id == coreGame) continue;
            if (!expansion.IsCore && expansion.enemyType != EnemyType.NONE && expansion.enemyType != enemyType) continue;
            if (expansion.requiredCore != ExpansionID.NONE && expansion.requiredCore != coreGame) continue;
            if (expansion.requiredExpansions.Count > 0 && !expansion.requiredExpansions.Contains(coreGame)) continue;

            ExpansionSelectionButton expansionButton =
                GameObject.Instantiate<ExpansionSelectionButton>(expansionButtonPrefab);
            expansionButton.transform.SetParent(expansionsHolder, false);
            expansionButton.Expansion = expansion;
            // Every button reports its toggles back here so that dependent expansions can be added
            // or removed.
            expansionButton.OnToggleExpansion += DidToggleExpansion;
            expansionButtons.Add(expansionButton);
        }
    }

    private void DidToggleExpansion(ExpansionSelectionButton b, Expansion e, bool state)
    {
        if (!state)
        {
            // if toggled off we need to deselect and destroy any optional expansions
            List<ExpansionSelectionButton> expansionButtonsSnapshot = new List<ExpansionSelectionButton>(expansionButtons);

            // The copy is iterated because the loop removes entries from expansionButtons, and
            // changing a list while enumerating it throws. Only buttons that name e directly in
            // requiredExpansions are removed.
            foreach (ExpansionSelectionButton expansionButton in expansionButtonsSnapshot)
            {
                if (expansionButton.Expansion.requiredExpansions.Contains(e.id))
                {
                    GameObject.Destroy(expansionButton.gameObject);
                    expansionButtons.Remove(expansionButton);
                }
            }
        }
        else
        {
            // if toggled on we have to add any optional expansions
            foreach (Expansion expansion in ExpansionManager.AvailableExpansions())
            {
                if (expansion.requiredExpansions.Contains(e.id))
                {
                    // This check looks at the dependent expansion being added, as FilterExpansions
                    // does.
                    if (!expansion.IsCore && expansion.enemyType != EnemyType.NONE && expansion.enemyType != enemyType) continue;

                    ExpansionSelectionButton expansionButton =
                        GameObject.Instantiate<ExpansionSelectionButton>(expansionButtonPrefab);
                    expansionButton.transform.SetParent(expansionsHolder, false);
                    expansionButton.Expansion = expansion;
                    expansionButton.OnToggleExpansion += DidToggleExpansion;
                    expansionButtons.Add(expansionButton);
                }
            }
        }
    }

    /// <summary>
    /// Dropdown index 0, 1 and 2 map to EASY, NORMAL and HARD; any other value leaves the
    /// difficulty unchanged.
    /// </summary>
    public void SetDifficulty()
    {
        switch (difficultyDropdown.value)
        {
            case 0:
                difficulty = GameDifficulty.EASY;
                break;

            case 1:
                difficulty = GameDifficulty.NORMAL;
                break;

            case 2:
                difficulty = GameDifficulty.HARD;
                break;

            default:
                break;
        }
    }

    void ClearExpansionButtons()
    {
        // Destroy takes effect at the end of the frame, but the list is emptied at once, so the
        // next rebuild starts from an empty list.
        while (expansionButtons.Count > 0)
        {
            GameObject.Destroy(expansionButtons[0].gameObject);
            expansionButtons.RemoveAt(0);
        }
    }

    /// <summary>
    /// For example, "Echo's Game" becomes "Echo's Game---" followed by the Md5Sum of the current
    /// time string. A solo name already carries such a suffix, so it gets a second one.
    /// </summary>
    public void CreateGame()
    {
        string name = gameName;
        if (string.IsNullOrEmpty(name))
        {
            DialogBox.ShowDialog(new string[] { "OK" }, "ERROR", (box, buttonClicked) => { box.Dismiss(); },
                                 Color.red, "Please enter a name for your game.");
            return;
        }

        // Disabling both buttons stops a second request while this one is pending.
        btClose.interactable = btOk.interactable = false;

        name = name + "---" +
               ExtensionMethods.Extensions.Md5Sum(Time.realtimeSinceStartup.ToString()); // unique room names

        // The privacy toggle is inverted before it is passed on.
        NetworkManager.CreateRoom(name, !privateCheckbox.isOn, !Game.soloPlay);
    }

    private void OnCreatedRoom() // Called by Photon when the room is successfully created
    {
        Debug.Log("CreateGameDialog - OnCreatedRoom");

        // Ids are collected in button order, from buttons that are currently selected.
        List<ExpansionID> selectedExpansions = new List<ExpansionID>();

        foreach (var button in expansionButtons)
        {
            if (button.selected)
            {
                selectedExpansions.Add(button.Expansion.id);
            }
        }

        Game.Initialize(coreGame, enemyType, selectedExpansions, difficulty);
    }

    private void OnJoinedRoom() // Called by Photon when the room has successfully been joined
    {
        Debug.Log("CreateGameDialog - OnJoinedRoom");

        Dismiss();
    }

    /// <summary>
    /// Logs the first element of codeAndMsg, shows both a status message and an error dialog, and
    /// re-enables the buttons so the user can try again.
    /// </summary>
    private void OnPhotonCreateRoomFailed(object[] codeAndMsg)
    {
        Debug.Log("Can't create Room. Message: " + codeAndMsg[0]);
        StatusPanel.ShowMessage("Cannot create a game, please try again shortly.", StatusMessageType.ERROR, 1f);
        DialogBox.ShowDialog(new string[] { "OK" }, "ERROR", (box, buttonClicked) => { box.Dismiss(); },
                             Color.red,
                             "There was an error creating your game, please check your Internet connection and try again.");
        btClose.interactable = btOk.interactable = true;
    }
}
