/*
 * Redirects the buff from the item to the troop equipping it, and each buffed card takes
 * selfDamage from the item when buffed.
 */
using UnityEngine;

/// <summary>
/// Atlas armor buff card
/// </summary>
public class AtlasArmorBuff : BuffAbility {

	/// <summary>
	/// Damage dealt to the equipee each time Buff runs.
	/// </summary>
	public int selfDamage = 2;
	
	public override void Resolve (Card[] targets, int optionalParameter)
	{
		Card[] nextTargets = new Card[1];
		ItemCard item = card as ItemCard;
		nextTargets[0] = item.equipee;
		base.Resolve (nextTargets, optionalParameter);
	}
	
	protected override void Buff(Card c)
	{
		base.Buff (c);
		c.TakeDamage(card, selfDamage);
	}
}
