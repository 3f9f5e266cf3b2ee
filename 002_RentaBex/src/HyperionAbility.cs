using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Each target, on its next damage while this card is a living troop, takes this ability's damage
/// once more.
/// </summary>
public class HyperionAbility : Ability {
    public int damage = 4;

    public override void Resolve(Card[] targets, int optionalParameter) {
        if (targets != null)
            foreach (Card c in targets)
                c.OnTakeDamage += OnTakeDamage;

        if (targets != null)
            this.targets = new List<Card>(targets);
        else
            this.targets = null;

        usesThisRound++;
        usesThisGame++;
    }

    private bool OnTakeDamage(ProcCtx ctx) {
        if (!card || !card.IsAlive || card.type != CardType.TROOP)
            return false;

        // Unsubscribing before dealing damage makes the effect fire once per target.
        ctx.target.OnTakeDamage -= OnTakeDamage;

        // Only the host applies damage; every client plays the effect.
        if(PhotonNetwork.isMasterClient)
            ctx.target.TakeDamage(card, damage);

        PlayEffect();

        return true;
    }
}
