using UnityEngine;

public class HeatLanceAbility : Ability 
{
	public int damage = 3;
	public HeatLanceAbility()
	{
	}
	public override void Resolve (Card[] targets, int optionalParameter)
	{
		if(PhotonNetwork.isMasterClient) 
		{
			targets[0].revealCanceled = true;
			targets[0].TakeDamage(card, damage, true);
			card.Trash();// goes to outerspace
		}
		base.Resolve (targets, optionalParameter);
	}
	public override bool CanTarget(Card card)
	{
		if(!base.CanTarget(card)) 
		{
			return false;
		}

		// heatlance needs to be next to an enemy
		// (if its in our hive, then there is an enemy!)
		LaneSlot slot = this.card.container as LaneSlot;
		if(!slot) 
		{
			return false;
		}
		DivisionLane lane = slot.lane;
		HiveContainer container = card.container as HiveContainer;
		// if the card isn't an enemy, then its not the hive
		if(!container)
		{
			return false;
		}
		return lane == container.lane;
	}
}
