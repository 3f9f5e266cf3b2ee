using UnityEngine;

/// <summary>
/// Moss Rampager ux deals its own power to all Nortec troops
/// </summary>
public class MossRampagerAbility : TriggeredDamageAbility
{
	public override void Resolve (Card[] targets, int optionalParameter)
	{
		// Reads power at resolve time, so buffs on the card are included.
		this.damage = card.power;
		
		base.Resolve (targets, optionalParameter);
	}
}
