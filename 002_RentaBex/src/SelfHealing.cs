/*
 * Heals the troop equipping this item by half its hp rounded up (hp 5 gives 3) and ignores the
 * given targets.
 */
using UnityEngine;

public class SelfHealing : Healing {
	#region implemented abstract members of Ability

	public override void Resolve (Card[] targets, int optionalParameter)
	{
		ItemCard itemCard = card as ItemCard;
		if(!itemCard) {
			Debug.LogError("This ability should be on an Item");
			return;
		}

		healingAmount = Mathf.CeilToInt(((float)itemCard.equipee.hp)/2F);

		base.Resolve (new Card[]{ itemCard.equipee }, optionalParameter);
	}

	#endregion


}
