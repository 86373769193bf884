/*
 * Connects a single crop to its row view. It shows the name and writes edited text and a UTC
 * timestamp back into the crop. When no crop is passed, it creates a blank one for the current
 * account.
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
	#region CropListViewDetails
	public class CropListViewDetails<T> : ListViewDetailsBase<T>
	{
		EditText txtCropName { get; set; }
		TextView lblCropName { get; set; }

		public 
		CropListViewDetails(View view, T item = default (T)) : base (view, item)
		{
			// A blank crop gets a new GUID id, the current account id, UTC now for both the added
			// and modified times, and an empty name.
			if (item == null) {
				var crop = new Crop { 
					id = Guid.NewGuid ().ToString (),
					account_id = AccountMgr.Instance.CurrentAccountId,
					date_added = DateTime.UtcNow, 
					last_modified = DateTime.UtcNow, 
					name = "" 
				};
				Item = (T)(object)crop;
			}
			lblCropName = view.FindViewById<TextView> (Resource.Id.lblCropName);
		}

		public override void UpdateItem(enumInputDialogType type)
		{

			base.UpdateItem (type);
			Crop crop = (Crop)(object)Item;

			crop.name = txtCropName.Text;
			crop.last_modified = DateTime.UtcNow;
			// sync_status is reset to 0 on every update. Delete also sets is_deleted rather than
			// removing the crop, so list queries that filter on that flag stop showing it.
			crop.sync_status = 0;

			if (type == enumInputDialogType.Delete)
				crop.is_deleted = true;
		}

		public override void UpdateRow()
		{
			base.UpdateRow ();
			Crop crop = (Crop)(object)Item;
			// A label row only displays the name. An edit row is filled and its caret is placed
			// after the last character.
			if (lblCropName != null) {
				lblCropName.Text = crop.name;
			} else {
				txtCropName.Text = crop.name;
				txtCropName.SetSelection (crop.name.Length);
			}
		}
	}
	#endregion
}
