using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;

using ZennoRio.GeneralControls;
using ZennoRio.GeneralControls.Base;
using ZennoRio.Helpers;

using DataModel;

namespace ZennoRio
{
	//Adapter to fill the Lists
	public class UserTypeListAdapter : ListAdapterBase<UserType>
	{
		//Constructor
		public UserTypeListAdapter(Android.Content.Context context, List<UserType> list, int rowLayout)
			: base(context, rowLayout, list)
		{
		}

		/// <summary>
		/// The child id is used directly as an index into items, so GetChildId must return a
		/// position inside that list.
		/// </summary>
		public override Android.Views.View GetChildView(int groupPosition, int childPosition, bool isLastChild, Android.Views.View view, Android.Views.ViewGroup parent)
		{
			//Declare local variables
			int location;

			//Get the inflated view and set each label and edit box.
			view = base.GetChildView(groupPosition, childPosition, isLastChild, view, parent);

			//Get the click location
			location = (int)GetChildId(groupPosition, childPosition);

			//Fill the view with the user type info from the clicked location
			new UserTypeListViewDetails<UserType>(view, items[location]).UpdateRow();

			return view;
		}

		//Control the list headings
		public override string GetSection(UserType item)
		{
			//Define a list order
			if (!String.IsNullOrEmpty(item.user_type))
			{
				// The section heading is the first character as stored, so "Grower" files under
				// "G" and "grower" under "g".
				return item.user_type[0].ToString();
			}
			else
			{
				// Null or empty names all share a single-space heading.
				return " ";
			}
		}

	}//Class
}
