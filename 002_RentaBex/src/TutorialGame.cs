/*
 * A scripted game for the tutorial. The master client spawns it with a fixed setup: one expansion,
 * hive enemies and normal difficulty. It then creates the local player and subscribes the game to
 * combat-start notifications. After the level loads, it silences the phase audio, hides chat and
 * adds a tutorial panel and help button. Item decks 1 to 4 are refilled with five copies of one
 * fixed card each. The local player is readied automatically in the fight step of combat.
 */
using UnityEngine;
using System.Collections;
using ExitGames.Client.Photon;
using System.Collections.Generic;
using Xenoshyft;

public class TutorialGame : Game
{
	public static void Initialize()
	{
		// Only the master client may create the game; any other client logs an error and stops
		// before any setup.
		if( !PhotonNetwork.isMasterClient )
		{
			Debug.LogError( "Major error, non-master client tried to initialize a game!" );
			return;
		}
		// The instantiation data carries the expansion, enemy type, expansion list and difficulty
		// packed by GetInitializationData.
		PhotonNetwork.InstantiateSceneObject( "Game/TutorialGame", Vector3.zero, Quaternion.identity, 0,
			GetInitializationData( ExpansionID.ONSLAUGHT, global::EnemyType.HIVE, new List<ExpansionID>() { ExpansionID.ONSLAUGHT }, GameDifficulty.NORMAL ) );
		Chat.Initialize();
		// The single local player takes slot 0.
		Game.instance.CreateLocalPlayer( 0 );
		NotificationCenter.AddListener( Game.instance, Notification.COMBAT_PHASE_STARTED );
	}

	#region Game Abstract Methods

	protected override IEnumerator LoadGameLevel()
	{
		// Waits for the base level load so that the GameController UI exists before it is changed.
		yield return StartCoroutine( base.LoadGameLevel() );
		SetupTutorialUI();
	}

	void SetupTutorialUI()
	{
		// Clears the phase-change sounds so none play in the tutorial.
		GameController.instance.acquireAudio = GameController.instance.combatAudio = GameController.instance.deployAudio = GameController.instance.newWaveAudio = null;

		// Hide chat
		GameController.instance.transform.Find( "InGameUI" ).Find( "ChatButton" ).gameObject.SetActive( false );
		RectTransform inGameUI = GameController.instance.transform.Find( "InGameUI" ) as RectTransform;
		// Instantiate and parent tutorial panel
		var tutorialPanel = Resources.Load<TutorialController>( "Game/TutorialPanel" );
		tutorialPanel = GameObject.Instantiate( tutorialPanel );
		tutorialPanel.transform.SetParent( inGameUI );
		tutorialPanel.transform.SetAsLastSibling();
		// After SetParent, the panel's position, rotation and scale are set explicitly.
		tutorialPanel.GetComponent<RectTransform>().anchoredPosition3D = new Vector3( 390.0f, -522.0f, 0.0f );
		tutorialPanel.transform.localRotation = Quaternion.identity;
		tutorialPanel.transform.localScale = Vector3.one;
		tutorialPanel.gameObject.SetActive( true );
		// Instantiate and parent tutorial button
		var tutorialButton = Resources.Load<RectTransform>( "Game/TutorialButton" );
		tutorialButton = GameObject.Instantiate( tutorialButton );
		tutorialButton.SetParent( inGameUI );
		tutorialButton.anchoredPosition3D = new Vector3( -37.0f, -77.0f, 0.0f );
		tutorialButton.localRotation = Quaternion.identity;
		tutorialButton.localScale = Vector3.one;
		// Sibling index 2 sets the button's draw order among InGameUI's children.
		tutorialButton.transform.SetSiblingIndex( 2 );
		tutorialButton.GetComponent<UnityEngine.UI.Button>().onClick.AddListener( () => tutorialPanel.OnHelpClick() );
		tutorialButton.gameObject.SetActive( true );
	}
	#endregion
	#region Events
	public override void Notify( Notification n, object data )
	{
		// When combat reaches the fight step, the local player is marked ready before the base
		// handler runs.
		if( n == Notification.COMBAT_PHASE_STARTED && combatPhase == CombatPhase.FIGHT )
		{
			Player.localPlayer.SetReady( true );
		}
		base.Notify( n, data );
	}
	#endregion
	#region Utility
	protected override IEnumerator SetupItemDecks()
	{
		Debug.Log( "TutorialGame SetupItemDecks" );
		yield return StartCoroutine( base.SetupItemDecks() );
		// Remove all but a few of each card
		DashboardDeck deck = Game.itemDecks[1];
		// Loops until TopCard is null, i.e. the deck is empty.
		while( true )
		{
			var card = deck.TopCard;
			if( !card ) break;
			deck.RemoveCard( card );
			card.RemoveFromGame();
		}
		deck.card_id = CardID.MKIII_PLASMA_ARC_SHOTGUN;
		deck.cardCount = 5;
		yield return StartCoroutine( deck.Initialize() );
		itemsBag.Remove( CardID.MKIII_PLASMA_ARC_SHOTGUN );

		deck = Game.itemDecks[2];
		while( true )
		{
			var card = deck.TopCard;
			if( !card ) break;
			deck.RemoveCard( card );
			card.RemoveFromGame();
		}
		deck.card_id = CardID.MKII_SPARK_JUMPER_ASSAULT_RIFLE;
		deck.cardCount = 5;
		yield return StartCoroutine( deck.Initialize() );
		itemsBag.Remove( CardID.MKII_SPARK_JUMPER_ASSAULT_RIFLE );

		deck = Game.itemDecks[3];
		while( true )
		{
			var card = deck.TopCard;
			if( !card ) break;
			deck.RemoveCard( card );
			card.RemoveFromGame();
		}
		deck.card_id = CardID.TSP_LIFEGUARD_ARMOR;
		deck.cardCount = 5;
		yield return StartCoroutine( deck.Initialize() );
		itemsBag.Remove( CardID.TSP_LIFEGUARD_ARMOR );

		deck = Game.itemDecks[4];
		while( true )
		{
			var card = deck.TopCard;
			if( !card ) break;
			deck.RemoveCard( card );
			card.RemoveFromGame();
		}
		deck.card_id = CardID.ATN_CAMO_SKIN;
		deck.cardCount = 5;
		yield return StartCoroutine( deck.Initialize() );
		itemsBag.Remove( CardID.ATN_CAMO_SKIN );
	}

	public static void OrderDivisionsForCombat( int firstDivision = 0 )
	{
		// Sent to all clients, this one included, through the game's PhotonView.
		Game.instance.photonView.RPC( "RPC_OrderDivisionsForCombat", PhotonTargets.All, firstDivision );
	}

	#endregion
}
