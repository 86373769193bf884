using System.Collections.Generic;

using Android.Content;
using Android.Views;
using Android.Widget;

using DataModel;

namespace ZennoRio.GeneralControls.Base
{
	/// <summary>
	/// Base of the list adapters. Each group holds the items sharing one header (GetHeader, by
	/// default their section), in list order; a child's id is its item's index in items.
	/// </summary>
	public abstract class ListAdapterBase<T> : BaseExpandableListAdapter where T : BaseEntity
	{
		public List<T> items;
		protected Context context;
		private int rowLayout;
		private List<string> headers = new List<string>();
		private List<List<int>> groups = new List<List<int>>();

		/// <summary>The id of the selected item (ListViewBase selects its row).</summary>
		public string SelectId { get; set; }

		public ListAdapterBase(Context context, int rowLayout, List<T> list)
		{
			this.context = context;
			this.rowLayout = rowLayout;
			SetList(list);
		}

		public abstract string GetSection(T item);

		public virtual string GetHeader(T item)
		{
			return GetSection(item);
		}

		public void SetList(List<T> list)
		{
			items = list ?? new List<T>();
			Refresh();
		}

		/// <summary>Regroups the items after items changed.</summary>
		public void Refresh()
		{
			headers.Clear();
			groups.Clear();
			for (int i = 0; i < items.Count; i++)
			{
				string header = GetHeader(items[i]) ?? " ";
				int group = headers.IndexOf(header);
				if (group < 0)
				{
					headers.Add(header);
					groups.Add(new List<int>());
					group = groups.Count - 1;
				}
				groups[group].Add(i);
			}
			NotifyDataSetChanged();
		}

		/// <summary>{ group, child } of the item; { -1, -1 } when it is not listed.</summary>
		public int[] GetPositionFromItem(T item)
		{
			int index = items.IndexOf(item);
			for (int group = 0; group < groups.Count; group++)
			{
				int child = groups[group].IndexOf(index);
				if (child >= 0)
					return new int[] { group, child };
			}
			return new int[] { -1, -1 };
		}

		public int GetIndexFromItem(T item)
		{
			return items.IndexOf(item);
		}

		public T GetItemFromIndex(int index)
		{
			return index >= 0 && index < items.Count ? items[index] : default(T);
		}

		public T GetItemFromPosition(int groupPosition, int childPosition)
		{
			return items[groups[groupPosition][childPosition]];
		}

		public override int GroupCount { get { return groups.Count; } }

		public override bool HasStableIds { get { return false; } }

		public override int GetChildrenCount(int groupPosition)
		{
			return groups[groupPosition].Count;
		}

		public override Java.Lang.Object GetGroup(int groupPosition)
		{
			return null;
		}

		public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
		{
			return null;
		}

		public override long GetGroupId(int groupPosition)
		{
			return groupPosition;
		}

		public override long GetChildId(int groupPosition, int childPosition)
		{
			return groups[groupPosition][childPosition];
		}

		public override bool IsChildSelectable(int groupPosition, int childPosition)
		{
			return true;
		}

		public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
		{
			View view = convertView ?? LayoutInflater.From(context).Inflate(Resource.Layout.ListGroup, parent, false);
			view.FindViewById<TextView>(Resource.Id.lblHeading).Text = headers[groupPosition];
			return view;
		}

		/// <summary>The row view, inflated from the row layout; subclasses fill it in.</summary>
		public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
		{
			return convertView ?? LayoutInflater.From(context).Inflate(rowLayout, parent, false);
		}
	}
}
