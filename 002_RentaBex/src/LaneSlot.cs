/*
 * A slot in its lane's row of slots (lane.nortecSlots). A troop or blocking deployable sits at
 * index 0, other items sit behind it, and void mines go at the back. Adding a troop to a slot that
 * already has a troop at its front first slides neighbouring slots' contents toward a slot without
 * a troop. AddCard and RemoveCard keep a troop's equipment with it. CanTakeCard checks the phase
 * and placement rules before a card is accepted.
 */
using UnityEngine;
using System.Collections.Generic;

public class LaneSlot : CardContainer
{
	#region Attributes
	public DivisionLane lane;
	#endregion

	#region Overrides
	public override void AddCard( Card c )
	{
		// Instant cards played during combat keep their current owner; every other card becomes
		// owned by the lane's division.
		if( !c.instant || Game.currentPhase != GamePhase.COMBAT )
			c.Owner = lane.Division;

		// Troops, and deployable items other than the wings and void mines, take the front
		// position.
		if( c.type == CardType.TROOP || ( c.type == CardType.ITEM && ( c as ItemCard ).isDeployable && c.id != CardID.HARPY_BIO_MECH_WINGS && c.id != CardID.VOID_MINE ) )
		{
			// Only a troop at the front forces a shift; any other front card is just pushed back
			// by the insert.
			if( cards.Count > 0 && cards[0].type == CardType.TROOP )
				ShiftFor( c );

			InsertCardAt( c, 0 );

			if( c.type == CardType.TROOP )
			{
				Troop troop = c as Troop;
				// The list is copied because each recursive AddCard removes the item from its old
				// container and equips it again here, which can change troop.equipment while it is
				// being iterated.
				List<ItemCard> equips = new List<ItemCard>( troop.equipment );
				foreach( var equip in equips )
					AddCard( equip );
			}
		}
		else
		{
			// Other cards go at the end, or just ahead of the first void mine.
			int ind = cards.Count;
			if( c.id != CardID.VOID_MINE )
			{
				// Void mines go in the back
				foreach( Card card in cards )
				{
					if( card.id == CardID.VOID_MINE )
					{
						ind = cards.IndexOf( card );
						break;
					}
				}
			}
			// When the card is already here, removing it below moves later entries down by one, so
			// the target index drops with them.
			if( cards.Contains( c ) )
				ind--;


			// The previous container's RemoveCard runs first; when that container is a lane slot,
			// this unequips the item before it is equipped again here.
			if( c.container )
				c.container.RemoveCard( c );

			if( c.type == CardType.ITEM )
			{
				ItemCard item = c as ItemCard;
				if( item.IsEquipment )
				{
					// equip onto the troop in this slot
					Troop t = null;
					// The item is equipped onto the first troop found; with no troop it is
					// inserted without being attached.
					foreach( Card card in cards )
					{
						if( card.type == CardType.TROOP )
						{
							t = card as Troop;
							break;
						}
					}
					if( t )
					{
						t.Equip( item );
					}
				}
			}

			InsertCardAt( c, ind );
		}
	}

	public override void RemoveCard( Card c )
	{
		// The troop's equipment leaves with it through the base removal, so the items stay
		// equipped.
		if( c.type == CardType.TROOP )
		{
			Troop troop = c as Troop;
			foreach( var equip in troop.equipment )
				base.RemoveCard( equip );
		}
		else if( c.type == CardType.ITEM )
		{
			ItemCard item = c as ItemCard;

			// An equipment item removed on its own is unequipped from its troop.
			if( item.IsEquipment && item.equipee )
			{
				item.equipee.Unequip( item );
			}
		}
		base.RemoveCard( c );
	}

	public void ShiftTo( LaneSlot otherSlot )
	{
		// Moves every card, in order, to the front of otherSlot (ahead of a void mine or deployable
		// a free slot may hold), bypassing this class's AddCard so no more shifting or equipping
		// happens.
		for( int at = 0; cards.Count > 0; at++ )
		{
			Card c = cards[0];
			base.RemoveCard( c );
			otherSlot.ShiftCard( c, at );
		}
	}

	/// <summary>
	/// Inserts directly, skipping AddCard's ownership, shifting and equip steps.
	/// </summary>
	protected void ShiftCard( Card c, int index )
	{
		InsertCardAt( c, index );
	}

	/// <summary>
	/// Moves slot contents one place right, starting at index and working back to this slot, so
	/// this slot is emptied last. index is capped at Count - 2 so that index + 1 stays valid; e.g.
	/// with 4 slots and this slot at 1, ShiftRight(2) moves slot 2 into 3, then slot 1 into 2.
	/// </summary>
	public void ShiftRight( int index = int.MaxValue )
	{
		index = Mathf.Min( index, lane.nortecSlots.Count - 2 );
		int i = lane.nortecSlots.IndexOf( this );
		if( i > index )
		{
			Debug.LogError( "LaneSlot ShiftRight error, check lanes" );
			return;
		}
		for( ; index >= i; index-- )
		{
			lane.nortecSlots[index].ShiftTo( lane.nortecSlots[index + 1] );
		}
	}

	/// <summary>
	/// Mirror of ShiftRight: moves slots index through i one place left, starting at index, so this
	/// slot is emptied last. index is at least 1 so that index - 1 stays valid.
	/// </summary>
	void ShiftLeft( int index = 1 )
	{
		index = Mathf.Max( index, 1 );
		int i = lane.nortecSlots.IndexOf( this );
		if( i < 0 || i < index )
		{
			Debug.LogError( "LaneSlot ShiftLeft error, check lanes" );
			return;
		}

		for( ; index <= i; index++ )
		{
			lane.nortecSlots[index].ShiftTo( lane.nortecSlots[index - 1] );
		}
	}

	void ShiftFor( Card c )
	{
		var otherContainer = c.container as LaneSlot;
		int myIndex = lane.nortecSlots.IndexOf( this );
		if( otherContainer && otherContainer.lane == lane )
		{
			if( otherContainer == this ) return; // no shifting needed
			// The moving troop leaves its old slot first, making that slot the gap the others
			// shift toward; the shift starts at the gap's neighbour, and the gap keeps what it holds.
			otherContainer.RemoveCard( c );
			
			// If the gap is to the right, the slots between here and the gap move right; e.g. this
			// slot at 1 and the gap at 3 gives ShiftRight(2), which moves 2 into 3 and then 1 into
			// 2.
			if( myIndex < lane.nortecSlots.IndexOf( otherContainer ) )
				ShiftRight( lane.nortecSlots.IndexOf( otherContainer ) - 1 );
			else
				ShiftLeft( lane.nortecSlots.IndexOf( otherContainer ) + 1 );
		}
		else
		{
			// find first container without troops and shift toward it
			otherContainer = null;
			foreach( var cont in lane.nortecSlots )
			{
				if( cont == this ) continue;
				if( cont.cards.Count == 0 || cont.cards[0].type != CardType.TROOP )
				{
					otherContainer = cont;
					break;
				}
			}
			if( !otherContainer )
			{
				Debug.LogError( "Something is really wrong here!" );
				return;
			}

			if( lane.nortecSlots.IndexOf( otherContainer ) < myIndex )
				ShiftLeft( lane.nortecSlots.IndexOf( otherContainer ) + 1 );
			else
				ShiftRight( lane.nortecSlots.IndexOf( otherContainer ) - 1 );
		}
	}

	public override bool CanTakeCard( Card c )
	{
		// Lane slots accept cards only during the deploy and combat phases.
		if( Game.currentPhase != GamePhase.DEPLOY && Game.currentPhase != GamePhase.COMBAT ) return false;
		if( c.type == CardType.TROOP || ( c.id != CardID.VOID_MINE && c.id != CardID.HARPY_BIO_MECH_WINGS && c is ItemCard && ( c as ItemCard ).isDeployable ) )
		{
			// A troop already here can be displaced only if another slot has no troop at its front
			// to shift toward, or if the incoming card is moving within the same lane, where its
			// old slot becomes the gap.
			if( cards.Count > 0 && cards[0].type == CardType.TROOP )
			{
				// empty container exists
				for( int i = 0; i < lane.nortecSlots.Count; i++ )
				{
					if( lane.nortecSlots[i] == this ) continue;
					Card card = lane.nortecSlots[i][0];
					if( !card || card.type != CardType.TROOP )
					{
						return true;
					}
				}
				// other deployables in current lane
				var oc = c.container as LaneSlot;
				if( oc && oc != this && oc.lane == lane ) return true;

				return false;
			}
			else
			{
				// check only if container valid
				return base.CanTakeCard( c );
			}
		}
		else if( c.type == CardType.ITEM )
		{
			ItemCard item = c as ItemCard;
			if( item.isDeployable && !item.IsEquipment )
			{
				// The only non-equipment deployable
				if( item.id == CardID.VOID_MINE )
					return true;
				else
				{
					// Other non-equipment deployables are refused while a troop is in the slot.
					foreach( Card card in cards )
					{
						if( card.type == CardType.TROOP )
						{
							return false;
						}
					}
					return base.CanTakeCard( c );
				}
			}
			else if( item.IsEquipment )
			{
				// equipment
				// bio-mech wings only deployable in combat
				if( Game.currentPhase == GamePhase.COMBAT && item.id == CardID.HARPY_BIO_MECH_WINGS )
				{
					// During combat the wings are accepted if any slot in the lane, this one
					// included, is empty or has no troop at its front.
					for( int i = 0; i < lane.nortecSlots.Count; i++ )
					{
						if( lane.nortecSlots[i].Count <= 0 ) return true;
						Card card = lane.nortecSlots[i][0];
						if( !card || card.type != CardType.TROOP )
						{
							return true;
						}
					}
					return false;
				}
				else
				{
					// Other equipment needs a troop in this slot that accepts it; the first troop
					// found decides.
					foreach( Card card in cards )
					{
						if( card.type == CardType.TROOP )
						{
							Troop troop = card as Troop;
							return troop.CanEquip( item );
						}
					}
					return false;
				}
			}
		}

		return false;
	}

	#endregion
}
