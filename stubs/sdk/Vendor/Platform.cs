// Stand-in of the platform plugins (see README.md), answering as on a desktop: the Play expansion-file
// downloader (not on Android: no expansion file is needed), the Android permissions plugin (granted), and
// Google Play Games (no signed-in user).
using System;
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
    public static bool RunningOnAndroid()
    {
        return Application.platform == RuntimePlatform.Android;
    }

    /// <summary>The folder of the expansion files: there is none off Android.</summary>
    public static string GetExpansionFilePath()
    {
        return null;
    }

    /// <summary>The main expansion file in that folder, or null while it is absent.</summary>
    public static string GetMainOBBPath(string expansionFilePath)
    {
        if (string.IsNullOrEmpty(expansionFilePath) || !Directory.Exists(expansionFilePath))
            return null;
        string[] found = Directory.GetFiles(expansionFilePath, "main.*.obb");
        return found.Length > 0 ? found[0] : null;
    }

    public static void FetchOBB()
    {
        Debug.LogWarning("GooglePlayDownloader: no expansion file to download off Android");
    }
}

public class AndroidPermissionCallback
{
    internal readonly Action<string> onGranted, onDenied;

    public AndroidPermissionCallback(Action<string> onGranted, Action<string> onDenied)
    {
        this.onGranted = onGranted;
        this.onDenied = onDenied;
    }
}

public static class AndroidPermissionsManager
{
    public static bool IsPermissionGranted(string permission)
    {
        return true;
    }

    public static void RequestPermission(string[] permissions, AndroidPermissionCallback callback)
    {
        foreach (string permission in permissions)
            callback.onGranted(permission);
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        /// <summary>Social stays the engine's, which has no signed-in user.</summary>
        public static void Activate()
        {
        }

        public void Authenticate(Action<bool> callback, bool silent)
        {
            callback(false);
        }
    }
}
