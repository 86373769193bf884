// Stand-in for the Android platform: Android.OS (Bundle, Handler, Looper).
using System;
using System.Collections.Generic;

namespace Android.OS
{
	public class Bundle : Java.Lang.Object
	{
		internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

		public Bundle() { }
		public Bundle(Bundle other) { if (other != null) foreach (var kv in other.Values) Values[kv.Key] = kv.Value; }

		public ICollection<string> KeySet() { return Values.Keys; }
		public bool ContainsKey(string key) { return Values.ContainsKey(key); }
		public void Remove(string key) { Values.Remove(key); }
		public object Get(string key) { object v; return Values.TryGetValue(key, out v) ? v : null; }

		public void PutString(string key, string value) { Values[key] = value; }
		public void PutInt(string key, int value) { Values[key] = value; }
		public void PutLong(string key, long value) { Values[key] = value; }
		public void PutDouble(string key, double value) { Values[key] = value; }
		public void PutFloat(string key, float value) { Values[key] = value; }
		public void PutBoolean(string key, bool value) { Values[key] = value; }

		public string GetString(string key) { return Get(key) as string; }
		public string GetString(string key, string defaultValue) { return Get(key) as string ?? defaultValue; }
		public int GetInt(string key, int defaultValue = 0) { return Get<int>(key, defaultValue); }
		public long GetLong(string key, long defaultValue = 0) { return Get<long>(key, defaultValue); }
		public double GetDouble(string key, double defaultValue = 0) { return Get<double>(key, defaultValue); }
		public float GetFloat(string key, float defaultValue = 0) { return Get<float>(key, defaultValue); }
		public bool GetBoolean(string key, bool defaultValue = false) { return Get<bool>(key, defaultValue); }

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
		public static Looper MyLooper() { return StandIn.UiThread.IsCurrent ? MainLooper : null; }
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
		public void RemoveCallbacksAndMessages(Java.Lang.Object token) { }
	}
}
