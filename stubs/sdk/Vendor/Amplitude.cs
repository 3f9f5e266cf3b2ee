// Stand-in of the Amplitude analytics SDK (see README.md): nothing is sent; each event is logged with
// Debug.Log ("Amplitude: <event> <user> <properties as JSON>") unless the player opted out.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Host;

public class Amplitude
{
    static Amplitude instance;

    static Amplitude()
    {
        Runtime.ResetHooks += () => instance = null;
    }

    public static Amplitude Instance
    {
        get { return instance ?? (instance = new Amplitude()); }
    }

    public bool logging;
    string apiKey;
    string userId;
    bool optOut;

    public void init(string apiKey)
    {
        this.apiKey = apiKey;
    }

    public void setUserId(string userId)
    {
        this.userId = userId;
    }

    public void setOptOut(bool optOut)
    {
        this.optOut = optOut;
    }

    public void logEvent(string eventName, Dictionary<string, object> properties)
    {
        if (optOut || !logging)
            return;
        Debug.Log("Amplitude: " + eventName + " user=" + (userId ?? "none") + " " + MiniJSON.Json.Serialize(properties));
    }
}
