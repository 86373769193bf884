/*
 * Binds one operator row to either a display label or first and last name text boxes. The
 * constructor makes a blank operator for a new entry, and UpdateRow fills the controls. UpdateItem
 * writes the edited names back and marks the record as changed.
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
    public class OperatorListViewDetails<T> : ListViewDetailsBase<T>
    {
        EditText txtOperatorName { get; set; }
        EditText txtOperatorLastName { get; set; }
        TextView lblOperatorName { get; set; }

        public OperatorListViewDetails(View view, T item = default(T)) : base(view, item)
        {
            // With no item, a new operator gets a fresh GUID id, the current account, UTC
            // timestamps and empty names.
            if (item == null)
            {
                DataModel.Operator baseEntity = new DataModel.Operator
                {
                    id = Guid.NewGuid().ToString(),
                    account_id = AccountMgr.Instance.CurrentAccountId,
                    date_added = DateTime.UtcNow,
                    last_modified = DateTime.UtcNow,
                    firstName = "",
                    lastName = ""
                };
                Item = (T)(object)baseEntity;
            }

            lblOperatorName = view.FindViewById<TextView>(Resource.Id.lblVehicleName);
        }
        
        public override void UpdateItem(enumInputDialogType type)
        {
            base.UpdateItem(type);
            DataModel.Operator ioper = ((DataModel.Operator)(object)Item);
            ioper.firstName = txtOperatorName.Text;
            ioper.lastName = txtOperatorLastName.Text;
            // last_modified and sync_status 0 are set on every save, a delete included. A delete
            // only sets is_deleted, so the row stays in the table.
            ioper.last_modified = DateTime.UtcNow;
            ioper.sync_status = 0;

            if(type == enumInputDialogType.Delete) ioper.is_deleted = true;
        }

        public override void UpdateRow()
        {
            base.UpdateRow();
            DataModel.Operator ioper = ((DataModel.Operator)(object)Item);
            if (lblOperatorName != null)
            {
                // Trim removes the space left when one name is empty. An operator with only a
                // first name shows no trailing space, and two empty names show as an empty label.
                lblOperatorName.Text = string.Format("{0} {1}", ioper.firstName, ioper.lastName).Trim();
            }
            else
            {
                txtOperatorName.Text = ioper.firstName;
                txtOperatorName.SetSelection(ioper.firstName.Length);
                txtOperatorLastName.Text = ioper.lastName;
            }
        }
    }
}
