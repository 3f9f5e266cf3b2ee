// Stand-in of the lobby server's message classes (see README.md): the players, friend states and the
// requests ServerConnection raises, as plain data.
using System.Collections.Generic;

namespace com.zenmerix
{
    public class Player
    {
        public int w_w_w_id;
        public string name;
    }
}

namespace com.zenmerix.async
{
    public class SmallPlayer
    {
        public int w_w_w_id;
        public string name;
    }

    /// <summary>Computed on the client from the buddy and ignore lists.</summary>
    public enum PlayerFriendStatus
    {
        Neutral,
        Buddy,
        Contact,
        Ignored
    }

    /// <summary>Which connection was lost.</summary>
    public enum ServerType
    {
        Nordadex,
        Photon
    }

    public class GameDetails
    {
        public class Configuration
        {
            public string name;
            public int max_players;
        }

        public Configuration configuration;
        public List<SmallPlayer> players;
    }

    /// <summary>The lobby server's own games: none are made on it (games run on Photon).</summary>
    public class GameList
    {
    }

    public class PlayerList
    {
        public List<Player> player;
    }

    public class PlayerReference
    {
        public int player_id;
    }

    public class ChatHistoryEntry
    {
        public int player_id;
        public string from;
        public string text;
    }

    public class LobbyEnteredRequest { }
    public class LobbyExitedRequest { }
    public class LobbyJoinDeniedRequest { }
    public class LobbyNewPlayerRequest { }
    public class LobbyPlayerInfoRequest { }
    public class LobbyGameCreatedRequest { }
    public class LobbyPlayerLeftGameRequest { }
    public class ClientChatBlockedRequest { }

    public class AsyncConnectedRequest { public Player player; }
    public class AsyncConnectionErrorRequest { public int code; }
    public class AsyncBuddyListContentRequest { public PlayerList buddies; }
    public class AsyncBuddyAddedRequest { public Player added_buddy; }
    public class AsyncBuddyRemovedRequest { public PlayerReference removed_buddy; }
    public class AsyncIgnoreListContentRequest { public PlayerList ignores; }
    public class AsyncIgnoreAddedRequest { public Player added_ignore; }
    public class AsyncIgnoreRemovedRequest { public PlayerReference removed_ignore; }
    public class ClientChatRequest { public string text; public Player sender; }
    public class ClientChatHistoryRequest { public List<ChatHistoryEntry> entry; }
}
