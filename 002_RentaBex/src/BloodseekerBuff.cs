/*
 * Gives Bloodseeker its buff while a living, damaged Nortec troop is in its lane, and removes the
 * buff otherwise. LaneHasDamagedTroop walks the lane with NextTroop, starting from null.
 * OnTriggered fires only when the lane state and the buffed state disagree, and Resolve then
 * either applies the buff once or clears it.
 */
using UnityEngine;

/// <summary>
/// While a damaged Nortec troop is in its lane, Bloodseeker gets +2/+2.
/// </summary>
public class BloodseekerBuff : BuffAbility, IEventListener 
{
	private bool LaneHasDamagedTroop()
	{
		Card troop = null;
		
		// Off a HiveContainer there is no lane to check, so the answer is false.
		HiveContainer container = card.container as HiveContainer;
		if (!container)
		{
			return false;
		}
		
		DivisionLane lane = container.lane;
		
		do
		{
			// Starting from null yields the first troop, and the loop ends when NextTroop returns
			// null.
			troop = lane.NextTroop(troop);
			
			if (troop && troop.damage > 0 && troop.IsAlive)
			{
				return true;
			}
		}
		while (troop);
		return false;
	}
	
	public override void Resolve (Card[] targets, int optionalParameter)
	{		
		if (LaneHasDamagedTroop())
		{
			// Checking buffedCards keeps the buff from stacking on repeated resolves.
			if (!this.buffedCards.Contains(this.card))
			{
				base.Resolve(targets, optionalParameter);
			}
		}
		else
		{
			ClearBuff();
		}
	}
	
	public override void Notify (Notification n, object data)
    {
		// Dead or unrevealed Bloodseekers ignore notifications.
		if (!card.IsAlive)
			return;

        if (!this.card.revealed)
            return;
        
		if (LaneHasDamagedTroop())
		{
			if (!this.buffedCards.Contains(this.card))
			{
				base.Notify(n, data);
			}
		}
		else
		{
			base.Notify(n, data);
		}
    }
	
	protected override bool OnTriggered(object data, Notification n)
	{
		bool hasDamagedTroops = LaneHasDamagedTroop();
		
		bool buffedBefore = buffedCards.Contains(card);
		
		// XOR fires only on a change: damaged and not yet buffed applies the buff, not damaged but
		// buffed removes it, and the two matching cases do nothing.
		if (hasDamagedTroops ^ buffedBefore)
		{
			return base.OnTriggered(data, n);
		}
		
		return false;
	}
}
