// Stand-in for the effects pack's F3DTime: repeating and counted timers, ticked in its Update.
using System;
using System.Collections.Generic;
using UnityEngine;

public class F3DTime : MonoBehaviour
{
	public static F3DTime time;

	class Timer
	{
		public int id, count;
		public float step, left;
		public Action callback;
	}

	readonly List<Timer> timers = new List<Timer>();
	int lastId;

	void Awake()
	{
		time = this;
	}

	public int AddTimer(float step, Action callback) => AddTimer(step, -1, callback);

	// count < 0 repeats until removed.
	public int AddTimer(float step, int count, Action callback)
	{
		timers.Add(new Timer { id = ++lastId, count = count, step = step, left = step, callback = callback });
		return lastId;
	}

	public void RemoveTimer(int id) => timers.RemoveAll(t => t.id == id);

	void Update()
	{
		foreach (var t in timers.ToArray())
		{
			t.left -= Time.deltaTime;
			if (t.left > 0 || !timers.Contains(t))
				continue;
			t.left += t.step;
			if (t.count > 0 && --t.count == 0)
				timers.Remove(t);
			t.callback();
		}
	}
}
