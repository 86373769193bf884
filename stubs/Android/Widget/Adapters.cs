// Stand-in for the Android platform: list adapters (BaseAdapter, ArrayAdapter, BaseExpandableListAdapter).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;

namespace Android.Widget
{
	public interface IAdapter
	{
		int Count { get; }
		Java.Lang.Object GetItem(int position);
		long GetItemId(int position);
		View GetView(int position, View convertView, ViewGroup parent);
	}

	public interface IListAdapter : IAdapter
	{
	}

	public interface ISpinnerAdapter : IAdapter
	{
	}

	public interface IExpandableListAdapter
	{
		int GroupCount { get; }
		int GetChildrenCount(int groupPosition);
		Java.Lang.Object GetGroup(int groupPosition);
		Java.Lang.Object GetChild(int groupPosition, int childPosition);
		long GetGroupId(int groupPosition);
		long GetChildId(int groupPosition, int childPosition);
		View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
		View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
		bool IsChildSelectable(int groupPosition, int childPosition);
		bool HasStableIds { get; }
	}

	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
	{
		// Lists watch their adapter through this, to show or hide their empty view.
		internal event Action Changed;
		public virtual void NotifyDataSetChanged() { if (Changed != null) Changed(); }

		public abstract int Count { get; }
		public abstract Java.Lang.Object GetItem(int position);
		public abstract long GetItemId(int position);
		public abstract View GetView(int position, View convertView, ViewGroup parent);
	}

	public abstract class BaseAdapter<T> : BaseAdapter
	{
		public abstract T this[int position] { get; }
		public override Java.Lang.Object GetItem(int position) { return new StandIn.Boxed(this[position]); }
	}

	// Rows show the item's text in a TextView (the row layout's text1 or the first TextView).
	public class ArrayAdapter<T> : BaseAdapter<T>
	{
		readonly Context context;
		readonly int resource;
		readonly List<T> items;

		public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects)
		{
			this.context = context;
			resource = textViewResourceId;
			items = new List<T>(objects);
		}

		public ArrayAdapter(Context context, int textViewResourceId, T[] objects) : this(context, textViewResourceId, (IList<T>)objects) { }

		public override int Count { get { return items.Count; } }
		public override T this[int position] { get { return items[position]; } }
		public override long GetItemId(int position) { return position; }

		public void Add(T item) { items.Add(item); NotifyDataSetChanged(); }
		public void Clear() { items.Clear(); NotifyDataSetChanged(); }
		public int GetPosition(T item) { return items.IndexOf(item); }
		public void SetDropDownViewResource(int resource) { }

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var view = convertView ?? StandIn.Inflater.Inflate(context, resource, parent, false);
			var tv = view as TextView ?? view.FindViewById<TextView>(Android.Resource.Id.Text1);
			if (tv != null) tv.Text = Convert.ToString(items[position]);
			return view;
		}
	}

	public abstract class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter
	{
		internal event Action Changed;
		public virtual void NotifyDataSetChanged() { if (Changed != null) Changed(); }
		public virtual void NotifyDataSetInvalidated() { NotifyDataSetChanged(); }

		public abstract int GroupCount { get; }
		public abstract int GetChildrenCount(int groupPosition);
		public abstract Java.Lang.Object GetGroup(int groupPosition);
		public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);
		public abstract long GetGroupId(int groupPosition);
		public abstract long GetChildId(int groupPosition, int childPosition);
		public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
		public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
		public abstract bool IsChildSelectable(int groupPosition, int childPosition);
		public abstract bool HasStableIds { get; }
	}
}
