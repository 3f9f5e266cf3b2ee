/// <summary>
/// Counts card-played notifications only for hero troops whose owner's controller is the local
/// player. The notification data must be the card's PhotonView.
/// </summary>
public class DeployHeroicAchievement : Achievement
{
    protected override void Awake()
    {
        notification = Notification.CARD_PLAYED;
        base.Awake();
    }

    public override void Notify(Notification n, object data)
    {
        var pv = (PhotonView)data;
        var card = pv.GetComponent<Card>();

        if (card.id.IsHeroTroop() && card.owner && card.owner.controller.IsMe)
        {
            base.Notify(n, data);
        }
    }
}
