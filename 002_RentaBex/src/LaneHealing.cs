/*
 * Heals the chosen card together with the first card of every other occupied nortec slot in the
 * chosen card's lane, by passing the larger target list to the base heal. The chosen card must be
 * in a lane slot.
 */
using UnityEngine;
using System.Collections.Generic;

public class LaneHealing : Healing {
    public override void Resolve(Card[] targets, int optionalParameter) {
        List<Card> healed = new List<Card>();
        healed.Add(targets[0]);
        Card target = targets[0];

        LaneSlot containerSlot = target.container as LaneSlot;
        foreach (LaneSlot slot in containerSlot.lane.nortecSlots) {
            if (slot[0] != target && slot[0] != null) {
                healed.Add(slot[0]);
            }
        }

        base.Resolve(healed.ToArray(), optionalParameter);
    }
}
