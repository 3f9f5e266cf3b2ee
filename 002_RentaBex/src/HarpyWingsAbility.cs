using System;
using System.Linq;

/// <summary>
/// Swaps a troop from the hand with cards in this card's container and sends the replaced cards
/// back to the hand.
/// </summary>
public class HarpyWingsAbility : TriggeredAbility 
{
	public string alternateHelpText;
	protected string originalHelpText;
	public HarpyWingsAbility()
	{
	}

	protected override bool OnTriggered (object data, Notification n)
	{
		// if its not me who aced, then ignore
		Card c = (data as PhotonView).GetComponent<Card>();
		if(c != card) 
		{
			return false;
		}
		// The help text is saved because CanTarget swaps it for the alternate text.
		originalHelpText = targettingText;
		// During deploy this card stays only if a troop is already in its container; otherwise it
		// goes back to the hand.
		if(Game.currentPhase == GamePhase.DEPLOY)
		{
			// if we have enough cards then we can move
			if(card.container) 
			{
				foreach(Card other in card.container)
				{	
					if(other.type == CardType.TROOP)
					{
						return true;
					}
				}
			}
			// othwerise move it back
			card.owner.hand.AddCard(card);
			return false;
		}
		// if there is a trooper in the hand, we can play harpywings
		foreach(Card other in card.owner.hand)
		{	
			if(other.type == CardType.TROOP)
			{
				return base.OnTriggered (data, n);
			}
		}
		// if there is a trooper we can play harpy wings
		foreach(Card other in card.container)
		{	
			if(other.type == CardType.TROOP)
			{
				return true;
			}
		}
		// othwerise move it back
		card.owner.hand.AddCard(card);
		return false;
	}

	public override void Resolve (Card[] targets, int optionalParameter)
	{
		targettingText = originalHelpText;
		if(PhotonNetwork.isMasterClient) 
		{
			// The container is stored before the card moves, so the targets are played into the
			// place this card sat.
			CardContainer originalContainer = card.container;
			// the targets are the cards we have to return the original ones to the hand
			if(targets != null) 
			{
				foreach(Card c in targets) 
				{
					c.Play(originalContainer);
				}
			}
			// if we couldn't return anything (because we played harpywings)
			// move the harpywings back to the hands
			if(targets == null || targets.Length == 0)
			{
				card.owner.hand.AddCard(card);
			}
			// otherwise add harpywings to the hive
			else 
			{
				originalContainer.AddCard(card);
			}
		}
		base.Resolve (targets, optionalParameter);
	}

	public override bool CanTarget(Card card)
	{
		// all our targets must be in the hand (strategy removed)
		if(!card.container || card.container.type != ContainerType.HAND) 
		{
			return false;
		}
		// if we haven't already selected a troop
		// then the only targets that should be OK are troops
		if(!TroopSelected) 
		{
			targettingText = originalHelpText;
			if(card.type != CardType.TROOP) 
			{
				return false;
			}
			return true;
		}
		else // otherwise we want to return non-troops
		{
			targettingText = alternateHelpText;
			if(card.type == CardType.TROOP) 
			{
				return false;
			}
			// Cards already chosen stay valid so the choice can be changed.
			if(targets.Contains(card))
			{
				return true;
			}
			ItemCard ic = card as ItemCard;
			if(ic)
			{
				// Only equipment without the graft trait can be chosen.
				if(!ic.IsEquipment) 
				{
					return false;
				}
				if(ic.traits.Contains(ItemTrait.GRAFT))
				{
					return false;
				}
			}
			// we can't return items that collide
			if(targets.Count > 0) 
			{
				foreach(Card c in targets)
				{
					ItemCard ic2 = c as ItemCard;
					if(ic && ic2)
					{
						// Two chosen items may not share a colliding trait.
						if(ic.traits.Intersect(ic2.traits.Intersect(Card.collidingTraits)).Count() > 0)
						{
							return false;
						}
					}
				}
			}
			return true;
		}
	}
	bool TroopSelected
	{
		get 
		{
			if(targets == null) 
			{
				return false;
			}
			foreach(Card c in targets)
			{
				if(c.type == CardType.TROOP) 
				{
					return true;
				}
			}
			return false;
		}
	}
}
