/*
 * Buff that also lowers a card's cost by costReduction; on removal, the cost is raised again if
 * the card was buffed.
 */
using UnityEngine;

public class CostReductionAbility : BuffAbility
{
	public int costReduction = 1;

	protected override void Buff(Card c) {
		base.Buff(c);
		c.cost -= costReduction;
    }
	
	override protected void RemoveBuff(Card c) {

		if ( buffedCards.Contains(c) ) {
			c.cost += costReduction;
		}
		base.RemoveBuff(c);
	}
}
