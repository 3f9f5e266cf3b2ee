/*
 * Turns non-combat damage from a hive card during block assignment into a counterattack. The proc
 * handler records that hive card as the sole target. On the master client it then zeroes the
 * damage and excess damage, resolves so that this ability's damage hits the hive card, and
 * announces the play. Every client reports the proc as handled.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoneSurvivorAbility : TriggeredAbility {
    public int damage = 2;

    public override void Resolve(Card[] targets, int optionalParameter) {

        if(PhotonNetwork.isMasterClient)
            targets[0].TakeDamage(card, damage);

        base.Resolve(targets, optionalParameter);
    }

    protected override bool ProcHandler(ProcCtx ctx) {
        if (!ctx.isCombatDmg && ctx.type == ProcType.ON_BEFORE_TAKE_DAMAGE && Game.combatPhase == CombatPhase.BLOCK_ASSIGNMENT && ctx.source.type == CardType.HIVE) {
            targets = new List<Card>();
            targets.Add(ctx.source);

            if (PhotonNetwork.isMasterClient) {
                ctx.damage = 0;
                ctx.excessDamage = 0;
                this.Resolve(targets.ToArray(), 0);
                NotificationCenter.NetAnnounce(Notification.ABILITY_PLAYED, card, Index, PhotonTargets.All);
            }
            return true;
        }
        return false;
    }
}
