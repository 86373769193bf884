/*
 * Binds one implement to a row or to the input dialog. It creates a blank implement when none is
 * given, reads the name and width boxes back into the item, shows name and width in label or edit
 * form, and checks input before saving. Width is typed in the unit the Length helper uses for
 * medium lengths and is stored after conversion. Items pass between screens as intent extras, with
 * dates written as text and parsed back.
 */
using System;
using System.Linq;
using DataModel;
using ZennoRio.SetupTab;
using ZennoRio.Helpers;
using ZennoRio.GeneralControls.Base;
using ZennoRio.Internationalization;

using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace ZennoRio
{
    public class ImplementListViewDetails<T> : ListViewDetailsBase<T>
    {
        public ImplementListViewDetails() {
        }

        public ImplementListViewDetails(View view, T item = default(T)) : base(view, item) {
            // A null item means a new implement, so one is made with a fresh id, the current
            // account, current UTC times, an empty name and zero width.
            if (item == null) {
                Implement newItem = new Implement()
                {
                    id = Guid.NewGuid().ToString(),
                    account_id = AccountMgr.Instance.CurrentAccountId,
                    date_added = DateTime.UtcNow,
                    last_modified = DateTime.UtcNow,
                    name = "",
                    width = 0
                };

                // Casting through object lets the generic T hold an Implement, so T must be
                // Implement for this cast and the later ones to work.
                this.Item = (T)(object)newItem;
            }
            
            txtImplementName = view.FindViewById<EditText>(Resource.Id.txtImplementName);
            txtImplementWidth = view.FindViewById<EditText>(Resource.Id.txtImplementWidth);
            lblImplementName =  view.FindViewById<TextView>(Resource.Id.lblImplementName);
            lblImplementWidth = view.FindViewById<TextView>(Resource.Id.lblImplementWidth);
        }

        private EditText txtImplementName { get; set; }
        private EditText txtImplementWidth { get; set; }
        private TextView lblImplementName { get; set; }
        private TextView lblImplementWidth { get; set; }

        public override void UpdateItem (enumInputDialogType type)
        {
            // Copies the dialog text into the item, stamps last_modified and resets sync_status to
            // 0. For a Delete it also sets is_deleted, so the row is later updated rather than
            // removed.
            base.UpdateItem (type);

            var impl = (Implement)(object)Item;
            // The typed width is read in the displayed unit and converted by Length before it is
            // stored.
            var implWidth = (float)Length.FromMediumUnits(txtImplementWidth.Text);

            impl.name = txtImplementName.Text;
            impl.width = implWidth;
            impl.last_modified = DateTime.UtcNow;
            impl.sync_status = 0;

            if(type == enumInputDialogType.Delete)
            {
                impl.is_deleted = true;
            }
        }

		public override void UpdateRow ()
		{
			base.UpdateRow ();

			var impl = (Implement)(object)Item;
            string width, unit;

            Length.ToMediumUnits(impl.width, out width, out unit);

            // Rows have labels and the dialog has edit boxes, so a missing name label selects the
            // edit form.
            if (lblImplementName != null)
            {
                lblImplementName.Text = impl.name;
                lblImplementWidth.Text = string.Format("{0} {1}", width, unit);
            }
            else
            {
                txtImplementName.Text = impl.name;
                // Places the cursor at the end of the name.
                txtImplementName.SetSelection(impl.name.Length, impl.name.Length);

                txtImplementWidth.Text = width;
            }
		}

		public override bool ValidateItem (Context context, T item)
		{
            // Checks run in order: the name is present, the width is present, the width is a
            // positive number, and no other live implement in the account has the same name. The
            // first failure shows a message and returns false. The bound Item supplies the id to
            // exclude.
            var tmp = (Implement)(object)Item;
            var messageBox = new MessageBox(context);
            
            // name must be filled in
			if (string.IsNullOrEmpty (this.txtImplementName.Text)) 
			{
				messageBox.Info(Resource.String.error, Resource.String.implement_name_is_required);
				return(false);
			}

            if (string.IsNullOrEmpty(this.txtImplementWidth.Text))
            {
                messageBox.Info(Resource.String.error, Resource.String.implement_default_width_required);
                return (false);
            }

            float parsedWidth;
            // TryParse rejects text such as "abc", and the comparison rejects "0" or "-2". "2.5"
            // passes.
            if (!float.TryParse(this.txtImplementWidth.Text, out parsedWidth) || parsedWidth <= 0)
            {
                messageBox.Info(Resource.String.error, Resource.String.implement_default_width_must_be_positive);
                return (false);
            }
			
			lock(SqliteDatabaseMgr.Instance.Conn) 
			{
				string accountId = AccountMgr.Instance.CurrentAccountId;
				
				// Excluding the item's own id lets an edit keep its current name.
				var imp = SqliteDatabaseMgr.Instance.Conn.Table<Implement> ()
					.Where (z => z.is_deleted == false && z.id != tmp.id && z.account_id == accountId && z.name == txtImplementName.Text);
				
				if (imp != null && imp.Count() > 0) 
				{
                    messageBox.Info(Resource.String.duplicate, Resource.String.this_name_already_exists);
					return (false);
				} 
			}
			
			return (true);
		}

        public override T ItemFromIntent(Intent intent)
        {
            return (T)(object)new Implement()
            {
                // Keys must match those written by ItemToIntent. Missing int, bool and float
                // extras fall back to 0 or false.
                id = intent.GetStringExtra("id"),
                account_id = intent.GetStringExtra("account_id"),
                date_added = DateTime.Parse(intent.GetStringExtra("date_added")),
                last_modified = DateTime.Parse(intent.GetStringExtra("last_modified")),
                sync_status = intent.GetIntExtra("sync_status", 0),
                is_deleted = intent.GetBooleanExtra("is_deleted", false),
                name = intent.GetStringExtra("name"),
                width = intent.GetFloatExtra("width", 0)
            };
        }

        public override void ItemToIntent(T item, ref Intent intent)
        {
            var tmp = (Implement)(object)item;

            // attach each part of the Impl object to the intent
            intent.PutExtra("id", tmp.id);
            intent.PutExtra("account_id", tmp.account_id);
            // Dates are written as text with no zone and to whole seconds, so sub-second parts are
            // lost. ItemFromIntent parses them back with DateTime.Parse.
            intent.PutExtra("date_added", tmp.date_added.ToString("yyyy-MM-dd HH:mm:ss"));
            intent.PutExtra("last_modified", tmp.last_modified.ToString("yyyy-MM-dd HH:mm:ss"));
            intent.PutExtra("sync_status", tmp.sync_status);
            intent.PutExtra("is_deleted", tmp.is_deleted);
            intent.PutExtra("name", tmp.name);
            intent.PutExtra("width", tmp.width);
        }

    }
}
