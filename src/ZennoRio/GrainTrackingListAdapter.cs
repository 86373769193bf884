/*
 * Adapts a list of grain tracking view models to an expandable list. Each child row is filled
 * through GrainTrackingListViewDetails, and rows are grouped by month.
 */
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using ZennoRio.GeneralControls.Base;
using ZennoRio.SetupTab;
using ZennoRio.Classes;
using DataModel;

namespace ZennoRio
{
	/// <summary>
	/// GrainTracking list adapter.
	/// </summary>
	public class GrainTrackingListAdapter : ListAdapterBase<GrainTrackingViewModel>
	{
		public GrainTrackingListAdapter (Context context, List<GrainTrackingViewModel> list, int rowLayout):
			base(context, rowLayout, list)
		{
		}

		public override View GetChildView (int groupPosition, int childPosition, bool isLastChild, View view, ViewGroup parent)
		{
			view = base.GetChildView (groupPosition, childPosition, isLastChild, view, parent);
			int index = (int)GetChildId (groupPosition, childPosition);
			new GrainTrackingListViewDetails<GrainTrackingViewModel> (view, items [index]).UpdateRow ();
			return view;
		}

		public override string GetSection(GrainTrackingViewModel item)
		{
			// The section key is the four-digit year of date_added followed by its abbreviated
			// month name, which follows the current culture. All entries from the same month share
			// one section.
			return item.date_added.ToString ("yyyy MMM");
		}
	}
}
