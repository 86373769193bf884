// Stand-in for the Android device: broadcasts by action to the registered receivers, delivered on the UI thread.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;

namespace StandIn
{
	internal static class Broadcasts
	{
		static readonly List<KeyValuePair<BroadcastReceiver, IntentFilter>> receivers = new List<KeyValuePair<BroadcastReceiver, IntentFilter>>();

		internal static void Register(BroadcastReceiver receiver, IntentFilter filter)
		{
			lock (receivers) receivers.Add(new KeyValuePair<BroadcastReceiver, IntentFilter>(receiver, filter));
		}

		// As on the device, unregistering a receiver that is not registered throws.
		internal static void Unregister(BroadcastReceiver receiver)
		{
			lock (receivers)
				if (receivers.RemoveAll(r => r.Key == receiver) == 0)
					throw new ArgumentException("Receiver not registered: " + receiver);
		}

		// The receivers are chosen when sent; each gets the intent later on the UI thread if still registered.
		internal static void Send(Context context, Intent intent)
		{
			List<BroadcastReceiver> targets;
			lock (receivers)
				targets = receivers.Where(r => r.Value.Actions.Contains(intent.Action)).Select(r => r.Key).Distinct().ToList();
			foreach (var r in targets)
			{
				var receiver = r;
				UiThread.Post(() =>
				{
					bool still;
					lock (receivers) still = receivers.Any(x => x.Key == receiver);
					if (still) receiver.OnReceive(context, intent);
				}, 0);
			}
		}

		internal static void Clear() { lock (receivers) receivers.Clear(); }
	}
}
