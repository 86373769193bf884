// Stand-in for the Android platform: the support library's ViewPager and pager adapters.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.View
{
	public abstract class PagerAdapter : Java.Lang.Object
	{
		internal event Action Changed;

		public abstract int Count { get; }
		public abstract bool IsViewFromObject(Android.Views.View view, Java.Lang.Object @object);
		public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) { throw new NotSupportedException("InstantiateItem"); }
		public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) { }
		public virtual void NotifyDataSetChanged() { if (Changed != null) Changed(); }
	}

	// Shows one page at a time: the current page's view is visible, the others are gone.
	public class ViewPager : ViewGroup
	{
		PagerAdapter adapter;
		int current;
		readonly Dictionary<int, Java.Lang.Object> pages = new Dictionary<int, Java.Lang.Object>();

		public ViewPager(Context context) : base(context) { }
		public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public PagerAdapter Adapter
		{
			get { return adapter; }
			set
			{
				adapter = value;
				pages.Clear();
				current = 0;
				if (adapter != null) { adapter.Changed += Show; Show(); }
			}
		}

		public int OffscreenPageLimit { get; set; }

		public int CurrentItem { get { return current; } set { SetCurrentItem(value, true); } }

		public event EventHandler<PageSelectedEventArgs> PageSelected;

		public void SetCurrentItem(int item, bool smoothScroll)
		{
			if (adapter == null || item < 0 || item >= adapter.Count) return;
			bool changed = item != current;
			current = item;
			Show();
			if (changed && PageSelected != null) PageSelected(this, new PageSelectedEventArgs(item));
		}

		void Show()
		{
			if (adapter == null || adapter.Count == 0) return;
			if (current >= adapter.Count) current = adapter.Count - 1;
			if (!pages.ContainsKey(current)) pages[current] = adapter.InstantiateItem(this, current);
			var page = pages[current];
			foreach (var child in Children.ToArray())
				child.Visibility = adapter.IsViewFromObject(child, page) ? ViewStates.Visible : ViewStates.Gone;
		}

		public class PageSelectedEventArgs : EventArgs
		{
			public PageSelectedEventArgs(int position) { Position = position; }
			public int Position { get; private set; }
		}
	}
}

namespace Android.Support.V13.App
{
	using Android.App;
	using Android.Support.V4.View;

	// Pages are platform fragments added to the pager through the activity's FragmentManager.
	public abstract class FragmentPagerAdapter : PagerAdapter
	{
		readonly FragmentManager fm;

		public FragmentPagerAdapter(FragmentManager fm) { this.fm = fm; }

		public abstract Fragment GetItem(int position);

		public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
		{
			var f = GetItem(position);
			// The page's view is in the pager before the fragment starts and resumes, as on the device.
			fm.Add(f, container.Id, container.Id, container, "android:switcher:" + container.Id + ":" + position);
			return f;
		}

		public override bool IsViewFromObject(Android.Views.View view, Java.Lang.Object @object)
		{
			return @object is Fragment && ((Fragment)@object).View == view;
		}
	}
}
