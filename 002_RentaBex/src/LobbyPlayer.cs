/*
 * Lobby list entry filled through two write-only setters: SmallPlayer supplies the id and name,
 * and FriendInfo supplies presence and room.
 */
using System;
using com.zenmerix.async;

[Serializable]
public class LobbyPlayer : IComparable<LobbyPlayer>
{
    public int id;
    public PlayerFriendStatus status;
    public string name;
    public bool online;
    public bool inRoom;
    public string roomName;
    public bool inGame;

    public SmallPlayer smallPlayer
    {
        set
        {
            id = (int)value.w_w_w_id;
            name = value.name;
        }
    }

    public FriendInfo friendInfo
    {
        set
        {
            inRoom = value.IsInRoom;
            online = value.IsOnline;
            roomName = value.Room;
        }
    }

    /// <summary>
    /// Sorts Buddy players first, then Contact, then everyone else, and breaks ties within a status
    /// by name. The name must be non-null for that tie-break.
    /// </summary>
    public int CompareTo(LobbyPlayer other)
    {
        if (status == other.status)
        {
            return name.CompareTo(other.name);
        }

        if (status == PlayerFriendStatus.Buddy)
            return -1;

        if (other.status == PlayerFriendStatus.Buddy)
            return 1;

        if (status == PlayerFriendStatus.Contact)
            return -1;

        return 1;
    }
}
