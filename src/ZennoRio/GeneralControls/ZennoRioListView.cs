/*
 * The first SetList creates the adapter and later calls regroup the existing one. Rows are grouped
 * by their Group text, in list order.
 */
using System.Collections.Generic;

using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

using ZennoRio.Classes;
using ZennoRio.GeneralControls.Base;
using ZennoRio.SetupTab;

namespace ZennoRio.GeneralControls
{
	/// <summary>
	/// A list of rows (icon, description, value) under their Group headers. OnClick reports the
	/// row's index in the list given to SetList.
	/// </summary>
	public class ZennoRioListView : ListViewBase<ZennoRioListViewModel>
	{
		public ZennoRioListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public void SetList(List<ZennoRioListViewModel> list)
		{
			// The adapter is created on the first call and reused afterwards.
			if (adapter == null)
			{
				SetMyAdapter(new RowAdapter(context, list));
			}
			else
			{
				adapter.SetList(list);
				// Expanding again opens the groups that regrouping created.
				ExpandAll();
			}
		}

		private class RowAdapter : ListAdapterBase<ZennoRioListViewModel>
		{
			public RowAdapter(Context context, List<ZennoRioListViewModel> list) : base(context, Resource.Layout.ZennoRioListViewRow, list) { }

			public override string GetSection(ZennoRioListViewModel item)
			{
				// Rows with no Group share one " " header.
				return string.IsNullOrEmpty(item.Group) ? " " : item.Group;
			}

			public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View view, ViewGroup parent)
			{
				view = base.GetChildView(groupPosition, childPosition, isLastChild, view, parent);
				// Positions are mapped back to the list item, so each row shows the right entry
				// whatever its group.
				ZennoRioListViewModel item = GetItemFromPosition(groupPosition, childPosition);
				view.FindViewById<ImageView>(Resource.Id.imgIcon).SetImageResource(item.Icon);
				view.FindViewById<TextView>(Resource.Id.lblDescription).Text = item.Description;
				view.FindViewById<TextView>(Resource.Id.lblValue).Text = item.Value;
				return view;
			}
		}
	}
}
