/*
 * Binds a Vehicle to an edit or display row and back. The constructor finds the name controls and
 * creates a vehicle when none is given. UpdateRow shows the description, UpdateItem writes the
 * edited name back, and ValidateItem rejects empty or duplicate names. Vehicles are also flattened
 * into Intent extras and rebuilt from them.
 */
using System;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SQLite; //SQLite
using DataModel; //SQLite
using ZennoRio.SetupTab;

namespace ZennoRio
{
    public class VehicleListViewDetails<T> : ListViewDetailsBase<T>
    {
        public EditText txtVehicleName { get; set; }

        public TextView lblVehicleName { get; set; }

        public VehicleListViewDetails()
            :
            base()
        {

        }
        public VehicleListViewDetails(View view, T item = default(T))
            :
            base(view, item)
        {
            if (item == null) //must be a new item
            {
                // A new vehicle gets its id, owning account and both timestamps here, before
                // anything is saved.
                Vehicle createdItem = new Vehicle()
                {
                    id = System.Guid.NewGuid().ToString(),
                    account_id = AccountMgr.Instance.CurrentAccountId,
                    date_added = System.DateTime.UtcNow,
                    last_modified = System.DateTime.UtcNow,
                    description = ""
                };
                Item = (T)(object)createdItem;
            }

            // Either control may be missing from a given layout, so UpdateRow uses the label when
            // it exists and the text box otherwise.
            txtVehicleName = view.FindViewById<EditText>(Resource.Id.txtVehicleName);
            lblVehicleName = view.FindViewById<TextView>(Resource.Id.lblVehicleName);
        }

        public override void UpdateItem(enumInputDialogType type)
        {
            base.UpdateItem(type);
            Vehicle vehicle = (Vehicle)(object)Item;
            vehicle.description = txtVehicleName.Text;

            // These two fields are reset on every update type, not only on delete.
            vehicle.last_modified = DateTime.UtcNow;
            vehicle.sync_status = 0;

            // A delete only sets the flag, so the row stays in the table, and the duplicate check
            // in ValidateItem skips it.
            if (type == enumInputDialogType.Delete)
                vehicle.is_deleted = true;
        }

        public override void UpdateRow()
        {
            base.UpdateRow();

            Vehicle vehicle = (Vehicle)(object)Item;
            if (lblVehicleName != null)
                lblVehicleName.Text = vehicle.description;
            else
            {
                txtVehicleName.Text = vehicle.description;
                // Puts the cursor after the last character, so a 5-letter name places it at index
                // 5.
                txtVehicleName.SetSelection(vehicle.description.Length, vehicle.description.Length);
            }
        }

    public override bool ValidateItem(Android.Content.Context context, T item)
    {
        Helpers.MessageBox mb = new Helpers.MessageBox(context);

        if(string.IsNullOrEmpty(txtVehicleName.Text))
        {
            mb.Info(Resource.String.valid_description_title, Resource.String.valid_description);
            return false;
        }

        Vehicle tmp = (Vehicle)(object)Item;
        string accountId = AccountMgr.Instance.CurrentAccountId;

        // The shared connection stays locked while the duplicate query runs.
        lock (SqliteDatabaseMgr.Instance.Conn)
        {
            // Names must be unique among the current account's non-deleted vehicles. The item's
            // own id is excluded, so saving an unchanged name again passes.
            if (SqliteDatabaseMgr.Instance.Conn.Table<Vehicle>().Where(z => z.is_deleted == false && z.id != tmp.id && z.account_id == accountId && z.description == txtVehicleName.Text).Count() > 0)
            {
                mb.Info(Resource.String.valid_description_exists_title, Resource.String.valid_description_exists);
                    return false;
            }
        }

        return true;
    }

	public override void ItemToIntent(T item, ref Android.Content.Intent intent)
	{
        Vehicle vehicle = (Vehicle)(object)item;
        intent.PutExtra("id", vehicle.id);
        intent.PutExtra("account_id", vehicle.account_id);
        // Dates are passed as strings with whole-second precision, and ItemFromIntent parses them
        // back with DateTime.Parse.
        intent.PutExtra("date_added", vehicle.date_added.ToString("yyyy-MM-dd HH:mm:ss"));
        intent.PutExtra("last_modified", vehicle.last_modified.ToString("yyyy-MM-dd HH:mm:ss"));
        intent.PutExtra("sync_status", vehicle.sync_status);
        intent.PutExtra("is_deleted", vehicle.is_deleted);
        intent.PutExtra("description", vehicle.description);
    }

    public override T ItemFromIntent(Android.Content.Intent intent)
    {
        // If the sync_status or is_deleted extras are missing, they default to 0 and false.
        Vehicle result = new Vehicle
            {
                id = intent.GetStringExtra("id"),
                account_id = intent.GetStringExtra("account_id"),
                date_added = DateTime.Parse(intent.GetStringExtra("date_added")),
                last_modified = DateTime.Parse(intent.GetStringExtra("last_modified")),
                sync_status = intent.GetIntExtra("sync_status", 0),
                is_deleted = intent.GetBooleanExtra("is_deleted", false),
                description = intent.GetStringExtra("description"),
            };
        return (T)(object)result;
    }

    }
}
