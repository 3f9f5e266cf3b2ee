/*
 * Adds bonus to the proc's damage only when the base proc handler accepts it.
 */
using UnityEngine;

public class BonusDamageAbility : TriggeredAbility 
{
	public int bonus = 4;
	public BonusDamageAbility()
	{
	}

	protected override bool ProcHandler(ProcCtx ctx)
	{
		if(base.ProcHandler(ctx)) 
		{
			ctx.damage += bonus;
			return true;
		}
		return false;
	}
}
