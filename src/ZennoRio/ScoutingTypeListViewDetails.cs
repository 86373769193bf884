/*
 * Binds one category type to a row view. The name is shown in a label, or in an edit box with the
 * whole name selected, and on save the edited name is written back with a fresh UTC modification
 * time. A missing item is replaced by a new category type for the current account with a new GUID
 * and an empty name.
 */
using System;
using Android.Views;
using ZennoRio.GeneralControls.Base;
using ZennoRio.SetupTab;
using Android.Widget;
using DataModel;

namespace ZennoRio
{
    public class ScoutingTypeListViewDetails<T> : ListViewDetailsBase<T>
    {
        private EditText txtScoutingTypeName { get; set; }
        private TextView lblScoutingTypeName { get; set; }

        public ScoutingTypeListViewDetails(View view, T item = default(T))
            : base(view, item)
        {
            if (item == null)
            {
                var tempObj = new CategoryType
                {
                    id = Guid.NewGuid().ToString(),
                    account_id = AccountMgr.Instance.CurrentAccountId,
                    date_added = DateTime.UtcNow,
                    last_modified = DateTime.UtcNow,
                    typeName = "",
                };
                // Casts through object because the generic T cannot be converted straight to
                // CategoryType; every read of Item below does the same.
                Item = (T)(object)tempObj;
            }
            lblScoutingTypeName = view.FindViewById<TextView>(Resource.Id.lblScoutingTypeName);
        }

        public override void UpdateItem(enumInputDialogType type)
        {
            base.UpdateItem(type);

            var tempObj = (CategoryType)(object)Item;
            tempObj.typeName = txtScoutingTypeName.Text;
            tempObj.last_modified = DateTime.UtcNow;
            // Reset to 0 on every edit. Delete is a soft delete: only is_deleted is set, and the
            // list query filters those rows out.
            tempObj.sync_status = 0;

            if (type == enumInputDialogType.Delete)
                tempObj.is_deleted = true;
        }

        public override void UpdateRow()
        {
            base.UpdateRow();
            var tempObj = (CategoryType)(object)Item;
            // Rows that have the label are read-only. Otherwise the edit box is filled and all of
            // its text is selected, so typing replaces it.
            if (lblScoutingTypeName != null)
                lblScoutingTypeName.Text = tempObj.typeName;
            else
            {
                txtScoutingTypeName.Text = tempObj.typeName;
                txtScoutingTypeName.SetSelection(0, tempObj.typeName.Length);
            }
        }
    }
}
