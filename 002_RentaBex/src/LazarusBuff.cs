using UnityEngine;

/// <summary>
/// Before reviving, the cards already buffed also get the heal-on-advance buff in triggered ability
/// 0.
/// </summary>
public class LazarusBuff : ReviveBuff {
    public override void Resolve(Card[] targets, int optionalParameter) {

        if(buffedCards != null && buffedCards.Count > 0) {
            HealOnAdvanceBuff ability = card.triggeredAbilities[0] as HealOnAdvanceBuff;
            ability.Resolve(buffedCards.ToArray(), optionalParameter);
        }

        base.Resolve(targets, optionalParameter);
    }
}
