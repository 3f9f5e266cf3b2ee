using UnityEngine;

/// <summary>
/// Deals its damage to the enemy when it advances into combat.
/// </summary>
public class RampagerGargantAbility : TriggeredDamageAbility
{
	protected override bool ProcHandler(ProcCtx ctx)
	{
		// Combat damage is skipped; it fires only from triggers outside combat.
		if (ctx.isCombatDmg)
		{
			return false;
		}

		return base.ProcHandler(ctx);
	}
}
