using UnityEngine;

/// <summary>
/// Mind Reaver Worm ux deals its damages to all enemy troops in its lane, when attacking or struck in combat.
/// </summary>
public class MindReaverWormAbility : FriendlyFireAbility
{
	protected override bool ProcHandler(ProcCtx ctx)
	{
		// Only combat damage triggers it.
		if (!ctx.isCombatDmg)
		{
			return false;
		}
		
		return base.ProcHandler(ctx);
	}
}
