// Stand-in for the Android platform: AdapterView, ListView, ExpandableListView (rows come from the adapter).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public abstract class AdapterView : ViewGroup
	{
		View emptyView;

		public AdapterView(Context context) : base(context) { }
		public AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public AdapterView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

		public View EmptyView { get { return emptyView; } set { emptyView = value; UpdateEmpty(); } }

		internal abstract int RowCount { get; }

		// The empty view shows only while the adapter has no rows.
		internal void UpdateEmpty()
		{
			if (emptyView == null) return;
			bool empty = RowCount == 0;
			emptyView.Visibility = empty ? ViewStates.Visible : ViewStates.Gone;
			Visibility = empty ? ViewStates.Gone : ViewStates.Visible;
		}

		public class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
			public AdapterView Parent { get; private set; }
			public View View { get; private set; }
			public int Position { get; private set; }
			public long Id { get; private set; }
		}
	}

	public class ListView : AdapterView
	{
		IListAdapter adapter;

		public ListView(Context context) : base(context) { }
		public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ListView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

		public IListAdapter Adapter
		{
			get { return adapter; }
			set
			{
				adapter = value;
				var b = value as BaseAdapter;
				if (b != null) b.Changed += UpdateEmpty;
				UpdateEmpty();
			}
		}

		public bool FastScrollEnabled { get; set; }

		internal override int RowCount { get { return adapter == null ? 0 : adapter.Count; } }

		public event EventHandler<ItemClickEventArgs> ItemClick;

		internal void ClickRow(int position)
		{
			// The view handed to handlers is built anew from the adapter, with no recycled view,
			// not the row already shown as on Android.
			var view = adapter.GetView(position, null, this);
			if (ItemClick != null) ItemClick(this, new ItemClickEventArgs(this, view, position, adapter.GetItemId(position)));
		}
	}

	public class ExpandableListView : ListView
	{
		IExpandableListAdapter adapter;
		readonly HashSet<int> expanded = new HashSet<int>();
		IOnGroupClickListener groupClickListener;
		IOnChildClickListener childClickListener;

		public ExpandableListView(Context context) : base(context) { }
		public ExpandableListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ExpandableListView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

		public IExpandableListAdapter ExpandableListAdapter { get { return adapter; } }

		internal override int RowCount { get { return adapter == null ? 0 : adapter.GroupCount; } }

		public event EventHandler<ChildClickEventArgs> ChildClick;
		public event EventHandler<GroupClickEventArgs> GroupClick;

		public void SetAdapter(IExpandableListAdapter adapter)
		{
			this.adapter = adapter;
			expanded.Clear();
			var b = adapter as BaseExpandableListAdapter;
			if (b != null) b.Changed += UpdateEmpty;
			UpdateEmpty();
		}

		public void SetOnGroupClickListener(IOnGroupClickListener listener) { groupClickListener = listener; }
		public void SetOnChildClickListener(IOnChildClickListener listener) { childClickListener = listener; }

		public bool ExpandGroup(int groupPosition) { return expanded.Add(groupPosition); }
		public bool CollapseGroup(int groupPosition) { return expanded.Remove(groupPosition); }
		public bool IsGroupExpanded(int groupPosition) { return expanded.Contains(groupPosition); }
		/// <summary>
		/// This only expands the group when asked and returns true whatever the positions; Android
		/// selects the child and returns false when it cannot.
		/// </summary>
		public bool SetSelectedChild(int groupPosition, int childPosition, bool shouldExpandGroup)
		{
			if (shouldExpandGroup) ExpandGroup(groupPosition);
			return true;
		}

		// A group click goes to the listener, else the GroupClick event, else toggles the group.
		internal void ClickGroup(int group)
		{
			var view = adapter.GetGroupView(group, IsGroupExpanded(group), null, this);
			long id = adapter.GetGroupId(group);
			if (groupClickListener != null && groupClickListener.OnGroupClick(this, view, group, id)) return;
			if (GroupClick != null)
			{
				var e = new GroupClickEventArgs(true, this, view, group, id);
				GroupClick(this, e);
				if (e.Handled) return;
			}
			if (!CollapseGroup(group)) ExpandGroup(group);
		}

		internal void ClickChild(int group, int child)
		{
			var view = adapter.GetChildView(group, child, child == adapter.GetChildrenCount(group) - 1, null, this);
			long id = adapter.GetChildId(group, child);
			if (childClickListener != null && childClickListener.OnChildClick(this, view, group, child, id)) return;
			if (ChildClick != null) ChildClick(this, new ChildClickEventArgs(true, this, view, group, child, id));
		}

		public interface IOnGroupClickListener
		{
			bool OnGroupClick(ExpandableListView parent, View clickedView, int groupPosition, long id);
		}

		public interface IOnChildClickListener
		{
			bool OnChildClick(ExpandableListView parent, View clickedView, int groupPosition, int childPosition, long id);
		}

		public class ChildClickEventArgs : EventArgs
		{
			public ChildClickEventArgs(bool handled, ExpandableListView parent, View clickedView, int groupPosition, int childPosition, long id)
			{
				Handled = handled; Parent = parent; ClickedView = clickedView; GroupPosition = groupPosition; ChildPosition = childPosition; Id = id;
			}
			public bool Handled { get; set; }
			public ExpandableListView Parent { get; private set; }
			public View ClickedView { get; private set; }
			public int GroupPosition { get; private set; }
			public int ChildPosition { get; private set; }
			public long Id { get; private set; }
		}

		public class GroupClickEventArgs : EventArgs
		{
			public GroupClickEventArgs(bool handled, ExpandableListView parent, View clickedView, int groupPosition, long id)
			{
				Handled = handled; Parent = parent; ClickedView = clickedView; GroupPosition = groupPosition; Id = id;
			}
			public bool Handled { get; set; }
			public ExpandableListView Parent { get; private set; }
			public View ClickedView { get; private set; }
			public int GroupPosition { get; private set; }
			public long Id { get; private set; }
		}
	}
}
