using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A deck of card ids (hive and boss decks) that only turns an id into a card when it is drawn.
/// The last id is the top; burned cards come back as ids in the trash, which refills an empty deck.
/// </summary>
public class CardIDContainer : MonoBehaviour
{
	[Serializable]
	public class State : IEquatable<State>
	{
		public List<CardID> cards, trash;

		public State(CardIDContainer c)
		{
			cards = new List<CardID>(c.cards);
			trash = new List<CardID>(c.trash);
		}

		public bool Equals(State other)
		{
			return other != null && cards.SequenceEqual(other.cards) && trash.SequenceEqual(other.trash);
		}
	}

	public List<CardID> cards = new List<CardID>();
	public List<CardID> trash = new List<CardID>();

	public event Action<ContainerOperation> OnChange;

	void Awake()
	{
		CardIDContainerView v = GetComponent<CardIDContainerView>();
		if (v) v.Container = this;
	}

	public void AddCardID(CardID id)
	{
		cards.Add(id);
		Raise(ContainerOperation.ADDED);
	}

	/// <summary>Draws the top id as a new card (master client only); null when deck and trash are empty.</summary>
	public Card GetTopCard()
	{
		if (cards.Count == 0) Shuffle(true);
		return cards.Count == 0 ? null : GetCard(cards.Count - 1);
	}

	public Card GetCard(int index)
	{
		CardID id = cards[index];
		cards.RemoveAt(index);
		Raise(ContainerOperation.REMOVED);
		return Card.InstantiateByID(id);
	}

	public void Trash(CardID id)
	{
		trash.Add(id);
		Raise(ContainerOperation.TRASHED);
	}

	/// <summary>Shuffles the deck; with withTrash the trash is shuffled back into it first.</summary>
	public void Shuffle(bool withTrash = true)
	{
		if (withTrash)
		{
			cards.AddRange(trash);
			trash.Clear();
		}
		for (int i = 0; i < cards.Count; i++)
		{
			int j = UnityEngine.Random.Range(i, cards.Count);
			CardID t = cards[i]; cards[i] = cards[j]; cards[j] = t;
		}
		Raise(ContainerOperation.ADDED);
	}

	public void LoadState(State s)
	{
		cards = new List<CardID>(s.cards);
		trash = new List<CardID>(s.trash);
		Raise(ContainerOperation.ADDED);
	}

	void Raise(ContainerOperation op)
	{
		if (OnChange != null) OnChange(op);
	}
}
