/*
 * Carries match descriptors as plain auto-properties next to the header copy the base constructor
 * makes. Setting these properties leaves Headers unchanged, so ToString and ToDictionary do not
 * include them.
 */
using System.Collections.Generic;

namespace RentaBex.CrossPromo.Plugin.Domain
{
    public class AnalyticsGameItem : AnalyticsItem
    {
	    public AnalyticsGameItem(Dictionary<string, object> headers, Game game) : base(headers)
	    {

	    }

	    public string match_session_id { get; set; }

	    public string map_id { get; set; }

	    public string player_count_human { get; set; }

	    public bool is_online { get; set; }

	    public string core_game { get; set; }

	    public string enemy_deck { get; set; }

	    public string difficulty { get; set; }

	    public int current_player_position { get; set; }

	    public string expansion { get; set; }
    }
}
