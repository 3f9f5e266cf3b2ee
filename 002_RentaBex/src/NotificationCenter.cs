using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Delivers notifications to the listeners registered for them. Announce is local and hands the
/// data over unchanged. NetAnnounce reaches this client's listeners at once and the other clients
/// through the RPC of the NotificationCenter component on the game object (Game/Game); a card
/// arrives as its PhotonView, a card with a number as object[] { PhotonView, int }, a number boxed.
/// </summary>
public class NotificationCenter : Photon.MonoBehaviour
{
	static readonly Dictionary<Notification, List<IEventListener>> listeners = new Dictionary<Notification, List<IEventListener>>();
	static NotificationCenter relay;

	void Awake() { relay = this; }

	public static void AddListener(IEventListener listener, Notification n)
	{
		List<IEventListener> list;
		if (!listeners.TryGetValue(n, out list)) listeners[n] = list = new List<IEventListener>();
		if (!list.Contains(listener)) list.Add(listener);
	}

	public static void RemoveListener(IEventListener listener)
	{
		foreach (List<IEventListener> list in listeners.Values) list.Remove(listener);
	}

	public static void RemoveListener(IEventListener listener, Notification n)
	{
		List<IEventListener> list;
		if (listeners.TryGetValue(n, out list)) list.Remove(listener);
	}

	public static void Announce(Notification n) { Announce(n, null); }

	public static void Announce(Notification n, object data)
	{
		List<IEventListener> list;
		if (!listeners.TryGetValue(n, out list)) return;
		// A listener added during delivery waits for the next announcement; one removed is skipped.
		foreach (IEventListener l in list.ToArray())
			if (list.Contains(l)) l.Notify(n, data);
	}

	public static void NetAnnounce(Notification n) { Send(n, 0, null, 0); }

	public static void NetAnnounce(Notification n, Card c) { Send(n, 1, c ? c.photonView : null, 0); }

	public static void NetAnnounce(Notification n, int value, PhotonTargets targets) { Send(n, 2, null, value); }

	public static void NetAnnounce(Notification n, Card c, int value, PhotonTargets targets = PhotonTargets.All) { Send(n, 3, c.photonView, value); }

	static void Send(Notification n, int kind, PhotonView view, int value)
	{
		Receive(n, kind, view, value);
		if (relay) relay.photonView.RPC("RPC_NetAnnounce", PhotonTargets.Others, (int)n, kind, view ? view.viewID : -1, value);
	}

	[PunRPC]
	void RPC_NetAnnounce(int n, int kind, int viewID, int value)
	{
		Receive((Notification)n, kind, viewID == -1 ? null : PhotonView.Find(viewID), value);
	}

	static void Receive(Notification n, int kind, PhotonView view, int value)
	{
		object data = null;
		if (kind == 1) data = view;
		else if (kind == 2) data = value;
		else if (kind == 3) data = new object[] { view, value };
		Announce(n, data);
	}
}
