// Stand-in of Photon PUN (see README.md): the in-process cloud that online mode talks to, holding this process's
// rooms and online players. Photon's servers are not rebuilt: no other client runs here, so the public calls
// below, for tests, stand for the other clients.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Host;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static class PhotonCloud
{
    internal static readonly List<Room> rooms = new List<Room>();
    internal static readonly List<PhotonPlayer> online = new List<PhotonPlayer>();

    internal static void Clear() { rooms.Clear(); online.Clear(); }

    internal static Room Find(string name) { return rooms.FirstOrDefault(r => r.name == name); }

    /// <summary>For tests: another client creates a room and is its master client; the lobby lists it if visible,
    /// with the properties named in options.customRoomPropertiesForLobby.</summary>
    public static Room AddRoom(string name, string creatorName, RoomOptions options, Hashtable properties)
    {
        var room = new Room(name, options);
        if (properties != null) room.Merge(properties);
        rooms.Add(room);
        AddPlayer(room, creatorName, null);
        return room;
    }

    /// <summary>For tests: another client comes online (with this user id, for FindFriends) and joins the room if one
    /// is given; joining this client's room sends OnPhotonPlayerConnected to the scripts.</summary>
    public static PhotonPlayer AddPlayer(Room room, string name, string userId)
    {
        var player = new PhotonPlayer(false, name, userId);
        online.Add(player);
        if (room == null) return player;
        room.Add(player);
        if (room == PhotonNetwork.room) Runtime.SendToAll("OnPhotonPlayerConnected", player);
        return player;
    }

    /// <summary>For tests: that client instantiates a networked prefab; this client gets the object, owned by it.</summary>
    public static GameObject Instantiate(PhotonPlayer owner, string prefabName, object[] data)
    {
        return PhotonNetwork.DoInstantiate(prefabName, Vector3.zero, Quaternion.identity, data, owner.ID);
    }

    /// <summary>That client goes offline (kicked by this master client); leaving this client's room sends
    /// OnPhotonPlayerDisconnected, and OnMasterClientSwitched if it was the master client.</summary>
    internal static void RemovePlayer(PhotonPlayer player)
    {
        online.Remove(player);
        Leave(player);
    }

    internal static void Leave(PhotonPlayer player)
    {
        Room room = player.room;
        if (room == null) return;
        PhotonPlayer master = room.Remove(player);
        if (room.playerCount == 0) rooms.Remove(room);
        if (player.isLocal || room != PhotonNetwork.room) return;
        Runtime.SendToAll("OnPhotonPlayerDisconnected", player);
        if (master != null) Runtime.SendToAll("OnMasterClientSwitched", master);
    }

    internal static List<FriendInfo> FindFriends(string[] userIds)
    {
        var found = new List<FriendInfo>();
        foreach (string id in userIds)
        {
            PhotonPlayer p = online.FirstOrDefault(x => x.userId != null && x.userId == id);
            found.Add(new FriendInfo { Name = id, IsOnline = p != null, Room = p != null && p.room != null ? p.room.name : "" });
        }
        return found;
    }
}
