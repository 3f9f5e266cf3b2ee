using UnityEngine;

/// <summary>
/// Marsh Flayer ux does not take damage.
/// </summary>
public class MarshFlayerAbility : TriggeredAbility
{
	protected override bool ProcHandler(ProcCtx ctx)
	{
		if (base.ProcHandler(ctx))
		{
			// Damage that passes the base check is set to zero, with nothing passed on as excess.
			ctx.damage = 0;
			ctx.excessDamage = 0;
			return true;
		}
		return false;
	}
}
