/*
 * Records a friend management event. The constructor writes the action and the friend count into
 * Headers through write-only setters.
 */
using System;
using System.Collections.Generic;

namespace RentaBex.CrossPromo.Plugin.Domain
{
    public class AnalyticsFriendItem : AnalyticsItem
    {
	    public AnalyticsFriendItem(Dictionary<string, object> headers, string action, int friendCount) : base(headers)
	    {
		    MetricName = "FRIEND_MANAGEMENT";
		    Action = action;
		    FriendCount = friendCount;
	    }

	    public string Action
	    {
		    set { Headers["action"] = value; }
	    }

	    public int FriendCount 
	    {
		    set { Headers["friend_count"] = value; }
	    }
    }
}
