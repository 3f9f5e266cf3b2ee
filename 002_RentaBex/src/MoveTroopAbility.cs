/*
 * Moves cardToMove into a lane slot the player picks. CanTarget rejects every card, so
 * TargetContainer stores a slot that can take the card and makes cardToMove the sole target.
 * Resolve plays the target there, and skips when no slot is stored or the card is already in that
 * slot.
 */
using UnityEngine;

public class MoveTroopAbility : TriggeredAbility {
    public CardContainer moveToContainer;
    public Card cardToMove;

    public override void Resolve(Card[] targets, int optionalParameter) {
        cardToMove = null;

        if (!moveToContainer) return;
        if (moveToContainer == targets[0].container) return;

        targets[0].Play(moveToContainer);

        base.Resolve(targets, optionalParameter);
    }

    public override bool CanTarget(Card card) {
        return false;
    }

    public override bool TargetContainer(CardContainer container) {
        LaneSlot slot = container as LaneSlot;
        if (slot && slot.CanTakeCard(cardToMove)) {
            moveToContainer = slot;

            targets.Clear();
            targets.Add(cardToMove);

            return true;
        }

        return false;
    }
}
