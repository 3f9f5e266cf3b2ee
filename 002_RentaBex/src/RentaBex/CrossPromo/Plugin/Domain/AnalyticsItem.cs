/*
 * Base type for analytics events. The event is held as a dictionary of named values, the metric
 * name is one more entry in it, and ToString turns it into JSON with MiniJSON.
 */
using System.Collections.Generic;
using System.Security.Principal;
using UnityEngine;

namespace RentaBex.CrossPromo.Plugin.Domain
{
    public class AnalyticsItem
    {
	    public AnalyticsItem(Dictionary<string, object> headers)
	    {
		    // Copies the caller's dictionary, so later writes to Headers do not reach the shared
		    // source headers.
		    Headers = new Dictionary<string, object>(headers);
	    }

	    public AnalyticsItem(Dictionary<string, object> headers, string metricName) : this(headers)
	    {
		    MetricName = metricName;
	    }

		public Dictionary<string, object> Headers { get; protected set; }

	    public string MetricName
	    {
		    get
		    {
			    // The indexer throws if no metric name has been stored yet, and a value that is
			    // not a string comes back as null.
			    return Headers["metric_name"] as string;
		    }
		    protected set
		    {
			    Headers["metric_name"] = value;
		    }
	    }

	    public override string ToString()
	    {
		    return MiniJSON.Json.Serialize(Headers);
	    }

	    public virtual Dictionary<string, object> ToDictionary()
	    {
		    // Returns a new copy, so callers can change the result without touching Headers.
		    return new Dictionary<string, object>(Headers);
	    }
    }
}
