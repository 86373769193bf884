/*
 * Adapts a list of countries for a grouped list view. Each row is drawn through a
 * CountryListViewDetails, and rows are keyed and headed by the first letter of the country name.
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
	#region Country Adapter
	public class CountryListAdapter : ZennoRio.GeneralControls.Base.ListAdapterBase<Country>
	{
		public 
		CountryListAdapter(Context context, List<Country> list,
			int rowLayout) : base (context, rowLayout, list)
		{
		}

		public override View GetChildView (int groupPosition, int childPosition, bool isLastChild,
			View view, ViewGroup parent)
		{
			view = base.GetChildView (groupPosition, childPosition, isLastChild, view, parent);

			var i = (int)GetChildId (groupPosition, childPosition);

			var detail = new CountryListViewDetails<Country> (view, items [i]);
			detail.UpdateRow ();
			return view;
		}

		public override string GetSection (Country item)
		{
			if (!string.IsNullOrEmpty (item.country))
				return item.country [0].ToString ();

			return " "; //space = weird symbol in list view gui
		}

		/// <summary>
		/// Unlike GetSection, the header is upper-cased, so "france" has section "f" but header
		/// "F". A null or empty name falls back to a single space in both.
		/// </summary>
		public override string GetHeader (Country item)
		{
			if (!string.IsNullOrEmpty (item.country))
				return item.country [0].ToString ().ToUpper ();
			else
				return " ";
		}
	}
	#endregion
}
