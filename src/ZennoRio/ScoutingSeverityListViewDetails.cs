/*
 * Binds one scouting severity row to either a label with an icon or an editable name box. The
 * constructor creates a new severity when none is passed, and UpdateRow fills the controls.
 * UpdateItem copies the edited name back and marks the record changed or deleted.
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
using ZennoRio.GeneralControls.Base;

namespace ZennoRio
{
    public class ScoutingSeverityListViewDetails<T> : ListViewDetailsBase<T>
    {
        EditText txtScoutingSeverityName { get; set; }
        TextView lblScoutingSeverityName { get; set; }
        ImageView imgScoutingSeverity { get; set; }

        public ScoutingSeverityListViewDetails(View view, T item = default(T)) : base(view, item)
        {
            // A new severity gets a GUID id, the current account, UTC add and modify times and an
            // empty name.
            if (item == null)
            {
                ScoutingSeverityModel baseEntity = new ScoutingSeverityModel
                {
                    id = Guid.NewGuid().ToString(),
                    account_id = AccountMgr.Instance.CurrentAccountId,
                    date_added = DateTime.UtcNow,
                    last_modified = DateTime.UtcNow,
                    name = ""
                };
                Item = (T)(object)baseEntity;
            }

            lblScoutingSeverityName = view.FindViewById<TextView>(Resource.Id.lblScoutingSeverityName);
            imgScoutingSeverity = view.FindViewById<ImageView>(Resource.Id.imgScoutingSeverity);
        }

        public override void UpdateItem(enumInputDialogType type)
        {
            base.UpdateItem(type);
            ScoutingSeverityModel scoutseverity = ((ScoutingSeverityModel)(object)Item);
            scoutseverity.name = txtScoutingSeverityName.Text;
            // Every save stamps the current UTC time and sets sync_status to 0. A delete only
            // flags is_deleted and leaves the record in place.
            scoutseverity.last_modified = DateTime.UtcNow;
            scoutseverity.sync_status = 0;

            if (type == enumInputDialogType.Delete) scoutseverity.is_deleted = true;
        }
        
        public override void UpdateRow()
        {
            base.UpdateRow();
            ScoutingSeverityModel scoutseverity = ((ScoutingSeverityModel)(object)Item);
            if (lblScoutingSeverityName != null)

            {
                lblScoutingSeverityName.Text = scoutseverity.name;
                // The icon comes from the id parsed as an integer, so id "2" passes 2 to
                // GetScoutingStatusIcon. An id that is not a whole number makes int.Parse throw.
                imgScoutingSeverity.SetImageResource(Utility.GetScoutingStatusIcon(int.Parse(scoutseverity.id)));
            }
            else
            {
                txtScoutingSeverityName.Text = scoutseverity.name;
                // Here the whole name is selected rather than the cursor being placed at its end,
                // so typing replaces the name.
                txtScoutingSeverityName.SetSelection(0, scoutseverity.name.Length);
            }
        }
    }
}
