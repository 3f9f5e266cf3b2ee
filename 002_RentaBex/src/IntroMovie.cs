/*
 * Plays the intro movie at startup, then loads the main menu. Start picks the Dreadmire video when
 * that expansion is unlocked and the Onslaught one otherwise. The static playing flag stays true
 * from PlayVideo until Finish, which runs after the full-screen movie call and a two-second wait.
 */
using UnityEngine;
using TMPro;
using System.Collections;

public class IntroMovie : MonoBehaviour
{
    public static bool playing = false;

    [System.Obsolete()]
    public const string PATH = "XenoshyftDreadmire.mp4";
    public const string BASE_URL = "http://intro-media.example/test/";
    public const string ONSLAUGHT_VIDEO = "XenoAppIntroRecoded.mp4";
    public const string DREADMIRE_VIDEO = "XenoshyftDreadmire.mp4";
    
    public TextMeshProUGUI labelDownload;

    // Mobile only
    FullScreenMovieControlMode controlMode = FullScreenMovieControlMode.CancelOnInput;

    void Awake()
    {
        Debug.Log("[IntroMovie] Awake");
        
        if (labelDownload)
        {
            labelDownload.gameObject.SetActive(false);
        }
    }
    static string basePath
    {
        get
        {
            return Application.streamingAssetsPath + "/";
        }
    }

    IEnumerator Start()
	{
        string path = null;
        bool dreadmire = false;

        Expansion dr = ExpansionManager.GetByID(ExpansionID.DREADMIRE);
        // When GetByID finds no expansion the Onslaught video is used.
        if (dr) dreadmire = dr.Unlocked;

        if (dreadmire)
            path = DREADMIRE_VIDEO;
        else
            path = ONSLAUGHT_VIDEO;
        
        PlayVideo(path);

        yield break;
	}

    /// <summary>
    /// Shows a whole-number percentage, e.g. 0.42 becomes about "Downloading: 42%".
    /// </summary>
    void UpdateProgress(float p)
    {
        if (labelDownload)
        {
            labelDownload.text = string.Format("Downloading: {0:P0}", p);
        }
    }

    void PlayVideo(string path)
    {
        Debug.Log("[IntroMovie] playing " + path);
        playing = true;

        StartCoroutine(StartMobileVideo(path));
    }

    IEnumerator StartMobileVideo(string path)
    {
        // A failed start is logged, but the wait and Finish still run, so the main menu loads
        // either way.
        if (!Handheld.PlayFullScreenMovie(path, Color.black, controlMode, FullScreenMovieScalingMode.AspectFit))
        {
            Debug.LogException(new System.Exception("[IntroMovie] Couldn't play intro movie: " + path));
        }
            
        // Dirty, we can't really know when the video finished...
        yield return new WaitForSeconds(2.0f);
        Finish();
    }

    void Finish()
	{
        // Cleared before the main menu loads.
        playing = false;
        AppController.LoadMainMenu();
	}
}
