/*
 * Binds one crop input record to either a display row or an input form, and converts between the
 * form's fields and the record. A null item gets a new record with a new GUID, the current account
 * and UTC timestamps. UpdateRow writes the record into the labels or the edit controls, and
 * UpdateItem reads the edit controls back. ValidateItem checks the form text and looks for
 * duplicate names in the database, and the intent methods carry a record in Intent extras. T is
 * always cast to DataModel.CropInput, and the type field selects the unit family: 0 for weight per
 * area, anything else for volume per area.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using ZennoRio;
using ZennoRio.Helpers;
using ZennoRio.Internationalization;
using ZennoRio.SetupTab;

namespace ZennoRio
{
    public class CropInputListViewDetails<T> : ListViewDetailsBase<T>
    {
        /// <summary>
        /// Each control is null when the bound layout lacks its id. UpdateRow tells a display row
        /// from an input form by whether lblCropInputName is null.
        /// </summary>
        EditText txtCropInputName { get; set; }
        EditText txtCropInputRate { get; set; }
        RadioButton rdoCropInputPKG { get; set; }
        RadioButton rdoCropInputPL { get; set; }
        TextView lblCropInputName { get; set; }
        TextView lblCropInputRate { get; set; }

    #region Constructor

        /// <summary>
        /// Leaves Item and all controls unset.
        /// </summary>
        public CropInputListViewDetails() { }

        public CropInputListViewDetails(View view, T item = default(T))
            : base(view, item)
        {
            if (item == null)
            {
                var tmp = new DataModel.CropInput
                {
                    id = System.Guid.NewGuid().ToString(),
                    account_id = AccountMgr.Instance.CurrentAccountId,
                    date_added = System.DateTime.UtcNow,
                    last_modified = System.DateTime.UtcNow,
                    description = "",
                    rate = 0.0,
                    type = 0
                };

                // The cast goes through object because a generic T cannot be converted directly.
                // It throws InvalidCastException if T is not CropInput.
                Item = (T)(object)tmp;
            }
            txtCropInputName = (EditText)view.FindViewById(Resource.Id.cropInputName_value);
            txtCropInputRate = (EditText)view.FindViewById(Resource.Id.cropInputRate_value);

            rdoCropInputPKG = (RadioButton)view.FindViewById(Resource.Id.cropInputTypePKG_rdo);
            rdoCropInputPL = (RadioButton)view.FindViewById(Resource.Id.cropInputTypePL_rdo);

            lblCropInputName = (TextView)view.FindViewById(Resource.Id.cropInputName_lbl);
            lblCropInputRate = (TextView)view.FindViewById(Resource.Id.cropInputRate_lbl);

            // Radio labels show the unit strings from WeightPerArea and VolumePerArea. The null
            // checks allow row layouts that have no radios.
            if (rdoCropInputPKG != null) { rdoCropInputPKG.Text = WeightPerArea.Units; }
            if (rdoCropInputPL != null) { rdoCropInputPL.Text = VolumePerArea.Units; }
        }

    #endregion

    #region Public Functions

        public override void UpdateItem(enumInputDialogType type)
        {
            base.UpdateItem(type);

            var tmp = (DataModel.CropInput)(object)Item;
            var rate = 0.0;
            // Needs the input form layout, because the radios and text fields here are used
            // without null checks.
            if (rdoCropInputPKG.Checked)
            {
                // Converts the typed rate from display units into the stored value.
                rate = WeightPerArea.FromDisplayUnits(txtCropInputRate.Text);
            }
            else
            {
                rate = VolumePerArea.FromDisplayUnits(txtCropInputRate.Text);
            }

            tmp.description = txtCropInputName.Text;
            tmp.rate = rate;
            // Same mapping UpdateRow reads back: the weight radio gives 0, otherwise 1.
            tmp.type = rdoCropInputPKG.Checked ? 0 : 1;
            tmp.last_modified = DateTime.UtcNow;
            // Every save, including a delete, resets sync_status to 0 and stamps last_modified.
            tmp.sync_status = 0;
            // A delete only sets the flag, and still overwrites the other fields from the form.
            if (type == enumInputDialogType.Delete) tmp.is_deleted = true;
        }

        public override void UpdateRow()
        {
            base.UpdateRow();

            var tmp = (DataModel.CropInput)(object)Item;
            string value, units;
            // Any type other than 0 is shown as volume per area.
            if (tmp.type == 0)
            {
                WeightPerArea.ToDisplayUnits(tmp.rate, out value, out units);
            }
            else
            {
                VolumePerArea.ToDisplayUnits(tmp.rate, out value, out units);
            }

            // When labels exist, the rate label is assumed to exist alongside the name label.
            if (lblCropInputName != null)
            {
                lblCropInputName.Text = tmp.description;
                lblCropInputRate.Text = String.Format("{0} {1}", value, units);
            }
            else
            {
                txtCropInputName.Text = tmp.description;
                // Puts the cursor at the end of the name text.
                txtCropInputName.SetSelection(tmp.description.Length, tmp.description.Length);
                txtCropInputRate.Text = value;
                if (tmp.type == 0) { rdoCropInputPKG.Checked = true; }
                else { rdoCropInputPL.Checked = true; }
            }
        }

        /// <summary>
        /// Validates the form text, not the item parameter. The Item field is used only for its id.
        /// </summary>
        public override bool ValidateItem(Context context, T item)
        {
            var tmp = (DataModel.CropInput)(object)Item;
            var messageBox = new MessageBox(context);
            if (string.IsNullOrEmpty(txtCropInputName.Text))
            {
                messageBox.Info(Resource.String.InformationHeader, Resource.String.NameCannotBeEmpty);
                return false;
            }
            if (string.IsNullOrEmpty(txtCropInputRate.Text))
            {
                messageBox.Info(Resource.String.InformationHeader, Resource.String.RateCannotBeEmpty);
                return false;
            }
            double parsedRate;
            // The raw text is checked with the current culture. For example "0", "-2" or "abc" all
            // show the RateCannotBeZero message.
            if (!Double.TryParse(txtCropInputRate.Text, out parsedRate) || parsedRate <= 0)
            {
                messageBox.Info(Resource.String.InformationHeader, Resource.String.RateCannotBeZero);
                return false;
            }
            lock (SqliteDatabaseMgr.Instance.Conn)
            {
                var accountId = AccountMgr.Instance.CurrentAccountId;
                // Looks for an exact name match, leaving out this record's own id, so an edit that
                // keeps the same name passes.
                var items = SqliteDatabaseMgr.Instance.Conn.Table<DataModel.CropInput>()
                    .Where(z => z.is_deleted == false && z.id != tmp.id && z.account_id == accountId && z.description == txtCropInputName.Text);
                if (items != null && items.Count() > 0)
                {
                    messageBox.Info(Resource.String.ValidationHeader, Resource.String.ListAlreadyHasThisEntry);
                    return false;
                }
            }
            return true;
        }

        public override void ItemToIntent(T item, ref Intent intent)
        {
            var tmp = (DataModel.CropInput)(object)item;
            intent.PutExtra("id", tmp.id);
            intent.PutExtra("account_id", tmp.account_id);
            // Dates are written to the second with no zone. ItemFromIntent reads them back with
            // DateTime.Parse, which drops sub-second precision and gives an Unspecified Kind.
            intent.PutExtra("date_added", tmp.date_added.ToString("yyyy-MM-dd HH:mm:ss"));
            intent.PutExtra("last_modified", tmp.last_modified.ToString("yyyy-MM-dd HH:mm:ss"));
            intent.PutExtra("sync_status", tmp.sync_status);
            intent.PutExtra("is_deleted", tmp.is_deleted);
            intent.PutExtra("description", tmp.description);
            intent.PutExtra("rate", tmp.rate);
            intent.PutExtra("type", tmp.type);
        }

        public override T ItemFromIntent(Intent intent)
        {
            // Missing extras default to rate 0, type 0, sync_status 0 and is_deleted false. A
            // missing date string makes DateTime.Parse throw ArgumentNullException.
            return (T)(object)new DataModel.CropInput
            {
                id = intent.GetStringExtra("id"),
                account_id = intent.GetStringExtra("account_id"),
                date_added = DateTime.Parse(intent.GetStringExtra("date_added")),
                last_modified = DateTime.Parse(intent.GetStringExtra("last_modified")),
                sync_status = intent.GetIntExtra("sync_status", 0),
                is_deleted = intent.GetBooleanExtra("is_deleted", false),
                description = intent.GetStringExtra("description"),
                rate = intent.GetDoubleExtra("rate", 0),
                type = intent.GetIntExtra("type", 0)
            };
        }

    #endregion
    }
}
