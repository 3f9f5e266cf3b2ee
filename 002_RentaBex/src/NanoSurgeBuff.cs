/*
 * Besides the stat buff, gives the buffed card its own instance of a triggered damage ability made
 * from a prefab. When the buff is removed, that instance is finalized, detached from the card and
 * destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class NanoSurgeBuff : BuffAbility {
    public string damageTargettingText;
    public TriggeredAbility damageAbilityPrefab;
    private TriggeredAbility damageAbility;
    public int damage = 2;

    protected override void Buff(Card c) {
        base.Buff(c);

        damageAbility = Instantiate(damageAbilityPrefab);
        damageAbility.card = c;
        c.triggeredAbilities.Add(damageAbility);
    }

    protected override void RemoveBuff(Card c) {
        base.RemoveBuff(c);

        damageAbility.FinalizeAbility();
        c.triggeredAbilities.Remove(damageAbility);
        Destroy(damageAbility.gameObject);
    }
}
