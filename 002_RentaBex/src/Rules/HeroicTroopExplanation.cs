/*
 * Shows and closes a rule explanation when the notification data is a [PhotonView, ability index]
 * pair that names a HeroicTroopSwap ability on a card owned by the local player.
 */
using UnityEngine;

namespace Rules
{
	public sealed class HeroicTroopExplanation : RuleExplanation
	{
		#region Helpers
		HeroicTroopSwap GetAbility()
		{
			// Any mismatch yields null, which the callers' bool conversion treats as false.
			// Mismatches are a wrong array shape, no card, no owner, another player's card, an
			// index out of range, or another ability type.
			object[] values = currentNotificationData as object[];
			if( values == null || values.Length != 2 ) return null;
			NortecCard card = ( (PhotonView)values[0] ).GetComponent<NortecCard>();
			if( !card ) return null;
			if( !card.Owner ) return null;
			if( !card.Owner.controller.IsMe ) return null;

			int abilityIndex = (int)values[1];
			if( abilityIndex < 0 || abilityIndex >= card.triggeredAbilities.Count ) return null;
			HeroicTroopSwap heroicAbility = card.triggeredAbilities[abilityIndex] as HeroicTroopSwap;
			return heroicAbility;
		}
		#endregion
		#region Overrides
		public override bool ShouldShow()
		{
			var heroicAbility = GetAbility();
			return heroicAbility;
		}

		public override bool ShouldClose()
		{
			var heroicAbility = GetAbility();
			return heroicAbility;
		}
		#endregion
	}
}
