using UnityEngine;

/// <summary>
/// This card deals bonus damage for each item its target has
/// </summary>
public class PerItemAttackBonus : TriggeredAbility
{	
	public int bonusDamage = 3;
	
	protected override bool ProcHandler(ProcCtx ctx)
	{
		if (ctx.isCombatDmg && ctx.target.type == CardType.NORTEC_TROOP)
		{
			// Against a troop with no items the ability does not fire at all. Otherwise, for
			// example, 2 items with bonusDamage 3 add 6 damage.
			if (ctx.target.equipment.Count == 0)
			{
				return false;
			}
			
			int bonus = ctx.target.equipment.Count * bonusDamage;
			ctx.damage += bonus;
		}
		
		return base.ProcHandler (ctx);
	}
}
