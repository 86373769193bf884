// Stand-in for the Android device: the runtime that the host program and the tests drive. It starts the
// app's MainLauncher activity, runs user actions (tap, type, menu, dialog buttons, back, map, GPS), pumps
// the UI thread and prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.Res;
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
		internal static readonly List<Dialog> Dialogs = new List<Dialog>();
		internal static readonly Resources Resources = new Resources();
		static readonly List<string> notes = new List<string>();
		static readonly List<string> toasts = new List<string>();
		static readonly List<Exception> errors = new List<Exception>();

		public static Assembly App { get; private set; }
		public static string PackageName { get; private set; } = "app";
		// The package and version the app's AndroidManifest.xml names (else the app assembly's).
		internal static string VersionName { get; private set; } = "1.0.0";
		// The manifest's application label: the title of an activity that has none of its own.
		internal static string AppLabel { get; private set; }

		// The activity on top of the back stack (null when none is open).
		public static Activity Current { get { return Activities.Top; } }
		public static IReadOnlyList<Activity> BackStack { get { return Activities.Stack.ToArray(); } }
		// The dialog showing on top, if any.
		public static Dialog Dialog { get { lock (Dialogs) return Dialogs.LastOrDefault(); } }
		public static IReadOnlyList<string> Toasts { get { lock (toasts) return toasts.ToArray(); } }
		public static string LastToast { get { lock (toasts) return toasts.LastOrDefault(); } }
		// Intents for other apps (browser, mail, camera) that the app tried to start.
		public static IReadOnlyList<string> OtherAppIntents { get { return Activities.External.ToArray(); } }
		// Exceptions thrown by queued UI work (on a phone each would stop the app).
		public static IReadOnlyList<Exception> Errors { get { lock (errors) return errors.ToArray(); } }

		// Starts the app's [Activity(MainLauncher = true)] activity; the app's resources are its
		// <RootNamespace>.Resource class and the Resources/ folder copied beside it.
		public static void Start(Assembly app)
		{
			if (App != null) Reset();
			UiThread.Enter();
			Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Environment.GetEnvironmentVariable("HOME"));
			var main = app.GetTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>() != null && t.GetCustomAttribute<ActivityAttribute>().MainLauncher);
			if (main == null) throw new InvalidOperationException(app.GetName().Name + " has no [Activity(MainLauncher = true)] activity");
			var root = main.Namespace == null ? "" : main.Namespace.Split('.')[0] + ".";
			var resource = app.GetType(root + "Resource") ?? app.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Id") != null);
			App = app;
			PackageName = app.GetName().Name.ToLowerInvariant();
			VersionName = app.GetName().Version.ToString(3);
			var manifest = new[] { AppContext.BaseDirectory, System.IO.Path.GetDirectoryName(app.Location) ?? "" }
				.Select(d => System.IO.Path.Combine(d, "AndroidManifest.xml")).FirstOrDefault(System.IO.File.Exists);
			if (manifest != null)
			{
				var m = System.Xml.Linq.XDocument.Load(manifest).Root;
				PackageName = (string)m.Attribute("package") ?? PackageName;
				System.Xml.Linq.XNamespace android = "http://schemas.android.com/apk/res/android";
				VersionName = (string)m.Attribute(android + "versionName") ?? VersionName;
				AppLabel = (string)m.Element("application")?.Attribute(android + "label");
			}
			ResourceTable.Load(app, resource);
			Activities.Start(Application.Context, new Intent(Application.Context, main).AddFlags(ActivityFlags.NewTask), null, -1);
			Settle();
		}

		// Finishes every activity and clears the device's state, so that the app can be started again.
		public static void Reset()
		{
			UiThread.Enter();
			lock (Dialogs) Dialogs.Clear();
			Activities.Clear();
			UiThread.Clear();
			Broadcasts.Clear();
			lock (LocationManager.Instance.Listeners) LocationManager.Instance.Listeners.Clear();
			LocationManager.Instance.LastKnown = null;
			SharedPrefs.Forget();
			lock (toasts) toasts.Clear();
			toastsShown = 0;
			lock (errors) errors.Clear();
			lock (notes) notes.Clear();
		}

		// Runs queued UI work for the given time.
		public static void Pump(TimeSpan time)
		{
			UiThread.Enter();
			var end = DateTime.UtcNow + time;
			do
			{
				UiThread.RunDue();
				Thread.Sleep((int)Math.Max(0, Math.Min(10, Math.Min(UiThread.NextDue(), (end - DateTime.UtcNow).TotalMilliseconds))));
			}
			while (DateTime.UtcNow < end);
			UiThread.RunDue();
		}

		// Pumps the UI thread until the condition holds or the time runs out; answers the condition.
		public static bool WaitUntil(Func<bool> condition, TimeSpan timeout)
		{
			UiThread.Enter();
			var end = DateTime.UtcNow + timeout;
			while (true)
			{
				UiThread.RunDue();
				if (condition()) return true;
				if (DateTime.UtcNow >= end) return false;
				Thread.Sleep(10);
			}
		}

		// Pumps until no queued work has been due for 200 ms (at most 10 s).
		internal static void Settle()
		{
			var start = DateTime.UtcNow;
			var quiet = DateTime.UtcNow;
			while ((DateTime.UtcNow - start).TotalSeconds < 10)
			{
				if (UiThread.RunDue()) quiet = DateTime.UtcNow;
				else if ((DateTime.UtcNow - quiet).TotalMilliseconds >= 200) break;
				Thread.Sleep(5);
			}
		}

		internal static void Note(string text) { lock (notes) notes.Add(text); }

		internal static void ShowToast(string text)
		{
			lock (toasts) toasts.Add(text);
		}

		internal static void Crash(Exception e)
		{
			lock (errors) errors.Add(e);
			Note("error: " + e.GetType().Name + ": " + e.Message);
			Console.Error.WriteLine("StandIn: exception on the UI thread: " + e);
		}

		internal static Java.Lang.Object SystemService(Context context, string name)
		{
			switch (name)
			{
				case Context.LayoutInflaterService: return new LayoutInflater(context);
				case Context.LocationService: return LocationManager.Instance;
				case Context.ConnectivityService: return new Android.Net.ConnectivityManager();
				default: return null;
			}
		}

		internal static string TakeNotes()
		{
			lock (notes)
			{
				var s = string.Concat(notes.Select(n => n + "\n"));
				notes.Clear();
				return s;
			}
		}
	}
}
