/*
 * Applies to the second target: it sets slowStriker and hooks OnAttack, and that card's first
 * attack unhooks the handler and removes the buff.
 */
using UnityEngine;

/// <summary>
/// Swamp Gorgon ux does not strike first this battle.
/// </summary>
public class SwampGorgonAbility : BuffAbility
{
	public override void Resolve (Card[] targets, int optionalParameter)
	{
		// Detached so that the buff outlives the card's object.
		base.transform.SetParent(null);
		Card target = targets[1];

		// An already-buffed target is skipped, so the handler is never added twice.
		if (buffedCards.Contains(target))
		{
			return;
		}

		target.OnAttack += SwampGorgonAbility_OnAttack;
		
		base.Resolve(new Card[] { target }, optionalParameter);	
	}

	private bool SwampGorgonAbility_OnAttack(ProcCtx ctx)
	{
		ctx.source.OnAttack -= SwampGorgonAbility_OnAttack;
		this.RemoveBuff(ctx.source);
		return true;
	}

	protected override void Buff(Card c)
	{
		base.Buff (c);
		c.slowStriker = true;
	}
	
	protected override void RemoveBuff(Card c)
	{
		base.RemoveBuff (c);
		c.slowStriker = false;
	}
}
