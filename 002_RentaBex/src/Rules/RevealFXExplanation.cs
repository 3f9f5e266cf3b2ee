/*
 * Opens when the notification data is the PhotonView of an enemy with reveal effects, and closes
 * when the data, read as an int, equals GamePhase.NONE.
 */
using UnityEngine;

namespace Rules
{
	public sealed class RevealFXExplanation : RuleExplanation
	{
		#region Overrides
		public override bool ShouldShow()
		{
			Enemy e = ( (PhotonView)currentNotificationData ).GetComponent<Enemy>();
			if( !e ) return false;
			return e.HasRevealFX;
		}

		public override bool ShouldClose()
		{
			int i = (int)currentNotificationData;
			return i == (int)GamePhase.NONE;
		}
		#endregion
	}
}
