// Stand-in of the third-party FX timer (see README.md): F3DTime.time runs callbacks every interval, on the engine's frames.
using System;
using System.Collections.Generic;
using UnityEngine;

public class F3DTime : MonoBehaviour
{
	sealed class Timer
	{
		public int id;
		public float interval;
		public float next;
		public int remaining; // -1: until removed
		public Action callback;
	}

	static F3DTime instance;
	static int lastId;
	readonly List<Timer> timers = new List<Timer>();

	/// <summary>The timer service, made on first use and kept across scenes.</summary>
	public static F3DTime time
	{
		get
		{
			if (!instance)
			{
				var go = new GameObject("F3DTime");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<F3DTime>();
			}
			return instance;
		}
	}

	/// <summary>Calls callback every interval seconds until RemoveTimer; returns the timer's id.</summary>
	public int AddTimer(float interval, Action callback)
	{
		return AddTimer(interval, -1, callback);
	}

	/// <summary>Calls callback count times, interval seconds apart (the first after one interval).</summary>
	public int AddTimer(float interval, int count, Action callback)
	{
		var t = new Timer { id = ++lastId, interval = interval, next = Time.time + interval, remaining = count, callback = callback };
		if (count != 0)
			timers.Add(t);
		return t.id;
	}

	public void RemoveTimer(int id)
	{
		timers.RemoveAll(t => t.id == id);
	}

	void Update()
	{
		foreach (Timer t in timers.ToArray())
		{
			if (!timers.Contains(t) || Time.time < t.next)
				continue;
			t.next += Mathf.Max(t.interval, Time.deltaTime);
			if (t.remaining > 0 && --t.remaining == 0)
				timers.Remove(t);
			t.callback();
		}
	}
}
