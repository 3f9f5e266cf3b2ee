using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// When a buffed card dies, it comes back with 1 HP and, when it was in a lane slot, is placed in
/// slot index 3 of its lane.
/// </summary>
public class ReviveBuff : BuffAbility {
	public bool discardEquip;

	#region implemented abstract members of Ability

	public override void Resolve (Card[] targets, int optionalParameter)
	{
		// A call on a living card applies the buff; calls made through the death proc, with the
		// dying card, do the revive.
		if(this.buffedCards == null || this.buffedCards.Count == 0 || !targets[0].IsDead) {
			base.Resolve (targets, optionalParameter);
			return;
		}

		if(PhotonNetwork.isMasterClient) {
			foreach(Card card in targets) {
				card.Ressurect();

				if(discardEquip && card.type == CardType.TROOP) {
					// The equipment list is copied before trashing, so trashing an item does not
					// change the list being looped over.
					List<ItemCard> equipment = new List<ItemCard>(card.equipment);
					foreach(ItemCard equip in equipment) equip.Trash();
				}

				// Leaves exactly 1 HP.
				card.damage = card.hp - 1;

				LaneSlot slot = card.container as LaneSlot;
				if(slot) {
					slot.lane.nortecSlots[3].AddCard(card);
				}
			}
		}

		if(fx) fx.Play(targets[0], null);

		// The revive happens only once for the card, because its buff is removed afterwards.
		RemoveBuff(targets[0]);
	}

	protected override bool ProcHandler (ProcCtx ctx)
	{
		Resolve(new Card[]{ ctx.source }, 0);
		return false;
	}

	protected override void Buff (Card c)
	{
		base.Buff (c);
		c.OnDeath += ProcHandler;
	}

	protected override void RemoveBuff (Card c)
	{
		base.RemoveBuff (c);
		c.OnDeath -= ProcHandler;
	}

	#endregion


}
