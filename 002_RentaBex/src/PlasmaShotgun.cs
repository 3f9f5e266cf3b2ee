/*
 * During block assignment, cancels the reveal of targets in this card's lane. Targets must have a
 * reveal effect and sit in a hive container of the same lane as this card's slot. The master
 * client marks each target's reveal as canceled and trashes this card.
 */
using UnityEngine;

public class PlasmaShotgun : Ability {

    public override void Resolve(Card[] targets, int optionalParameter) {
        if (PhotonNetwork.isMasterClient) {
            foreach (Card c in targets)
                c.revealCanceled = true;

            card.Trash(null, false);
        }

        base.Resolve(targets, optionalParameter);
    }

    public override bool CanTarget(Card card) {
        if (!card.HasRevealFX)
            return false;

        if (!base.CanTarget(card))
            return false;

        LaneSlot slot = this.card.container as LaneSlot;
        if (!slot)
            return false;

        DivisionLane lane = slot.lane;

        HiveContainer container = card.container as HiveContainer;

        if (!container)
            return false;

        return lane == container.lane;
    }

    public override bool CanBePlayed {
        get {
            if (Game.combatPhase != CombatPhase.BLOCK_ASSIGNMENT)
                return false;
            return base.CanBePlayed;
        }
    }
}
