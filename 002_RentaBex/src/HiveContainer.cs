/*
 * Tracks a pending-advance count for each hive card. Inserting a card takes one from each card
 * behind it, and removing a card gives one to each card behind it. AdvanceCards then sends one
 * CARD_ADVANCED notification per positive step and resets every count to zero. Re-adding a card
 * the container already holds triggers that announcement. Troop cards placed here are retyped as
 * hive cards.
 */
using UnityEngine;
using System.Collections.Generic;

public class HiveContainer : CardContainer
{
	#region Data
	Dictionary<Card, int> cardAdvancements = new Dictionary<Card, int>();
	#endregion

	#region Attributes
	public DivisionLane lane;
	#endregion

	#region Overrides
	protected override void Awake()
	{
		base.Awake();
		OnChange += (CardContainer container, Card card, ContainerOperation op) =>
		{
			if( op == ContainerOperation.ADD )
			{
				// Cards behind the new one have been pushed back a place, so their count drops by
				// one; e.g. a card at index 2 with count 1 falls to 0 when a card is inserted at
				// index 1.
				int ind = cards.IndexOf( card );
				for( int i = ind + 1; i < cards.Count; i++ )
				{
					if( cardAdvancements.ContainsKey( cards[i] ) )
						cardAdvancements[cards[i]]--;
				}
				
				cardAdvancements.Add( card, 0 );
				
				if( card.type == CardType.TROOP )
					card.type = CardType.HIVE;
			}
		};
	}

	void AdvanceOtherCards( Card card )
	{
		int ind = cards.IndexOf( card );
		if( ind < 0 ) return;
		for( int i = ind + 1; i < cards.Count; i++ )
		{
			cardAdvancements[cards[i]]++;
		}
		cardAdvancements.Remove( card );
	}

	public override void AddCard( Card c )
	{
		bool wasQueued = false;
		// A card already held is being re-added to reorder it, and that is when accumulated
		// advances get announced.
		if( cards.Contains( c ) )
		{
			wasQueued = true;
		}

		base.AddCard( c );

		if( wasQueued )
		{
			AdvanceCards();
		}
	}

	[PunRPC]
	protected override void RPC_RemoveCard( int photonViewID )
	{
		Card card = Card.FindByPhotonViewID( photonViewID );
		if( !card ) return;

		AdvanceOtherCards( card );
		base.RPC_RemoveCard( photonViewID );
	}
	#endregion

	public void AdvanceCards()
	{
		for( int i = 0; i < cards.Count; i++ )
		{
			var card = cards[i];
			// A count of zero or below announces nothing and is simply cleared.
			int punches = cardAdvancements[card];
			cardAdvancements[card] = 0;
			for( int j = 0; j < punches; j++ )
			{
				// Note: order of cards encountered probably doesn't match the pairing for "punches", but it shouldn't matter.
				NotificationCenter.NetAnnounce( Notification.CARD_ADVANCED, card );
			}
		}
	}

	public void ResetAdvancement()
	{
		for( int i = 0; i < cards.Count; i++ )
		{
			var card = cards[i];
			cardAdvancements[card] = 0;
		}
	}
}
