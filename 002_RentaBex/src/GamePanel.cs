/*
 * Shows one joinable game as a button row with name, player count, difficulty and expansion icons.
 * Setting `roomInfo` fills every label from the room's name and custom properties and reuses,
 * creates or destroys icon images under `expansionsHolder` so there is one per listed expansion.
 * Setting `gameDetails` fills only the name and player count, from a different data source. The
 * `selected` flag swaps the button's normal colour for its highlight colour and back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xenoshyft;
using com.zenmerix.async;

public class GamePanel : XenoButton {
    public Text nameLabel;
    public Text playersLabel;
    public Text difficultyLabel;
    public RectTransform expansionsHolder;
    public Image xpIconPrefab;

    Image bg;

    RoomInfo _roomInfo;
    GameDetails _gameDetails;
    bool _selected;
    Color normalColor;
    List<Image> xpIcons = new List<Image>();

    public bool selected {
        get { return _selected; }
        set {
            _selected = value;

            var btn = GetComponent<Button>();

            if (_selected) {
                var cols = btn.colors;
                // Keeps the colour shown before selection so that deselecting can put it back.
                normalColor = btn.colors.normalColor;
                cols.normalColor = btn.colors.highlightedColor;
                btn.colors = cols;
            }
            else {
                var cols = btn.colors;
                cols.normalColor = normalColor;
                btn.colors = cols;
            }
        }
    }

    public RoomInfo roomInfo {
        get { return _roomInfo; }
        set {
            _roomInfo = value;

            // Only the part before the first "---" is shown, so "Alpha---x" displays as "ALPHA".
            var shownName = _roomInfo.name.Split(new[] { "---" }, System.StringSplitOptions.None)[0];

            nameLabel.text = shownName.ToUpper();
            playersLabel.text = _roomInfo.playerCount + "/" + _roomInfo.maxPlayers + " PLAYERS";

            // The room must carry an int under "difficulty"; its `GameDifficulty` enum name
            // becomes the label.
            var difficulty = (int) _roomInfo.customProperties["difficulty"];
            difficultyLabel.text = ((GameDifficulty)difficulty).ToString();

            if (!bg) {
                bg = expansionsHolder.GetComponent<Image>();
            }

            var expList = _roomInfo.customProperties["expansions"] as string;
            var expansionIDs = expList.Split(',');

            // The holder's own Image is picked up along with its children, so it is taken out and
            // only icon images are left to reuse.
            expansionsHolder.GetComponentsInChildren(xpIcons);
            xpIcons.Remove(bg);

            for (int i = 0; i < expansionIDs.Length; ++i) {
                var xpId = int.Parse(expansionIDs[i]);

                Image icon = null;

                // Existing icons are reused in order and missing ones are cloned from the prefab.
                // For example, "1,4,7" with two icons reuses both and adds one.
                if (i < xpIcons.Count) {
                    icon = xpIcons[i];
                }
                else {
                    icon = Instantiate(xpIconPrefab, expansionsHolder, instantiateInWorldSpace: false);
                }

                icon.sprite = ExpansionManager.GetByID((ExpansionID) xpId).icon;
            }

            // Leftover icons beyond the expansion count are destroyed. For example, one expansion
            // with three icons destroys the last two.
            for (int i = expansionIDs.Length; i < xpIcons.Count; ++i) {
                Destroy(xpIcons[i].gameObject);
            }
        }
    }

    public GameDetails gameDetails {
        get { return _gameDetails; }
        set {
            _gameDetails = value;
            nameLabel.text = value.configuration.name;
            playersLabel.text = string.Format("{0}/{1} PLAYERS", value.players.Count, value.configuration.max_players);
        }
    }
}
