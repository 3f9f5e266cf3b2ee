/*
 * On resolve, collects every Nortec troop in its lane and resolves a freshly instantiated copy of
 * ajaxBuff on them, with autoDestroy set, before the base resolve.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class AjaxAbility : TriggeredAbility {

	public BuffAbility ajaxBuff;
	
	private BuffAbility buff;
	
	private LaneSlot slot;

	public override void Resolve(Card[] targets, int optionalParameter)
	{
		// Once the use limit is reached, nothing happens at all, and no use is counted.
		if(Exhausted)
		{
			return;
		}
		
		// The slot is cached after the first lookup, using the previous container when the card
		// has left its slot.
		if(!slot)
		{
			slot = card.container as LaneSlot;
			if(!slot)
			{
				slot = card.previousContainer as LaneSlot;
			}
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
				if(c.type == CardType.NORTEC_TROOP)
				{
					targetsList.Add(c);
				}
			}
		}
		
		buff = UnityEngine.Object.Instantiate(ajaxBuff);
		buff.card = card;
		buff.autoDestroy = true;
		
		buff.Resolve(targetsList.ToArray(), optionalParameter);
		
		base.Resolve(targetsList.ToArray(), optionalParameter);
	}
}
