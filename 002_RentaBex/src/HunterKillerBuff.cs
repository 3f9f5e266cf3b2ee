/*
 * Gives this card a power bonus equal to the current wave when a hive card in its lane is killed,
 * and clears the buff when this card itself is killed. OnTriggered sets powerBonus and then hands
 * off to the base trigger. Resolve then buffs only this card, and only while it is alive and the
 * bonus is positive.
 */
using UnityEngine;

public class HunterKillerBuff : BuffAbility {
    public override void Resolve(Card[] targets, int optionalParameter) {
        if (powerBonus > 0 && !card.IsDead) {
            base.Resolve(new Card[] { card }, optionalParameter);
        }
    }

    protected override bool OnTriggered(object data, Notification n) {
        if (n == Notification.CARD_KILLED) {
            Card c = ((PhotonView)data).GetComponent<Card>();

            if (!c)
                return false;

            if (c == card) {
                ClearBuff();
                return false;
            }

            if (c.type != CardType.HIVE)
                return false;

            // A killed card may already have left its container, so the lane is also looked up
            // through its previous container.
            HiveContainer hc = c.container as HiveContainer;
            if (!hc)
                hc = c.previousContainer as HiveContainer;

            if (!hc) {
                Debug.LogError("Card not in a container");
                return false;
            }

            LaneSlot slot = card.container as LaneSlot;
            if (!slot)
                return false;

            if (slot.lane != hc.lane)
                return false;

            powerBonus = Game.wave;

            return base.OnTriggered(data, n);
        }

        return false;
    }
}
