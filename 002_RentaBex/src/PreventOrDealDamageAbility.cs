/*
 * Chooses its action by target type: hive cards take damage and troops gain damage prevention.
 * Each amount is raised by the current weather bonus, and a setting of -99 stands for the current
 * wave. Damage and prevention are applied on the master client. The effect passed to the base is
 * the one for the last hive or troop target.
 */
using UnityEngine;

public class PreventOrDealDamageAbility : Ability {
    public AbilityEffect dmgPreventionFX;
    public AbilityEffect dmgFX;
    public WeatherBonus weatherBonus;

    public int damageToDeal = 3;
    public int damageToPrevent = 3;

    public override void Resolve(Card[] targets, int optionalParameter) {
        foreach (Card c in targets) {
            if (c.type == CardType.HIVE) {
                int damage = damageToDeal != -99 ? damageToDeal : Game.wave;
                damage += weatherBonus.CurrentBonus;
                if (PhotonNetwork.isMasterClient)
                    c.TakeDamage(card, damage);

                fx = dmgFX;
            }

            if (c.type == CardType.TROOP) {

                int damage = damageToPrevent != -99 ? damageToPrevent : Game.wave;
                damage += weatherBonus.CurrentBonus;
                if (PhotonNetwork.isMasterClient)
                    c.DamagePrevention(damage, card);

                fx = dmgPreventionFX;
            }
        }

        base.Resolve(targets, optionalParameter);
    }
}
