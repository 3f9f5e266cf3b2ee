// A rule help text: it listens for its notifications, asks the popup to show it when ShouldShow holds
// for one of showOn, and to close it when ShouldClose holds for one of closeOn. Each shows once.
using System.Collections.Generic;
using UnityEngine;

public abstract class RuleExplanation : MonoBehaviour, IEventListener
{
	public List<Notification> showOn = new List<Notification>();
	public List<Notification> closeOn = new List<Notification>();
	[TextArea]
	public string explanation;

	/// <summary>The notification being handled and its data, for ShouldShow and ShouldClose.</summary>
	protected Notification currentNotification;
	protected object currentNotificationData;

	bool shown;

	public abstract bool ShouldShow();
	public abstract bool ShouldClose();

	protected virtual void Awake()
	{
		foreach (Notification n in showOn)
			NotificationCenter.AddListener(this, n);
		foreach (Notification n in closeOn)
			if (!showOn.Contains(n))
				NotificationCenter.AddListener(this, n);
	}

	protected virtual void OnDestroy()
	{
		NotificationCenter.RemoveListener(this);
	}

	public void Notify(Notification n, object data)
	{
		RuleExplanationPopup popup = RuleExplanationPopup.instance;
		if (!popup)
			return;
		currentNotification = n;
		currentNotificationData = data;
		if (popup.Current == this)
		{
			if (closeOn.Contains(n) && ShouldClose())
				popup.Close();
		}
		else if (!shown && !popup.Current && showOn.Contains(n) && ShouldShow())
		{
			shown = true;
			popup.Show(this);
		}
	}
}
