using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Photon;
using Dreadmire;

public class NetworkManager : PunBehaviour
{
    public string versionNumber;

    public enum NetStates 
    {
        /// <summary>
        /// Not connected at all
        /// </summary>
        NotConnected,
        /// <summary>
        /// Connecting with server
        /// </summary>
        RestConnecting,
        /// <summary>
        /// Connected via rest calls
        /// </summary>
        RestConnected,
        RestWaitingAuthentication,
        RestAuthenticated,
        PhotonWaitingConnection,
        PhotonConnected,
    };

    static bool offlineMode = false;
    static int userId;
    static NetStates state = NetStates.NotConnected;

    bool connectionFail = false;

    // Instance & persistency
    static NetworkManager instance = null;

    public static event Action LeftRoom;

    #region Unity overloads

    void Awake()
    {
        if (instance)
        {
            Destroy(this.gameObject);
        }
        else
        {
            instance = this;
            // In milliseconds, i.e. 30 seconds.
            PhotonNetwork.networkingPeer.DisconnectTimeout = 30000;

            DontDestroyOnLoad(gameObject);
            // Must follow the instance assignment: the setter calls Disconnect, which reads
            // instance.
            OfflineMode = true;
        }
    }

    public override void OnJoinedLobby()
    {
        State = NetStates.PhotonConnected;
        StatusPanel.ShowMessage("Connection established!", StatusMessageType.NORMAL, 1.0f);
        Debug.Log("<color=yellow>Connected to lobby: " + PhotonNetwork.lobby + "</color>");
    }

    public override void OnConnectionFail(DisconnectCause cause)
    {
        // Marks an unexpected drop so OnDisconnectedFromPhoton ignores requested disconnects.
        connectionFail = true;
        Debug.Log("ConnectionFailed! DisconnectCause: " + cause.ToString());
    }
    public override void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        connectionFail = true;
        Debug.Log("OnFailedToConnect! DisconnectCause: " + cause.ToString());
    }

    public override void OnDisconnectedFromPhoton()
    {
        Debug.Log("OnDisconnectedFromPhoton " + PhotonNetwork.connectionStateDetailed);
        if (!connectionFail)
        {
            return;
        }

        // Reset so a single failure is reported once.
        connectionFail = false;
        if (!offlineMode && !connecting)
        {
            

            StatusPanel.ShowMessage("Connection error. Please check your Internet connection. Retrying in " + waitTime + " seconds", StatusMessageType.ERROR, 1);
            
            // Just stay in here waiting until connection is back and roll with it :D
            if (State == NetStates.PhotonConnected) //With .Connecting we now have correct manipulation for "state", this if makes sure all states are connected and not in conflict
            {
                State = NetStates.PhotonWaitingConnection;
            }
        }
    }

    public override void OnLeftRoom()
    {
        if (LeftRoom != null)
        {
            LeftRoom();
        }
    }



    #endregion

    #region Public Methods

    /// <summary>
    /// Connect to the server and join the default lobby
    /// </summary>
    /// 
    static public void Connect()
    {
        // We need to make sure that Photon is connected before we continue
        if (!connected || OfflineMode)
        {
            // Also taken while offline, even if Photon reports ready.
            State = NetStates.PhotonWaitingConnection;

            PhotonNetwork.player.name = Xenoshyft.Player.LocalPlayerName;

            PhotonNetwork.autoJoinLobby = true;
            // The version string groups clients, so only builds with the same ShortVersion meet. A
            // refused attempt schedules a retry with backoff.
            if (!PhotonNetwork.ConnectUsingSettings(ShortVersion))
            {
                waitCorot = instance.StartCoroutine(instance.WaitToReconnect());
            }
            StatusPanel.ShowMessage("Connecting to Lobby...", StatusMessageType.NORMAL, 0);
        }
        else if (connected && !ready)
        {
            // Connected but not in a lobby: leave any room and rejoin the lobby.
            PhotonNetwork.LeaveRoom();
            PhotonNetwork.JoinLobby();
        }
        else if(ready)
        {
            return;
        }
    }

    /// <summary>
    /// Close all connections. If you try to connect after this, it will perform a normal connection
    /// </summary>
    static public void Disconnect()
    {
        // Cancels a pending retry so it cannot reconnect after this call.
        if (waitCorot != null)
        {
            instance.StopCoroutine(waitCorot);
            waitCorot = null;
        }

        if (connected)
        {
            PhotonNetwork.Disconnect();
        }
    }

    /// <summary>
    /// Enable offline mode. This will disable all internet connection, but Core functionality will remain the same, making the networklayer transparent on the upper layer.
    /// Calling Connect() when OfflineMode is disabled will re-enable the connection
    /// </summary>
    public static bool OfflineMode
    {
        get
        {
            return offlineMode;
        }
        set
        {
            Debug.LogFormat("OFFLINE MODE from {0} to {1}", offlineMode, value);
            offlineMode = value;
            // Disconnect runs before Photon's offline flag is set. When going online the flag is
            // cleared before Connect.
            if (offlineMode)
            {
                NetworkManager.Disconnect();
                PhotonNetwork.offlineMode = true;
            }
            else
            {
                PhotonNetwork.offlineMode = false;
                NetworkManager.Connect();
            }
        }
    }

    /// <summary>
    /// Authenticates the current user and recovers the needed tokens for PUN connections.
    /// </summary>
    /// <param name="id">Webservice user id</param>
    /// <param name="connect">If true, the manager will disconnect in order to reconnect immediately with the new user.</param>
    /// 
    public static void SetAuthValues(int id, bool connect = true)
    {
        // A repeated ID does nothing, including the initial 0, so neither the token nor the
        // connection changes.
        if (id == UserId)
        {
            return;
        }
        userId = id;
        
        PhotonNetwork.AuthValues = new AuthenticationValues(id.ToString());

        if (!connect)
        {
            return;
        }

        // Only disconnects; the next Connect uses the new AuthValues.
        NetworkManager.Disconnect();
    }

    /// <summary>
    /// Removes the authentication, reverts to guest mode
    /// </summary>
    public static void RemoveAuthValues()
    {
        // Already a guest, so there is nothing to reset or disconnect.
        if (PhotonNetwork.AuthValues == null)
        {
            return;
        }
        
        PhotonNetwork.AuthValues = null;
        userId = 0;
        NetworkManager.Disconnect();
    }

    public static int UserId
    {
        get
        {
            return userId;
        }
    }
    #endregion

    #region Private Methods

    //Private coRoutine made to reconnect whne connection falls and we want to reconnect again
    private float waitTime = 2.0f;
    static Coroutine waitCorot = null;
    IEnumerator WaitToReconnect()
    {
        // Waits 2, 4, 8, 16, then 16 seconds on later retries; the value doubles after each wait
        // and is clamped to 2..16.
        yield return new WaitForSeconds(waitTime);
        waitTime *= 2f;
        waitTime = Mathf.Clamp(waitTime, 2, 16);
        NetworkManager.Connect();
    }

    public static bool connected
    {
        get
        {
            return PhotonNetwork.connectedAndReady;
        }
    }

    //Info on when we have connected to a Lobby
    public static bool ready
    {
        get
        {
            return PhotonNetwork.connectedAndReady && PhotonNetwork.insideLobby;
        }
    }

    public static bool connecting
    {
        get
        {
            return PhotonNetwork.connectionState == ConnectionState.Connecting;
        }
    }

    public static string Version
    {
        get
        {
            return instance.versionNumber;
        }
    }

    public static string ShortVersion
    {
        get
        {
            string v = Version;
            // Keeps the first two components: "1.2.3" gives "1.2"; "1.2" and "1" come back
            // unchanged.
            int i = v.IndexOf('.');
            if (i < 0)
                return v;
            // i + 1 because we know that there's a '.' at i
            int j = v.IndexOf('.', i + 1);
            if (j < 0)
                return v;
            return v.Substring(0, j);
        }
    }
    public static NetStates State
    {
        get
        {
            return state;
        }
        set
        {
            // The switch has no cases, so every value is stored as is.
            if (value != state)
            {
                switch (value)
                {
                }
            }
            state = value;
        }
    }

    #endregion

    #region Rooms
    /// <summary>
    /// Creates a game room.
    /// </summary>
    /// <param name="roomName"></param>
    /// <param name="visible"></param>
    /// <returns></returns>
    public static bool CreateRoom(string roomName, bool visible, bool onlineRoom = true)
    {
        // An offline room holds only the local player.
        RoomOptions options = new RoomOptions
        {
            isVisible = visible,
            maxPlayers = (byte) (onlineRoom ? 4 : 1)
        };

        if(onlineRoom)
        {
            options.isOpen = true;
        }
        // Only these property keys appear in the lobby's room list.
        options.customRoomPropertiesForLobby = new[] { "expansions", "difficulty"};

        if (PhotonNetwork.CreateRoom(roomName, options, null))
            return true;
        else if (onlineRoom)
            return false;
        else
        {
            // An offline room that failed online is retried after forcing offline mode.
            OfflineMode = true;
            return PhotonNetwork.CreateRoom(roomName, options, null);
        }
    }

    public static string TryToJoin(string roomName, ExpansionID coreId)
    {
        Expansion e = ExpansionManager.GetByID(coreId);

        // GetByID must find coreId; a null result is not handled here.
        if (e.Unlocked)
        {
            PhotonNetwork.JoinRoom(roomName);
            // Null means the join was requested; any string is the reason shown to the player.
            return null;
        }
        else
        {
            return "The selected game uses '" + e.name + "' as the core game.";
        }
    }

    #endregion
}
