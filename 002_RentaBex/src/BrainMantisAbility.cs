/*
 * On the master client, pulls a troop from the lane's division trash into this card's container,
 * buffs it with a copy of mantisBuff if one is set, and trashes this card when discard is set.
 */
using System.Linq;
using UnityEngine;

public class BrainMantisAbility : TriggeredAbility 
{
	public BuffAbility mantisBuff;
	public bool insertAtEnd;
	BuffAbility buff;
	public bool discard = true;
	public BrainMantisAbility()
	{
	}
	public override void Resolve(Card[] targets, int optionalParameter)
	{
		if(PhotonNetwork.isMasterClient) 
		{
			HiveContainer container = card.container as HiveContainer;
			if(!container) 
			{
				// Falls back to the previous container when the card has already left its hive.
				container = card.previousContainer as HiveContainer;
			}
			// from here we can get the lane
			DivisionLane lane = container.lane;
			Card troop = null;
			// The loop does not stop early, so the last troop in the trash is the one taken.
			foreach(Card c in lane.Division.deck.trash) 
			{
				if(c.type == CardType.TROOP) 
				{
					troop = c;
				}
			}
			if(troop) 
			{
				targets = new Card[]{troop};
				troop.container.RemoveCard(troop);
				if(!insertAtEnd) 
				{
					// Index 0 puts the troop at the front of the container, while insertAtEnd
					// appends it.
					card.container.InsertCardAt(troop, 0);
				}
				else
				{
					card.container.AddCard(troop);
				}
				if(mantisBuff) 
				{
					// The template is instantiated, so the buff that gets resolved is a separate
					// object bound to this card.
					buff = GameObject.Instantiate(mantisBuff);
					buff.card = card;
					buff.autoDestroy = true;
					buff.Resolve(targets, optionalParameter);
				}
				// then destroy ourselves
				if(discard) 
				{
					card.Trash();
				}
			}
		}
		base.Resolve (targets, optionalParameter);
	}
}
