/*
 * Counts the local player's instant item cards within each round, from both card-played and
 * ability-played notifications, and resets the count at every round start. From the third one on,
 * each calls the base Notify, which progresses only when that notification is ABILITY_PLAYED.
 */
using UnityEngine;

public class PlayInstantAchievement : Achievement
{
    protected int instantsPlayed;
    const int INSTANTS_TO_COMPLETE = 3;

    protected override void Awake()
    {
        notification = Notification.ABILITY_PLAYED;
        base.Awake();
        NotificationCenter.AddListener(this, Notification.ROUND_STARTED);
        NotificationCenter.AddListener(this, Notification.CARD_PLAYED);
    }

    public override void Notify(Notification n, object data)
    {
        if (n == Notification.ROUND_STARTED)
        {
            instantsPlayed = 0;
            return;
        }

        Card card = null;

        if (n == Notification.CARD_PLAYED)
        {
            var pv = (PhotonView)data;
            card = pv.GetComponent<Card>();
        }

        if (n == Notification.ABILITY_PLAYED)
        {
            // ABILITY_PLAYED data is an array whose first item is the card's PhotonView.
            var args = (object[])data;
            card = (args[0] as PhotonView).GetComponent<Card>();
        }

        if (card && card.instant && card.type == CardType.ITEM && card.owner && card.owner.controller.IsMe)
        {
            instantsPlayed++;
            if (instantsPlayed >= INSTANTS_TO_COMPLETE)
            {
                base.Notify(n, data);
            }
        }
    }
}
