/*
 * Holds one incoming game invitation: who sent it, the room, the expansion list and the local time
 * it was created.
 */
using System;
using UnityEngine;
using RentaBex.CorePlugin.Web;
using System.Runtime.CompilerServices;

public class GameInvitation
{
    public readonly string senderName;
    public readonly int senderId;
    public string roomName;
    public string expansions;
    public readonly DateTime date;

    public GameInvitation(string senderName, int senderId, string roomName, string expansions)
    {
        this.senderName = senderName;
        this.senderId = senderId;
        this.roomName = roomName;
        this.expansions = expansions;
        this.date = System.DateTime.Now;
    }

	/// <summary>
	/// Parses the leading entry of the comma-separated expansions text, for example "3,5" gives 3,
	/// while "7" with no comma is parsed whole.
	/// </summary>
	public ExpansionID CoreID
	{
		get {
			int commaIndex = expansions.IndexOf(',');
			string first = commaIndex > 0 ? expansions.Substring(0, commaIndex) : expansions;
			return (ExpansionID) int.Parse(first);
		}
	}
}
