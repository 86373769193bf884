// Stand-in for the Android device: what a person does on the screen. Each action runs on the calling
// thread (the UI thread), then queued UI work is pumped until quiet. A view is named by its Resource.Id name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.App;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Locations;
using Android.Preferences;
using Android.Views;
using Android.Widget;

namespace StandIn
{
	public static partial class Device
	{
		// The view with that id name in the open dialog, else in the current activity (null when none).
		// A view without an id is named by its kind, as the screen shows it ("- FieldListView").
		public static T Find<T>(string idName) where T : View
		{
			var d = Dialog;
			var kind = idName == "home" || ResourceTable.Id("Id", idName) != 0 ? null
				: Views(d != null && d.ContentView != null ? d.ContentView : Current == null ? null : Current.Content).FirstOrDefault(x => x.Id == 0 && x.GetType().Name == idName);
			if (kind != null) return kind as T;
			int id = IdOf(idName);
			var v = d != null && d.ContentView != null ? d.ContentView.FindViewById(id) : null;
			if (v == null && Current != null) v = Current.FindViewById(id);
			if (v == null && Current != null && Current.ActionBar.CustomView != null) v = Current.ActionBar.CustomView.FindViewById(id);
			return v as T;
		}

		static int IdOf(string idName)
		{
			if (idName == "home") return Android.Resource.Id.Home;
			int id = ResourceTable.Id("Id", idName);
			if (id == 0) throw new ArgumentException("no id named " + idName + " in the app's Resource.Id");
			return id;
		}

		// The view as a person could reach it: on screen, shown, enabled.
		static T Reach<T>(string idName) where T : View
		{
			var v = Find<View>(idName);
			if (v == null) throw new InvalidOperationException("no view " + idName + " on the screen");
			if (!(v is T)) throw new InvalidOperationException(idName + " is a " + v.GetType().Name + ", not a " + typeof(T).Name);
			for (var p = v; p != null; p = p.Parent as View)
				if (p.Visibility != ViewStates.Visible) throw new InvalidOperationException(idName + " is not visible");
			if (!v.Enabled) throw new InvalidOperationException(idName + " is disabled");
			return (T)v;
		}

		static void Act(Action action)
		{
			UiThread.Enter();
			try { action(); }
			finally { Settle(); }
		}

		// Taps a view (a check box or radio button also changes state), a preference by its key, or an action bar tab by its text.
		public static void Tap(string idName)
		{
			Act(() =>
			{
				var pa = Current as PreferenceActivity;
				var pref = pa == null ? null : pa.FindPreference(idName);
				if (pref != null) { ClickPreference(pref); return; }
				var tab = Current == null ? null : Current.ActionBar.Tabs.FirstOrDefault(t => string.Equals(t.Text, idName, StringComparison.OrdinalIgnoreCase));
				if (tab != null && ResourceTable.Id("Id", idName) == 0) { tab.Select(); return; }
				var v = Reach<View>(idName);
				var cb = v as CompoundButton;
				if (cb != null) cb.Checked = cb is RadioButton || !cb.Checked;
				v.PerformClick();
			});
		}

		public static void LongTap(string idName) { Act(() => Reach<View>(idName).PerformLongClick()); }

		// Toggles a check box, switch or radio button (or a check box preference).
		public static void Check(string idName)
		{
			Act(() =>
			{
				var pa = Current as PreferenceActivity;
				if (pa != null && pa.FindPreference(idName) is CheckBoxPreference) { ClickPreference(pa.FindPreference(idName)); return; }
				var cb = Reach<CompoundButton>(idName);
				cb.Checked = cb is RadioButton || !cb.Checked;
				cb.PerformClick();
			});
		}

		// Types into a text field (replacing its text); a DatePicker takes yyyy-MM-dd, a TimePicker H:mm.
		public static void Type(string idName, string text)
		{
			Act(() =>
			{
				var v = Reach<View>(idName);
				if (v is DatePicker) ((DatePicker)v).DateTime = DateTime.ParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture);
				else if (v is TimePicker)
				{
					var t = DateTime.ParseExact(text, "H:mm", CultureInfo.InvariantCulture);
					((TimePicker)v).CurrentHour = (Java.Lang.Integer)t.Hour;
					((TimePicker)v).CurrentMinute = (Java.Lang.Integer)t.Minute;
				}
				else if (v is TextView) ((TextView)v).Text = text;
				else throw new InvalidOperationException(idName + " is a " + v.GetType().Name + ": no text to type into");
			});
		}

		// Clicks a row: in an ExpandableListView the group (child < 0) or the child of an expanded group; in a
		// ListView the row.
		public static void Row(string idName, int group, int child = -1)
		{
			Act(() =>
			{
				var v = Reach<View>(idName);
				var el = v as ExpandableListView;
				if (el != null)
				{
					var a = el.ExpandableListAdapter;
					if (a == null || group < 0 || group >= a.GroupCount) throw new ArgumentOutOfRangeException("group", idName + " has no group " + group);
					if (child < 0) { el.ClickGroup(group); return; }
					if (!el.IsGroupExpanded(group)) throw new InvalidOperationException("group " + group + " of " + idName + " is collapsed");
					if (child >= a.GetChildrenCount(group)) throw new ArgumentOutOfRangeException("child", "group " + group + " of " + idName + " has no row " + child);
					el.ClickChild(group, child);
					return;
				}
				var lv = v as ListView;
				if (lv != null)
				{
					if (lv.Adapter == null || group < 0 || group >= lv.Adapter.Count) throw new ArgumentOutOfRangeException("group", idName + " has no row " + group);
					lv.ClickRow(group);
					return;
				}
				throw new InvalidOperationException(idName + " is a " + v.GetType().Name + ", not a list");
			});
		}

		// Picks an options-menu item of the current activity by its id name ("home" is the action bar's up button).
		public static void Menu(string idName)
		{
			Act(() =>
			{
				var a = Current;
				if (a == null) throw new InvalidOperationException("no activity");
				if (a.OptionsMenu == null) Activities.CreateMenu(a);
				int id = IdOf(idName);
				var item = id == Android.Resource.Id.Home ? new MenuItem { ItemId = id } : a.OptionsMenu.Items.FirstOrDefault(i => i.ItemId == id && i.IsVisible);
				if (item == null) throw new InvalidOperationException("no menu item " + idName + " in " + a.GetType().Name + "'s menu");
				if (!item.IsEnabled) throw new InvalidOperationException("menu item " + idName + " is disabled");
				Activities.SelectMenuItem(a, item);
			});
		}

		// Presses a button (or picks an item) of the open dialog by its text; with no dialog, a button on the screen with that text.
		public static void Button(string text)
		{
			Act(() =>
			{
				Func<string, bool> same = s => s != null && string.Equals(s.Trim(), text.Trim(), StringComparison.OrdinalIgnoreCase);
				var d = Dialog;
				var ad = d as AlertDialog;
				if (ad != null)
				{
					var b = ad.Buttons.FirstOrDefault(x => same(x.Item1));
					if (b != null) { ad.Press(b.Item2); return; }
					int i = ad.Items == null ? -1 : Array.FindIndex(ad.Items, x => same(x));
					if (i >= 0) { ad.PressItem(i); return; }
				}
				var root = d != null ? d.ContentView : Current != null ? Current.Content : null;
				var v = Views(root).OfType<Button>().FirstOrDefault(x => same(x.Text) && x.Enabled);
				if (v == null) throw new InvalidOperationException("no button \"" + text + "\"" + (d != null ? " in the dialog" : " on the screen"));
				v.PerformClick();
			});
		}

		// The back key: to the open dialog (its key listener, else cancel when cancelable), else the activity's OnBackPressed.
		public static void Back()
		{
			Act(() =>
			{
				if (Activities.PictureRequest != null) { Activities.PictureAnswer(Result.Canceled, null); return; }
				var d = Dialog;
				if (d != null)
				{
					if (d.KeyListener != null && d.KeyListener.OnKey(d, Keycode.Back, new KeyEvent(KeyEventActions.Down, Keycode.Back))) return;
					if (d.Cancelable) d.Cancel();
					return;
				}
				if (Current == null) throw new InvalidOperationException("no activity");
				Current.OnBackPressed();
			});
		}

		// The map on the screen (the first shown MapView of the current activity).
		public static GoogleMap Map
		{
			get
			{
				var v = Views(Current == null ? null : Current.Content).OfType<MapView>().FirstOrDefault(Shown);
				return v == null ? null : v.Map;
			}
		}

		static GoogleMap ReachMap()
		{
			var m = Map;
			if (m == null) throw new InvalidOperationException("no map on the screen");
			return m;
		}

		// A tap on the map: on a marker (within 24 pixels at the current zoom) a marker click, else a map click.
		public static void MapTap(double lat, double lng)
		{
			Act(() =>
			{
				var map = ReachMap();
				double tol = 24 * 360.0 / (256 * Math.Pow(2, map.CameraPosition.Zoom));
				Marker hit;
				lock (map.Objects)
					hit = map.Objects.OfType<Marker>().FirstOrDefault(m => m.Visible && m.Position != null && Math.Abs(m.Position.Latitude - lat) <= tol && Math.Abs(m.Position.Longitude - lng) <= tol);
				if (hit != null) map.RaiseMarkerClick(hit);
				else map.RaiseMapClick(new LatLng(lat, lng));
			});
		}

		public static void MapLongTap(double lat, double lng) { Act(() => ReachMap().RaiseMapLongClick(new LatLng(lat, lng))); }

		// Taps the info window of the map's marker number index (as the screen lists them).
		public static void InfoWindow(int index) { Act(() => ReachMap().RaiseInfoWindowClick(MarkerAt(index))); }

		static Marker MarkerAt(int index)
		{
			var map = ReachMap();
			lock (map.Objects)
			{
				var markers = map.Objects.OfType<Marker>().ToList();
				if (index < 0 || index >= markers.Count) throw new ArgumentOutOfRangeException("index", "no marker " + index);
				return markers[index];
			}
		}

		// Moves the map's camera (as a person panning); zoom stays unless given.
		public static void Camera(double lat, double lng, float? zoom = null)
		{
			Act(() =>
			{
				var map = ReachMap();
				var c = map.CameraPosition;
				map.SetCamera(new CameraPosition(new LatLng(lat, lng), zoom ?? c.Zoom, c.Tilt, c.Bearing));
			});
		}

		// A GPS fix, handed to every listener registered for the gps provider.
		public static void Gps(double lat, double lng, float accuracy)
		{
			Act(() =>
			{
				var loc = new Location(LocationManager.GpsProvider) { Latitude = lat, Longitude = lng, Accuracy = accuracy, Time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
				var lm = LocationManager.Instance;
				lm.LastKnown = loc;
				List<ILocationListener> ls;
				lock (lm.Listeners) ls = lm.Listeners.Where(x => x.Key == LocationManager.GpsProvider).Select(x => x.Value).ToList();
				foreach (var l in ls) l.OnLocationChanged(loc);
			});
		}

		// A check box preference toggles; a list preference opens its list of entries as a dialog.
		static void ClickPreference(Preference p)
		{
			if (!p.Enabled) throw new InvalidOperationException("preference " + p.Key + " is disabled");
			var cb = p as CheckBoxPreference;
			if (cb != null) { cb.Checked = !cb.Checked; return; }
			var lp = p as ListPreference;
			if (lp != null)
				new AlertDialog.Builder(Current).SetTitle(lp.Title).SetItems(lp.Entries, (s, e) => lp.Value = lp.EntryValues[e.Which]).SetNegativeButton("Cancel", null).Show();
		}

		internal static IEnumerable<View> Views(View root)
		{
			if (root == null) yield break;
			yield return root;
			var g = root as ViewGroup;
			if (g == null) yield break;
			foreach (var c in g.Children.ToArray())
				foreach (var v in Views(c)) yield return v;
		}

		static bool Shown(View v)
		{
			for (var p = v; p != null; p = p.Parent as View)
				if (p.Visibility != ViewStates.Visible) return false;
			return true;
		}
	}
}
