/*
 * Debug object that survives scene loads and loads the AppController scene on start. Every fixed
 * step, it forces debug mode on the game and controller and raises the game's wave and round to at
 * least the debug values. Context-menu commands fill the item and enemy lists with every CardID in
 * a chosen range.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class XenoDebugger : MonoBehaviour
{
	public static XenoDebugger instance;
	public Weather debugWeather;

	[Header("Items")]
	public CardID startItem;
	public CardID endItem;

	[Header("Enemies")]
	public CardID startEnemy;
	public CardID endEnemy;

	public int debugWave = 1;
	public int debugRound = 1;
	public List<CardID> debugItemCards = new List<CardID>();
	public List<CardID> debugEnemyCards = new List<CardID>();

	[Header("Trash")]
	public List<CardID> debugTrashedCards = new List<CardID>();

	[ContextMenu("Test Items")]
	private void TestItems()
	{
		debugItemCards.Clear();
		for (var i = startItem; i <= endItem; ++i)
		{
			debugItemCards.Add(i);
		}
	}

	[ContextMenu("Test Enemies")]
	private void TestEnemeis()
	{
		debugEnemyCards.Clear();
		for (var i = startEnemy; i <= endEnemy; ++i)
		{
			debugEnemyCards.Add(i);
		}
	}

	private void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	private void OnEnable()
	{
		Debug.Log("XenoDebugger enabled");
	}

	private void Start()
	{
		SceneManager.LoadScene("AppController");
	}

	private void FixedUpdate()
	{
		if (Game.instance)
			Game.instance.DEBUG_MODE = true;
		if (GameController.instance)
			GameController.instance.DEBUG_MODE = true;

		if (Game.instance)
		{
			if (Game.wave < debugWave)
				Game.wave = debugWave;

			// Each wave spans three rounds, so the round is raised to the first round of
			// debugWave; wave 3 gives round 7. The wave is then raised to match the round, so
			// round 8 gives wave 3.
			if (Game.round < ((debugWave - 1f) * 3f) + 1f)
				Game.round = ((debugWave - 1) * 3) + 1;

			if (Game.round < debugRound)
				Game.round = debugRound;

			if (Game.wave < Mathf.CeilToInt(Game.round / 3f))
				Game.wave = Mathf.CeilToInt(Game.round / 3f);
		}
	}
}
