// Stand-in for the Android platform: Android.App.Fragment, FragmentManager and FragmentTransaction.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
	public class Fragment : Java.Lang.Object
	{
		internal int State;            // as Activity.State; follows the host
		internal int ContainerId;
		internal ViewGroup Container;
		internal bool HasMenu;
		internal bool MenuVisible = true;  // false for a pager's pages other than the current one

		public Activity Activity { get; internal set; }
		public View View { get; internal set; }
		public int Id { get; internal set; }
		public string Tag { get; internal set; }
		public bool IsAdded { get { return Activity != null; } }
		public Resources Resources { get { return StandIn.Device.Resources; } }
		public FragmentManager FragmentManager { get { return Activity == null ? null : Activity.FragmentManager; } }

		public virtual void OnAttach(Activity activity) { }
		public virtual void OnCreate(Bundle savedInstanceState) { }
		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) { return null; }
		public virtual void OnActivityCreated(Bundle savedInstanceState) { }
		public virtual void OnStart() { }
		public virtual void OnResume() { }
		public virtual void OnPause() { }
		public virtual void OnStop() { }
		public virtual void OnDestroyView() { }
		public virtual void OnDestroy() { }
		public virtual void OnDetach() { }
		public virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
		public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
		public virtual bool OnOptionsItemSelected(IMenuItem item) { return false; }

		public void SetHasOptionsMenu(bool hasMenu)
		{
			HasMenu = hasMenu;
			if (Activity != null && Activity.OptionsMenu != null)
				Activity.InvalidateOptionsMenu();
		}

		public void StartActivity(Intent intent) { StandIn.Activities.Start(Activity, intent, null, -1); }
		public void StartActivityForResult(Intent intent, int requestCode) { StandIn.Activities.Start(Activity, intent, this, requestCode); }
	}

	public class FragmentManager : Java.Lang.Object
	{
		internal readonly Activity Host;
		internal readonly List<Fragment> Added = new List<Fragment>();

		internal FragmentManager(Activity host) { Host = host; }

		public FragmentTransaction BeginTransaction() { return new FragmentTransaction(this); }
		/// <summary>
		/// Does nothing and gives false here, unlike Android, which carries out the pending
		/// committed transactions at once and gives true if there were any.
		/// </summary>
		public bool ExecutePendingTransactions() { return false; }

		public Fragment FindFragmentById(int id) { return Added.LastOrDefault(f => f.Id == id); }
		public Fragment FindFragmentByTag(string tag) { return Added.LastOrDefault(f => f.Tag == tag); }

		// Adds a fragment; with a container id its view goes into that container, else (a <fragment>
		// element) the inflater places it.
		internal void Add(Fragment f, int id, int containerId, ViewGroup container, string tag)
		{
			f.Activity = Host;
			f.Id = id;
			f.ContainerId = containerId;
			f.Tag = tag;
			f.Container = container ?? (containerId != 0 ? Host.FindViewById<ViewGroup>(containerId) : null);
			Added.Add(f);
			f.OnAttach(Host);
			// Saved state is always null here, unlike Android, which passes the saved Bundle to
			// OnCreate, OnCreateView and OnActivityCreated when the fragment is recreated.
			f.OnCreate(null);
			f.View = f.OnCreateView(Host.LayoutInflater, f.Container, null);
			if (f.View != null && f.Container != null && containerId != 0)
				f.Container.AddView(f.View);
			f.State = 1;
			f.OnActivityCreated(null);
			if (f.HasMenu && Host.OptionsMenu != null)
				Host.InvalidateOptionsMenu();
			MoveTo(f, Host.State);
		}

		internal void Remove(Fragment f)
		{
			if (!Added.Remove(f))
				return;
			MoveTo(f, 1);
			if (f.View != null && f.View.Parent is ViewGroup)
				((ViewGroup)f.View.Parent).RemoveView(f.View);
			f.OnDestroyView();
			f.OnDestroy();
			f.OnDetach();
			f.View = null;
			f.State = 4;
			f.Activity = null;
			if (f.HasMenu && Host.OptionsMenu != null)
				Host.InvalidateOptionsMenu();
		}

		// Brings every fragment to the host's state (1 stopped, 2 started, 3 resumed).
		internal void MoveAll(int state)
		{
			foreach (var f in Added.ToArray())
				MoveTo(f, state);
		}

		static void MoveTo(Fragment f, int state)
		{
			if (state > 3) state = 1;
			while (f.State < state)
			{
				f.State++;
				if (f.State == 2) f.OnStart(); else if (f.State == 3) f.OnResume();
			}
			while (f.State > state && f.State > 1)
			{
				if (f.State == 3) f.OnPause(); else f.OnStop();
				f.State--;
			}
		}
	}

	public class FragmentTransaction : Java.Lang.Object
	{
		readonly FragmentManager fm;
		readonly List<Action> ops = new List<Action>();

		internal FragmentTransaction(FragmentManager fm) { this.fm = fm; }

		public FragmentTransaction Add(int containerViewId, Fragment fragment) { return Add(containerViewId, fragment, null); }
		public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) { ops.Add(() => fm.Add(fragment, containerViewId, containerViewId, null, tag)); return this; }
		public FragmentTransaction Replace(int containerViewId, Fragment fragment) { return Replace(containerViewId, fragment, null); }
		public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
		{
			ops.Add(() =>
			{
				foreach (var f in fm.Added.Where(f => f.ContainerId == containerViewId && f != fragment).ToArray())
					fm.Remove(f);
				if (!fm.Added.Contains(fragment))
					fm.Add(fragment, containerViewId, containerViewId, null, tag);
			});
			return this;
		}
		public FragmentTransaction Remove(Fragment fragment) { ops.Add(() => fm.Remove(fragment)); return this; }
		public FragmentTransaction Show(Fragment fragment) { ops.Add(() => { if (fragment.View != null) fragment.View.Visibility = ViewStates.Visible; }); return this; }
		public FragmentTransaction Hide(Fragment fragment) { ops.Add(() => { if (fragment.View != null) fragment.View.Visibility = ViewStates.Gone; }); return this; }

		public int Commit()
		{
			var todo = ops.ToArray();
			ops.Clear();
			StandIn.UiThread.Run(() => { foreach (var op in todo) op(); });
			// Always 0 here, unlike Android, which gives the back-stack entry's id, or a negative
			// number when the transaction was not added to the back stack.
			return 0;
		}
	}
}
