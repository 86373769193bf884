/*
 * Binds one job status row to either a read-only label or an editable text box. The constructor
 * creates a blank JobStatusModel when no item is passed. UpdateRow copies the name into whichever
 * control the row has, and UpdateItem copies the edited text back into the model's name.
 */
using System;
using Android.Widget;
using Android.Util;
using Android.Content;
using Android.Graphics.Drawables;
using ZennoRio.Classes;
using ZennoRio.SetupTab;
using Android.Views;
using Android.Runtime;

namespace ZennoRio
{
    public class JobStatusListViewDetails<T> : ListViewDetailsBase<T>
    {
        EditText txtJobStatusName { get; set; }
        TextView lblJobStatusName { get; set; }

        public JobStatusListViewDetails(View view, T item = default(T)) : base(view, item)
        {
            // A missing item means a new record. It gets a fresh GUID id, the current account, UTC
            // add and modify times and an empty name. The cast through object works only when T is
            // JobStatusModel or a type it derives from.
            if (item == null)
            {
                JobStatusModel baseEntity = new JobStatusModel
                {
                    id = Guid.NewGuid().ToString(),
                    account_id = AccountMgr.Instance.CurrentAccountId,
                    date_added = DateTime.UtcNow,
                    last_modified = DateTime.UtcNow,
                    name = ""
                };
                Item = (T)(object)baseEntity;
            }

            lblJobStatusName = view.FindViewById<TextView>(Resource.Id.lblJobStatusName);
        }
        
        public override void UpdateItem(enumInputDialogType type)
        {
            base.UpdateItem(type);
            ((JobStatusModel)(object)Item).name = txtJobStatusName.Text;
        }

        public override void UpdateRow()
        {
            base.UpdateRow();
            JobStatusModel jobStatus = ((JobStatusModel)(object)Item);
            // A row that has the label is a display row. Otherwise the row is the edit form, and
            // the cursor is placed after the last character of the name.
            if (lblJobStatusName != null)
            {
                lblJobStatusName.Text = jobStatus.name;
            }
            else
            {
                txtJobStatusName.Text = jobStatus.name;
                txtJobStatusName.SetSelection(jobStatus.name.Length);
            }
        }
    }
}
