// Stand-in for the Android platform: Android.OS (Bundle, Handler, Looper).
using System;
using System.Collections.Generic;

namespace Android.OS
{
	public class Bundle : Java.Lang.Object
	{
		internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

		public object Get(string key) { object v; return Values.TryGetValue(key, out v) ? v : null; }

		// Typed read: a missing key or a value of another type gives the default, as on the device.
		internal T Get<T>(string key, T defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}
	}

	public sealed class Looper : Java.Lang.Object
	{
		public static Looper MainLooper { get; } = new Looper();
	}

	// All handlers post to the device's one UI thread.
	public class Handler : Java.Lang.Object
	{
		public Handler() { }
		public Handler(Looper looper) { }

		public bool Post(Action action) { StandIn.UiThread.Post(action, 0); return true; }
		public bool Post(Java.Lang.IRunnable r) { return Post(r.Run); }
		public bool PostDelayed(Action action, long delayMillis) { StandIn.UiThread.Post(action, delayMillis); return true; }
		public bool PostDelayed(Java.Lang.IRunnable r, long delayMillis) { return PostDelayed(r.Run, delayMillis); }
	}

	// The stand-in device describes itself.
	public static class Build
	{
		public static readonly string Model = "Device stand-in";
		public static readonly string Manufacturer = "ZennoRio";

		public static class VERSION
		{
			public static readonly string Release = System.Environment.OSVersion.VersionString;
		}
	}
}
