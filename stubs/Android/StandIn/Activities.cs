// Stand-in for the Android device: the activity back stack and the lifecycle calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;

namespace StandIn
{
	/// <summary>
	/// Keeps one back stack as a list with its top at the end, and steps each activity through
	/// numbered states (1 created, 2 started, 3 resumed, 4 destroyed) by calling its lifecycle
	/// methods in order. Starts and finishes are queued to the UI thread. A result for a caller
	/// waits in the caller's PendingResults until that caller is on top again. Unlike a device,
	/// there is only one task, and an intent that names none of the app's activity types is only
	/// recorded: no other app runs.
	/// </summary>
	internal static class Activities
	{
		internal static readonly List<Activity> Stack = new List<Activity>();
		internal static readonly List<string> External = new List<string>();
		// A camera or gallery request waiting for the host's photo command: its intent and how to answer it.
		internal static Intent PictureRequest;
		internal static Action<Result, Intent> PictureAnswer;
		static bool settling;

		internal static Activity Top { get { return Stack.Count == 0 ? null : Stack[Stack.Count - 1]; } }

		internal static void Start(Context from, Intent intent, Fragment fragment, int requestCode)
		{
			if (intent == null) throw new ArgumentNullException("intent");
			UiThread.Run(() => DoStart(from as Activity ?? (fragment != null ? fragment.Activity : null), intent, fragment, requestCode));
		}

		static void DoStart(Activity caller, Intent intent, Fragment fragment, int requestCode)
		{
			var type = intent.ComponentType;
			if (type == null)
			{
				// An intent for another app is noted; a camera or gallery request waits for the host's photo
				// command (back cancels it); any other caller waiting for a result gets Canceled.
				External.Add(intent.ToString());
				Device.Note("intent for another app: " + intent);
				if (caller != null && requestCode >= 0 && Device.IsPictureRequest(intent))
				{
					PictureRequest = intent;
					PictureAnswer = (result, data) =>
					{
						PictureRequest = null;
						caller.PendingResults.Add(() => Deliver(caller, fragment, requestCode, result, data));
						Settle();
					};
					return;
				}
				if (caller != null && requestCode >= 0)
					caller.PendingResults.Add(() => Deliver(caller, fragment, requestCode, Result.Canceled, null));
				Settle();
				return;
			}
			var attr = type.GetCustomAttribute<ActivityAttribute>();
			var flags = intent.Flags;
			bool singleTop = (flags & ActivityFlags.SingleTop) != 0 || (attr != null && attr.LaunchMode == LaunchMode.SingleTop);
			if ((flags & ActivityFlags.NewTask) != 0 && (flags & ActivityFlags.ClearTask) != 0)
				foreach (var a in Stack.ToArray()) Remove(a, false);
			var existing = Stack.LastOrDefault(a => a.GetType() == type && !a.Finishing);
			if ((flags & ActivityFlags.ClearTop) != 0 && existing != null)
			{
				foreach (var a in Stack.Skip(Stack.IndexOf(existing) + 1).Reverse().ToArray()) Remove(a, false);
				if (singleTop) { NewIntent(existing, intent); return; }
				Remove(existing, false);
			}
			else if (singleTop && Top != null && Top.GetType() == type && !Top.Finishing)
			{
				NewIntent(Top, intent);
				return;
			}

			var top = Top;
			if (top != null && top.State == 3) Pause(top);
			var act = (Activity)Activator.CreateInstance(type);
			act.Intent = intent;
			act.Title = attr != null && attr.Label != null ? ResourceTable.Text(attr.Label) : Device.AppLabel != null ? ResourceTable.Text(Device.AppLabel) : type.Name;
			if (requestCode >= 0) { act.Caller = caller; act.CallerFragment = fragment; act.RequestCode = requestCode; }
			Stack.Add(act);
			act.Creating = true;
			act.State = 1;
			try { act.PerformCreate(); }
			finally { act.Creating = false; }
			if (act.Finishing) Remove(act, true);
			else Settle();
		}

		static void NewIntent(Activity a, Intent intent)
		{
			if (a.State == 3) Pause(a);
			a.Intent = intent;
			a.PerformNewIntent(intent);
			Settle();
		}

		internal static void Finish(Activity a)
		{
			if (a.Finishing) return;
			a.Finishing = true;
			UiThread.Run(() => { if (!a.Creating) Remove(a, true); });
		}

		// Takes an activity off the stack: pause, hand its result to the caller, bring up the new top, stop, destroy.
		static void Remove(Activity a, bool settle)
		{
			if (!Stack.Contains(a)) return;
			a.Finishing = true;
			if (a.State == 3) Pause(a);
			Stack.Remove(a);
			if (a.Caller != null && a.RequestCode >= 0)
			{
				var caller = a.Caller;
				var frag = a.CallerFragment;
				int code = a.RequestCode;
				var result = a.ResultCode;
				var data = a.ResultData;
				caller.PendingResults.Add(() => Deliver(caller, frag, code, result, data));
			}
			if (settle) Settle();
			if (a.State == 2) Stop(a);
			a.FragmentManager.MoveAll(1);
			foreach (var f in a.FragmentManager.Added.ToArray()) a.FragmentManager.Remove(f);
			a.PerformDestroy();
			a.State = 4;
			Dialog[] dialogs;
			lock (Device.Dialogs) dialogs = Device.Dialogs.Where(d => d.Context == a).ToArray();
			foreach (var d in dialogs) d.Dismiss();
		}

		static void Deliver(Activity caller, Fragment frag, int code, Result result, Intent data)
		{
			if (frag != null) frag.OnActivityResult(code, result, data);
			else caller.PerformActivityResult(code, result, data);
		}

		static void Pause(Activity a)
		{
			a.PerformPause();
			a.State = 2;
			a.FragmentManager.MoveAll(2);
		}

		static void Stop(Activity a)
		{
			a.PerformStop();
			a.State = 1;
			a.FragmentManager.MoveAll(1);
		}

		// Brings the top activity to resumed (results first, then OnStart/OnResume, then its menu) and stops the rest.
		internal static void Settle()
		{
			if (settling) return;
			settling = true;
			try
			{
				for (int guard = 0; guard < 100; guard++)
				{
					var top = Top;
					foreach (var a in Stack.Where(a => a != top && a.State == 3).ToArray()) Pause(a);
					if (top != null && !top.Creating) Raise(top);
					if (Top != top) continue;
					foreach (var a in Stack.Where(a => a != Top && a.State == 2).ToArray()) Stop(a);
					if (Top == top) break;
				}
			}
			finally { settling = false; }
		}

		static void Raise(Activity a)
		{
			while (a.PendingResults.Count > 0 && Top == a)
			{
				var r = a.PendingResults[0];
				a.PendingResults.RemoveAt(0);
				r();
			}
			if (Top != a || a.Finishing) return;
			if (a.State < 2)
			{
				a.PerformStart(a.State == 1 && a.OptionsMenu != null);
				a.State = 2;
				a.FragmentManager.MoveAll(2);
			}
			if (Top != a || a.Finishing) return;
			if (a.State < 3)
			{
				a.PerformResume();
				a.State = 3;
				a.FragmentManager.MoveAll(3);
				if (a.OptionsMenu == null) CreateMenu(a);
			}
		}

		internal static void CreateMenu(Activity a)
		{
			var menu = new Menu();
			a.OptionsMenu = menu;
			a.OnCreateOptionsMenu(menu);
			foreach (var f in a.Fragments.Where(f => f.HasMenu && f.MenuVisible)) f.OnCreateOptionsMenu(menu, a.MenuInflater);
			a.OnPrepareOptionsMenu(menu);
		}

		// A menu item goes to the activity first, then to the fragments, as on the device.
		internal static void SelectMenuItem(Activity a, Android.Views.IMenuItem item)
		{
			if (a.OnOptionsItemSelected(item)) return;
			foreach (var f in a.Fragments.Where(f => f.HasMenu && f.MenuVisible))
				if (f.OnOptionsItemSelected(item)) return;
		}

		internal static void Clear()
		{
			foreach (var a in Stack.ToArray().Reverse())
			{
				try { Remove(a, false); }
				catch (Exception e) { Device.Crash(e); }
			}
			Stack.Clear();
			External.Clear();
			PictureRequest = null;
		}
	}
}
