/// <summary>
/// Pairs a hive and a nortec card fighting in a lane; constructing it sets both cards' lastCombat
/// to this instance.
/// </summary>
public class CombatCtx
{
    public Card hiveCard;
    public Card nortecCard;
    public DivisionLane lane;

    public bool hiveAttacks;
    public bool nortecAttacks;

    public CombatCtx(Card h, Card n, DivisionLane l)
    {
        hiveCard = h; nortecCard = n; lane = l;
        hiveCard.lastCombat = nortecCard.lastCombat = this;
    }
}
