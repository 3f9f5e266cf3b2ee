// Stand-in of the publisher's lobby/chat/friends server client (see README.md): ServerConnection talks to an
// in-process lobby server (LobbyServer) that holds this process's connections. A request reaches the server
// on the next frame and is answered there; players are the accounts of AccountServer, chat reaches the
// connections in this process, buddies and ignores are kept per account. Also the plugin's local storage
// and avatar loader (a blank image: nothing is downloaded).
using System;
using System.Collections.Generic;
using com.zenmerix;
using com.zenmerix.async;
using RentaBex.Common.Plugin.Domain.Data;
using RentaBex.Common.Plugin.Utils;
using TorsaNix.Foundation;
using TorsaNix.RestApi;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.UI;

namespace RentaBex.PlayReal.Plugin.Network
{
    /// <summary>The order matters: callers compare with &lt; and &gt;= (down, connecting, connected and beyond).</summary>
    public enum ConnectionState
    {
        NotInitialized,
        Disconnected,
        Connecting,
        Connected,
        WaitingAuthentication,
        Authenticated
    }

    public class ServerConnection : IDisposable
    {
        readonly NetworkParameters parameters;
        internal AccountServer.Account account;
        internal bool inLobby;
        internal float listSent;
        bool disposed, reconnecting;

        public ServerConnection(NetworkParameters parameters)
        {
            this.parameters = parameters;
        }

        public ConnectionState ConnectionState { get; private set; }

        public event Action ConnectedToServerEvent;
        public event Action DisconnectedFromServerEvent;
        public event Action ReconnectedToServerEvent;
        public event Action CantReconnectToServerEvent;
        public event Action<AsyncConnectedRequest> AsyncConnectedEvent;
        public event Action<AsyncConnectionErrorRequest> AsyncConnectionErrorEvent;
        public event Action<LobbyEnteredRequest> LobbyEnteredEvent;
        public event Action<LobbyExitedRequest> LobbyExitedEvent;
        public event Action<LobbyJoinDeniedRequest> LobbyJoinDeniedEvent;
        public event Action<GameList> LobbyGameListEvent;
        public event Action<LobbyNewPlayerRequest> LobbyNewPlayerEvent;
        public event Action<LobbyPlayerInfoRequest> LobbyPlayerInfoEvent;
        public event Action<List<SmallPlayer>> LobbyPlayerListEvent;
        public event Action<LobbyGameCreatedRequest> LobbyGameCreatedEvent;
        public event Action<LobbyPlayerLeftGameRequest> LobbyPlayerLeftGameEvent;
        public event Action<AsyncBuddyListContentRequest> AsyncBuddyListContentEvent;
        public event Action<AsyncBuddyAddedRequest> AsyncBuddyAddedEvent;
        public event Action<AsyncBuddyRemovedRequest> AsyncBuddyRemovedEvent;
        public event Action<AsyncIgnoreListContentRequest> AsyncIgnoreListContentEvent;
        public event Action<AsyncIgnoreAddedRequest> AsyncIgnoreAddedEvent;
        public event Action<AsyncIgnoreRemovedRequest> AsyncIgnoreRemovedEvent;
        public event Action<ClientChatRequest> ClientChatEvent;
        public event Action<ClientChatHistoryRequest> ClientChatHistoryEvent;

        /// <summary>The server handles the request on the next frame, unless this connection is disposed by then.</summary>
        void Request(Action atServer)
        {
            ServiceQueue.Post(() => { if (!disposed) atServer(); });
        }

        public void Connect()
        {
            if (disposed)
                throw new ObjectDisposedException("ServerConnection");
            if (ConnectionState >= ConnectionState.Connecting)
                return;
            ConnectionState = ConnectionState.Connecting;
            Request(() =>
            {
                if (ConnectionState != ConnectionState.Connecting)
                    return;
                ConnectionState = ConnectionState.Connected;
                LobbyServer.connections.Add(this);
                bool again = reconnecting;
                reconnecting = false;
                if (again)
                    ReconnectedToServerEvent?.Invoke();
                else
                    ConnectedToServerEvent?.Invoke();
            });
        }

        public void Reconnect()
        {
            reconnecting = true;
            Connect();
        }

        public void Disconnect()
        {
            if (ConnectionState < ConnectionState.Connecting)
                return;
            bool wasConnected = ConnectionState >= ConnectionState.Connected;
            LobbyServer.Drop(this);
            ConnectionState = ConnectionState.Disconnected;
            if (wasConnected)
                Request(() => DisconnectedFromServerEvent?.Invoke());
        }

        public void Dispose()
        {
            LobbyServer.Drop(this);
            disposed = true;
        }

        /// <summary>Presents the private token of CoreApplication's OAuth gate.</summary>
        public void AuthenticateUser()
        {
            if (ConnectionState != ConnectionState.Connected)
                return;
            ConnectionState = ConnectionState.WaitingAuthentication;
            string token = CoreApplication.Instance != null ? CoreApplication.Instance.OAuthGate.AccessToken : null;
            Request(() =>
            {
                if (ConnectionState != ConnectionState.WaitingAuthentication)
                    return;
                AccountServer.Account found = AccountServer.ByToken(token);
                if (found == null)
                {
                    ConnectionState = ConnectionState.Connected;
                    AsyncConnectionErrorEvent?.Invoke(new AsyncConnectionErrorRequest { code = 401 });
                    return;
                }
                Admit(found);
                AsyncConnectedEvent?.Invoke(new AsyncConnectedRequest { player = LobbyServer.PlayerOf(found) });
            });
        }

        internal void Admit(AccountServer.Account found)
        {
            account = found;
            ConnectionState = ConnectionState.Authenticated;
        }

        public void EnterLobbyRequest()
        {
            Request(() =>
            {
                if (ConnectionState != ConnectionState.Authenticated)
                {
                    LobbyJoinDeniedEvent?.Invoke(new LobbyJoinDeniedRequest());
                    return;
                }
                LobbyServer.Enter(this);
                LobbyEnteredEvent?.Invoke(new LobbyEnteredRequest());
                LobbyGameListEvent?.Invoke(new GameList());
            });
        }

        public void ExitLobbyRequest()
        {
            Request(() =>
            {
                if (!inLobby)
                    return;
                LobbyServer.Exit(this);
                LobbyExitedEvent?.Invoke(new LobbyExitedRequest());
            });
        }

        internal void SendNewPlayer() { LobbyNewPlayerEvent?.Invoke(new LobbyNewPlayerRequest()); }
        internal void SendPlayerList(List<SmallPlayer> players) { LobbyPlayerListEvent?.Invoke(players); }
        internal void SendChat(ClientChatRequest chat) { ClientChatEvent?.Invoke(chat); }

        /// <summary>A chat line to the lobby (no recipients) or to the players with those ids.</summary>
        public void MultiCastChatRequest(string text, int[] recipients = null)
        {
            Request(() =>
            {
                if (account != null)
                    LobbyServer.Chat(this, text, recipients);
            });
        }

        public void GetChatHistoryRequest()
        {
            Request(() =>
            {
                if (account != null)
                    ClientChatHistoryEvent?.Invoke(new ClientChatHistoryRequest { entry = LobbyServer.History() });
            });
        }

        public void AsyncBuddyListRequest()
        {
            Request(() =>
            {
                if (account != null)
                    AsyncBuddyListContentEvent?.Invoke(new AsyncBuddyListContentRequest { buddies = LobbyServer.Players(account.Buddies) });
            });
        }

        public void AsyncIgnoreListRequest()
        {
            Request(() =>
            {
                if (account != null)
                    AsyncIgnoreListContentEvent?.Invoke(new AsyncIgnoreListContentRequest { ignores = LobbyServer.Players(account.Ignores) });
            });
        }

        public void AddBuddy(int playerId)
        {
            Request(() =>
            {
                AccountServer.Account other = Other(playerId);
                if (other == null || account.Buddies.Contains(playerId))
                    return;
                account.Buddies.Add(playerId);
                AsyncBuddyAddedEvent?.Invoke(new AsyncBuddyAddedRequest { added_buddy = LobbyServer.PlayerOf(other) });
            });
        }

        public void RemoveBuddy(int playerId)
        {
            Request(() =>
            {
                if (account != null && account.Buddies.Remove(playerId))
                    AsyncBuddyRemovedEvent?.Invoke(new AsyncBuddyRemovedRequest { removed_buddy = new PlayerReference { player_id = playerId } });
            });
        }

        public void AddToIgnore(int playerId)
        {
            Request(() =>
            {
                AccountServer.Account other = Other(playerId);
                if (other == null || account.Ignores.Contains(playerId))
                    return;
                account.Ignores.Add(playerId);
                AsyncIgnoreAddedEvent?.Invoke(new AsyncIgnoreAddedRequest { added_ignore = LobbyServer.PlayerOf(other) });
            });
        }

        public void RemoveFromIgnore(int playerId)
        {
            Request(() =>
            {
                if (account != null && account.Ignores.Remove(playerId))
                    AsyncIgnoreRemovedEvent?.Invoke(new AsyncIgnoreRemovedRequest { removed_ignore = new PlayerReference { player_id = playerId } });
            });
        }

        AccountServer.Account Other(int playerId)
        {
            return account != null && playerId != account.Id ? AccountServer.ById(playerId) : null;
        }
    }

    /// <summary>The in-process lobby server: the connections of this process, their lobby, chat and lists.</summary>
    public static class LobbyServer
    {
        const float ListInterval = 5f;
        const int HistorySize = 50;
        internal static readonly List<ServerConnection> connections = new List<ServerConnection>();
        static readonly List<ChatHistoryEntry> history = new List<ChatHistoryEntry>();
        static bool changed;

        static LobbyServer()
        {
            Runtime.ResetHooks += () => { connections.Clear(); history.Clear(); changed = false; };
        }

        /// <summary>
        /// For tests: another client of this process, signed in with that account's login (or e-mail) and
        /// password, authenticated at once; its lobby entry is answered on the next frame like any request.
        /// </summary>
        public static ServerConnection Join(string login, string password)
        {
            AccountServer.Account account = AccountServer.SignIn(login, password);
            if (account == null)
                throw new ArgumentException("Invalid login or password.");
            var connection = new ServerConnection(new NetworkParameters());
            connection.Admit(account);
            connections.Add(connection);
            connection.EnterLobbyRequest();
            return connection;
        }

        internal static Player PlayerOf(AccountServer.Account account)
        {
            return new Player { w_w_w_id = account.Id, name = account.Login };
        }

        internal static PlayerList Players(List<int> ids)
        {
            var list = new PlayerList { player = new List<Player>() };
            foreach (int id in ids)
                list.player.Add(PlayerOf(AccountServer.ById(id)));
            return list;
        }

        internal static List<ChatHistoryEntry> History()
        {
            return history.ConvertAll(e => new ChatHistoryEntry { player_id = e.player_id, from = e.from, text = e.text });
        }

        internal static void Enter(ServerConnection connection)
        {
            foreach (ServerConnection other in connections.ToArray())
                if (other.inLobby && other != connection)
                    other.SendNewPlayer();
            connection.inLobby = true;
            changed = true;
        }

        internal static void Exit(ServerConnection connection)
        {
            connection.inLobby = false;
            changed = true;
        }

        internal static void Drop(ServerConnection connection)
        {
            if (connection.inLobby)
                Exit(connection);
            connections.Remove(connection);
            connection.account = null;
        }

        internal static void Chat(ServerConnection from, string text, int[] recipients)
        {
            int senderId = from.account.Id;
            if (recipients == null)
            {
                history.Add(new ChatHistoryEntry { player_id = senderId, from = from.account.Login, text = text });
                if (history.Count > HistorySize)
                    history.RemoveAt(0);
            }
            foreach (ServerConnection to in connections.ToArray())
            {
                if (to.account == null)
                    continue;
                if (recipients == null ? to.inLobby : Array.IndexOf(recipients, to.account.Id) >= 0)
                    to.SendChat(new ClientChatRequest { text = text, sender = PlayerOf(from.account) });
            }
        }

        /// <summary>Each frame: the player list goes to every lobby member when the lobby changed, and every 5 s.</summary>
        internal static void Tick()
        {
            bool push = changed;
            changed = false;
            List<ServerConnection> members = connections.FindAll(c => c.inLobby);
            foreach (ServerConnection member in members)
            {
                if (!push && Time.time - member.listSent < ListInterval)
                    continue;
                member.listSent = Time.time;
                member.SendPlayerList(members.ConvertAll(m => new SmallPlayer { w_w_w_id = m.account.Id, name = m.account.Login }));
            }
        }
    }
}

namespace RentaBex.PlayReal.Plugin.Manager.Persistence
{
    /// <summary>The plugin's local storage: nothing of it is used.</summary>
    public class Persistence
    {
    }
}

namespace RentaBex.PlayReal.Plugin.Utils
{
    public static class AvatarPortraitLoader
    {
        /// <summary>Stands in for the avatar download: the image gets a blank picture.</summary>
        public static void LoadPlayerAvatar(Player player, Image target)
        {
            target.sprite = TextureLoader.Blank();
        }
    }
}
