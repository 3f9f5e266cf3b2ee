/*
 * Deals damage equal to its power, then buffs every other Nortec troop in its lane with a fresh
 * copy of the buff.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// When she enters battle, she gives other Nortec troops in her lane +X/+X until your next turn
/// </summary>
public class BrigadierGeneralAbility : DmgOnTrigger {

	public BuffAbility ajaxBuff;
	
	private BuffAbility buff;

	public override void Resolve(Card[] targets, int optionalParameter)
	{
		base.Resolve(targets, optionalParameter);

		// Uses the previous container as a fallback if she has already left her slot.
		LaneSlot slot = card.container as LaneSlot;
		if(!slot)
		{
			slot = card.previousContainer as LaneSlot;
		}
		
		if(!slot)
		{
			return;
		}
		
		List<Card> targetsList = new List<Card>();
		
		foreach(LaneSlot s in slot.lane.nortecSlots)
		{
			foreach(Card c in s)
			{
				// Excludes herself, so only her lane mates receive the buff.
				if(c.type == CardType.NORTEC_TROOP && c != card)
				{
					targetsList.Add(c);
				}
			}
		}
		
		targets = targetsList.ToArray();
		
		buff = UnityEngine.Object.Instantiate(ajaxBuff);
		buff.card = card;
		buff.autoDestroy = true;
		
		buff.Resolve(targets, optionalParameter);
	}

	protected override bool ProcHandler(ProcCtx ctx)
	{
		// Damage is read from power at proc time, e.g. power 4 deals 4.
		damage = card.power;
		return base.ProcHandler(ctx);
	}
}
