/*
 * Trashes itself after resolving, and procs only while the card is alive.
 */
using UnityEngine;

public class DeathripperChargerAbility : BaseDamageAbility {
		
	public override void Resolve (Card[] targets, int optionalParameter)
	{
		base.Resolve (targets, optionalParameter);
		
		card.Trash();
	}
	
	protected override bool ProcHandler (ProcCtx ctx)
	{
		if(card.IsAlive)
		{
			return base.ProcHandler(ctx);
		}
		return false;
	}
}
