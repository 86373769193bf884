// Stand-in for the Android device: shared preferences, one JSON file per name under
// $HOME/.standin/<package>/, so that values survive a restart of the app.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Android.Content;

namespace StandIn
{
	internal class SharedPrefs : ISharedPreferences
	{
		static readonly Dictionary<string, SharedPrefs> open = new Dictionary<string, SharedPrefs>();

		internal static SharedPrefs Default { get { return Get(Device.PackageName + "_preferences"); } }

		internal static SharedPrefs Get(string name)
		{
			lock (open)
			{
				SharedPrefs p;
				if (!open.TryGetValue(name, out p)) open[name] = p = new SharedPrefs(name);
				return p;
			}
		}

		internal static void Forget() { lock (open) open.Clear(); }

		readonly string path;
		readonly Dictionary<string, JsonElement> values;
		readonly List<ISharedPreferencesOnSharedPreferenceChangeListener> listeners = new List<ISharedPreferencesOnSharedPreferenceChangeListener>();

		SharedPrefs(string name)
		{
			path = Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? ".", ".standin", Device.PackageName, name + ".json");
			values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path)) : new Dictionary<string, JsonElement>();
		}

		T Read<T>(string key, T def)
		{
			lock (values)
			{
				JsonElement v;
				if (!values.TryGetValue(key, out v)) return def;
				try { return v.Deserialize<T>(); }
				catch (JsonException) { throw new InvalidCastException("preference " + key + " is not a " + typeof(T).Name); }
			}
		}

		public bool Contains(string key) { lock (values) return values.ContainsKey(key); }
		public string GetString(string key, string defValue) { return Read(key, defValue); }
		public bool GetBoolean(string key, bool defValue) { return Read(key, defValue); }
		public int GetInt(string key, int defValue) { return Read(key, defValue); }
		public ISharedPreferencesEditor Edit() { return new Editor(this); }

		/// <summary>
		/// Listeners are held strongly here; Android keeps them only weakly, so an unreferenced
		/// listener there can stop being called.
		/// </summary>
		public void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener) { lock (listeners) if (!listeners.Contains(listener)) listeners.Add(listener); }
		public void UnregisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener) { lock (listeners) listeners.Remove(listener); }

		// Writes the changes to the file, then tells the listeners (on the UI thread) each key that changed.
		void Apply(Dictionary<string, object> puts)
		{
			var changed = new List<string>();
			lock (values)
			{
				foreach (var kv in puts)
				{
					JsonElement old;
					bool had = values.TryGetValue(kv.Key, out old);
					if (kv.Value == null) { if (had) { values.Remove(kv.Key); changed.Add(kv.Key); } continue; }
					var v = JsonSerializer.SerializeToElement(kv.Value);
					if (had && old.GetRawText() == v.GetRawText()) continue;
					values[kv.Key] = v;
					changed.Add(kv.Key);
				}
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllText(path, JsonSerializer.Serialize(values));
			}
			ISharedPreferencesOnSharedPreferenceChangeListener[] ls;
			lock (listeners) ls = listeners.ToArray();
			foreach (var key in changed.Distinct())
				foreach (var l in ls)
				{
					var k = key;
					var listener = l;
					UiThread.Run(() => listener.OnSharedPreferenceChanged(this, k));
				}
		}

		class Editor : ISharedPreferencesEditor
		{
			readonly SharedPrefs prefs;
			readonly Dictionary<string, object> puts = new Dictionary<string, object>();

			internal Editor(SharedPrefs prefs) { this.prefs = prefs; }

			public ISharedPreferencesEditor PutString(string key, string value) { puts[key] = value; return this; }
			public ISharedPreferencesEditor PutBoolean(string key, bool value) { puts[key] = value; return this; }
			public ISharedPreferencesEditor PutInt(string key, int value) { puts[key] = value; return this; }
			public ISharedPreferencesEditor Remove(string key) { puts[key] = null; return this; }
			/// <summary>
			/// Commit always reports true and Apply writes the file at once here; on Android, Apply
			/// writes in the background and Commit returns false on a failed write.
			/// </summary>
			public bool Commit() { prefs.Apply(puts); return true; }
			public void Apply() { Commit(); }
		}
	}
}
