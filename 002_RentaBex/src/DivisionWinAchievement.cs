/// <summary>
/// Counts one victory for each division with the configured id that the local player controls, so
/// two such divisions count twice.
/// </summary>
public class DivisionWinAchievement : Achievement
{
    public CardID division;

    protected override void Awake()
    {
        notification = Notification.VICTORY;
        base.Awake();
    }

    public override void Notify(Notification n, object data)
    {
        foreach (var d in Game.instance.divisions)
        {
            if (d.id == division && d.controller.IsMe)
            {
                base.Notify(n, data);
            }
        }
    }
}
