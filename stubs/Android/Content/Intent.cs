// Stand-in for the Android platform: Android.Content.Intent, IntentFilter, ActivityFlags.
using System;
using System.Collections.Generic;
using Android.OS;

namespace Android.Content
{
	[Flags]
	public enum ActivityFlags
	{
		ClearTask = 0x8000,
		NewTask = 0x10000000,
		SingleTop = 0x20000000,
		ClearTop = 0x4000000,
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionSend = "android.intent.action.SEND";
		public const string ExtraEmail = "android.intent.extra.EMAIL";
		public const string ExtraSubject = "android.intent.extra.SUBJECT";
		public const string ActionGetContent = "android.intent.action.GET_CONTENT";

		readonly Bundle extras = new Bundle();

		public Intent() { }
		public Intent(string action) { Action = action; }
		/// <summary>
		/// The context is ignored and only the class is kept, unlike Android, which builds a
		/// component name from the context's package and the class.
		/// </summary>
		public Intent(Context context, Type type) { ComponentType = type; }

		// The activity class this intent starts (set by Intent(Context, Type)).
		public Type ComponentType { get; set; }
		public string Action { get; set; }
		public ActivityFlags Flags { get; set; }
		public Android.Net.Uri Data { get; set; }
		public string Type { get; set; }

		public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
		public Intent SetType(string type) { Type = type; return this; }
		public Intent SetAction(string action) { Action = action; return this; }
		public Bundle Extras { get { return extras; } }
		public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

		public static Intent CreateChooser(Intent target, string title)
		{
			// The title is dropped here, unlike Android, which also stores it in the chooser's
			// title extra.
			var i = new Intent("android.intent.action.CHOOSER");
			i.extras.Values["android.intent.extra.INTENT"] = target;
			return i;
		}

		public Intent PutExtra(string name, string value) { extras.Values[name] = value; return this; }
		public Intent PutExtra(string name, string[] value) { extras.Values[name] = value; return this; }
		public Intent PutExtra(string name, int value) { extras.Values[name] = value; return this; }
		public Intent PutExtra(string name, long value) { extras.Values[name] = value; return this; }
		public Intent PutExtra(string name, bool value) { extras.Values[name] = value; return this; }
		public Intent PutExtra(string name, double value) { extras.Values[name] = value; return this; }
		public Intent PutExtra(string name, float value) { extras.Values[name] = value; return this; }

		public string GetStringExtra(string name) { return extras.Get(name) as string; }
		public string[] GetStringArrayExtra(string name) { return extras.Get(name) as string[]; }
		public int GetIntExtra(string name, int defaultValue) { return extras.Get(name, defaultValue); }
		public bool GetBooleanExtra(string name, bool defaultValue) { return extras.Get(name, defaultValue); }
		public double GetDoubleExtra(string name, double defaultValue) { return extras.Get(name, defaultValue); }
		public float GetFloatExtra(string name, float defaultValue) { return extras.Get(name, defaultValue); }

		public override string ToString()
		{
			return "Intent { " + (Action != null ? "act=" + Action + " " : "") + (ComponentType != null ? "cmp=" + ComponentType.Name + " " : "") + (Data != null ? "dat=" + Data + " " : "") + (Type != null ? "typ=" + Type + " " : "")
				+ string.Concat(System.Linq.Enumerable.Select(extras.Values, e => e.Key + "=" + (e.Value is string[] ? string.Join(",", (string[])e.Value) : e.Value) + " ")) + "}";
		}
	}

	public class IntentFilter : Java.Lang.Object
	{
		internal readonly List<string> Actions = new List<string>();

		public IntentFilter() { }
		public IntentFilter(string action) { AddAction(action); }

		public void AddAction(string action) { Actions.Add(action); }
		/// <summary>
		/// Categories are ignored here, unlike Android, where a filter then matches only intents
		/// whose categories are all among its own.
		/// </summary>
		public void AddCategory(string category) { }
	}

	public abstract class BroadcastReceiver : Java.Lang.Object
	{
		public abstract void OnReceive(Context context, Intent intent);
	}
}
