/*
 * Shows a rule explanation at game start when the NORTEC_ELITE expansion is in play, and closes it
 * when the deploy phase begins; both checks read the notification data as a GamePhase.
 */
using UnityEngine;

namespace Rules
{
	public sealed class NortecEliteExplanation : RuleExplanation
	{
		#region Overrides

		public override bool ShouldShow()
		{
			GamePhase phase = (GamePhase)currentNotificationData;
			if( phase != GamePhase.GAME_START ) return false;

			foreach( var expansion in Game.instance.Expansions )
			{
				if( expansion.id == ExpansionID.NORTEC_ELITE )
					return true;
			}
			return false;
		}

		public override bool ShouldClose()
		{
			return (GamePhase)currentNotificationData == GamePhase.DEPLOY;
		}
		#endregion
	}
}
