/*
 * Wraps one account type row view and copies the item's name into the row and, from an edit form,
 * back into the item. The constructor replaces a null item with a new AccountType that has an
 * empty name, type 0 and the current UTC time. T is cast through object to AccountType, so any
 * other T fails at those casts.
 */
using Android.Views;
using Android.Widget;
using System;
using DataModel;

namespace ZennoRio
{
    public class AccountTypeListViewDetails<T> : SetupTab.ListViewDetailsBase<T>
    {
        private EditText txtAccountTypeName { get; set; }

        private TextView lblAccountTypeName { get; set; }

        public AccountTypeListViewDetails(View view, T item = default(T)) : base(view, item)
        {
            if (item == null)
            {
                var eq = new AccountType { name = "", type = 0, last_modified = DateTime.UtcNow };
                Item = (T)(object)eq;
            }

            lblAccountTypeName = (TextView)view.FindViewById(Resource.Id.lblAccountTypeName);
        }

        public override void UpdateItem(enumInputDialogType type)
        {
            base.UpdateItem(type);

            var permission = (AccountType)(object)Item;
            permission.name = txtAccountTypeName.Text;
            permission.last_modified = DateTime.UtcNow;

            // Delete only sets is_deleted, which the list query filters out, and the name and
            // timestamp are still updated as in any other case.
            if (type == enumInputDialogType.Delete)
            {
                permission.is_deleted = true;
            }
        }

        public override void UpdateRow()
        {
            base.UpdateRow();
            var permission = (AccountType)(object)Item;
            // A row layout that has the label shows the name as plain text. Otherwise the editable
            // field receives the name, with the cursor placed after its last character.
            if (lblAccountTypeName != null)
            {
                lblAccountTypeName.Text = permission.name;
            }
            else
            {
                txtAccountTypeName.Text = permission.name;
                txtAccountTypeName.SetSelection(permission.name.Length);
            }
        }
    }
}
