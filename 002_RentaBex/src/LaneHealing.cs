using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Heals the targeted card plus every other occupied nortec slot in its lane.
/// </summary>
public class LaneHealing : Healing {
    public override void Resolve(Card[] targets, int optionalParameter) {
        List<Card> l = new List<Card>();
        l.Add(targets[0]);
        Card c = targets[0];

        // The first target must sit in a LaneSlot, or this throws.
        LaneSlot containerSlot = c.container as LaneSlot;
        foreach (LaneSlot s in containerSlot.lane.nortecSlots) {
            if (s[0] != c && s[0] != null) {
                l.Add(s[0]);
            }
        }

        base.Resolve(l.ToArray(), optionalParameter);
    }
}
