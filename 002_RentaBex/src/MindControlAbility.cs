/*
 * Works in two stages. The first stage shields the targets: their next incoming damage loses up to
 * half (rounded up) of the HP of the top card of the current wave's hive deck, taking excess
 * damage first. That enemy is highlighted for every client and kept as topEnemy. While topEnemy is
 * set, the ability can be played again to deal half the enemy's power (rounded up) to other
 * revealed hive cards, after which the master client trashes the enemy. Fight-end or phase-end
 * notices remove the shield and reset the stage.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MindControlAbility : TriggeredAbility, IEventListener {
    private Enemy topEnemy;
    private Card[] protectedCards;
    [TextArea(2, 5)]
    public string alternateHelpText;
    protected string originalHelpText;
    public AbilityEffect alternateFX;

    protected override void Start() {
        originalHelpText = targettingText;
        base.Start();
    }

    /// <summary>
    /// Without a stored enemy this is the first stage. The ability adds itself to the card's
    /// triggered abilities so it can be played again, and listens for highlight notices and for the
    /// end of the fight or phase.
    /// </summary>
    public override void Resolve(Card[] targets, int optionalParameter) {
        if (!topEnemy) {

            foreach (Card c in targets)
                c.OnBeforeTakeDamage += OnBeforeTakeDamage;
            protectedCards = targets;

            card.triggeredAbilities.Add(this);
            NotificationCenter.AddListener(this, Notification.COMBAT_FIGHT_ENDED);
            NotificationCenter.AddListener(this, Notification.PHASE_ENDED);
            NotificationCenter.AddListener(this, Notification.HIVE_CARD_HIGHLIGHTED);

            base.Resolve(targets, optionalParameter);
        } else {
            if (PhotonNetwork.isMasterClient) {
                // Example: an enemy with power 5 deals CeilToInt(2.5) = 3 damage to each target.
                int damage = Mathf.CeilToInt((float)topEnemy.power / 2);

                foreach (Card c in targets)
                    c.TakeDamage(card, damage);
            }

            if (alternateFX) {
                alternateFX.Play(new List<Card>(targets), topEnemy, null);
            }

            if (PhotonNetwork.isMasterClient)
                RemoveEnemy();

            targettingText = originalHelpText;
            topEnemy = null;
        }
    }

    public override bool CanBePlayed {
        get {
            if (Game.combatPhase == CombatPhase.COMBAT_START)
                return false;

            if (topEnemy) {
                targettingText = alternateHelpText;
                return true;
            }

            return base.CanBePlayed;
        }
    }

    private bool OnBeforeTakeDamage(ProcCtx ctx) {
        ctx.target.OnBeforeTakeDamage -= OnBeforeTakeDamage;

        if (PhotonNetwork.isMasterClient) {
            // The enemy is read only on the master client. Other clients learn it from the
            // HIVE_CARD_HIGHLIGHTED notice, which carries this card's view id.
            topEnemy = Game.hiveDecks[Game.wave - 1].GetTopCard() as Enemy;

            // Example: enemy HP 7 gives 4 points of protection. With excess damage 1 and damage 5,
            // excess drops to 0 and damage drops to 2.
            int protectedDamage = Mathf.CeilToInt((float)topEnemy.hp / 2);

            for (; protectedDamage > 0 && ctx.excessDamage > 0; protectedDamage--)
                ctx.excessDamage--;

            int newDamage = 0;
            while (protectedDamage > 0 && ctx.damage > 0) {
                ctx.damage--;
                protectedDamage--;
                newDamage++;
            }

            NotificationCenter.NetAnnounce(Notification.HIVE_CARD_HIGHLIGHTED, topEnemy, card.photonView.viewID, PhotonTargets.All);
            NotificationCenter.NetAnnounce(Notification.ABILITY_TRIGGERED, card, Index, PhotonTargets.All);
        }

        if (fx)
            fx.Play(ctx.target, topEnemy);

        return true;
    }

    public override bool CanTarget(Card card) {
        if (topEnemy) {
            // Second-stage targets must be revealed hive cards, other than the enemy itself, that
            // are still in a container.
            return card.type == CardType.HIVE && card.revealed && card != topEnemy && card.container;
        } else {
            return base.CanTarget(card);
        }
    }

    public override void Notify(Notification n, object data) {
        if (n == Notification.COMBAT_FIGHT_ENDED || n == Notification.PHASE_ENDED) {
            foreach(Card c in protectedCards)
                c.OnBeforeTakeDamage -= OnBeforeTakeDamage;

            NotificationCenter.RemoveListener(this, Notification.COMBAT_FIGHT_ENDED);
            NotificationCenter.RemoveListener(this, Notification.PHASE_ENDED);
            NotificationCenter.RemoveListener(this, Notification.HIVE_CARD_HIGHLIGHTED);
            topEnemy = null;
            card.triggeredAbilities.Remove(this);
            targettingText = originalHelpText;
        }

        if(n == Notification.HIVE_CARD_HIGHLIGHTED) {
            object[] args = (object[])data;
            // The second argument is the view id of the card that asked for the highlight, so only
            // this card's own highlight sets topEnemy.
            Card c = PhotonView.Find((int)args[1]).GetComponent<Card>();
            if(c == card) {
                topEnemy = (args[0] as PhotonView).GetComponent<Enemy>();
                targettingText = alternateHelpText;
                NotificationCenter.RemoveListener(this, Notification.HIVE_REVEALED);
            }
        }

        base.Notify(n, data);
    }

    private void RemoveEnemy() {
        if (topEnemy) {
            topEnemy.Trash(null, false);
            topEnemy = null;
        }
    }

    /// <summary>
    /// Abandoning the second stage trashes the held enemy.
    /// </summary>
    public override void CancelTargeting() {
        RemoveEnemy();
        base.CancelTargeting();
    }

    protected override bool OnTriggered(object data, Notification n) {
        Debug.LogError("Anyone calling me?");
        return true;
    }
}
