/*
 * One class serves both the list row and the input form. UpdateRow tells them apart by whether the
 * row's lblFieldName exists. UpdateItem copies the form back and marks the field for upload, and
 * ValidateItem guards the name. ItemToIntent and ItemFromIntent carry a field between screens as
 * extras. The casts through object are needed because T is generic.
 */
using System;
using System.Linq;

using Android.Content;
using Android.Views;
using Android.Widget;

using DataModel;
using ZennoRio.Helpers;
using ZennoRio.Internationalization;
using ZennoRio.SetupTab;

namespace ZennoRio
{
	/// <summary>
	/// Binds a Field to its list row (name and area) or to the input form (name). T is always Field.
	/// </summary>
	public class FieldListViewDetails<T> : ListViewDetailsBase<T>
	{
		private EditText txtFieldName { get; set; }
		private TextView lblFieldName { get; set; }
		private TextView lblFieldSize { get; set; }

		public FieldListViewDetails()
		{
		}

		/// <summary>
		/// A null item means the form is adding a field, so a new one is built. Its farm_id is null
		/// when no farm is selected.
		/// </summary>
		public FieldListViewDetails(View view, T item = default(T)) : base(view, item)
		{
			// A new field belongs to the current farm; its area comes from the boundary points.
			if (item == null)
			{
				Farm farm = AccountMgr.Instance.CurrentFarm;
				Field field = new Field
				{
					id = Guid.NewGuid().ToString(),
					account_id = AccountMgr.Instance.CurrentAccountId,
					farm_id = farm == null ? null : farm.id,
					date_added = DateTime.UtcNow,
					last_modified = DateTime.UtcNow,
					field_name = ""
				};
				Item = (T)(object)field;
			}

			txtFieldName = view.FindViewById<EditText>(Resource.Id.txtFieldName);
			lblFieldName = view.FindViewById<TextView>(Resource.Id.lblFieldName);
			lblFieldSize = view.FindViewById<TextView>(Resource.Id.lblFieldSize);
		}

		public override void UpdateItem(enumInputDialogType type)
		{
			base.UpdateItem(type);
			Field field = (Field)(object)Item;
			field.field_name = txtFieldName.Text;
			field.last_modified = DateTime.UtcNow;
			// 0 is SyncStatus.Added, so every edit or delete queues the field for upload again.
			field.sync_status = 0;

			// A delete keeps the row and only flags it.
			if (type == enumInputDialogType.Delete)
				field.is_deleted = true;
		}

		public override void UpdateRow()
		{
			base.UpdateRow();
			Field field = (Field)(object)Item;

			// The row layout has lblFieldName and the form does not, so null selects the form
			// path.
			if (lblFieldName != null)
			{
				string area, units;
				Area.ToDisplayUnits(field.field_area, out area, out units);
				lblFieldName.Text = field.field_name;
				lblFieldSize.Text = string.Format("{0} {1}", area, units);
			}
			else
			{
				txtFieldName.Text = field.field_name;
				// Puts the cursor at the end of the existing name.
				txtFieldName.SetSelection(field.field_name.Length, field.field_name.Length);
			}
		}

		/// <summary>
		/// The name must be filled in and not used by another of the farm's fields.
		/// </summary>
		public override bool ValidateItem(Context context, T item)
		{
			Field field = (Field)(object)Item;
			MessageBox mb = new MessageBox(context);

			// A name of only spaces passes this check, since nothing is trimmed.
			if (string.IsNullOrEmpty(txtFieldName.Text))
			{
				mb.Info(Resource.String.error, Resource.String.enter_new_field);
				return false;
			}

			lock (SqliteDatabaseMgr.Instance.Conn)
			{
				string accountId = AccountMgr.Instance.CurrentAccountId;
				string name = txtFieldName.Text;
				// The field's own id is excluded, so saving it unchanged passes, and deleted
				// fields do not count. Names are compared as typed: "North " and "North" differ.
				if (SqliteDatabaseMgr.Instance.Conn.Table<Field>().Where(z => z.is_deleted == false && z.id != field.id && z.account_id == accountId
					&& z.farm_id == field.farm_id && z.field_name == name).Count() > 0)
				{
					mb.Info(Resource.String.duplicate, Resource.String.field_name_already_exists);
					return false;
				}
			}

			return true;
		}

		public override void ItemToIntent(T item, ref Intent intent)
		{
			Field field = (Field)(object)item;
			intent.PutExtra("id", field.id);
			intent.PutExtra("account_id", field.account_id);
			// Dates travel as text to the second, so milliseconds are lost and ItemFromIntent
			// parses them back without a UTC kind.
			intent.PutExtra("date_added", field.date_added.ToString("yyyy-MM-dd HH:mm:ss"));
			intent.PutExtra("last_modified", field.last_modified.ToString("yyyy-MM-dd HH:mm:ss"));
			intent.PutExtra("sync_status", field.sync_status);
			intent.PutExtra("is_deleted", field.is_deleted);
			intent.PutExtra("farm_id", field.farm_id);
			intent.PutExtra("field_name", field.field_name);
			intent.PutExtra("field_area", field.field_area);
		}

		public override T ItemFromIntent(Intent intent)
		{
			Field field = new Field
			{
				id = intent.GetStringExtra("id"),
				account_id = intent.GetStringExtra("account_id"),
				date_added = DateTime.Parse(intent.GetStringExtra("date_added")),
				last_modified = DateTime.Parse(intent.GetStringExtra("last_modified")),
				sync_status = intent.GetIntExtra("sync_status", 0),
				is_deleted = intent.GetBooleanExtra("is_deleted", false),
				farm_id = intent.GetStringExtra("farm_id"),
				field_name = intent.GetStringExtra("field_name"),
				field_area = intent.GetDoubleExtra("field_area", 0)
			};
			return (T)(object)field;
		}
	}
}
