/*
 * Buffs a card so that the next damage it takes in a hive container also hits the card at the
 * following index there, for the negated armorBonus (an armorBonus of -3 deals 3). The buff is
 * then removed. If the target is last, or the lookup throws and is logged, the buff stays.
 */
using UnityEngine;

public class MedusaAbility : BuffAbility {
    public AbilityEffect damageFX;

    protected override void Buff(Card c) {
        base.Buff(c);
        c.OnTakeDamage += OnTakeDamage;
    }

    protected override void RemoveBuff(Card c) {
        base.RemoveBuff(c);
        c.OnTakeDamage -= OnTakeDamage;
    }

    private bool OnTakeDamage(ProcCtx ctx) {
        Card otherCard = null;
        try {
            HiveContainer container = ctx.target.container as HiveContainer;

            int index = container.IndexOf(ctx.target);

            if (container.Count <= index + 1)
                return false;

            otherCard = container[index + 1];

            if (PhotonNetwork.isMasterClient)
                otherCard.TakeDamage(card, -armorBonus, false);
        } catch (System.Exception e) {
            Debug.LogException(e);
            return false;
        }

        RemoveBuff(ctx.target);

        if (damageFX) {
            damageFX.Play(ctx.target, card);

            if (otherCard)
                damageFX.Play(otherCard, card);
        }

        return true;
    }
}
