/*
 * Buffs a card so that its next attack deals extra damage, after which the buff removes itself. A
 * damage value of -99 means the extra equals the current wave.
 */
using UnityEngine;

public class IncreaseDmgAbility : BuffAbility {
    public int damage = 2;

    protected override void Buff(Card c) {
        base.Buff(c);
        c.OnBeforeAttack += OnBeforeAttack;
    }

    protected override void RemoveBuff(Card c) {
        c.OnBeforeAttack -= OnBeforeAttack;
        base.RemoveBuff(c);
    }

    private bool OnBeforeAttack(ProcCtx ctx) {
        ctx.damage += damage == -99 ? Game.wave : damage;
        RemoveBuff(ctx.source);
        return true;
    }
}
