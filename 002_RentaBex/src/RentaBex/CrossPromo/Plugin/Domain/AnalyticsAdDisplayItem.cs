/*
 * Records an ad display event. Every property except AdType reads and writes its value straight
 * into the inherited Headers dictionary, and setting AdType also stores the enum name in Headers.
 */
using System;
using System.Collections.Generic;

namespace RentaBex.CrossPromo.Plugin.Domain
{
    public class AnalyticsAdDisplayItem : AnalyticsItem
    {
	    public AnalyticsAdDisplayItem(Dictionary<string, object> headers) : base(headers)
	    {
		    MetricName = "ad_display";
	    }

	    public enum AdTypes
	    {
		    Banner,
		    Interstitial,
		    Video
	    }

	    private AnalyticsAdDisplayItem.AdTypes _adType;

	    public AnalyticsAdDisplayItem.AdTypes AdType
	    {
		    get { return _adType; }
		    set
		    {
			    _adType = value;
			    // Stores the lowercased enum name, so AdTypes.Video is sent as "video".
			    Headers["ad_type"] = GetTypeName(); 
		    }
	    }

	    public bool IsSkippable
	    {
		    // The indexer throws KeyNotFoundException until the setter has run, and unboxing fails
		    // unless the stored value is a bool.
		    get { return (bool)Headers["is_skippable"]; }
		    set { Headers["is_skippable"] = value; }
	    }

	    public bool IsSkipped
	    {
		    get { return (bool)Headers["is_skipped"]; }
		    set { Headers["is_skipped"] = value; }
	    }

	    public float Time
	    {
		    get { return (float)Headers["time_sec"]; }
		    set { Headers["time_sec"] = value; }
	    }

	    private string GetTypeName()
	    {
		    return Enum.GetName(typeof(AdTypes), AdType).ToLower();
	    }

	    public override Dictionary<string, object> ToDictionary()
	    {
		    return new Dictionary<string, object>(Headers);
	    }
    }

}
