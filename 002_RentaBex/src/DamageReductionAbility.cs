/// <summary>
/// Ability that reduces all damage to 1.
/// </summary>
public class DamageReductionAbility : TriggeredAbility
{	
	protected override bool ProcHandler(ProcCtx ctx)
	{
		if (base.ProcHandler(ctx))
		{
			// Any hit that passes the base check is reduced to exactly 1, with no excess passed
			// on.
			ctx.damage = 1;
			ctx.excessDamage = 0;
			return true;
		}
		return false;
	}
}
