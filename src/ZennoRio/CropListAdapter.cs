/*
 * Supplies crop rows to a grouped list view. It builds a CropListViewDetails for each row to show
 * the crop name, and groups crops by their first letter.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

using ZennoRio.Classes;
using DataModel;

namespace ZennoRio
{
	#region Crop Adapter
	public class CropListAdapter : ZennoRio.GeneralControls.Base.ListAdapterBase<Crop>
	{
		public 
		CropListAdapter(Context context, List<Crop> list,
			int rowLayout) : base (context, rowLayout, list)
		{
		}

		public override View GetChildView (int groupPosition, int childPosition, bool isLastChild,
			View view, ViewGroup parent)
		{
			view = base.GetChildView (groupPosition, childPosition, isLastChild, view, parent);

			// The child id is used as an index into items, so ids must match positions in the
			// supplied list.
			var i = (int)GetChildId (groupPosition, childPosition);

			var detail = new CropListViewDetails<Crop> (view, items [i]);
			detail.UpdateRow ();
			return view;
		}

		public override string GetSection (Crop item)
		{
			if (!string.IsNullOrEmpty (item.name))
				return item.name [0].ToString ();

			return " "; //space = weird symbol in list view gui
		}

		/// <summary>
		/// The header is the upper-cased first letter, so "maize" goes under "M". Null or empty
		/// names are grouped under a single space.
		/// </summary>
		public override string GetHeader (Crop item)
		{
			if (!string.IsNullOrEmpty (item.name))
				return item.name [0].ToString ().ToUpper ();
			else
				return " ";
		}
	}
	#endregion
}
