/*
 * Redirects the damage to the first card in the chosen target's hive container that is alive or
 * still has a reveal effect, and does nothing when none is found.
 */
using UnityEngine;

public class PulsarBombAbility : DirectDamage {
    public override void Resolve(Card[] targets, int optionalParameter) {
        // Find the first viable target

        Card c = targets[0];
        HiveContainer hc = c.container as HiveContainer;
        int i;
        for (i = 0; hc[i] && (hc[i].IsDead && !hc[i].HasRevealFX); i++) ;

        if (hc[i]) {
            targets = new Card[] { hc[i] };
            base.Resolve(targets, optionalParameter);
        }
    }
}
