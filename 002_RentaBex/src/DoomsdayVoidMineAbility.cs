using System;
using System.Linq;
using UnityEngine;

public class DoomsdayVoidMineAbility : Ability 
{
	public DoomsdayVoidMineAbility()
	{
	}
	public override void Resolve(Card[] targets, int optionalParameter)
	{
		try 
		{
			// we need to get the troop behind this one so we can kill it too!
			HiveContainer container = targets[0].container as HiveContainer;
			// Takes the lane's next troop from the start, so the lane's first troop dies along
			// with the target.
			Card other = container.lane.NextTroop(null);
			this.targets.Clear();
			this.targets.Add(targets[0]);
			if(other) 
			{
				this.targets.Add(other);
			}
			if(PhotonNetwork.isMasterClient) 
			{
				// kill them locally
				foreach(Card c in this.targets) 
				{
					// Setting damage to hp kills the card without going through damage prevention.
					c.damage = c.hp;
				}
			}
		}
		catch(Exception e) 
		{
			Debug.LogException(e);
		}
		// Runs even after an exception so the ability still finishes with whatever targets were
		// gathered.
		base.Resolve(this.targets.ToArray(), optionalParameter);
	}


}
