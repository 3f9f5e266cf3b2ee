using UnityEngine;

namespace Rules
{
	public sealed class NortecEliteExplanation : RuleExplanation
	{
		#region Overrides

		public override bool ShouldShow()
		{
			// Assumes the notification data is a GamePhase; anything else throws.
			GamePhase ph = (GamePhase)currentNotificationData;
			if( ph != GamePhase.GAME_START ) return false;

			foreach( var exp in Game.instance.Expansions )
			{
				if( exp.id == ExpansionID.NORTEC_ELITE )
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
