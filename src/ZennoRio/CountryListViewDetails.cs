/*
 * Binds one country to a list row and copies edits back into it. When no country is given it
 * creates a blank one, and a deletion is recorded by setting is_deleted.
 */
using System;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

using ZennoRio.Classes;
using ZennoRio.SetupTab;
using DataModel;

namespace ZennoRio
{
	#region CountryListViewDetails
	public class CountryListViewDetails<T> : ListViewDetailsBase<T>
	{
		EditText txtCountryName { get; set; }
		TextView lblCountryName { get; set; }

		public 
		CountryListViewDetails(View view, T item = default (T)) : base (view, item)
		{
			// A new blank country gets only an empty name and a UTC last_modified. Unlike
			// activities and crops, no id or account is set here.
			if (item == null) {
				var country = new Country { 
					country = "",
					last_modified = DateTime.UtcNow 
				};
				Item = (T)(object)country;
			}
			lblCountryName = view.FindViewById<TextView> (Resource.Id.lblCountryName);
		}

		public override void UpdateItem(enumInputDialogType type)
		{

			base.UpdateItem (type);
			Country country = (Country)(object)Item;

			// The edited text replaces the country name and last_modified is stamped with UTC now.
			// No sync_status is reset here.
			country.country = txtCountryName.Text;
			country.last_modified = DateTime.UtcNow;

			if (type == enumInputDialogType.Delete)
				country.is_deleted = true;
		}

		public override void UpdateRow()
		{
			base.UpdateRow ();
			Country country = (Country)(object)Item;
			// Rows with lblCountryName only display the name. Otherwise the edit box is filled and
			// the caret is moved to the end of the name.
			if (lblCountryName != null) {
				lblCountryName.Text = country.country;
			} else {
				txtCountryName.Text = country.country;
				txtCountryName.SetSelection (country.country.Length);
			}
		}
	}
	#endregion
}
