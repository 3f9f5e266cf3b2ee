/*
 * Narrows the burn-and-damage proc to hits of positive damage on troops.
 */
using UnityEngine;

public class BileSlugAbility : BurnAndDamageBase
{
	public BileSlugAbility()
	{
	}
	protected override bool ProcHandler(ProcCtx ctx)
	{
		if(ctx.damage > 0 && ctx.target.type == CardType.TROOP)
		{
			return base.ProcHandler(ctx);
		}
		return false;
	}
}
