/*
 * Lowers costs only for cards costing more than 1 and, when traitToReduce is set, carrying that
 * trait. Buff repeats the cost check at buff time.
 */
using UnityEngine;

public class TraitCostReduction : CostReductionAbility {
	public ItemTrait traitToReduce;

	protected override void Buff (Card c)
	{
		if(c.cost > 1) 	base.Buff (c);
	}

	protected override void RemoveBuff (Card c)
	{
		base.RemoveBuff (c);
	}


	public override bool CanTarget (Card card)
	{
		if(!base.CanTarget (card)) return false;

		NortecCard c = card as NortecCard;
		if(c.cost <= 1) return false;

		if(this.traitToReduce != ItemTrait.NONE && !c.traits.Contains(this.traitToReduce)) return false;

		return true;
	}
}
