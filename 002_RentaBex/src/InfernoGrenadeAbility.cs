/*
 * Equips this item onto each target and deals its direct damage through the base class. Each
 * target is then watched: its attacks hurt the attack's source, and an advance notice hurts the
 * carrier itself. Listeners for kill, burn and advance notices are added in Start and removed in
 * OnDestroy. When the last watched card is killed or burned, the item loses its equipment trait.
 */
using UnityEngine;
using System.Collections.Generic;

public class InfernoGrenadeAbility : DirectDamage, IEventListener {
    public int damageOnAttack = 1;
    public int damageOnAdvancement = 1;
    private List<Card> watchedCards = new List<Card>();

    private void Start() {
        NotificationCenter.AddListener(this, Notification.CARD_KILLED);
        NotificationCenter.AddListener(this, Notification.CARD_BURNED);
        NotificationCenter.AddListener(this, Notification.CARD_ADVANCED);
    }

    private void OnDestroy() {
        NotificationCenter.RemoveListener(this);
    }

    public override void Resolve(Card[] targets, int optionalParameter) {

        if (PhotonNetwork.isMasterClient)
            card.container.RemoveCard(card);

        foreach(Card c in targets) {
            watchedCards.Add(c);
            c.Equip(card as ItemCard);
            c.OnAttack += OnAttack;
        }

        (card as ItemCard).traits.Add(ItemTrait.EQUIPMENT);
        
        base.Resolve(targets, optionalParameter);
    }

    private bool OnAttack(ProcCtx ctx) {
        DoDamage(ctx.source, damageOnAttack);
        return false;
    }

    /// <summary>
    /// Damage is applied only on the master client, while the effect plays on every client.
    /// </summary>
    private void DoDamage(Card c, int damage) {
        if (PhotonNetwork.isMasterClient) {
            c.TakeDamage(card, damage);
        }

        if (fx)
            fx.Play(c, card);
    }

    public void Notify(Notification n, object data) {
        Card c = ((PhotonView)data).GetComponent<Card>();
        if (!c) return;

        // Notices about cards that never received this item are ignored.
        if (!watchedCards.Contains(c)) return;

        if (n == Notification.CARD_ADVANCED) {
            DoDamage(c, damageOnAdvancement);
        }

        if (n == Notification.CARD_KILLED || n == Notification.CARD_BURNED) {

            watchedCards.Remove(c);

            if (watchedCards.Count == 0) {
                (card as ItemCard).traits.Remove(ItemTrait.EQUIPMENT);
            }
        }

    }
}
