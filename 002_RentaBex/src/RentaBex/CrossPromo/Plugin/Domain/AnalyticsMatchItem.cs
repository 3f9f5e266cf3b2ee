/*
 * Builds match start and stop events. Callers go through the static MatchStart and MatchStop
 * factories, because the constructor is private. The constructor reads a Game and fills Headers
 * with the map, the player count, the mode, the launch method, the player positions, the divisions
 * and the expansions. MatchStop then adds the turn, the time and the end reason. Every property is
 * write-only, so values can only be read back through Headers.
 */
using System;
using System.Collections.Generic;

namespace RentaBex.CrossPromo.Plugin.Domain
{
    public class AnalyticsMatchItem : AnalyticsItem
    {
	    /// <summary>
	    /// Mode is "online" whenever online is true, whatever the mode argument. Offline, TUTORIAL
	    /// gives "tutorial", NEW_GAME gives "solo" and any other mode gives "load".
	    /// </summary>
	    private AnalyticsMatchItem(
			Dictionary<string, object> headers,
		    string matchSessionId,
		    Game game,
		    bool online,
		    GameStartMode mode, 
		    bool receivedInvitation = false,
		    bool sentInvitation = false) : base(headers)
	    {
			// MatchSessionId
		    MatchSessionId = matchSessionId;
		    
			// MapId
			MapId = game.CoreGameID.ToString();
		    
			// PlayerFaction
		    PlayerFaction = "not_applicable";
		    
			// CoreGame
		    CoreGame = game.CoreGameID.ToString();
		    
			// EnemyDeck
		    EnemyDeck = game.EnemyType.ToString();
		    
			// Difficulty
		    Difficulty = game.Difficulty.ToString();

		    // Counts each entry of game.players that tests true.
		    var humanCount = 0;
			foreach (var player in game.players)
			{
				if (player)
				{
					++humanCount;
				}
			}

			// player count
		    PlayerCountHuman = humanCount;

			// online info
		    IsOnline = online;

			// mode info
		    Mode = online ? "online" : mode == GameStartMode.TUTORIAL ? "tutorial" : mode == GameStartMode.NEW_GAME ? "solo" : "load";

			// Current player position and play order
		    int playerPosition = -1;
		    // Gives the 1-based index of the first player whose IsMe is set, or -1 if there is
		    // none. With players [A, me, B] the result is 2.
		    for (int i = 0; i < game.players.Length; ++i)
		    {
			    var player = game.players[i];
			    if (player && player.IsMe)
			    {
				    playerPosition = i + 1;
				    break;
				}
		    }
		    PlayerPlayorder = playerPosition;
		    // This loop has no break, so the last matching controller wins. With no match, the
		    // play order value carries over. With controllers [me, B, me] the position becomes 3.
		    for (int i = 0; i < game.orderedDivisions.Count; ++i)
		    {
			    var player = game.orderedDivisions[i].controller;
			    if (player && player.IsMe)
			    {
				    playerPosition = i + 1;
				}
			}
		    CurrentPlayerPosition = playerPosition;
		    
			// LaunchMethod
			if (!online)
			{
				// Offline, a tutorial counts as "main". Only LOAD gives "load".
				LaunchMethod = mode == GameStartMode.LOAD ? "load" : "main";
			}
			else
			{
				// A received invitation takes precedence when both flags are set.
				if (receivedInvitation)
				{
					LaunchMethod = "inviteReceived";
				}
				else if (sentInvitation)
				{
					LaunchMethod = "inviteSent";
				}
				else
				{
					LaunchMethod = "matchmaking";
				}
			}
			
			// division info
			if (!online)
			{
				// Offline, every division goes sorted into divisions_p1.
				var divisions = new List<CardID>(game.divisions.Count);
				foreach (var division in game.divisions)
				{
					divisions.Add(division.id);
				}
				divisions.Sort();
				SetDivisions(divisions);
			}
			else
			{
				// Because SetDivision appends, a divisions_pN value already present in the
				// incoming headers is extended rather than replaced.
				foreach (var division in game.divisions)
				{
					// Online, each division writes divisions_p{gameIndex+1}. A later division with
					// the same controller is added after the earlier one.
					SetDivision(division.id, division.controller.gameIndex);
				}
			}

			// expansions
		    var expansions = string.Empty;
			// Joins the ids with commas, for example "4,9". With no expansions the value is an
			// empty string.
			foreach (var expansion in game.Expansions)
			{
				if (expansions.Length == 0)
				{
					expansions += expansion.id;
				}
				else
				{
					expansions += "," + expansion.id;
				}
			}
			Expansions = expansions;
		}

	    public string MatchSessionId
	    {
		    set { Headers["match_session_id"] = value; }
	    }

	    public string MapId
	    {
		    set { Headers["map_id"] = value; }
	    }

	    public int PlayerCountHuman
	    {
		    set { Headers["player_count_human"] = value; }
	    }

	    public string PlayerFaction
	    {
		    set { Headers["player_faction"] = value; }
	    }

	    public int PlayerPlayorder
	    {
		    set { Headers["player_playorder"] = value; }
	    }

	    public string LaunchMethod
	    {
		    set { Headers["launch_method"] = value; }
	    }

	    public bool IsOnline
	    {
		    set { Headers["is_online"] = value; }
	    }
	    
	    public string Mode
        {
            set { Headers["mode"] = value; }
        }

	    public string CoreGame
	    {
		    set { Headers["core_game"] = value; }
	    }

	    public string EnemyDeck
	    {
		    set { Headers["enemy_deck"] = value; }
	    }

	    public string Difficulty
	    {
		    set { Headers["difficulty"] = value; }
	    }

	    public string DivisionsP1
	    {
		    set { Headers["divisions_p1"] = value; }
	    }

	    public string DivisionsP2
	    {
		    set { Headers["divisions_p2"] = value; }
	    }

	    public string DivisionsP3
	    {
		    set { Headers["divisions_p3"] = value; }
	    }

	    public string DivisionsP4
	    {
		    set { Headers["divisions_p4"] = value; }
	    }

	    public void SetDivision(CardID division, int slot)
	    {
		    // The slot is 0-based, so slot 1 writes "divisions_p2". Nothing limits it to the four
		    // DivisionsP properties. A slot already written gets this division after a comma.
		    object prior;
		    Headers["divisions_p"+(slot+1)] = Headers.TryGetValue("divisions_p"+(slot+1), out prior) ? prior + "," + division : division.ToString();
	    }

		/// <summary>
		/// Overwrites the slot rather than appending to it. The ids [3, 7] with slot 0 give
		/// divisions_p1 = "3,7". An empty list stores null.
		/// </summary>
		public void SetDivisions(IList<CardID> divisionIDs, int slot = 0)
		{
			string divisionsStr = null;
			for (int index = 0; index < divisionIDs.Count; ++index)
			{
				if (index > 0)
				{
					divisionsStr += "," + divisionIDs[index];
				}
				else
				{
					divisionsStr = divisionIDs[index].ToString();
				}
			}
			Headers["divisions_p" + (slot + 1)] = divisionsStr;
		}

		public int CurrentPlayerPosition
	    {
		    set { Headers["current_player_position"] = value; }
	    }

	    public string Expansions
	    {
		    set { Headers["expansions"] = value; }
	    }

	    public float TimeActiveSec
	    {
		    set { Headers["time_active_sec"] = value; }
	    }

	    public int GameTurn
	    {
		    set { Headers["game_turn"] = value; }
	    }

	    public string EndReason
	    {
		    set { Headers["end_reason"] = value; }
	    }

	    public int PlayerHotjoinCount
	    {
		    set { Headers["player_hotjoin_count"] = value; }
	    }

	    public int PlayerHotleaveCount
	    {
		    set { Headers["player_hotleave_count"] = value; }
	    }

	    /// <summary>
	    /// The metric name is set after construction, once the shared fields are filled.
	    /// </summary>
	    public static AnalyticsMatchItem MatchStart(Dictionary<string, object> headers, string matchSessionId, Game game,
		    bool online, GameStartMode mode, bool receivedInvitation = false,
		    bool sentInvitation = false)
	    {
		    var item = new AnalyticsMatchItem(headers, matchSessionId, game, online, mode, receivedInvitation,
			    sentInvitation);
			
			item.MetricName = "MATCH_START";

		    return item;
	    }
		
		/// <summary>
		/// Hot-join and hot-leave counts are always sent as 0.
		/// </summary>
		public static AnalyticsMatchItem MatchStop(Dictionary<string, object> headers, string matchSessionId, Game game,
		    bool online, GameStartMode mode, int turn, float time, string endReason, bool receivedInvitation = false,
		    bool sentInvitation = false)
	    {
		    var item = new AnalyticsMatchItem(headers, matchSessionId, game, online, mode, receivedInvitation,
			    sentInvitation);
			
			item.MetricName = "MATCH_STOP";
			item.PlayerHotleaveCount = 0;
			item.PlayerHotjoinCount = 0;
			item.GameTurn = turn;
			item.TimeActiveSec = time;
			item.EndReason = endReason;
			
		    return item;
	    }
    }
}
