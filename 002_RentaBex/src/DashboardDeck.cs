/*
 * A deck container, always face up, that spawns its cards as networked scene objects, one card per
 * frame. Call LoadStateDeck before Initialize so that a saved state is applied: it sets the card
 * id and count and keeps the state, and Initialize then loads each saved card state onto the card
 * at the same index.
 */
using System.Collections;
using UnityEngine;

public class DashboardDeck : CardContainer
{
	public CardID card_id;

	public int cardCount;

	protected CardContainer.State stateToLoad;

	protected override void Awake()
	{
		base.Awake();
		faceUp = true;
	}

	public IEnumerator Initialize()
	{
		Debug.LogFormat(this, "Initializing deck with {0} {1} cards", cardCount, card_id);
		if (card_id == CardID.NONE)
		{
			yield break;
		}
		for (int i = 0; i < cardCount; i++)
		{
			GameObject cardObject = PhotonNetwork.InstantiateSceneObject(Card.PathForID(card_id), Vector3.zero, Quaternion.identity, 0, null);
			Card card = cardObject.GetComponent<Card>();
			AddCard(card);
			if (stateToLoad != null)
			{
				if (stateToLoad.cards.Count > i)
				{
					card.LoadState(stateToLoad.cards[i]);
				}
				else
				{
					Debug.LogError("Card find Card.State to load");
				}
			}
			// Yields one frame per card, so a large deck is spread over several frames.
			yield return null;
		}
		NotificationCenter.Announce(Notification.DASHBOARD_DECK_INITIALIZED, this);
		stateToLoad = null;
	}

	public void LoadStateDeck(State state)
	{
		if (state != null && state.cards.Count > 0)
		{
			// The whole deck takes the first saved card's id.
			card_id = state.cards[0].id;
			cardCount = state.cards.Count;
			stateToLoad = state;
		}
		else
		{
			Debug.LogWarning("Cant load state. Container has no cards");
			cardCount = 0;
		}
	}
}
