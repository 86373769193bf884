// Stand-in for the Android platform: Android.Preferences (the preference screen from the app's preferences XML).
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;

namespace Android.Preferences
{
	/// <summary>
	/// Preferences read and write one shared store whatever the context; PreferenceActivity
	/// inflates each XML resource into a screen, keeping the first and moving later screens'
	/// children into it, and FindPreference searches nested groups depth first.
	/// </summary>
	public static class PreferenceManager
	{
		public static ISharedPreferences GetDefaultSharedPreferences(Context context) { return StandIn.SharedPrefs.Default; }
	}

	public class Preference : Java.Lang.Object
	{
		internal object DefaultValue;

		public Preference(Context context) { Context = context; }

		public Context Context { get; private set; }
		public string Key { get; set; }
		public string Title { get; set; }
		public string Summary { get; set; }
		public bool Enabled { get; set; } = true;
		public ISharedPreferences SharedPreferences { get { return StandIn.SharedPrefs.Default; } }

		// Stored only: on the device a default set after the screen is loaded changes nothing shown.
		public void SetDefaultValue(object defaultValue) { DefaultValue = defaultValue; }

		internal virtual void Load() { }
		internal virtual string Shown { get { return null; } }
	}

	public class CheckBoxPreference : Preference
	{
		bool isChecked;

		public CheckBoxPreference(Context context) : base(context) { }

		public bool Checked
		{
			get { return isChecked; }
			set
			{
				isChecked = value;
				// Writes through whenever a key is set; there is no persistent flag to turn this
				// off as on Android.
				if (Key != null) SharedPreferences.Edit().PutBoolean(Key, value).Commit();
			}
		}

		// As on the device, a default is saved the first time the preference is loaded.
		internal override void Load()
		{
			if (Key == null) return;
			if (!SharedPreferences.Contains(Key) && DefaultValue is bool) Checked = (bool)DefaultValue;
			isChecked = SharedPreferences.GetBoolean(Key, false);
		}

		internal override string Shown { get { return isChecked ? "[x]" : "[ ]"; } }
	}

	public class ListPreference : Preference
	{
		string value;

		public ListPreference(Context context) : base(context) { }

		internal string[] Entries = new string[0], EntryValues = new string[0];

		public string Value
		{
			get { return value; }
			set
			{
				this.value = value;
				if (Key != null) SharedPreferences.Edit().PutString(Key, value).Commit();
			}
		}

		public string Entry { get { int i = Array.IndexOf(EntryValues, value); return i < 0 ? null : Entries[i]; } }

		public void SetValueIndex(int index) { Value = EntryValues[index]; }

		internal override void Load()
		{
			if (Key == null) return;
			if (!SharedPreferences.Contains(Key) && DefaultValue != null) Value = Convert.ToString(DefaultValue);
			value = SharedPreferences.GetString(Key, null);
		}

		internal override string Shown { get { return "= " + (Entry ?? value ?? "(none)"); } }
	}

	public class PreferenceGroup : Preference
	{
		internal readonly List<Preference> Children = new List<Preference>();

		public PreferenceGroup(Context context) : base(context) { }

		internal void AddPreference(Preference preference) { Children.Add(preference); }

		public Preference FindPreference(string key)
		{
			foreach (var p in Children)
			{
				if (p.Key == key) return p;
				var g = p as PreferenceGroup;
				var found = g == null ? null : g.FindPreference(key);
				if (found != null) return found;
			}
			return null;
		}
	}

	public class PreferenceCategory : PreferenceGroup
	{
		public PreferenceCategory(Context context) : base(context) { }
	}

	public class PreferenceScreen : PreferenceGroup
	{
		public PreferenceScreen(Context context) : base(context) { }
	}

	public class PreferenceActivity : Activity
	{
		public PreferenceScreen PreferenceScreen { get; private set; }

		public void AddPreferencesFromResource(int preferencesResId)
		{
			var screen = StandIn.Inflater.InflatePreferences(this, preferencesResId);
			if (PreferenceScreen == null) PreferenceScreen = screen;
			else foreach (var p in screen.Children) PreferenceScreen.AddPreference(p);
		}

		public Preference FindPreference(string key) { return PreferenceScreen == null ? null : PreferenceScreen.FindPreference(key); }
	}
}
