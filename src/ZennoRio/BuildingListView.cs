/*
 * Shows the current account's non-deleted buildings in a list built on generic list base classes.
 * BuildingListView loads the rows from the shared SQLite connection and hands them to
 * BuildingListAdapter. For each child row, the adapter creates a BuildingListViewDetails that
 * writes the building name into the row view. The details class also prepares a blank building
 * when given none, and it stamps edits as modified.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;
using DataModel;
using Android.Util;
using ZennoRio.GeneralControls.Base;
using ZennoRio.SetupTab;

namespace ZennoRio
{
	/// <summary>
	/// Building list adapter.
	/// </summary>
	public class BuildingListAdapter : ListAdapterBase<Building>
	{
		public BuildingListAdapter (Context context, List<Building> list, int rowLayout):
			base(context, rowLayout, list)
		{
		}

		public override View GetChildView (int groupPosition, int childPosition, bool isLastChild, View view, ViewGroup parent)
		{
			view = base.GetChildView (groupPosition, childPosition, isLastChild, view, parent);
			// The child id is used directly as an index into items, so it must match the item's
			// position in that list.
			int index = (int)GetChildId (groupPosition, childPosition);
			new BuildingListViewDetails<Building> (view, items [index]).UpdateRow ();
			return view;
		}

		public override string GetSection (Building item)
		{
			// Each distinct full name forms its own section, unlike the other lists here, which
			// section by first letter.
			return item.name;
		}
	}
		
	/// <summary>
	/// Building list view details.
	/// </summary>
	public class BuildingListViewDetails<T> : ListViewDetailsBase<T>
	{
		private TextView lblBuildingName {get;set;}
		/// <summary>
		/// Initializes a new instance of the <see cref="BuildingListViewDetails{T}"/> class.
		/// </summary>
		/// <param name="view">The view.</param>
		public BuildingListViewDetails (View view, T item = default(T)) : base(view, item)
		{
			// With no item, a new building is made with a fresh Guid id, the current account, UTC
			// timestamps and an empty name, so it can be filled in as a new record.
			if (item == null) {
				var b = new Building ();
				b.id = System.Guid.NewGuid ().ToString ();
				b.account_id = AccountMgr.Instance.CurrentAccountId;
				b.date_added = DateTime.UtcNow;
				b.last_modified = DateTime.UtcNow;
				b.name = "";
				Item = (T)(object)b;
			}

			lblBuildingName = (TextView)view.FindViewById (Resource.Id.lblBuildingName);
		}

		/// <summary>
		/// Sets the item after selecting a row.
		/// </summary>
		public override void UpdateItem(enumInputDialogType type)
		{
			base.UpdateItem (type);
			var p = (Building)(object)Item;
			p.last_modified = DateTime.UtcNow;
			// The row is marked as modified on the device. A delete only sets the flag, so the row
			// stays in the table.
			p.sync_status = (int)SyncStatus.ModifiedOnDevice;

			if (type == enumInputDialogType.Delete)
			{
				p.is_deleted = true;
			}
		}

		/// <summary>
		/// Updates the row displayed on the screen.
		/// </summary>
		public override void UpdateRow()
		{
			base.UpdateRow ();
			var p = (Building)(object)Item;
			if (lblBuildingName != null)
			{
				lblBuildingName.Text = p.name;
			}
		}
	}
		
	/// <summary>
	/// Building list view.
	/// </summary>
	public class BuildingListView : ListViewBase<Building>
	{
		public BuildingListView (Context context)
			: base(context)
		{
		}

		public BuildingListView (Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		public BuildingListView (Context context, IAttributeSet attrs, int defStyle)
			: base(context, attrs, defStyle)
		{
		}

		public void Initialize()
		{
			var items = GetDatabaseInfo ();
			SetMyAdapter(new BuildingListAdapter (context, items, Resource.Layout.BuildingRow));
		}

		protected override List<Building> GetDatabaseInfo()
		{
			lock (SqliteDatabaseMgr.Instance.Conn)
			{
				string accountId = AccountMgr.Instance.CurrentAccountId;
				// The lock on the shared connection keeps other code that locks it from using the
				// connection during the query. Rows are limited to the current account and to
				// those not deleted, then sorted by name.
				return SqliteDatabaseMgr.Instance.Conn.Table<Building>().Where(z => z.is_deleted == false && z.account_id == accountId).OrderBy(x => x.name).ToList();
			}
		}

		public override void Add()
		{

		}

		public override void Remove(Building item)
		{

		}

		public override void Edit(Building item)
		{

		}

		public override void AddComplete(Building ide)
		{
		}

		public override void RemoveComplete(Building ide)
		{
		}

		public override void EditComplete(Building ide)
		{
		}
	}
}
