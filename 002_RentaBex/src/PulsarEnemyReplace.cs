/*
 * Lets a player peek at an unrevealed hive card and decide whether to replace it. PrePlay reveals
 * the card on this client and zooms in on it. Resolve with a positive parameter has the master
 * client insert the top card of that wave's hive deck at the same index and trash the original.
 * Zero hides the card again, and either way the zoom is cleared.
 */
using UnityEngine;

public class PulsarEnemyReplace : Ability {
    private Card revealed;

    public override void PrePlay(Card[] targets) {
        base.PrePlay(targets);

        revealed = targets[0];
        targets[0].ClientReveal(true, false);
        GameController.FullZoom(targets[0].view);
    }

    public override void Resolve(Card[] targets, int optionalParameter) {
        if (PhotonNetwork.isMasterClient && optionalParameter > 0) {
            Card top = targets[0];
            Card replace = Game.hiveDecks[top.wave - 1].GetTopCard();

            top.container.InsertCardAt(replace, top.container.cards.IndexOf(top));
            top.Trash(null, false);
        }

        if(optionalParameter == 0 && revealed) {
            revealed.ClientReveal(false, false);
        }

        GameController.FullZoom(null);

        base.Resolve(targets, optionalParameter);
    }

    public override bool CanTarget(Card card) {
        if (base.CanTarget(card))
            return !card.revealed;

        return false;
    }
}
