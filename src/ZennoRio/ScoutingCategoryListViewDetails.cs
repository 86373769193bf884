/*
 * Binds one scouting category row to either a label with an icon or an editable name box. A new
 * category is created when no item is passed. UpdateRow fills the controls, and UpdateItem writes
 * the edited name back, marking the record as changed or deleted.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Util;
using Android.Widget;
using ZennoRio.Classes;
using ZennoRio.SetupTab;

namespace ZennoRio
{
    public class ScoutingCategoryListViewDetails<T> : ListViewDetailsBase<T>
    {
        ImageView imgScoutingCategory { get; set; }
        EditText txtScoutingCategoryName { get; set; }
        TextView lblScoutingCategoryName { get; set; }

        public ScoutingCategoryListViewDetails(View view, T item = default(T)) : base(view, item)
        {
            // A new category gets a fresh GUID id, the current account, UTC add and modify times
            // and an empty name.
            if (item == null)
            {
                DataModel.Category baseEntity = new DataModel.Category
                {
                    id = Guid.NewGuid().ToString(),
                    account_id = AccountMgr.Instance.CurrentAccountId,
                    date_added = DateTime.UtcNow,
                    last_modified = DateTime.UtcNow,
                    name = ""
                };
                Item = (T)(object)baseEntity;
            }

            lblScoutingCategoryName = view.FindViewById<TextView>(Resource.Id.lblScoutingCategoryName);
            imgScoutingCategory = view.FindViewById<ImageView>(Resource.Id.imgScoutingCategory);
        }

        public override void UpdateItem(enumInputDialogType type)
        {
            base.UpdateItem(type);

            DataModel.Category scout = ((DataModel.Category)(object)Item);
            scout.name = txtScoutingCategoryName.Text;
            // Every save stamps the current UTC time and resets sync_status to 0. A delete only
            // sets is_deleted and leaves the record in place.
            scout.last_modified = DateTime.UtcNow;
            scout.sync_status = 0;

            if(type == enumInputDialogType.Delete) scout.is_deleted = true;
        }

        public override void UpdateRow()
        {
            base.UpdateRow();

            DataModel.Category scoutingcategory = ((DataModel.Category)(object)Item);
            if (lblScoutingCategoryName != null)
            {
                lblScoutingCategoryName.Text = scoutingcategory.name;
                // The icon is looked up by Utility from the category name rather than from the id.
                imgScoutingCategory.SetImageResource(Utility.GetScoutingCategoryIcon(scoutingcategory.name));
            }
            else
            {
                // In edit mode the cursor is placed after the last character of the name.
                txtScoutingCategoryName.Text = scoutingcategory.name;
                txtScoutingCategoryName.SetSelection(scoutingcategory.name.Length);
            }
        }
    }
}
