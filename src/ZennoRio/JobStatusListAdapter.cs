/*
 * Renders each row of a list of JobStatusModel items: a details helper writes the model at the
 * row's id into the view, and each item's section label comes from its name.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using ZennoRio.Classes;
using ZennoRio.GeneralControls.Base;

namespace ZennoRio
{
	public class JobStatusListAdapter : ListAdapterBase<JobStatusModel> 
	{
		public JobStatusListAdapter (Context context, List<JobStatusModel> list, int rowLayout)
			:base(context, rowLayout, list)
		{
		}

		public override View GetChildView (int groupPosition, int childPosition, bool isLastChild, View view, ViewGroup parent)
		{				
			view = base.GetChildView(groupPosition, childPosition, isLastChild, view, parent);
			// For a list adapter, call GetChildId() to obtain the row ID
			var objectIndex = (int) GetChildId(groupPosition, childPosition);			

			// The child id is used as a position in items, so ids must match list positions.
			var rowDetails = new JobStatusListViewDetails<JobStatusModel>(view, items[objectIndex]);
			rowDetails.UpdateRow();
			return view;
		}
				
		public override string GetSection (JobStatusModel item)
		{
			if(!string.IsNullOrEmpty(item.name)) {
				return item.name[0].ToString();
			}

			// A null or empty name yields a single space, while "Pump" yields "P".
			return " ";
		}
	}
}
