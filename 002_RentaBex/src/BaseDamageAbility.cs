/*
 * Deals baseDamage to the base when resolved, playing any effect on the base first; a value of
 * zero or less skips both steps.
 */
using UnityEngine;

public class BaseDamageAbility : TriggeredAbility 
{
	public int baseDamage = 2;
	public BaseDamageAbility()
	{
	}
	public override void Resolve(Card[] targets, int optionalParameter)
	{
		if(baseDamage > 0) 
		{
			// do base damage
			if(fx) 
			{
				fx.PlayOnBase(card);
			}
			Game.DealBaseDamage(baseDamage);
		}
		base.Resolve (targets, optionalParameter);
	}
}
