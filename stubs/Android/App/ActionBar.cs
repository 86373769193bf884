// Stand-in for the Android platform: Android.App.ActionBar with its navigation tabs.
using System;
using System.Collections.Generic;
using Android.Views;

namespace Android.App
{
	public enum ActionBarNavigationMode
	{
		Standard = 0,
		List = 1,
		Tabs = 2,
	}

	public class ActionBar : Java.Lang.Object
	{
		readonly Activity activity;
		internal readonly List<Tab> Tabs = new List<Tab>();

		internal ActionBar(Activity activity) { this.activity = activity; }

		public string Title { get { return activity.Title; } set { activity.Title = value; } }
		/// <summary>
		/// Only stored here; switching to tab mode changes nothing on screen, unlike Android.
		/// </summary>
		public ActionBarNavigationMode NavigationMode { get; set; }
		public View CustomView { get; private set; }
		public Tab SelectedTab { get; private set; }
		public int SelectedNavigationIndex { get { return SelectedTab == null ? -1 : Tabs.IndexOf(SelectedTab); } }

		/// <summary>
		/// The three display switches do nothing here, unlike Android, where they show or hide the
		/// up arrow, the title and the home icon.
		/// </summary>
		public void SetDisplayHomeAsUpEnabled(bool value) { }
		public void SetDisplayShowTitleEnabled(bool value) { }
		public void SetDisplayShowHomeEnabled(bool value) { }
		public void SetCustomView(int resId) { CustomView = activity.LayoutInflater.Inflate(resId, null); }
		public void SetCustomView(View view) { CustomView = view; }

		public Tab NewTab() { return new Tab(this); }
		public void AddTab(Tab tab) { AddTab(tab, Tabs.Count == 0); }
		public void AddTab(Tab tab, bool setSelected)
		{
			Tabs.Add(tab);
			if (setSelected)
				SelectTab(tab);
		}

		public void SetSelectedNavigationItem(int position) { SelectTab(Tabs[position]); }

		// Selecting raises Unselected on the old tab and Selected on the new one, sharing one committed transaction.
		public void SelectTab(Tab tab)
		{
			StandIn.UiThread.Run(() =>
			{
				var ft = activity.FragmentManager.BeginTransaction();
				var args = new TabEventArgs(ft);
				if (tab == SelectedTab)
				{
					if (tab != null) tab.Raise(2, args);
				}
				else
				{
					var old = SelectedTab;
					SelectedTab = tab;
					if (old != null) old.Raise(1, args);
					if (tab != null) tab.Raise(0, args);
				}
				ft.Commit();
			});
		}

		public class TabEventArgs : EventArgs
		{
			public TabEventArgs(FragmentTransaction ft) { FragmentTransaction = ft; }
			public FragmentTransaction FragmentTransaction { get; private set; }
		}

		public class Tab : Java.Lang.Object
		{
			readonly ActionBar bar;
			internal Tab(ActionBar bar) { this.bar = bar; }

			public string Text { get; set; }
			/// <summary>
			/// Holds the resource id given to SetIcon, an int here, unlike Android's Tab.Icon,
			/// which is a Drawable.
			/// </summary>
			public int Icon { get; private set; }
			public View CustomView { get; private set; }
			public Java.Lang.Object Tag { get; set; }
			public int Position { get { return bar.Tabs.IndexOf(this); } }

			public event EventHandler<TabEventArgs> TabSelected, TabUnselected, TabReselected;
			internal void Raise(int which, TabEventArgs e)
			{
				var h = which == 0 ? TabSelected : which == 1 ? TabUnselected : TabReselected;
				if (h != null) h(this, e);
			}

			public Tab SetText(string text) { Text = text; return this; }
			public Tab SetText(int resId) { Text = StandIn.Device.Resources.GetString(resId); return this; }
			public Tab SetIcon(int resId) { Icon = resId; return this; }
			public Tab SetCustomView(int resId) { CustomView = bar.activity.LayoutInflater.Inflate(resId, null); return this; }
			public Tab SetCustomView(View view) { CustomView = view; return this; }
			public void Select() { bar.SelectTab(this); }
		}
	}
}
