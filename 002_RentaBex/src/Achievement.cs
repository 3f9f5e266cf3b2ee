/*
 * Counts how many times one notification arrives and, when the count reaches toComplete, awards
 * the achievement through AchievementManager and stops listening. Awake subscribes to the chosen
 * notification, and Notify calls Progress only for that one, so subclasses filter events by
 * overriding Notify and calling the base. Progress passes each step to the manager's tracking and,
 * short of completion, checks for milestones.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class Achievement : MonoBehaviour, IEventListener
{
    public AchievementID id;
    public string name;
    [TextArea(3, 10)]
    public string description;
    public string trackingStat;
    public Notification notification = Notification.NONE;
    public int toComplete = 1;

    public string GPGSAchievementID;
    protected bool completed = false;
    public int progressCount = 0;
    /// <summary>
    /// Fraction done is count over toComplete, so 2 of 8 gives 0.25. The setter rounds back to a
    /// count: 0.3 with toComplete 8 gives 2.4 and stores 2.
    /// </summary>
    public double progressPercent
    {
        get { return (double)progressCount / (double)toComplete; }
        set { progressCount = (int)Math.Round((value * toComplete)); }
    }

    protected virtual void Awake()
    {
        NotificationCenter.AddListener(this, notification);
    }

    public bool Completed
    {
        get { return completed; }
        set
        {
            // A completed achievement that is reset listens again, as it did from Awake.
            if (completed && !value)
                Awake();
            completed = value;
            if (completed)
            {
                NotificationCenter.RemoveListener(this);
                progressCount = toComplete;
            }
        }
    }

    public void Progress()
    {
        progressCount++;
        AchievementManager.TrackProgress(this);

        if (progressCount >= toComplete)
        {
            AchievementManager.Award(this);
            Completed = true;
        }
        else
        {
            ReportProgress();
        }
    }

    protected void ReportProgress()
    {
        // A multiple of 4 reports at quarters, so 8 reports at counts 2, 4 and 6. Otherwise it
        // reports every 2 * (toComplete / 10) counts, so 50 reports at 10, 20, 30 and 40, and
        // anything under 10 never reports.
        if (toComplete % 4 == 0)
        {
            if (progressPercent == 0.25 || progressPercent == 0.50 || progressPercent == 0.75)
            {
                AchievementManager.ReportProgress(this);
            }
        }
        else
        {
            int smallUnit = toComplete / 10;
            if (smallUnit > 0 && progressCount % (2 * smallUnit) == 0)
            {
                AchievementManager.ReportProgress(this);
            }
        }
    }

    void OnDestroy()
    {
        NotificationCenter.RemoveListener(this);
    }

    public virtual void Notify(Notification n, object data)
    {
        if (n == notification)
        {
            Progress();
        }
    }
}
