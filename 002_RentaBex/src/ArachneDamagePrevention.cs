using UnityEngine;

/// <summary>
/// Damage prevention that also moves targeted troop to a new lane.
/// </summary>
public class ArachneDamagePrevention : DamagePrevention
{
	private MoveTroopAbility moveAbility;

	public override void Resolve (Card[] targets, int optionalParameter)
	{
		base.Resolve (targets, optionalParameter);
		
		if(moveAbility == null)
		{
			// Expects the card's first triggered ability to be the MoveTroopAbility; the move
			// itself is left to that ability once it triggers.
			moveAbility = card.triggeredAbilities[0] as MoveTroopAbility;
		}
		moveAbility.cardToMove = targets[0];
		
		if(PhotonNetwork.isMasterClient)
		{
			// Announcing on the master client only makes the move trigger once for every client.
			NotificationCenter.NetAnnounce(Notification.ABILITY_TRIGGERED, card, 0, PhotonTargets.All);
		}
	}
}
