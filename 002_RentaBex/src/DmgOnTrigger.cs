/*
 * On the master client, deals damage to the first target, using the current wave when damage is
 * -99; only hive cards in a lane are valid targets.
 */
using UnityEngine;

public class DmgOnTrigger : TriggeredAbility 
{
	public int damage = 1;
	public DmgOnTrigger()
	{
	}

	public override void Resolve(Card[] targets, int optionalParameter)
	{
		if(PhotonNetwork.isMasterClient) 
		{
			int dmg = damage != -99 ? damage : Game.wave;
			targets[0].TakeDamage(card, dmg ,true);
		}
		base.Resolve(targets, optionalParameter);
	}

	public override bool CanTarget(Card card) 
	{
		// we can only target enemies in the enemy lanes
		if(card.type != CardType.HIVE || card.container.type != ContainerType.LANE)
		{
			return false;
		}
		return base.CanTarget(card);
	}
}
