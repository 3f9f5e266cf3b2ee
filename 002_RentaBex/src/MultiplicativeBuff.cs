/*
 * Scales its bonuses by the buffed card's own stats. The inspector values, saved in Awake, act as
 * multipliers, so a power multiplier of 1 on a 3-power card adds 3.
 */
using UnityEngine;

public class MultiplicativeBuff : BuffAbility {
    private int originalPowerBuff;
    private int originalHPBuff;
    private int originalArmorBuff;

    private void Awake() {
        originalPowerBuff = powerBonus;
        originalHPBuff = hpBonus;
        originalArmorBuff = armorBonus;
    }

    protected override void Buff(Card c) {
        powerBonus = originalPowerBuff * c.power;
        hpBonus = originalHPBuff * c.hp;
        armorBonus = originalArmorBuff * c.armorValue;

        base.Buff(c);
    }
}
