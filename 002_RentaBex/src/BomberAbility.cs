/// <summary>
/// Base damage ability that never procs on combat damage.
/// </summary>
public class BomberAbility : BaseDamageAbility
{
	public BomberAbility()
	{
	}
	protected override bool ProcHandler(ProcCtx ctx)
	{
		if(ctx.isCombatDmg)
		{
			return false;
		}
		return base.ProcHandler(ctx);
	}
}
