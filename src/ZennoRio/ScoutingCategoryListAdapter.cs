/*
 * Renders each Category row by pairing the view from the base adapter with the category at the
 * row's id, and labels sections by each name's first character.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using ZennoRio.GeneralControls.Base;
using DataModel;

namespace ZennoRio
{
	public class ScoutingCategoryListAdapter : ListAdapterBase<Category> 
	{
		public ScoutingCategoryListAdapter (Context context, List<Category> list, int rowLayout)
			:base(context, rowLayout, list)
		{
		}

		public override View GetChildView (int groupPosition, int childPosition, bool isLastChild, View view, ViewGroup parent)
		{				
			view = base.GetChildView(groupPosition, childPosition, isLastChild, view, parent);
			// For a list adapter, call GetChildId() to obtain the row ID
			var objectIndex = (int) GetChildId(groupPosition, childPosition);			

			// UpdateRow must run before returning, so the view shows this category's data.
			var rowDetails = new ScoutingCategoryListViewDetails<Category>(view, items[objectIndex]);
			rowDetails.UpdateRow();
			return view;
		}
				
		public override string GetSection (Category item)
		{
			if(!string.IsNullOrEmpty(item.name)) {
				return item.name[0].ToString();
			}

			// Nameless categories share one section whose label is a single space.
			return " ";
		}
	}
}
