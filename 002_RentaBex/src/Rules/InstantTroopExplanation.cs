/*
 * Shows a rule explanation when the notification data is a three-element array whose first entry
 * is the view ID of an instant troop. Once open, it closes on any notification other than
 * CARD_ACQUIRED, and on CARD_ACQUIRED only when that card is not an instant troop.
 */
using UnityEngine;

namespace Rules
{
	public sealed class InstantTroopExplanation : RuleExplanation
	{
		#region Helpers
		bool IsInstantTroop()
		{
			object[] values = currentNotificationData as object[];
			if( values == null ) return false;
			if( values.Length != 3 ) return false;
			Troop t = PhotonView.Find( (int)values[0] ).GetComponent<Troop>();
			if( !t ) return false;
			if( !t.instant ) return false;
			return true;
		}
		#endregion

		#region Overrides
		public override bool ShouldShow()
		{
			return IsInstantTroop();
		}

		public override bool ShouldClose()
		{
			if( currentNotification == Notification.CARD_ACQUIRED )
			{
				return !IsInstantTroop();
			}
			return true;
		}
		#endregion
	}
}
