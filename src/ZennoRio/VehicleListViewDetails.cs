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

            txtVehicleName = view.FindViewById<EditText>(Resource.Id.txtVehicleName);
            lblVehicleName = view.FindViewById<TextView>(Resource.Id.lblVehicleName);
        }

        public override void UpdateItem(enumInputDialogType type)
        {
            base.UpdateItem(type);
            Vehicle Ps = (Vehicle)(object)Item;
            Ps.description = txtVehicleName.Text;

            Ps.last_modified = DateTime.UtcNow;
            Ps.sync_status = 0;

            if (type == enumInputDialogType.Delete)
                Ps.is_deleted = true;
        }

        public override void UpdateRow()
        {
            base.UpdateRow();

            Vehicle acc = (Vehicle)(object)Item;
            if (lblVehicleName != null)
                lblVehicleName.Text = acc.description;
            else
            {
                txtVehicleName.Text = acc.description;
                txtVehicleName.SetSelection(acc.description.Length, acc.description.Length);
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

        lock (SqliteDatabaseMgr.Instance.Conn)
        {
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
        Vehicle ps = (Vehicle)(object)item;
        intent.PutExtra("id", ps.id);
        intent.PutExtra("account_id", ps.account_id);
        intent.PutExtra("date_added", ps.date_added.ToString("yyyy-MM-dd HH:mm:ss"));
        intent.PutExtra("last_modified", ps.last_modified.ToString("yyyy-MM-dd HH:mm:ss"));
        intent.PutExtra("sync_status", ps.sync_status);
        intent.PutExtra("is_deleted", ps.is_deleted);
        intent.PutExtra("description", ps.description);
    }

    public override T ItemFromIntent(Android.Content.Intent intent)
    {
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
