// Stand-in for the Android device: the one UI thread. The thread that drives StandIn.Device is the UI
// thread; work posted from other threads waits in a queue until the device pumps it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace StandIn
{
	internal static class UiThread
	{
		static Thread owner;
		static readonly object gate = new object();
		static readonly List<KeyValuePair<long, Action>> queue = new List<KeyValuePair<long, Action>>();
		static readonly Stopwatch clock = Stopwatch.StartNew();
		static long seq;

		internal static bool IsCurrent { get { return owner == null || owner == Thread.CurrentThread; } }

		internal static void Enter() { owner = Thread.CurrentThread; }

		internal static void Run(Action action)
		{
			if (IsCurrent) action(); else Post(action, 0);
		}

		// Queue order is due time, then posting order.
		internal static void Post(Action action, long delayMillis)
		{
			lock (gate)
			{
				long due = clock.ElapsedMilliseconds + Math.Max(0, delayMillis);
				int i = queue.FindLastIndex(x => x.Key <= due);
				queue.Insert(i + 1, new KeyValuePair<long, Action>(due, action));
				seq++;
			}
		}

		// Runs the work that is due; returns whether any ran. Failures go to Device.Crash.
		internal static bool RunDue()
		{
			bool ran = false;
			while (true)
			{
				Action next = null;
				lock (gate)
				{
					if (queue.Count > 0 && queue[0].Key <= clock.ElapsedMilliseconds)
					{
						next = queue[0].Value;
						queue.RemoveAt(0);
					}
				}
				if (next == null) return ran;
				ran = true;
				try { next(); }
				catch (Exception e) { Device.Crash(e); }
			}
		}

		// Milliseconds until the next queued work is due (long.MaxValue when none).
		internal static long NextDue()
		{
			lock (gate) return queue.Count == 0 ? long.MaxValue : Math.Max(0, queue[0].Key - clock.ElapsedMilliseconds);
		}

		internal static long Posted { get { lock (gate) return seq; } }

		internal static void Clear() { lock (gate) queue.Clear(); }
	}
}
