/*
 * At wrap-up, collects every division whose lane holds this hero's basic troop that has fought
 * this round. The swap is then offered to those divisions one at a time by making each the card's
 * owner in turn. Cancelling this ability moves the offer to the next division, and when the list
 * runs out the owner is cleared. Resolving burns the chosen troop, moves its equipment and the
 * hero into the owner's hand, and stops listening.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HeroicTroopSwap : TriggeredAbility 
{
	/// <summary>
	/// Queue of divisions still to be offered the swap; it is null when no offer is pending.
	/// </summary>
	List<Division> possibleDivisions;
	Division currentDivision;
	public HeroicTroopSwap()
	{
	}

	protected override void Start ()
	{
		base.Start ();
		NotificationCenter.AddListener(this, Notification.ABILITY_CANCELED);
	}

	public override void Notify (Notification n, object data)
	{
		if(n == Notification.ABILITY_CANCELED) 
		{
			object[] objs = (object[])data;
			Card c = (objs[0] as PhotonView).GetComponent<Card>();
			if(c != card)
			{
				return;
			}
			// objs[1] indexes the card's triggered abilities, so only a cancellation of this
			// ability moves to the next division.
			int trigger = (int)objs[1];
			if(trigger >= 0 && trigger < c.triggeredAbilities.Count) 
			{
				Ability a = c.triggeredAbilities[trigger];
				if(a == this)
				{
					TriggerAbility();
				}
			}
			return;
		}
		base.Notify (n, data);
	}

	protected override bool OnTriggered(object data, Notification n)
	{
		if(n == Notification.PHASE_STARTED) 
		{
			GamePhase phase = (GamePhase)data;
			if(phase == GamePhase.WRAP_UP) 
			{
				// An owned card with no pending offer stops listening for good and never triggers.
				if(card.Owner != null && possibleDivisions == null)
				{
					NotificationCenter.RemoveListener(this);
					return false;
				}
				possibleDivisions = new List<Division>();
				CardID baseTroop = this.card.id.GetBasicTroop();
				foreach(Division d in Game.instance.orderedDivisions) 
				{
					Card found = CheckLane(d.lane, baseTroop);
					if(found) 
					{
						possibleDivisions.Add(d);
					}
				}
				return TriggerAbility();
			}
		}
		return false;
	}

	bool TriggerAbility() 
	{
		if(possibleDivisions.Count > 0) 
		{
			// Takes the front of the queue, so divisions are asked in orderedDivisions order.
			currentDivision = possibleDivisions[0];
			possibleDivisions.RemoveAt(0);
			card.Owner = currentDivision;
			card.view.Enabled = true;
			card.view.interactable = true;
			// Passes the wrap-up arguments so the base sees the same call whether it came from the
			// phase start or from a cancellation.
			return base.OnTriggered(GamePhase.WRAP_UP, Notification.PHASE_STARTED);
		}
		else 
		{
			// Clearing all three ends the offer, and the card is left without an owner.
			card.Owner = null;
			currentDivision = null;
			possibleDivisions = null;
			return false;
		}
	}

	public override void StartAbility ()
	{
		base.StartAbility();
		if(Game.soloPlay) 
		{
			// In solo play the view rotates to the division now being asked.
			GameController.instance.RotateDivisions(currentDivision, 0.75f);
		}
	}

	Card CheckLane(DivisionLane lane, CardID baseTroop)
	{
		Card troop = null;
		// Checks at most four troops and stops at the first missing one.
		for(int i=0;i<4;i++)// max of 4 positions
		{
			troop = lane.NextTroop(troop);
			if(!troop) 
			{
				break;
			}
			if(troop.id == baseTroop && troop.combatsThisRound > 0)
			{
				return troop;
			}
		}
		return null;
	}

	public override bool CanTarget(Card card)
	{
		if(card.owner != this.card.owner)
		{
			return false;
		}
		if(card.id != this.card.id.GetBasicTroop())
		{
			return false;
		}
		if(card.combatsThisRound <= 0) 
		{
			return false;
		}
		return base.CanTarget(card);
	}

	public override void Resolve (Card[] targets, int optionalParameter)
	{
		if(PhotonNetwork.isMasterClient) 
		{
			// we have to swap the troop with this troop
			Troop troop = targets[0] as Troop;
			if(!troop) 
			{
				Debug.LogError("target[0] should be a Troop " + targets[0]);
				return;
			}
			// the hero will keep the equipment of the troop
			List<ItemCard> equipment = new List<ItemCard>(troop.equipment);
			CardContainer hand = card.owner.hand;
			// we will burn the original troop
			troop.Burn();
			foreach(ItemCard item in equipment) 
			{
				hand.AddCard (item);
			}
			hand.AddCard (card);

			possibleDivisions = null;
			currentDivision = null;
		}
		// Runs on every client, so no further notifications reach this card after resolve.
		NotificationCenter.RemoveListener(this);
		base.Resolve (targets, optionalParameter);
	}
}
