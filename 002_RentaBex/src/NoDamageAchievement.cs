/*
 * Progresses when the base stays undamaged, either per round or for a whole game. In round mode,
 * damage sets a flag; at round end it progresses if the flag is clear and otherwise clears the
 * flag. In whole-game mode, the first damage stops listening, so no later victory counts.
 */
using UnityEngine;

public class NoDamageAchievement : Achievement
{
    public bool wholeGame;
    protected bool tookDamage = false;

    protected override void Awake()
    {
        notification = Notification.BASE_TOOK_DAMAGE;
        base.Awake();
        if (wholeGame)
            NotificationCenter.AddListener(this, Notification.VICTORY);
        else
            NotificationCenter.AddListener(this, Notification.ROUND_ENDED);
    }

    public override void Notify(Notification n, object data)
    {
        if (n == Notification.BASE_TOOK_DAMAGE)
        {
            if (wholeGame)
            {
                NotificationCenter.RemoveListener(this);
            }
            else
            {
                tookDamage = true;
            }
        }

        if (n == Notification.ROUND_ENDED)
        {
            if (!tookDamage)
            {
                Progress();
            }
            else
            {
                tookDamage = false;
            }
        }

        // A victory also needs baseHP to equal the division count times the difficulty value, so 2
        // divisions at difficulty 3 need 6.
        if (n == Notification.VICTORY && Game.baseHP == Game.instance.divisions.Count * (int)Game.instance.Difficulty)
        {
            Progress();
        }
    }
}
