/*
 * Direct damage playable only from a lane slot past the first of its lane's nortec slots.
 */
using System;

public class HadesGazeAbility : DirectDamage 
{
	public HadesGazeAbility()
	{
	}
	public override bool CanBePlayed 
	{
		get 
		{
			LaneSlot slot = card.container as LaneSlot;
			if(!slot) 
			{
				return false;
			}

			int index = slot.lane.nortecSlots.IndexOf(slot);
			if(index < 1)
			{
				return false;
			}
			return base.CanBePlayed;
		}
	}
}
