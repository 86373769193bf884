// Stand-in for the Android device: the screen as text, and the command line that the host reads.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Android.App;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Preferences;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;

namespace StandIn
{
	public static partial class Device
	{
		static int toastsShown;

		public const string Help = "commands: screen | tap ID | type ID TEXT | check ID | row ID GROUP [CHILD] | menu ID | button TEXT | back | maptap LAT LNG | maplongtap LAT LNG | info N | camera LAT LNG [ZOOM] | gps LAT LNG ACC | photo PATH | wait SECONDS | quit";

		// Runs one command line and answers what to print: notes (toasts, errors), then the screen.
		public static string Execute(string commandLine)
		{
			var line = (commandLine ?? "").Trim();
			var parts = line.Split((char[])null, 3, StringSplitOptions.RemoveEmptyEntries);
			var cmd = parts.Length == 0 ? "" : parts[0].ToLowerInvariant();
			Func<int, string> arg = i =>
			{
				if (parts.Length <= i) throw new ArgumentException("missing argument: " + Help);
				return parts[i];
			};
			Func<int, double> num = i =>
			{
				var all = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				if (all.Length <= i) throw new ArgumentException("missing number: " + Help);
				return double.Parse(all[i], CultureInfo.InvariantCulture);
			};
			Func<int, bool> has = i => line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Length > i;
			string error = null;
			try
			{
				switch (cmd)
				{
					case "": case "screen": UiThread.Enter(); Settle(); break;
					case "quit": return "";
					case "tap": Tap(arg(1)); break;
					case "longtap": LongTap(arg(1)); break;
					case "type": Type(arg(1), parts.Length > 2 ? parts[2] : ""); break;
					case "check": Check(arg(1)); break;
					case "row": Row(arg(1), (int)num(2), has(3) ? (int)num(3) : -1); break;
					case "menu": Menu(arg(1)); break;
					case "button": Button(line.Substring(cmd.Length).Trim()); break;
					case "back": Back(); break;
					case "photo": Photo(line.Substring(cmd.Length).Trim()); break;
					case "maptap": MapTap(num(1), num(2)); break;
					case "maplongtap": MapLongTap(num(1), num(2)); break;
					case "info": InfoWindow((int)num(1)); break;
					case "camera": Camera(num(1), num(2), has(3) ? (float?)num(3) : null); break;
					case "gps": Gps(num(1), num(2), (float)num(3)); break;
					case "wait": Pump(TimeSpan.FromSeconds(num(1))); break;
					default: error = "unknown command \"" + cmd + "\"; " + Help; break;
				}
			}
			catch (Exception e)
			{
				error = e.GetType().Name + ": " + e.Message;
				// The app's own faults go to the device log with their stack, as on the device.
				if (e.TargetSite == null || e.TargetSite.DeclaringType == null || e.TargetSite.DeclaringType.Namespace != "StandIn")
					Console.Error.WriteLine("StandIn: exception from \"" + line + "\": " + e);
			}
			var notesText = TakeNotes();
			return notesText + (error != null ? "error: " + error + "\n" : "") + Screen();
		}

		// The current screen as text: the activity, its views (id name, kind, text, state), list rows, map
		// objects, the options menu, the open dialog and the toasts shown since the last screen.
		public static string Screen()
		{
			var sb = new StringBuilder();
			var a = Current;
			if (a == null) sb.Append("(no activity open)\n");
			else
			{
				sb.Append("== ").Append(a.GetType().Name).Append(" \"").Append(a.Title).Append("\"");
				if (Activities.Stack.Count > 1) sb.Append("   back stack: ").Append(string.Join(" > ", Activities.Stack.Select(x => x.GetType().Name)));
				sb.Append('\n');
				var bar = a.ActionBar;
				if (bar.Tabs.Count > 0)
					sb.Append("tabs: ").Append(string.Join(" ", bar.Tabs.Select(t => "[" + (t.Text ?? Texts(t.CustomView)) + "]" + (t == bar.SelectedTab ? "*" : "")))).Append('\n');
				if (bar.CustomView != null) Write(sb, bar.CustomView, 1);
				var pa = a as PreferenceActivity;
				if (pa != null && pa.PreferenceScreen != null) WritePrefs(sb, pa.PreferenceScreen, 1);
				Write(sb, a.Content, 0);
				if (a.OptionsMenu != null && a.OptionsMenu.Items.Any(i => i.IsVisible))
					sb.Append("menu: ").Append(string.Join(", ", a.OptionsMenu.Items.Where(i => i.IsVisible).Select(i => (ResourceTable.Name("Id", i.ItemId) ?? i.ItemId.ToString()) + (string.IsNullOrEmpty(i.Title) ? "" : " \"" + i.Title + "\"") + (i.Icon == 0 ? "" : " <" + (ResourceTable.Name("Drawable", i.Icon) ?? i.Icon.ToString()) + ">") + (i.IsEnabled ? "" : " disabled")))).Append('\n');
			}
			Dialog[] dialogs;
			lock (Dialogs) dialogs = Dialogs.ToArray();
			foreach (var d in dialogs)
			{
				var ad = d as AlertDialog;
				sb.Append("dialog").Append(d is ProgressDialog ? " (progress)" : "").Append(": \"").Append(d.TitleText).Append("\"");
				if (ad != null && !string.IsNullOrEmpty(ad.MessageText)) sb.Append(" - ").Append(ad.MessageText);
				sb.Append('\n');
				if (ad != null && ad.Items != null) sb.Append("  items: ").Append(string.Join(" | ", ad.Items)).Append('\n');
				if (ad != null && ad.Buttons.Count > 0) sb.Append("  buttons: ").Append(string.Join(" ", ad.Buttons.Select(b => "[" + b.Item1 + "]"))).Append('\n');
				if (d.ContentView != null) Write(sb, d.ContentView, 1);
			}
			if (Activities.PictureRequest != null) sb.Append("waiting for a picture (photo PATH, or back): ").Append(Activities.PictureRequest).Append('\n');
			lock (toasts)
			{
				for (int i = toastsShown; i < toasts.Count; i++) sb.Append("toast: ").Append(toasts[i]).Append('\n');
				toastsShown = toasts.Count;
			}
			return sb.ToString();
		}

		static void WritePrefs(StringBuilder sb, PreferenceGroup g, int depth)
		{
			foreach (var p in g.Children)
			{
				sb.Append(' ', depth * 2).Append(p.Key ?? "-").Append(' ').Append(p.GetType().Name).Append(" \"").Append(p.Title).Append("\"");
				if (p.Shown != null) sb.Append(' ').Append(p.Shown);
				if (!string.IsNullOrEmpty(p.Summary)) sb.Append(" - ").Append(p.Summary);
				if (!p.Enabled) sb.Append(" disabled");
				sb.Append('\n');
				if (p is PreferenceGroup) WritePrefs(sb, (PreferenceGroup)p, depth + 1);
			}
		}

		// A view is written when it has an id or shows something; hidden ones show only their id.
		static void Write(StringBuilder sb, View v, int depth)
		{
			var name = v.Id == 0 || v.Id == Android.Resource.Id.Content ? null : ResourceTable.Name("Id", v.Id) ?? "#" + v.Id;
			var state = Describe(v);
			bool show = name != null || state.Length > 0 || v is AdapterView || v is MapView;
			if (v.Visibility != ViewStates.Visible)
			{
				if (name != null) sb.Append(' ', depth * 2).Append(name).Append(' ').Append(v.GetType().Name).Append(v.Visibility == ViewStates.Gone ? " (gone)" : " (invisible)").Append('\n');
				return;
			}
			if (show)
			{
				sb.Append(' ', depth * 2).Append(name ?? "-").Append(' ').Append(v.GetType().Name).Append(state).Append('\n');
				depth++;
			}
			if (v is AdapterView) WriteRows(sb, (AdapterView)v, depth);
			else if (v is MapView) WriteMap(sb, ((MapView)v).Map, depth);
			else if (v is ViewGroup)
				foreach (var c in ((ViewGroup)v).Children.ToArray()) Write(sb, c, depth);
		}

		static string Describe(View v)
		{
			var s = new StringBuilder();
			var tv = v as TextView;
			if (tv != null)
			{
				if (v is CompoundButton) s.Append(((CompoundButton)v).Checked ? " [x]" : " [ ]");
				if (tv.Text.Length > 0) s.Append(" \"").Append(tv.Text).Append('"');
				else if (!string.IsNullOrEmpty(tv.Hint)) s.Append(" hint=\"").Append(tv.Hint).Append('"');
				else if (v is EditText) s.Append(" \"\"");
			}
			var iv = v as ImageView;
			if (iv != null && iv.ImageResource != 0) s.Append(" image=").Append(ResourceTable.Name("Drawable", iv.ImageResource) ?? iv.ImageResource.ToString());
			if (iv != null && iv.ImageBitmap != null) s.Append(" image=bitmap ").Append(iv.ImageBitmap.Width).Append('x').Append(iv.ImageBitmap.Height);
			var pb = v as ProgressBar;
			if (pb != null) s.Append(pb.Indeterminate ? " busy" : " " + pb.Progress + "/" + pb.Max);
			if (v is DatePicker) s.Append(' ').Append(((DatePicker)v).DateTime.ToString("yyyy-MM-dd"));
			if (v is TimePicker) s.Append(' ').Append((int)((TimePicker)v).CurrentHour).Append(':').Append(((int)((TimePicker)v).CurrentMinute).ToString("00"));
			var vp = v as ViewPager;
			if (vp != null) s.Append(" page ").Append(vp.CurrentItem);
			if (!v.Enabled) s.Append(" disabled");
			return s.ToString();
		}

		// List rows through the adapter: "group G" and "row G.C" for an ExpandableListView, "row N" for a ListView.
		static void WriteRows(StringBuilder sb, AdapterView list, int depth)
		{
			try
			{
				var el = list as ExpandableListView;
				if (el != null)
				{
					var a = el.ExpandableListAdapter;
					if (a == null) return;
					for (int g = 0; g < a.GroupCount; g++)
					{
						bool open = el.IsGroupExpanded(g);
						sb.Append(' ', depth * 2).Append("group ").Append(g).Append(": ").Append(Texts(a.GetGroupView(g, open, null, el))).Append(open ? "" : " (collapsed)").Append('\n');
						if (!open) continue;
						int n = a.GetChildrenCount(g);
						for (int c = 0; c < n; c++)
							sb.Append(' ', depth * 2 + 2).Append("row ").Append(g).Append('.').Append(c).Append(": ").Append(Texts(a.GetChildView(g, c, c == n - 1, null, el))).Append('\n');
					}
					return;
				}
				var lv = list as ListView;
				if (lv != null && lv.Adapter != null)
					for (int i = 0; i < lv.Adapter.Count; i++)
						sb.Append(' ', depth * 2).Append("row ").Append(i).Append(": ").Append(Texts(lv.Adapter.GetView(i, null, lv))).Append('\n');
			}
			catch (Exception e)
			{
				sb.Append(' ', depth * 2).Append("(rows failed: ").Append(e.GetType().Name).Append(": ").Append(e.Message).Append(")\n");
			}
		}

		// The texts (and checked states, images) shown in a row view, joined.
		static string Texts(View row)
		{
			var parts = new List<string>();
			foreach (var v in Views(row).Where(Shown))
			{
				var tv = v as TextView;
				if (tv != null && tv.Text.Length > 0) parts.Add(tv.Text);
				if (v is CompoundButton) parts.Add(((CompoundButton)v).Checked ? "[x]" : "[ ]");
				var iv = v as ImageView;
				if (iv != null && iv.ImageResource != 0) parts.Add("<" + (ResourceTable.Name("Drawable", iv.ImageResource) ?? iv.ImageResource.ToString()) + ">");
			}
			return string.Join(" | ", parts);
		}

		static void WriteMap(StringBuilder sb, GoogleMap map, int depth)
		{
			var c = map.CameraPosition;
			string[] types = { "none", "normal", "satellite", "terrain", "hybrid" };
			sb.Append(' ', depth * 2).Append("type ").Append(map.MapType >= 0 && map.MapType < types.Length ? types[map.MapType] : map.MapType.ToString())
				.Append(" camera ").Append(c.Target).Append(" zoom ").Append(c.Zoom.ToString("0.#", CultureInfo.InvariantCulture)).Append('\n');
			List<Java.Lang.Object> objects;
			lock (map.Objects) objects = map.Objects.ToList();
			int m = 0;
			foreach (var o in objects)
			{
				sb.Append(' ', depth * 2 + 2);
				var mk = o as Marker;
				var pg = o as Polygon;
				var pl = o as Polyline;
				var ci = o as Circle;
				if (mk != null)
					sb.Append("marker ").Append(m++).Append(' ').Append(mk.Position).Append(mk.Title != null ? " \"" + mk.Title + "\"" : "").Append(mk.Snippet != null ? " - " + mk.Snippet : "")
						.Append(mk.Icon != 0 ? " icon=" + (ResourceTable.Name("Drawable", mk.Icon) ?? mk.Icon.ToString()) : "").Append(mk.Visible ? "" : " (hidden)").Append(mk.InfoWindowShown ? " [info window]" : "");
				else if (pg != null)
					sb.Append("polygon ").Append(string.Join(" ", pg.Points.Select(p => p.ToString()))).Append(" fill=#").Append(pg.FillColor.ToString("X8")).Append(pg.Visible ? "" : " (hidden)");
				else if (pl != null)
					sb.Append("polyline ").Append(string.Join(" ", pl.Points.Select(p => p.ToString()))).Append(pl.Visible ? "" : " (hidden)");
				else if (ci != null)
					sb.Append("circle ").Append(ci.Center).Append(" r=").Append(ci.Radius.ToString(CultureInfo.InvariantCulture)).Append(ci.Visible ? "" : " (hidden)");
				sb.Append('\n');
			}
		}
	}
}
