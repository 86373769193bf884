/*
 * Binds one Farm to either an input row or a list row, creates new farms with defaults, checks
 * names and moves farms in and out of Intent extras. Although generic, its methods cast Item or
 * the argument to Farm through object, so T is expected to be Farm. UpdateItem copies the edit box
 * into the farm and resets sync_status; a Delete also sets is_deleted, which FarmListView saves as
 * an update.
 */
using System;
using System.Linq;
using SQLite;

using Android.Views;
using Android.Widget;
using Android.Content;

using ZennoRio.SetupTab;
using ZennoRio.Helpers;
using ZennoRio.GeneralControls.Base;
using ZennoRio;

using DataModel;

namespace ZennoRio
{
    public class FarmListViewDetails<T> : ListViewDetailsBase<T>
    {
        public EditText txtFarmName { get; set; }
        public TextView lblFarmName { get; set; }

        public FarmListViewDetails()
        {
        }

        public FarmListViewDetails(View view, T item = default(T)) : base(view, item)
        {
            // A missing item means a new farm: fresh GUID id, current account, UTC time for both
            // dates, and the current client's id, which must exist; FarmListActivity refuses Add
            // without one.
            if (item == null)
            {
                Farm tmp = new Farm();
                tmp.id = Guid.NewGuid().ToString();
                tmp.account_id = AccountMgr.Instance.CurrentAccountId;
                tmp.date_added = DateTime.UtcNow;
                tmp.last_modified = DateTime.UtcNow;
                tmp.client_id = AccountMgr.Instance.CurrentClient.id;

                tmp.name = "";

                this.Item = (T)(object)tmp;
            }

            txtFarmName = view.FindViewById<EditText>(Resource.Id.editBoxLayoutInput);
            // UpdateRow uses whether lblFarmName was found to tell a list row from the input
            // layout.
            lblFarmName = view.FindViewById<TextView>(Resource.Id.id);
        }

        public override void UpdateItem(enumInputDialogType type)
        {
            base.UpdateItem(type);

            Farm tmp = (Farm)(object)Item;

            tmp.name = txtFarmName.Text;
            tmp.last_modified = DateTime.UtcNow;
            tmp.sync_status = 0;

            if (type == enumInputDialogType.Delete)
            {
                tmp.is_deleted = true;
            }
        }

        public override void UpdateRow()
        {
            base.UpdateRow();
            Farm item = (Farm)(object)Item;

            if (lblFarmName != null)
            {
                lblFarmName.Text = item.name;
            }
            else
            {
                // Input layout: fill the box and put the cursor at the end; for "North" that is
                // SetSelection(5, 5).
                txtFarmName.Text = item.name;
                txtFarmName.SetSelection(item.name.Length, item.name.Length);
            }
        }

        public override bool ValidateItem(Context context, T item)
        {
            Farm tmp = (Farm)(object)Item;
            MessageBox mb = new MessageBox(context);

            // Blank names are rejected before the database is queried.
            if (string.IsNullOrEmpty(txtFarmName.Text))
            {
                mb.Info(Resource.String.EditBlankTitle, Resource.String.EditBlankMessage);
                return false;
            }

            lock (SqliteDatabaseMgr.Instance.Conn)
            {
                string accountId = AccountMgr.Instance.CurrentAccountId;
                // A duplicate is another non-deleted farm of the same account with exactly the
                // same name, across all clients; the farm's own id is excluded so saving it
                // unchanged passes.
                TableQuery<Farm> q = SqliteDatabaseMgr.Instance.Conn.Table<Farm>().Where(
                        z => z.is_deleted == false && 
                            z.id != tmp.id && 
                            z.account_id == accountId &&
                            z.name == txtFarmName.Text);


                if (q != null && q.Count() > 0)
                {
                    mb.Info(Resource.String.DuplicateTitle, Resource.String.DuplicateMessage);
                    return false;
                }
            }

            return true;
        }

        public override void ItemToIntent(T item, ref Intent intent)
        {
            Farm data = (Farm)(object)item;

            intent.PutExtra("id", data.id);
            intent.PutExtra("account_id", data.account_id);
            // Dates travel as "yyyy-MM-dd HH:mm:ss" strings, so the round trip keeps whole seconds
            // only.
            intent.PutExtra("date_added", data.date_added.ToString("yyyy-MM-dd HH:mm:ss"));
            intent.PutExtra("last_modified", data.last_modified.ToString("yyyy-MM-dd HH:mm:ss"));
            intent.PutExtra("sync_status", data.sync_status);
            intent.PutExtra("is_deleted", data.is_deleted);
            intent.PutExtra("client_id", data.client_id);

            intent.PutExtra("name", data.name);
        }

        public override T ItemFromIntent(Intent intent)
        {
            Farm data = new Farm();

            data.id = intent.GetStringExtra("id");
            data.account_id = intent.GetStringExtra("account_id");
            // Both date extras must be present, since DateTime.Parse rejects a null string.
            data.date_added = DateTime.Parse(intent.GetStringExtra("date_added"));
            data.last_modified = DateTime.Parse(intent.GetStringExtra("last_modified"));
            // Missing sync_status and is_deleted extras default to 0 and false.
            data.sync_status = intent.GetIntExtra("sync_status", 0);
            data.is_deleted = intent.GetBooleanExtra("is_deleted", false);
            data.client_id = intent.GetStringExtra("client_id");

            data.name = intent.GetStringExtra("name");

            return (T)(object)data;
        }
    }
}
