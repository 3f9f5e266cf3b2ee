/*
 * Records a screen display event. Screen fields live in Headers, while Product, Context and
 * ScreenCountContext stay outside it and are merged in only by ToDictionary.
 */
using System.Collections.Generic;
using TorsaNix.RestApi;
using UnityEngine;

namespace RentaBex.CrossPromo.Plugin.Domain
{
    public class AnalyticsScreenDisplayItem : AnalyticsItem
    {
	    public AnalyticsScreenDisplayItem(Dictionary<string, object> headers) : base(headers)
	    {
		    MetricName = "screen_display";
		    // The current screen starts as "not_applicable" until a caller sets it.
		    ScreenCurrent = "not_applicable";
	    }

		public string ScreenPrevious
		{
			get { return Headers["screen_previous"] as string; }
			set { Headers["screen_previous"] = value; }
		}

		public string ScreenCurrent
		{
			get { return Headers["screen_current"] as string; }
			set { Headers["screen_current"] = value; }
		}

		public uint ScreenCount
		{
			// Unboxing needs a stored uint, and the indexer throws if no count has been set yet.
			get { return (uint)Headers["screen_count"]; }
			set { Headers["screen_count"] = value; }
		}

		public string ScreenPreviousNavAction
		{
			get { return Headers["screen_previous_nav_action"] as string; }
			set { Headers["screen_previous_nav_action"] = value; }
		}

		public float TimeScreenPreviousSec
		{
			get { return (float)Headers["time_screen_previous_sec"]; }
			set { Headers["time_screen_previous_sec"] = value; }
		}
		
	    public ShowcaseProduct Product { get; set; }
	    
	    public string Context { get; set; }
	    
	    public uint ScreenCountContext { get; set; }

	    public override Dictionary<string, object> ToDictionary()
	    {
		    // Keys are added to a copy of Headers, so Headers itself never gains them.
		    var outputDict = new Dictionary<string, object>(Headers);

		    if (Product != null)
		    {
				// Add throws if the incoming headers already contain product_name.
				outputDict.Add("product_name", Product.Name);
		    }

		    	if (Context != null)
		    	{
					// screen_count_context is sent only together with a context. When Context is
					// null the count is dropped, even if it is nonzero.
					outputDict.Add("context", Context);
					outputDict.Add("screen_count_context", ScreenCountContext);
		    	}
		    return outputDict;
	    }
    }

}
