using UnityEngine;

public class GrimReaperAbility : DmgOnTrigger 
{

	public GrimReaperAbility()
	{
	}

	protected override bool OnTriggered (object data, Notification n)
	{
		// check to see if the moved troop is in the same lane as us
		LaneSlot slot = card.container as LaneSlot;
		if(!slot) 
		{
			return false;
		}
		// The event data is the PhotonView of the troop that moved.
		Card moved = ((PhotonView)data).GetComponent<Card>();
		if(!moved) 
		{
			return false;
		}
		if(moved.type != CardType.TROOP) 
		{
			return false;
		}
		LaneSlot oldSlot = moved.container as LaneSlot;
		// if the new slot isn't a lane slot then we need to look at the old slot
		if(!oldSlot) 
		{
			oldSlot = moved.previousContainer as LaneSlot;
		}
		if(!oldSlot) 
		{
			return false;
		}
		// if the old slot isn't our lane, then we can ignore
		if(oldSlot.lane != slot.lane) 
		{
			return false;
		}
		return base.OnTriggered (data, n);
	}
}
