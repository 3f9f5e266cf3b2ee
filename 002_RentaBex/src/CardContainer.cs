using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A networked pile of cards with a trash pile (deck, hand, lane slot, dashboard deck, ...). The
/// public changes go to every client as RPCs; each client then moves the card itself, keeps the
/// card's container, previous container and owner current and raises OnChange.
/// </summary>
public class CardContainer : Photon.MonoBehaviour, IEnumerable<Card>
{
	[Serializable]
	public class State : IEquatable<State>
	{
		public List<Card.State> cards = new List<Card.State>();
		public List<Card.State> trash = new List<Card.State>();

		public State(CardContainer c)
		{
			foreach (Card card in c.cards) cards.Add(new Card.State(card));
			foreach (Card card in c.trash) trash.Add(new Card.State(card));
		}

		public bool Equals(State other)
		{
			return other != null && cards.SequenceEqual(other.cards) && trash.SequenceEqual(other.trash);
		}
	}

	public ContainerType type;
	public bool faceUp;
	public Division owner;
	public CardContainerView view;
	public List<Card> cards = new List<Card>();
	public List<Card> trash = new List<Card>();

	public event Action<CardContainer, Card, ContainerOperation> OnChange;

	protected virtual void Awake()
	{
		CardContainerView v = GetComponent<CardContainerView>();
		if (v) v.Container = this;
	}

	public int Count { get { return cards.Count; } }

	/// <summary>The last card of the list; null when empty.</summary>
	public Card TopCard { get { return cards.Count > 0 ? cards[cards.Count - 1] : null; } }

	public Card this[int index] { get { return index >= 0 && index < cards.Count ? cards[index] : null; } }

	public IEnumerator<Card> GetEnumerator() { return cards.GetEnumerator(); }
	IEnumerator IEnumerable.GetEnumerator() { return cards.GetEnumerator(); }

	public int IndexOf(Card c) { return cards.IndexOf(c); }
	public int TrashIndexOf(Card c) { return trash.IndexOf(c); }

	public virtual bool CanTakeCard(Card c) { return true; }

	#region Changes (sent to every client)
	public virtual void AddCard(Card c) { photonView.RPC("RPC_AddCard", PhotonTargets.All, c.photonView.viewID); }

	/// <summary>The index counts after the card has left its current place (this container included).</summary>
	public void InsertCardAt(Card c, int index) { photonView.RPC("RPC_InsertCardAt", PhotonTargets.All, c.photonView.viewID, index); }

	public virtual void RemoveCard(Card c) { photonView.RPC("RPC_RemoveCard", PhotonTargets.All, c.photonView.viewID); }

	public void Trash(Card c) { photonView.RPC("RPC_Trash", PhotonTargets.All, c.photonView.viewID); }

	/// <summary>Asks the master client to add the card.</summary>
	public void AddCardRequest(Card c) { photonView.RPC("RPC_AddCardRequest", PhotonTargets.MasterClient, c.photonView.viewID); }

	/// <summary>Shuffles the pile; with withTrash the trash is shuffled back into it first.</summary>
	public void Shuffle(bool withTrash = true)
	{
		List<Card> order = new List<Card>(cards);
		if (withTrash) order.AddRange(trash);
		for (int i = 0; i < order.Count; i++)
		{
			int j = UnityEngine.Random.Range(i, order.Count);
			Card t = order[i]; order[i] = order[j]; order[j] = t;
		}
		photonView.RPC("RPC_Shuffle", PhotonTargets.All, order.Select(o => o.photonView.viewID).ToArray());
	}
	#endregion

	#region RPCs
	[PunRPC]
	protected void RPC_AddCard(int photonViewID) { Place(Card.FindByPhotonViewID(photonViewID), -1); }

	[PunRPC]
	protected void RPC_InsertCardAt(int photonViewID, int index) { Place(Card.FindByPhotonViewID(photonViewID), index); }

	[PunRPC]
	protected virtual void RPC_RemoveCard(int photonViewID)
	{
		Card c = Card.FindByPhotonViewID(photonViewID);
		if (!c) return;
		if (cards.Contains(c))
		{
			Raise(c, ContainerOperation.REMOVE);
			cards.Remove(c);
		}
		else if (!trash.Remove(c)) return;
		c.container = null;
		c.previousContainer = this;
		Raise(c, ContainerOperation.REMOVED);
	}

	[PunRPC]
	protected void RPC_Trash(int photonViewID)
	{
		Card c = Card.FindByPhotonViewID(photonViewID);
		Leave(c);
		trash.Add(c);
		Enter(c);
		Raise(c, ContainerOperation.TRASHED);
	}

	[PunRPC]
	protected void RPC_AddCardRequest(int photonViewID) { AddCard(Card.FindByPhotonViewID(photonViewID)); }

	[PunRPC]
	protected void RPC_Shuffle(int[] photonViewIDs)
	{
		List<Card> order = photonViewIDs.Select(id => Card.FindByPhotonViewID(id)).ToList();
		List<Card> fromTrash = order.Where(c => trash.Remove(c)).ToList();
		cards.Clear();
		cards.AddRange(order);
		foreach (Card c in fromTrash) Added(c);
		if (view) view.ArrangeCards();
	}
	#endregion

	/// <summary>Takes the card from where it is, then puts it at index (-1 = the end).</summary>
	void Place(Card c, int index)
	{
		Leave(c);
		cards.Insert(index < 0 || index > cards.Count ? cards.Count : index, c);
		Enter(c);
		Added(c);
	}

	void Leave(Card c)
	{
		// Out of a lane slot through LaneSlot.RemoveCard (sent by the master): a troop takes its equipment along, an item is unequipped.
		if (c.container is LaneSlot && PhotonNetwork.isMasterClient) c.container.RemoveCard(c);
		else if (c.container) c.container.RPC_RemoveCard(c.photonView.viewID);
	}

	void Enter(Card c)
	{
		c.container = this;
		if (owner) c.owner = owner;
	}

	void Added(Card c)
	{
		Raise(c, ContainerOperation.ADD);
		Raise(c, ContainerOperation.INSERTED);
		Raise(c, ContainerOperation.ADDED);
	}

	void Raise(Card c, ContainerOperation op)
	{
		if (OnChange != null) OnChange(this, c, op);
	}

	#region Save
	public void LoadState(State s, bool instantiate = true)
	{
		for (int i = 0; i < s.cards.Count; i++)
		{
			if (instantiate) AddCard(Card.InstantiateByID(s.cards[i].id));
			if (i < cards.Count) cards[i].LoadState(s.cards[i]);
		}
		for (int i = 0; i < s.trash.Count; i++)
		{
			if (instantiate) Trash(Card.InstantiateByID(s.trash[i].id));
			if (i < trash.Count) trash[i].LoadState(s.trash[i]);
		}
	}
	#endregion
}
