/*
 * Keeps one set of achievement objects and links them to Google Play Games through Unity's Social
 * API. Awake discards itself in tutorial mode or when an instance already exists. Otherwise it
 * clones each achievement prefab under itself, activates the platform and signs in silently.
 * FixedUpdate retries setup, then loads platform progress once when signed in. Achievements call
 * the static helpers: Award and TrackProgress send progressPercent scaled to 0 to 100, and stats
 * are kept in PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;

public class AchievementManager : MonoBehaviour
{
    private static AchievementManager instance = null;
    private static bool initialized = false;

    public List<Achievement> achievements = new List<Achievement>();
    private bool statsLoaded = false;
    private bool waitingStats = false;

    void Awake()
    {
        if (Game.gameStartMode == GameStartMode.TUTORIAL)
        {
            Destroy(gameObject);
            return;
        }

        if (instance)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        // Each prefab reference is replaced by its scene copy, so the list that the tester and the
        // static helpers read holds the live listeners.
        for (int i = 0; i < achievements.Count; i++)
        {
            var a = Instantiate(achievements[i]);
            a.transform.parent = transform;
            a.transform.position = Vector3.zero;
            achievements[i] = a;
        }

        Initialize();
    }

    private void Initialize()
    {
        InitializeMobile();
    }

    private void LoadStats()
    {
        LoadAchievementsProgress();
    }

    void FixedUpdate()
    {
        if (!initialized)
        {
            Initialize();
            return;
        }

        // LoadAchievementsProgress returns early until the user is signed in, so this retries on
        // every fixed step. statsLoaded is set once the requests are sent, not when their
        // callbacks finish.
        if (!statsLoaded && !waitingStats)
        {
            LoadStats();
        }
    }

    public static void Award(Achievement a)
    {
        Debug.Log("Awarding achievement: " + a, a);
        // When called from Progress, progressCount has reached toComplete, so the platform
        // receives at least 100.
        ReportMobileProgress(a);

        TorsaNix.Foundation.CoreApplication.Instance.AnalyticsManager.AchievementUnlock(a.id);
    }

    public static void ReportProgress(Achievement a)
    {
    }

    public static void ResetAchievements()
    {
        ResetMobile();
    }

    public static void SetStat(string statName, int value)
    {
        PlayerPrefs.SetInt(statName, value);
    }

    public static void IncrementStat(string statName)
    {
        // Missing keys read as 0, so the first call stores 1.
        SetStat(statName, PlayerPrefs.GetInt(statName, 0) + 1);
    }

    public static void TrackProgress(Achievement a)
    {
        // Only achievements with a tracking stat report each step to the platform. The others send
        // nothing here.
        if (!string.IsNullOrEmpty(a.trackingStat))
        {
            ReportMobileProgress(a);
        }
    }

    private static bool authenticated
    {
        get { return Social.localUser != null && Social.localUser.authenticated; }
    }

    private static string GetAchievementID(Achievement a)
    {
        return a.GPGSAchievementID;
    }

    private static void Authenticate(bool silent = true)
    {
        if (authenticated)
            return;

        Debug.Log("[Social] Authenticating");

        GooglePlayGames.PlayGamesPlatform.Instance.Authenticate(OnAuthenticate, silent);
    }

    private static void OnAuthenticate(bool result)
    {
        Debug.Log("[Social] OnAuthenticate: " + result);

        // A failed sign-in only warns the player. While signed out, ReportMobileProgress drops
        // every report.
        if (!result)
        {
            var serviceName = "Google Play Games";
            StatusPanel.ShowMessage("Could not connect to " + serviceName + ". Achievements will not be tracked.", StatusMessageType.WARNING);
        }
        else
        {
            if (Social.localUser != null)
            {
                TorsaNix.Foundation.CoreApplication.Instance.AnalyticsManager.SetFirstPartyUser(Social.localUser.id);
            }
        }
    }

    void LoadAchievementsProgress()
    {
        if (!initialized || !authenticated) return;

        Social.LoadAchievements(iachievements =>
        {
            foreach (IAchievement ia in iachievements)
            {
                var a = instance.achievements.Find(_a => GetAchievementID(_a) == ia.id);
                if (!a) continue;

                // The platform gives 0 to 100; local progress is 0 to 1. One the platform holds
                // complete is completed here too, so it is not awarded again.
                a.progressPercent = ia.percentCompleted / 100.0;
                if (ia.percentCompleted >= 100)
                    a.Completed = true;
                Debug.LogFormat("{0} is {1:P1}", a.id, a.progressPercent);
            }
        });

        Social.LoadAchievementDescriptions(descriptions =>
        {
            foreach (IAchievementDescription description in descriptions)
            {
                var a = instance.achievements.Find(_a => GetAchievementID(_a) == description.id);
                if (!a) continue;

                a.name = description.title;
                // The text is chosen from the Completed flag as it stands when this callback runs.
                a.description = a.Completed ? description.achievedDescription : description.unachievedDescription;
            }
        });

        statsLoaded = true;
    }

    static void ResetMobile()
    {
        foreach (var a in instance.achievements)
        {
            // progressCount is cleared first because the Completed setter only changes it when
            // setting true. Clearing Completed on a finished achievement makes it listen again,
            // and then 0 is sent to the platform.
            a.progressCount = 0;
            a.Completed = false;

            ReportMobileProgress(a);
        }
    }

    static void ReportMobileProgress(Achievement a)
    {
        // Reports made while signed out are dropped, not queued.
        if (!authenticated)
        {
            Debug.LogWarning("User isnt logged, cant report progress");
            return;
        }

        Social.ReportProgress(GetAchievementID(a), a.progressPercent * 100, success =>
        {
            if (!success)
            {
                Debug.LogWarning("Failed to report progress from " + a, a);
            }
        });
    }

    public static void ShowAchievements()
    {
        Debug.Log("[Social] ShowAchievements: " + authenticated + ", " + Social.localUser.authenticated);

        if (authenticated)
        {
            Social.ShowAchievementsUI();
        }
        else
        {
            // When signed out, this starts interactive sign-in instead, and the UI appears only on
            // a later call.
            Authenticate(false);
        }
    }

    public static void InitializeMobile()
    {
        // Setup is redone unless it has already run and the user is signed in. Awake and
        // FixedUpdate both reach this through Initialize.
        if (initialized && Social.localUser.authenticated)
            return;

        GooglePlayGames.PlayGamesPlatform.Activate();

        initialized = true;

        Authenticate();
    }
}
