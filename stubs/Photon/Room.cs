// Stand-in of Photon PUN (see README.md): rooms, players and their properties, as the classic API names them.
using System.Collections.Generic;
using UnityEngine.Host;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ExitGames.Client.Photon
{
    /// <summary>Photon's Hashtable: a missing key reads as null.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { object v; return TryGetValue(key, out v) ? v : null; }
            set { base[key] = value; }
        }
    }
}

/// <summary>A room as listed in the lobby: a copy made when the list is read, with the lobby-listed properties only.</summary>
public class RoomInfo
{
    protected string nameField;
    protected bool openField = true, visibleField = true;
    protected int maxPlayersField, playerCountField;
    protected Hashtable customPropertiesField = new Hashtable();

    internal RoomInfo(string name) { nameField = name; }

    internal RoomInfo(Room room) : this(room.name)
    {
        openField = room.open;
        visibleField = room.visible;
        maxPlayersField = room.maxPlayers;
        playerCountField = room.playerCount;
        foreach (string key in room.propertiesListedInLobby)
            if (room.customProperties.ContainsKey(key)) customPropertiesField[key] = room.customProperties[key];
    }

    public string name { get { return nameField; } }
    public virtual int playerCount { get { return playerCountField; } }
    public int maxPlayers { get { return maxPlayersField; } }
    public bool open { get { return openField; } }
    public Hashtable customProperties { get { return customPropertiesField; } }
}

/// <summary>The room this client is in (or one a test put in the cloud): its state is the cloud's own.</summary>
public class Room : RoomInfo
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal string[] propertiesListedInLobby = new string[0];
    internal int masterClientId, lastActorNr;

    internal Room(string name, RoomOptions options) : base(name)
    {
        if (options == null) return;
        openField = options.isOpen;
        visibleField = options.isVisible;
        maxPlayersField = options.maxPlayers;
        propertiesListedInLobby = options.customRoomPropertiesForLobby ?? new string[0];
    }

    public new bool open { get { return openField; } set { openField = value; } }
    public bool visible { get { return visibleField; } set { visibleField = value; } }
    public new int maxPlayers { get { return maxPlayersField; } set { maxPlayersField = value; } }
    public override int playerCount { get { return players.Count; } }

    /// <summary>Merges the string keys (a null value removes the key) at once, then tells the scripts.</summary>
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        if (propertiesToSet == null) return;
        Merge(propertiesToSet);
        Runtime.SendToAll("OnPhotonCustomRoomPropertiesChanged", propertiesToSet);
    }

    internal void Merge(Hashtable properties)
    {
        foreach (KeyValuePair<object, object> p in properties)
        {
            if (!(p.Key is string)) continue;
            if (p.Value == null) customPropertiesField.Remove(p.Key); else customPropertiesField[p.Key] = p.Value;
        }
    }

    internal PhotonPlayer Add(PhotonPlayer player)
    {
        player.actorID = ++lastActorNr;
        player.room = this;
        players.Add(player);
        if (players.Count == 1) masterClientId = player.actorID;
        return player;
    }

    /// <summary>Takes the player out; gives the new master client if the master left and others stay, else null.</summary>
    internal PhotonPlayer Remove(PhotonPlayer player)
    {
        players.Remove(player);
        player.room = null;
        if (player.actorID != masterClientId || players.Count == 0) return null;
        PhotonPlayer master = players[0];
        foreach (PhotonPlayer p in players) if (p.actorID < master.actorID) master = p;
        masterClientId = master.actorID;
        return master;
    }
}

/// <summary>A player: one instance per actor, so references compare as identities.</summary>
public class PhotonPlayer
{
    internal readonly bool isLocal;
    internal int actorID = -1;
    internal string userId;
    internal Room room;
    string nameField = "";

    internal PhotonPlayer(bool isLocal, string name, string userId)
    {
        this.isLocal = isLocal;
        nameField = name ?? "";
        this.userId = userId;
    }

    public int ID { get { return actorID; } }

    public string name
    {
        get { return nameField; }
        set
        {
            if (!isLocal) { UnityEngine.Debug.LogError("Error: Cannot change the name of a remote player!"); return; }
            if (!string.IsNullOrEmpty(value)) nameField = value;
        }
    }

    public bool isMasterClient
    {
        get { return isLocal && PhotonNetwork.offlineMode || room != null && room.masterClientId == actorID; }
    }

    public override string ToString() { return string.Format("#{0:00} '{1}'{2}", ID, name, isMasterClient ? "(master)" : ""); }
}

public class RoomOptions
{
    public bool isVisible { get; set; } = true;
    public bool isOpen { get; set; } = true;
    public byte maxPlayers { get; set; }
    public string[] customRoomPropertiesForLobby { get; set; } = new string[0];
}

public class TypedLobby
{
    public override string ToString() { return "lobby ''[Default]"; }
}

public class AuthenticationValues
{
    public string UserId { get; set; }
    public AuthenticationValues(string userId) { UserId = userId; }
}

public class FriendInfo
{
    internal FriendInfo() { }
    public string Name { get; internal set; }
    public bool IsOnline { get; internal set; }
    public string Room { get; internal set; }
    public bool IsInRoom { get { return IsOnline && !string.IsNullOrEmpty(Room); } }
}
