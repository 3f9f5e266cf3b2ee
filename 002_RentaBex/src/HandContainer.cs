/*
 * Keeps the hand in card sort order, and takes cards only during the acquire phase.
 */
using UnityEngine;

public class HandContainer : CardContainer
{
	#region Overrides
	public override bool CanTakeCard( Card c )
	{
		if( Game.currentPhase != GamePhase.ACQUIRE ) return false;

		return base.CanTakeCard( c );
	}

	public override void AddCard( Card c )
	{
		if( cards.Contains( c ) )
			InsertCardAt( c, cards.IndexOf( c ) );
		else
		{
			// The new card goes before the first card that sorts after it; if no card does, the
			// base AddCard appends it at the end.
			for( int i = 0; i < cards.Count; i++ )
			{
				if( c.CompareTo( cards[i] ) < 0 )
				{
					InsertCardAt( c, i );
					return;
				}
			}
			base.AddCard( c );
		}
	}
	#endregion
}
