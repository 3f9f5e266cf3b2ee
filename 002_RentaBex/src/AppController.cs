/*
 * Persistent singleton that boots the app. Awake requests storage permission if it is missing. The
 * Start coroutine waits for the Android expansion file, sets frame rate and quality, loads the
 * Managers scene and, a frame later, IntroMovie. It also loads game levels additively behind a
 * loading menu, switches to and unloads the main menu scene, re-raises server disconnects as
 * Disconnected, and runs queued actions after a set number of fixed steps. The static helpers go
 * through instance, so they need Awake to have run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.zenmerix.async;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AppController : MonoBehaviour
{
    private static AppController _instance;
    public static AppController instance { get { return _instance; } }

    public event Action<ServerType> Disconnected;

    public Canvas canvas;
    private const string STORAGE_PERMISSION = "android.permission.WRITE_EXTERNAL_STORAGE";

    /// <summary>
    /// An action waiting in FixedUpdate. frames counts fixed steps left, not rendered frames.
    /// </summary>
    private class DelayedAction
    {
        public Action action;
        public int frames;
        public DelayedAction(Action action, int frames)
        {
            this.action = action;
            this.frames = frames;
        }
    }

    private List<DelayedAction> delayedActions = new List<DelayedAction>();

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        _instance = this;

        if (AndroidPermissionsManager.IsPermissionGranted(STORAGE_PERMISSION))
            return;

        AndroidPermissionsManager.RequestPermission(
            new string[] { STORAGE_PERMISSION },
            new AndroidPermissionCallback(
                (grantedPermission) => {},
                (deniedPermission) => {
                    Debug.LogError("Permission denied");
                }
            )
        );
    }

    IEnumerator CheckOBB()
    {
        if (GooglePlayDownloader.RunningOnAndroid())
        {
            string exPath = GooglePlayDownloader.GetExpansionFilePath();
            string path = GooglePlayDownloader.GetMainOBBPath(exPath);
            if (string.IsNullOrEmpty(path))
            {
                Debug.Log("OBB: Downloading");
                GooglePlayDownloader.FetchOBB();
                yield return null;

                // Polls the path twice a second, with no time limit, until the download has placed
                // the file.
                while (string.IsNullOrEmpty(path))
                {
                    yield return new WaitForSeconds(0.5f);
                    path = GooglePlayDownloader.GetMainOBBPath(exPath);
                }

                Debug.Log("OBB: Download finished");
            }
        }
    }

    IEnumerator Start()
    {
        yield return StartCoroutine(CheckOBB());

        QualityAdjustment();

        InitManagers();
        yield return null;

        SceneManager.LoadScene("IntroMovie");
    }

    void InitManagers()
    {
        SceneManager.LoadScene("Managers");

        // The event is reached through the type, so no manager instance is needed to subscribe.
        NordadexManager.DisconnectedFromSS += OnDisconnectedFromSS;
    }

    void OnDisconnectedFromSS()
    {
        FireDisconnectedEvent(ServerType.Nordadex);
    }

    void OnDisconnectedFromPhoton()
    {
        FireDisconnectedEvent(ServerType.Photon);
    }

    void FireDisconnectedEvent(ServerType connection)
    {
        if (Disconnected != null)
        {
            Disconnected(connection);
        }
    }

    static void QualityAdjustment()
    {
        // The nullable option converts to false when unset, so the first run uses 60 fps unless
        // the hardware check below chooses low quality.
        Application.targetFrameRate = Options.lowQuality ? 30 : 60;

        if (Options.lowQuality.HasValue)
            return;

        int sram = SystemInfo.systemMemorySize;
        int vram = SystemInfo.graphicsMemorySize;

        Debug.Log("sram: " + sram);
        Debug.Log("vram: " + vram);

        // Sizes are in megabytes. A device with 900 MB of RAM or 128 MB of graphics memory gets
        // low quality, which is saved so later runs skip this check.
        if (sram < 1000 || vram < 256)
        {
            SetLowQuality(true);
            Application.targetFrameRate = 30;
        }
    }

    public static void SetLowQuality(bool lowQuality, bool applyExpensiveChanges = true)
    {
        // Levels 2 and 3 index the project's quality settings list.
        if (lowQuality)
            QualitySettings.SetQualityLevel(2, applyExpensiveChanges);
        else
            QualitySettings.SetQualityLevel(3, applyExpensiveChanges);

        Options.lowQuality.Value = lowQuality;
        Options.Save();
    }

    /// <summary>
    /// The caller must run this as a coroutine. It hides the open menu, then waits on LoadGameLevel
    /// through instance.
    /// </summary>
    public static IEnumerator StartGame(string levelName = "Game")
    {
        MenuController.HideActiveMenu();

        yield return instance.StartCoroutine(instance.LoadGameLevel(levelName));
    }

    IEnumerator LoadGameLevel(string levelName)
    {
        // Shows the Loading menu and holds it for one second before the additive load begins. The
        // caller resumes only once the scene is done.
        yield return StartCoroutine(MenuController.instance.DoShowMenu("Loading"));

        yield return new WaitForSeconds(1);

        var op = SceneManager.LoadSceneAsync(levelName, LoadSceneMode.Additive);
        while (!op.isDone)
        {
            yield return null;
        }

        Debug.Log("GameLevel loaded");

        yield return null;
    }

    public static void LoadMainMenu()
    {
        SceneManager.LoadScene("Xeno");

        // With frames set to 1, the privacy check runs on the second fixed step after queuing.
        QueueDelayedAction(() =>
        {
            TorsaNix.Foundation.CoreApplication.Instance.AnalyticsManager.CheckPrivacy(false);
        }, 1);
    }

    public static void UnloadMainMenu()
    {
        if (instance)
        {
            instance.UnloadScene("Xeno");
        }
    }

    public void UnloadScene(string name)
    {
        StartCoroutine(WaitOperation(SceneManager.UnloadSceneAsync(name)));
    }

    IEnumerator WaitOperation(AsyncOperation unload)
    {
         yield return unload;
    }

    public static void QueueDelayedAction(Action action, int frames = 0)
    {
        // Needs instance to be set. A null action is ignored.
        if (action != null)
        {
            DelayedAction a = new DelayedAction(action, frames);
            instance.delayedActions.Add(a);
        }
    }

    void FixedUpdate()
    {
        for (int i = 0; i < delayedActions.Count; i++)
        {
            var action = delayedActions[i];
            // The value is tested before it is decremented: frames 0 runs on the first step and
            // frames 1 on the second. RemoveAt with i-- keeps the next entry from being skipped.
            if (action.frames-- < 1)
            {
                action.action();
                delayedActions.RemoveAt(i--);
            }
        }
    }
}
