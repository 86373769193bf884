/*
 * Lists units of measure, narrowed by metric system, unit type and excluded ids, using the shared
 * adapter and row-details pattern. UnitOfMeasureListView stores the filters in Initialize, then
 * reads and filters the units while holding the shared connection lock. It passes the result to
 * UnitOfMeasureListAdapter, which sections by first letter and fills each row through
 * UnitOfMeasureListViewDetails. The details class creates a blank unit when given none and stamps
 * edits as modified on the device.
 */
using System;
using System.Linq;
using System.Collections.Generic;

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
	/// UnitOfMeasure list adapter.
	/// </summary>
	public class UnitOfMeasureListAdapter : ListAdapterBase<UnitOfMeasure>
	{
		public UnitOfMeasureListAdapter (Context context, List<UnitOfMeasure> list, int rowLayout):
			base(context, rowLayout, list)
		{
		}

		public override View GetChildView (int groupPosition, int childPosition, bool isLastChild, View view, ViewGroup parent)
		{
			view = base.GetChildView (groupPosition, childPosition, isLastChild, view, parent);
			int index = (int)GetChildId (groupPosition, childPosition);
			new UnitOfMeasureListViewDetails<UnitOfMeasure> (view, items [index]).UpdateRow ();
			return view;
		}

		public override string GetSection (UnitOfMeasure item)
		{
			return string.IsNullOrEmpty(item.name) ? " " : item.name[0].ToString();
		}
	}
		
	/// <summary>
	/// UnitOfMeasure list view details.
	/// </summary>
	public class UnitOfMeasureListViewDetails<T> : ListViewDetailsBase<T>
	{
		private TextView lblUnitOfMeasureName {get;set;}
		/// <summary>
		/// Initializes a new instance of the <see cref="UnitOfMeasureListViewDetails{T}"/> class.
		/// </summary>
		/// <param name="view">The view.</param>
		public UnitOfMeasureListViewDetails (View view, T item = default(T)) : base(view, item)
		{
			// A null item yields a new unit with a fresh Guid id, the current account, UTC
			// timestamps and an empty name.
			if (item == null) {
				var b = new UnitOfMeasure ();
				b.id = System.Guid.NewGuid ().ToString ();
				b.account_id = AccountMgr.Instance.CurrentAccountId;
				b.date_added = DateTime.UtcNow;
				b.last_modified = DateTime.UtcNow;
				b.name = "";
				Item = (T)(object)b;
			}
			lblUnitOfMeasureName = (TextView)view.FindViewById (Resource.Id.lblUnitOfMeasureName);
		}

		/// <summary>
		/// Sets the item after selecting a row.
		/// </summary>
		public override void UpdateItem(enumInputDialogType type)
		{
			base.UpdateItem (type);
			var p = (UnitOfMeasure)(object)Item;
			p.last_modified = DateTime.UtcNow;
			// A delete only sets is_deleted, so once the unit is saved, GetDatabaseInfo stops
			// listing it while the row stays in the table.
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
			var p = (UnitOfMeasure)(object)Item;
			if (lblUnitOfMeasureName != null)
			{
				lblUnitOfMeasureName.Text = p.name;
			}
		}
	}
		
	/// <summary>
	/// UnitOfMeasure list view.
	/// </summary>
	public class UnitOfMeasureListView : ListViewBase<UnitOfMeasure>
	{
		/// <summary>
		/// These filters are read by GetDatabaseInfo and set only in Initialize, so Initialize has
		/// to run before the list loads.
		/// </summary>
		bool? IsMetric;
		string[] TypeId;
		string[] ExcludeId;

		public UnitOfMeasureListView (Context context)
			: base(context)
		{
		}

		public UnitOfMeasureListView (Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		public UnitOfMeasureListView (Context context, IAttributeSet attrs, int defStyle)
			: base(context, attrs, defStyle)
		{
		}

		public void Initialize(bool? isMetric, string[] typeId, string[] excludeId = null)
		{
			IsMetric = isMetric;
			TypeId = typeId;
			ExcludeId = excludeId;
			var items = GetDatabaseInfo ();
			SetMyAdapter(new UnitOfMeasureListAdapter (context, items, Resource.Layout.UnitOfMeasureRow));
		}

		/// <summary>
		/// Gets dbEntity data, build our List of TAbs and populate our ListAdapter
		/// </summary>
		protected override List<UnitOfMeasure> GetDatabaseInfo()
		{
			var items = new List<UnitOfMeasure>();

			lock(SqliteDatabaseMgr.Instance.Conn)
			{
			var db = SqliteDatabaseMgr.Instance.Conn.Table<UnitOfMeasure>().Where(z => z.is_deleted == false);
				// With no undeleted units, an empty list is returned at once. Otherwise the units
				// are loaded into memory. A unit with no metric flag is always kept, and a flagged
				// unit is kept only when its flag equals IsMetric. With IsMetric true, units
				// flagged true and unflagged units stay, and units flagged false drop. With
				// IsMetric null, only unflagged units stay.
				if (db == null || !db.Any()) return items;

				//filters
				var dbFiltered = db.ToList().Where<UnitOfMeasure>(z => !z.is_metric_nullable.HasValue || z.is_metric_nullable == IsMetric);
				// A null or empty TypeId keeps every unit type. Otherwise only units whose type id
				// is in the array remain.
				if (TypeId != null && TypeId.Count() > 0)
					dbFiltered = dbFiltered.Where<UnitOfMeasure> (z => TypeId.Contains(z.unit_of_measure_type_id));

				//data
				var df = dbFiltered.OrderBy(y => y.name);
				// If nothing passes the filters, the empty list made at the start is returned.
				// ExcludeId removes units by id after sorting, so the name order is kept.
				if(df.Count() > 0) 
				{
					items = df.ToList();
					if (ExcludeId != null && ExcludeId.Count() > 0)
						items = items.Where<UnitOfMeasure> (z => !ExcludeId.Contains(z.id)).ToList();
				}
			}
			return items;
		}

		public override void Add()
		{

		}

		public override void Remove(UnitOfMeasure item)
		{

		}

		public override void Edit(UnitOfMeasure item)
		{

		}
			
		public override void AddComplete(UnitOfMeasure ide)
		{
		}

		public override void RemoveComplete(UnitOfMeasure ide)
		{
		}

		public override void EditComplete(UnitOfMeasure ide)
		{
		}
	}
}
