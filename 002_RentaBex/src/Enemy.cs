/*
 * Enemy cards can never be played. When trashed, they unequip, burn and announce CARD_TRASHED. On
 * the next frame, each triggered ability is finalized, and any entry that is not a
 * TriggeredAbility is logged and skipped.
 */
using UnityEngine;
using System.Collections;

public class Enemy : Card
{
    public bool boss;

    public override void Trash( CardContainer target = null, bool force = false )
    {
        UnequipAll();
        Burn();
        NotificationCenter.NetAnnounce( Notification.CARD_TRASHED, this );
        StartCoroutine(DoFinalize());
    }

    IEnumerator DoFinalize()
    {
        yield return null;

        foreach (Ability a in triggeredAbilities)
        {
            TriggeredAbility ta = a as TriggeredAbility;
            if (!ta)
            {
                Debug.LogErrorFormat(a, "'{0}' isnt a TriggeredAbility", a);
                continue;
            }
            ta.FinalizeAbility();
        }
    }

    public override bool CanPlay
    {
        get
        {
            return false;
        }
    }
}
