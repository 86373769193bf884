/*
 * Builds implement rows: the base adapter creates each child row, and an ImplementListViewDetails
 * fills it for the matching implement. Items are sectioned by the first letter of their name.
 */
using System.Collections.Generic;
using DataModel;
using ZennoRio.GeneralControls.Base;
using Android.Content;
using Android.Views;
using Android.Graphics;

namespace ZennoRio
{
	public class ImplementListAdapter:ListAdapterBase<Implement>
	{
		public ImplementListAdapter(Context context, List<Implement> list, int rowLayout):base(context, rowLayout, list)
		{
		}
		
		public override View GetChildView (int groupPosition, int childPosition, bool isLastChild, View view, ViewGroup parent)
		{
			view = base.GetChildView(groupPosition, childPosition, isLastChild, view, parent);
			// The child id is used as the index into items, so ids and list positions must line
			// up.
			int count = (int)GetChildId (groupPosition, childPosition);
			ImplementListViewDetails<Implement> details = new ImplementListViewDetails<Implement>(view, items[count]);
			details.UpdateRow();
			
			
			return view;
		}

		public override string GetSection (Implement item)
		{
			// Null or empty names all go into a single-space section.
			if (! string.IsNullOrEmpty (item.name))
				return item.name [0].ToString ();
			else
				return " ";
        }
	}
}
