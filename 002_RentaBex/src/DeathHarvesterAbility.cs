/*
 * Burns the front troop in its hive lane together with that troop's equipment, then buffs itself
 * by the troop's cost. The burned cards are passed as highlights and used for the after-resolve
 * log.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Deathharvester ux incinerates a proximate troop, both sharing the burnt amount.
/// </summary>
public class DeathHarvesterAbility : BuffAbility
{
    Card troop;
	List<Card> burnedCards = new List<Card>();
	
    public override void Resolve(Card[] targets, int optionalParameter)
    {
		HiveContainer hive = this.card.container as HiveContainer;
		
		if (!hive)
		{
			Debug.LogError("Cant find container");
			return;
		}
		
        this.troop = hive.lane.NextTroop();

        if (!this.troop)
        {
            return;
        }
		
		// The list is cleared on each resolve, so highlights and the log show only this resolve's
		// cards.
		this.burnedCards.Clear();
		
		foreach (ItemCard c in troop.equipment)
		{
			this.burnedCards.Add(c);
		}

		foreach (Card c in this.burnedCards)
		{
			c.Burn();
		}
				
		// Example: a troop costing 3 gives +3 power and +3 hp.
		this.powerBonus = troop.cost;
        this.hpBonus = troop.cost;

        this.troop.Burn();

		// The troop goes first, so it leads both the highlights and the log.
		this.burnedCards.Insert(0, this.troop);
		
        base.Resolve(new Card[] { this.card }, optionalParameter, this.burnedCards.ToArray());
    }
	
	public override void LogAbilityAfterResolve(IList<Card> targets = null, int optionalParameter = 0)
	{
		base.LogAbilityAfterResolve(this.burnedCards, optionalParameter);
	}
}
