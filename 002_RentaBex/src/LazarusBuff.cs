using UnityEngine;

/// <summary>
/// Before reviving, the dying buffed card also gets the heal-on-advance buff in triggered ability
/// 0.
/// </summary>
public class LazarusBuff : ReviveBuff {
    public override void Resolve(Card[] targets, int optionalParameter) {

        if(buffedCards != null && buffedCards.Count > 0 && targets[0].IsDead) {
            HealOnAdvanceBuff ability = card.triggeredAbilities[0] as HealOnAdvanceBuff;
            ability.Resolve(targets, optionalParameter);
        }

        base.Resolve(targets, optionalParameter);
    }
}
