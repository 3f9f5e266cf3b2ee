/*
 * Records an app boot event. The two string properties live outside Headers and are merged in only
 * by ToDictionary, so ToString leaves them out.
 */
using System.Collections.Generic;

namespace RentaBex.CrossPromo.Plugin.Domain
{
    public class AnalyticsAppBootItem : AnalyticsItem
    {
	    public AnalyticsAppBootItem(Dictionary<string, object> headers) : base(headers)
	    {
		    MetricName = "APP_BOOT";
	    }

	    public string launch_method { get; set; }

	    public string pause_type { get; set; }

	    public override Dictionary<string, object> ToDictionary()
	    {
		    // The collection initializer uses Add, which throws if the incoming headers already
		    // hold either key.
		    return new Dictionary<string, object>(Headers)
		    {
			    { "launch_method", launch_method },
				{ "pause_type", pause_type }
		    };
	    }
    }
}
