/*
 * Lists online players as toggle rows so several can be picked for an invite. `Refresh` asks
 * `NordadexManager` for players under the friends-only option. It binds each player to a row
 * cloned from a hidden template, reusing rows across refreshes and hiding the surplus ones. Each
 * row's toggle adds its player to or removes it from `toInvite`, and the invite button is enabled
 * only while that list is non-empty. `Show` clears the selection before refreshing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using com.zenmerix.async;

public class InvitePanel : MonoBehaviour {
    [Serializable]
    public class PlayerEntry : UITemplateBase {
        public Text playerName;
        public Toggle toggleInvite;

        SmallPlayer _player;

        public PlayerEntry() {}
        /// <summary>
        /// Clones the template's root under the same parent and maps the template's label and
        /// toggle onto the clone's through `FindComponent`.
        /// </summary>
        public PlayerEntry (InvitePanel.PlayerEntry template) {
            GameObject instance = Instantiate(template.root, template.root.transform.parent);
            instance.SetActive(true);
            root = instance;

            playerName = FindComponent<Text>(template, template.playerName);
            toggleInvite = FindComponent<Toggle>(template, template.toggleInvite);
        }

        public SmallPlayer player {
            get { return _player; }
            set {
                // Assigning a player (or null) first resets the toggle, which fires its listener
                // while the row still holds its previous player and takes that one out of the
                // invite list.
                toggleInvite.isOn = false;
                _player = value;

                if (value != null) {
                    playerName.text = _player.name;
                    root.SetActive(true);
                }
                else {
                    root.SetActive(false);
                }
            }
        }
    }

    public PlayerEntry playerEntryTemplate;
    public Button btInvite;
    public Toggle toggleFriendsOnly;
    public Text lblFilterType;

    List<PlayerEntry> playerEntries = new List<PlayerEntry>();
    List<SmallPlayer> toInvite = new List<SmallPlayer>();
    List<SmallPlayer> allPlayers = new List<SmallPlayer>();

    public Action<List<SmallPlayer>> OnInviteClick;

    /// <summary>
    /// Row i always shows player i, so a refresh can move players between rows. Resetting each
    /// row's toggle drops earlier selections for those rows.
    /// </summary>
    void Refresh() {
        // filter all players to invite
        NordadexManager.instance.GetPlayersToInvite(allPlayers, Options.showFriendsOnly);

        for (int i = 0; i < allPlayers.Count; ++i) {
            PlayerEntry entry;

            var smallPlayer = allPlayers[i];

            if (i >= playerEntries.Count) {
                entry = new PlayerEntry(playerEntryTemplate);
                playerEntries.Add(entry);

                // The listener is added once, when the row is created. It reads `entry.player`
                // when it fires, so it follows whichever player the row holds at that moment.
                entry.toggleInvite.onValueChanged.AddListener(invite => {
                    if (invite) {
                        toInvite.Add(entry.player);
                    }
                    else {
                        toInvite.Remove(entry.player);
                    }

                    RefreshBtInvite();
                });
            }
            else {
                entry = playerEntries[i];
            }

            entry.player = smallPlayer;
        }

        // Clearing rows that are no longer needed hides them and, through the toggle reset,
        // removes their players from `toInvite`.
        for (int i = allPlayers.Count; i < playerEntries.Count; ++i) {
            playerEntries[i].player = null;
        }

        RefreshBtInvite();
    }
    
    void RefreshBtInvite() {
        btInvite.interactable = toInvite.Count > 0;
    }

    /// <summary>
    /// The live `toInvite` list is passed, not a snapshot.
    /// </summary>
    public void OnBtInviteClick() {
        if (OnInviteClick != null) {
            OnInviteClick(toInvite);
        }
    }

    /// <summary>
    /// Stores the filter choice, relabels, and rebuilds the list under the new filter.
    /// </summary>
    public void OnFrindsOnlyToggle(bool value) {
        Options.showFriendsOnly.Value = value;
        UpdateFilterLabel(value);
        Refresh();
    }

    void UpdateFilterLabel(bool value)
    {
        lblFilterType.text = value ? "ONLINE FRIENDS" : "ONLINE PLAYERS";
    }

    /// <summary>
    /// Hides the template so that only its clones appear, and syncs the toggle and label with the
    /// saved option.
    /// </summary>
    void Awake() {
        playerEntryTemplate.root.SetActive(false);
        toggleFriendsOnly.isOn = Options.showFriendsOnly;
        UpdateFilterLabel(Options.showFriendsOnly);
    }

    public void Show() {
        toInvite.Clear();
        gameObject.SetActive(true);
        Refresh();
    }

    public void Hide() {
        gameObject.SetActive(false);
    }
}
