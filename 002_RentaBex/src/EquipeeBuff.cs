/*
 * Every proc buffs the equipee of the item holding this ability and reports success.
 */
using UnityEngine;

public class EquipeeBuff : BuffAbility 
{
	public EquipeeBuff()
	{
	}

	protected override bool ProcHandler(ProcCtx ctx)
	{
		ItemCard item = card as ItemCard;
		Resolve(new Card[]{item.equipee}, 0);
		return true;
	}
}
