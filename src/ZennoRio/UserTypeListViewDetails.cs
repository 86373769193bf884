using System;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using Android.Content.Res;
using Android.Hardware.Camera2;

using ZennoRio.Helpers;
using ZennoRio.GeneralControls;
using ZennoRio.SetupTab;
using DataModel;

namespace ZennoRio
{
	/// <summary>
	/// T is cast to UserType through object, so any other T throws InvalidCastException.
	/// </summary>
	public class UserTypeListViewDetails<T> : ListViewDetailsBase<T>
	{
		#region Properties

		//Editable
		EditText txtUserTypeName { get; set; }

		//Readonly
		TextView lblUserTypeName { get; set; }

		#endregion

		//Constructor
		public UserTypeListViewDetails(View view, T item = default(T))
			: base(view, item)
		{
			//Create new User Type if coming from the add button
			if (item == null)
			{
				// A null item means a new entry; the empty name gives a length of 0 when UpdateRow
				// places the cursor.
				UserType userType = new UserType() { user_type = "", last_modified = DateTime.UtcNow };
				Item = (T)(object)userType;
			}

			//Get the controls from the expanded view
			lblUserTypeName = view.FindViewById<TextView>(Resource.Id.txt_rowName);
	
		}

		//Before we save, we need to fill in the spots we don't have in UI
		//The item should already be filled.  All we need to do is update
		public override void UpdateItem(enumInputDialogType type)
		{
			//Let Base fix all the base entry stuff
			base.UpdateItem(type);

			//Get the UserType so we can fill it as needed
			UserType userType = (UserType)(object)Item;

			//Manual fill
			userType.user_type = txtUserTypeName.Text;
			// The timestamp is refreshed in UTC on every save, including deletes.
			userType.last_modified = DateTime.UtcNow;

			//Delete
			if (type == enumInputDialogType.Delete)
			{
				// Deleting only marks the row, and the list query skips marked rows, so it leaves
				// the list but stays in the table.
				userType.is_deleted = true;
			}
		}

		//After an update, we need to refill the row with our changes
		public override void UpdateRow()
		{
			//Update the base row
			base.UpdateRow();
		
			//Get UserType so we can fill the controls
			UserType userType = (UserType)(object)Item;

			//Controls were assigned to this object when we updated
			//If we are from a list, that box has nothing in it
			//Determine what control is not null to know which the correct	one to fill
			if (lblUserTypeName != null)
			{
				lblUserTypeName.Text = userType.user_type;
			}
			else
			{
				txtUserTypeName.Text = userType.user_type;
				// Puts the cursor after the last character, so "Grower" places it at 6.
				txtUserTypeName.SetSelection(userType.user_type.Length);
			}
		}

	}//Class
}
