/*
 * Registers this dashboard's decks and optional heroic and weather containers in the shared Game
 * fields on Awake, and parents it to the GameController. Initialize runs only on the master client
 * and initializes the decks one after another, in list order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CardDashboard : MonoBehaviour {
	public DashboardType type;
	public CardContainer heroicContainer;
	public CardContainer weatherContainer;

	public List<DashboardDeck> decks = new List<DashboardDeck>();

	public IEnumerator Initialize () {
		if (!PhotonNetwork.isMasterClient) {
			Debug.LogWarning("Non-master tried to initialize CardDashboard");
			yield break;
		}

		Debug.Log("CardDashboard initializing");

		foreach (DashboardDeck deck in decks) {
			yield return StartCoroutine(deck.Initialize());
		}
	}

	void Awake () {

		transform.SetParent(GameController.instance.transform);

		// Dashboard types other than WAVE and ITEM register no deck list.
		switch(type) {
			case(DashboardType.WAVE):
				Game.troopDecks = decks;
			break;

			case(DashboardType.ITEM):
				Game.itemDecks = decks;
			break;
		}

		if (heroicContainer) {
			Game.heroicTroopsDeck = heroicContainer;
		}

		if (weatherContainer) {
			Game.weatherDeck = weatherContainer;
		}
	}
}
