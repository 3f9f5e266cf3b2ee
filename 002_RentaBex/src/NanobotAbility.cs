/*
 * Always acts on the item's carrier. An optionalParameter of 0 buffs its power and uses the buff
 * effect. Any other value adds damage prevention instead, with no power bonus, and uses the
 * prevention effect. On a card that is not an item, it logs an error and does nothing.
 */
using UnityEngine;

public class NanobotAbility : BuffAbility {
    public AbilityEffect dmgPreventionFX;
    public AbilityEffect buffFX;

    public int nanobotPowerBuff = 2;
    public int damageToPrevent = 2;

    public override void Resolve(Card[] targets, int optionalParameter) {
        ItemCard item = card as ItemCard;
        if (!item) {
            Debug.LogError("NanobotAbility should be used only on ItemCards");
            return;
        }

        targets = new Card[] { item.equipee };

        if (optionalParameter == 0) {
            fx = buffFX;
            powerBonus = nanobotPowerBuff;
        } else {
            fx = dmgPreventionFX;
            powerBonus = 0;
            item.equipee.DamagePrevention(damageToPrevent, card);
        }

        base.Resolve(targets, optionalParameter, new Card[1] { card });
    }
}
