// Stand-in of Photon PUN (see README.md): PhotonNetwork, the client. Offline mode runs everything at once, as PUN
// does; online mode talks to the in-process cloud (PhotonCloud), whose answers arrive on the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Host;

/// <summary>
/// Imitates the PUN client inside this process. Offline mode acts and sends its messages at once.
/// Online calls change state at once and queue the cloud's answer with Later, and Tick, hooked to
/// the runtime in Reset, runs that answer on the next frame. The queued answers mostly check that
/// the state is still the one the call set, so a later call such as Disconnect can cancel them. The
/// room and online list are shared with PhotonCloud, and Reset clears both on every runtime reset.
/// </summary>
public enum ConnectionState { Disconnected, Connecting, Connected, Disconnecting }

public enum ClientState { PeerCreated, ConnectingToMasterserver, ConnectedToMaster, JoinedLobby, Joining, Joined, Leaving, Disconnecting, Disconnected }

/// <summary>
/// Only two causes exist in this stub. PUN's own DisconnectCause has many more values.
/// </summary>
public enum DisconnectCause { ExceptionOnConnect, DisconnectByServerTimeout }

public class NetworkingPeer
{
    public int DisconnectTimeout { get; set; } = 10000;
}

public static class PhotonNetwork
{
    public static readonly NetworkingPeer networkingPeer = new NetworkingPeer();
    static bool offline, inLobby, fetchingFriends;
    static ClientState state;
    static Room currentRoom;
    static readonly List<Action> later = new List<Action>();

    public static PhotonPlayer player { get; private set; }
    public static AuthenticationValues AuthValues { get; set; }
    public static bool autoJoinLobby { get; set; }
    public static List<FriendInfo> Friends { get; private set; }
    public static TypedLobby lobby { get; } = new TypedLobby();

    static PhotonNetwork()
    {
        Runtime.ResetHooks += Reset;
        Reset();
    }

    static void Reset()
    {
        offline = inLobby = fetchingFriends = false;
        state = ClientState.PeerCreated;
        currentRoom = null;
        later.Clear();
        player = new PhotonPlayer(true, "", null);
        AuthValues = null;
        autoJoinLobby = true;
        Friends = null;
        networkingPeer.DisconnectTimeout = 10000;
        PhotonCloud.Clear();
        Runtime.AddTicker(Tick);
    }

    /// <summary>Runs the cloud's answers queued before this frame.</summary>
    static void Tick()
    {
        Action[] due = later.ToArray();
        later.Clear();
        foreach (Action a in due) a();
    }

    internal static void Later(Action action) { later.Add(action); }

    // ------------------------------------------------------------ state
    public static bool offlineMode
    {
        get { return offline; }
        set
        {
            if (value == offline) return;
            if (value && connected) { Debug.LogError("Can't start OFFLINE mode while connected!"); return; }
            offline = value;
            LeaveQuietly();
            player.actorID = -1;
            if (value) Runtime.SendToAll("OnConnectedToMaster");
        }
    }

    public static bool connected
    {
        get
        {
            return offline || state != ClientState.PeerCreated && state != ClientState.Disconnected
                && state != ClientState.Disconnecting && state != ClientState.ConnectingToMasterserver;
        }
    }

    public static bool connectedAndReady { get { return connected && (offline || state != ClientState.Joining); } }

    public static ConnectionState connectionState
    {
        get
        {
            if (offline) return ConnectionState.Connected;
            switch (state)
            {
                case ClientState.PeerCreated:
                case ClientState.Disconnected: return ConnectionState.Disconnected;
                case ClientState.ConnectingToMasterserver: return ConnectionState.Connecting;
                case ClientState.Disconnecting: return ConnectionState.Disconnecting;
                default: return ConnectionState.Connected;
            }
        }
    }

    public static ClientState connectionStateDetailed
    {
        get { return offline ? (currentRoom != null ? ClientState.Joined : ClientState.ConnectedToMaster) : state; }
    }

    public static bool insideLobby { get { return !offline && inLobby; } }
    public static bool inRoom { get { return connectionStateDetailed == ClientState.Joined; } }
    public static Room room { get { return currentRoom; } }
    public static bool isMasterClient { get { return player.isMasterClient; } }
    public static bool isNonMasterClientInRoom { get { return !isMasterClient && currentRoom != null; } }
    public static string playerName { get { return player.name; } set { player.name = value; } }

    static bool OnMaster { get { return !offline && (state == ClientState.ConnectedToMaster || state == ClientState.JoinedLobby || state == ClientState.Leaving); } }

    // ------------------------------------------------------------ connection
    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (state != ClientState.PeerCreated && state != ClientState.Disconnected)
        {
            Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + state);
            return false;
        }
        if (offline) Debug.LogWarning("ConnectUsingSettings() disabled the offline mode. No longer offline.");
        offlineMode = false;
        state = ClientState.ConnectingToMasterserver;
        // gameVersion is never read in this stub, so clients of every version share the same
        // rooms. In PUN the version keeps clients of different versions apart.
        Later(() =>
        {
            if (state != ClientState.ConnectingToMasterserver) return;
            player.userId = AuthValues != null ? AuthValues.UserId : null;
            PhotonCloud.online.Add(player);
            state = ClientState.ConnectedToMaster;
            if (autoJoinLobby) EnterLobby(); else Runtime.SendToAll("OnConnectedToMaster");
        });
        return true;
    }

    public static bool JoinLobby()
    {
        if (offline || state != ClientState.ConnectedToMaster && state != ClientState.JoinedLobby) return false;
        Later(() => { if (state == ClientState.ConnectedToMaster || state == ClientState.JoinedLobby) EnterLobby(); });
        return true;
    }

    static void EnterLobby()
    {
        inLobby = true;
        state = ClientState.JoinedLobby;
        Runtime.SendToAll("OnJoinedLobby");
    }

    public static void Disconnect()
    {
        if (offline)
        {
            offline = false;
            LeaveQuietly();
            player.actorID = -1;
            state = ClientState.Disconnected;
            Runtime.SendToAll("OnDisconnectedFromPhoton");
            return;
        }
        if (state == ClientState.PeerCreated || state == ClientState.Disconnected || state == ClientState.Disconnecting) return;
        LeaveCloud();
        state = ClientState.Disconnecting;
        Later(() =>
        {
            if (state != ClientState.Disconnecting) return;
            state = ClientState.Disconnected;
            Runtime.SendToAll("OnDisconnectedFromPhoton");
        });
    }

    static void LeaveCloud()
    {
        PhotonCloud.online.Remove(player);
        LeaveQuietly();
        inLobby = fetchingFriends = false;
    }

    static void LeaveQuietly()
    {
        if (currentRoom != null) PhotonCloud.Leave(player);
        currentRoom = null;
    }

    // ------------------------------------------------------------ rooms
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (offline)
        {
            if (currentRoom != null) { Debug.LogError("CreateRoom failed. In offline mode you still have to leave a room to enter another."); return false; }
            EnterRoom(new Room(roomName, roomOptions), true);
            return true;
        }
        if (!OnMaster || currentRoom != null)
        {
            Debug.LogError("CreateRoom failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
            return false;
        }
        state = ClientState.Joining;
        // With no name given, PUN lets the server make up a unique room name. This stub builds
        // "Room " plus the room count plus one instead.
        string name = roomName ?? "Room " + (PhotonCloud.rooms.Count + 1);
        Later(() =>
        {
            if (state != ClientState.Joining) return;
            if (PhotonCloud.Find(name) == null) { var r = new Room(name, roomOptions); PhotonCloud.rooms.Add(r); EnterRoom(r, true); return; }
            state = inLobby ? ClientState.JoinedLobby : ClientState.ConnectedToMaster;
            Runtime.SendToAll("OnPhotonCreateRoomFailed", (object)new object[] { (short)32766, "A game with the specified id already exist." });
        });
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (offline)
        {
            if (currentRoom != null) { Debug.LogError("JoinRoom failed. In offline mode you still have to leave a room to enter another."); return false; }
            EnterRoom(new Room(roomName, null), true);
            return true;
        }
        if (!OnMaster || currentRoom != null)
        {
            Debug.LogError("JoinRoom failed. Client is on GameServer (must be on MasterServer) or not connected. Current state: " + state);
            return false;
        }
        if (string.IsNullOrEmpty(roomName)) { Debug.LogError("JoinRoom failed. A roomname is required. If you don't know one, how will you join?"); return false; }
        state = ClientState.Joining;
        Later(() =>
        {
            if (state != ClientState.Joining) return;
            Room r = PhotonCloud.Find(roomName);
            short code = r == null ? (short)32758 : !r.open ? (short)32764 : r.maxPlayers > 0 && r.playerCount >= r.maxPlayers ? (short)32765 : (short)0;
            if (code == 0) { EnterRoom(r, false); return; }
            state = inLobby ? ClientState.JoinedLobby : ClientState.ConnectedToMaster;
            string message = code == 32758 ? "Game does not exist" : code == 32764 ? "Game closed" : "Game full";
            Runtime.SendToAll("OnPhotonJoinRoomFailed", (object)new object[] { code, message });
        });
        return true;
    }

    static void EnterRoom(Room r, bool created)
    {
        r.Add(player);
        currentRoom = r;
        if (!offline) { inLobby = false; state = ClientState.Joined; }
        if (created) Runtime.SendToAll("OnCreatedRoom");
        Runtime.SendToAll("OnJoinedRoom");
    }

    public static bool LeaveRoom()
    {
        if (offline)
        {
            LeaveQuietly();
            Runtime.SendToAll("OnLeftRoom");
            return true;
        }
        if (state != ClientState.Joined) { Debug.LogWarning("Not sending leave operation. State is not 'Joined': " + state); return false; }
        LeaveQuietly();
        state = ClientState.Leaving;
        Later(() =>
        {
            // Back on the master server, and in the lobby again if autoJoinLobby (unless a join was asked meanwhile).
            bool back = state == ClientState.Leaving;
            if (back) state = ClientState.ConnectedToMaster;
            Runtime.SendToAll("OnLeftRoom");
            if (!back || state != ClientState.ConnectedToMaster) return;
            if (autoJoinLobby) EnterLobby(); else Runtime.SendToAll("OnConnectedToMaster");
        });
        return true;
    }

    public static RoomInfo[] GetRoomList()
    {
        if (!insideLobby) return new RoomInfo[0];
        return PhotonCloud.rooms.Where(r => r.visible).Select(r => new RoomInfo(r)).ToArray();
    }

    public static bool FindFriends(string[] friendsToFind)
    {
        if (offline || fetchingFriends || state != ClientState.ConnectedToMaster && state != ClientState.JoinedLobby) return false;
        fetchingFriends = true;
        string[] ids = (string[])friendsToFind.Clone();
        Later(() =>
        {
            if (!fetchingFriends) return;
            fetchingFriends = false;
            // The stub only sets Friends here. PUN also sends OnUpdatedFriendList to the scripts
            // when the list arrives, so scripts that wait for that message never receive it in
            // this stub.
            Friends = PhotonCloud.FindFriends(ids);
        });
        return true;
    }

    public static bool CloseConnection(PhotonPlayer kickPlayer)
    {
        if (!connected) return false;
        if (!isMasterClient) { Debug.LogError("CloseConnection: Only the masterclient can kick another player."); return false; }
        if (kickPlayer == null) { Debug.LogError("CloseConnection: No such player connected!"); return false; }
        // The kicked client disconnects; the others hear of it from the server.
        if (!offline && !kickPlayer.isLocal && kickPlayer.room == currentRoom)
            Later(() => { if (kickPlayer.room != null) PhotonCloud.RemovePlayer(kickPlayer); });
        return true;
    }

    // ------------------------------------------------------------ instantiate and destroy
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data)
    {
        if (!connected || currentRoom == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + connectionStateDetailed);
            return null;
        }
        // The group argument is ignored here and in InstantiateSceneObject. In PUN it sets the
        // interest group of the new object's views.
        return DoInstantiate(prefabName, position, rotation, data, player.ID);
    }

    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data)
    {
        if (!connected || currentRoom == null)
        {
            Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + connectionStateDetailed);
            return null;
        }
        if (!isMasterClient)
        {
            Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client is not the MasterClient in this room.");
            return null;
        }
        return DoInstantiate(prefabName, position, rotation, data, 0);
    }

    /// <summary>Copies the Resources prefab; its views take new ids, the owner and the data as they are built (before
    /// any Awake); then OnPhotonInstantiate reaches the scripts of the new root.</summary>
    internal static GameObject DoInstantiate(string prefabName, Vector3 position, Quaternion rotation, object[] data, int owner)
    {
        var prefab = Prefabs.Load(prefabName, typeof(GameObject)) as GameObject;
        if (prefab == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder (and not in a subfolder)");
            return null;
        }
        if (prefab.GetComponent<PhotonView>() == null)
        {
            Debug.LogError("Failed to Instantiate prefab:" + prefabName + ". Prefab must have a PhotonView component.");
            return null;
        }
        PhotonView.pendingViews = prefab.GetComponentsInChildren<PhotonView>(true).Length;
        PhotonView.pendingOwner = owner;
        PhotonView.pendingData = data;
        GameObject go;
        try { go = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation); }
        finally { PhotonView.pendingViews = 0; PhotonView.pendingData = null; }
        var info = new object[] { new PhotonMessageInfo() };
        foreach (UnityEngine.MonoBehaviour mb in go.GetComponents<UnityEngine.MonoBehaviour>())
            if (!Messages.Send(mb, "OnPhotonInstantiate", info, out _)) Messages.Send(mb, "OnPhotonInstantiate");
        return go;
    }

    public static void Destroy(PhotonView targetView)
    {
        if (targetView == null) { Debug.LogError("Destroy(targetPhotonView) failed, cause targetPhotonView is null."); return; }
        Destroy(targetView.gameObject);
    }

    public static void Destroy(GameObject targetGo)
    {
        if (targetGo == null) { Debug.LogError("Failed to 'network-remove' GameObject because it's null."); return; }
        PhotonView[] views = targetGo.GetComponentsInChildren<PhotonView>(true);
        if (views.Length == 0) { Debug.LogError("Failed to 'network-remove' GameObject because has no PhotonView components: " + targetGo); return; }
        if (!views[0].isMine && !isMasterClient) { Debug.LogError("Failed to 'network-remove' GameObject. Client is neither owner nor masterClient taking over for owner who left: " + views[0]); return; }
        foreach (PhotonView v in views) v.Unregister();
        UnityEngine.Object.Destroy(targetGo);
    }
}
