/*
 * Application root that loads the saved game state from the persistent data folder on wake and on
 * resume, and saves state only in solo play. At startup it also sets up a temporary scene, mobile
 * achievements and sound.
 */
using System;
using Unity.IO.Compression;
using UnityEngine;
using UnityEngine.SceneManagement;

public class XenoShyftApp : MonoBehaviour
{
	public MenuController menuController;
	public static XenoShyftApp instance;
	const string saveFile = "/dreadmire.sav";

	public string SaveFilePath
	{
		get
		{
			return Application.persistentDataPath + saveFile;
		}
	}

	internal Game.GameState state;

	public void LoadSaveFile()
	{
		try
		{
			// A failed read is logged and leaves state unchanged, while a file holding a different
			// type gives null.
			state = EasySerializer.DeserializeObjectFromFile(SaveFilePath) as Game.GameState;
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
	}

	public void SaveGame(Game.GameState state)
	{
		if (!Game.soloPlay)
			return;

		Debug.Log("SAVING game state");
		EasySerializer.SerializeObjectToFile(state, SaveFilePath);
	}

	[ContextMenu("Delete save file")]
	public void DeleteSaveFile()
	{
		if (System.IO.File.Exists(SaveFilePath))
			System.IO.File.Delete(SaveFilePath);
	}

	[ContextMenu("Save state to file")]
	void SaveCurrentState()
	{
		if (state != null)
			SaveGame(state);
	}

	void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus)
		{
		}
		else // LOAD!
		{
			LoadSaveFile();
		}
	}

	void Awake()
	{
		instance = this;
		menuController.gameObject.SetActive(false);
		LoadSaveFile();
		menuController.gameObject.SetActive(true);

		// A fresh empty scene is made active, so objects created afterwards are placed in it.
		var scene = SceneManager.CreateScene("Temp");
		SceneManager.SetActiveScene(scene);

		AchievementManager.InitializeMobile();

		SoundManager.Enable();
	}

	void Start()
	{
	}
}
