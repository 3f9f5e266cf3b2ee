/*
 * Gates startup on the expansion file. On Android, if the main OBB path is empty, it starts the
 * Google Play download and polls every half second until the path appears, then loads the
 * "OBBDownloader" scene. If the file is already there, or the platform is not Android, it
 * initializes mobile achievements and loads the "Xeno" scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class OBBDownloader : MonoBehaviour
{
	#region Unity Events
	void Awake()
	{
		if( GooglePlayDownloader.RunningOnAndroid() )
		{
			string expPath = GooglePlayDownloader.GetExpansionFilePath();
			string mainPath = GooglePlayDownloader.GetMainOBBPath( expPath );

			if( string.IsNullOrEmpty( mainPath ) )
			{
				StartCoroutine( WaitForDownload() );
				return;
			}
		}
		// not on Android, or the OBB is already present
		AchievementManager.InitializeMobile();
		SceneManager.LoadScene( "Xeno" );
	}
	#endregion

	#region Coroutines
	IEnumerator WaitForDownload()
	{
		Debug.Log( "Downloading OBB" );
		GooglePlayDownloader.FetchOBB();
		yield return null;
		string expPath = GooglePlayDownloader.GetExpansionFilePath();
		string mainPath = GooglePlayDownloader.GetMainOBBPath( expPath );

		while( string.IsNullOrEmpty( mainPath ) )
		{
			yield return new WaitForSeconds( 0.5f );
			mainPath = GooglePlayDownloader.GetMainOBBPath( expPath );
		}
		Debug.Log( "Reloading scene" );

		SceneManager.LoadScene( "OBBDownloader" );
	}
	#endregion
}
