/*
 * Feeds the combined job and scouting entries for a field into a grouped list, drawing each row
 * with FieldJobsListViewDetails.
 */
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

using ZennoRio.Classes;
using DataModel;

namespace ZennoRio
{
	#region FieldJobs Adapter
	public class FieldJobsListAdapter : ZennoRio.GeneralControls.Base.ListAdapterBase<FieldJobsViewModel>
	{
		public 
		FieldJobsListAdapter(Context context, List<FieldJobsViewModel> list,
			int rowLayout) : base (context, rowLayout, list)
		{
		}

		public override View GetChildView (int groupPosition, int childPosition, bool isLastChild,
			View view, ViewGroup parent)
		{
			view = base.GetChildView (groupPosition, childPosition, isLastChild, view, parent);

			var i = (int)GetChildId (groupPosition, childPosition);

			var detail = new FieldJobsListViewDetails<FieldJobsViewModel> (view, items [i]);
			detail.UpdateRow ();
			return view;
		}

		/// <summary>
		/// Rows are sectioned by the whole Title1, not just its first letter. Title1 is the
		/// activity name for jobs and the literal 'Scouting' for scouting entries.
		/// </summary>
		public override string GetSection (FieldJobsViewModel item)
		{
			return item.Title1;
		}
	}
	#endregion
}
