/// <summary>
/// Procs the kill only when damage above zero lands on a living troop.
/// </summary>
public class KillOnDamageAbility : KillAbility
{
	protected override bool ProcHandler(ProcCtx ctx)
	{
		if (ctx.damage > 0 && ctx.target.type == CardType.TROOP && ctx.target.IsAlive)
		{
			return base.ProcHandler(ctx);
		}
		return false;
	}
}
