/*
 * Counts victories where the number of filled player slots lies between minPlayers and maxPlayers
 * inclusive and the game has at least minDivisions divisions. With the default limits, 3 players
 * and 2 divisions count.
 */
using UnityEngine;

public class MultiWinAchievement : Achievement
{
    public int minPlayers = 1;
    public int maxPlayers = 99;
    public int minDivisions = 1;

    protected override void Awake()
    {
        notification = Notification.VICTORY;
        base.Awake();
    }

    public override void Notify(Notification n, object data)
    {
        int playerCount = 0;
        foreach (var p in Game.instance.players)
        {
            if (p != null)
                playerCount++;
        }

        if (playerCount >= minPlayers
            && playerCount <= maxPlayers
            && Game.instance.divisions.Count >= minDivisions)
        {
            base.Notify(n, data);
        }
    }
}
