/*
 * Renders each row of an internal adapter over ScoutingSeverityModel items: the base adapter
 * supplies the row view, and a details helper fills it with the model found at the row's id.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using ZennoRio.Classes;
using ZennoRio.GeneralControls.Base;

namespace ZennoRio
{
	class ScoutingSeverityListAdapter : ListAdapterBase<ScoutingSeverityModel> 
	{
		public ScoutingSeverityListAdapter (Context context, List<ScoutingSeverityModel> list, int rowLayout)
			:base(context, rowLayout, list)
		{
		}

		public override View GetChildView (int groupPosition, int childPosition, bool isLastChild, View view, ViewGroup parent)
		{				
			view = base.GetChildView(groupPosition, childPosition, isLastChild, view, parent);
			// For a list adapter, call GetChildId() to obtain the row ID
			var objectIndex = (int) GetChildId(groupPosition, childPosition);			

			// The helper is built again for each call, so the row is refreshed every time it is
			// shown.
			var rowDetails = new ScoutingSeverityListViewDetails<ScoutingSeverityModel>(view, items[objectIndex]);
			rowDetails.UpdateRow();
			return view;
		}
				
		public override string GetSection (ScoutingSeverityModel item)
		{
			// Only the first character counts, so "High" and "Hot" share the section "H".
			if(!string.IsNullOrEmpty(item.name)) {
				return item.name[0].ToString();
			}

			return " ";
		}
	}
}
