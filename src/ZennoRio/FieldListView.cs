/*
 * Shows the current account's non-deleted fields for one farm, sorted by name, and saves adds,
 * edits and removals to the local SQLite database before pushing each changed field to the sync
 * service. Add(positions) stores boundary points in a field. AddComplete later reads those points
 * to stamp them with the new field's id, compute its area, insert them and draw a map overlay.
 * Edits and removals share one path that updates the row and drops the overlay for deleted fields.
 * Each database step locks on the shared connection object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataModel;
using SQLite;
using DorteTro;
using ZennoRio.SetupTab;
using ZennoRio.Overlays;

using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace ZennoRio
{
	public class FieldListView:ListViewBase<Field>
	{
		/// <summary>
		/// Boundary points from the last Add(positions) call. When null, the field is saved with no
		/// position rows and no computed area.
		/// </summary>
		private List<FieldPosition> positions;
		/// <summary>
		/// Farm filter for the query. GetDatabaseInfo fills it from the current farm when it is
		/// empty, and it keeps that value for later loads.
		/// </summary>
		private string farmId;

		public FieldListView (Context context):base(context)
		{
			Load ();
		}
		public FieldListView (Context context, IAttributeSet attrs):base(context, attrs)
		{
			Load ();
		}
		public FieldListView (Context context, IAttributeSet attrs, int defStyle):base(context, attrs, defStyle)
		{
			Load ();
		}

		private void Load()
		{
			InputLayout = Resource.Layout.NewFieldInputLayout;
			
			listviewDetails = new FieldListViewDetails<Field> ();
		}

		/// <summary>
		/// Sets the farm filter before loading, because GetDatabaseInfo reads it. Null or empty
		/// means the current farm.
		/// </summary>
		public void Initialize(string farmId=null)
		{
			this.farmId = farmId;

			List<Field> data = GetDatabaseInfo ();
			
			SetMyAdapter (new FieldListAdapter(this.context, data, Resource.Layout.FieldRow));
		}

		protected override List<Field> GetDatabaseInfo()
		{
			List<Field> fields = base.GetDatabaseInfo ();

			lock(SqliteDatabaseMgr.Instance.Conn) 
			{
				string accountId = AccountMgr.Instance.CurrentAccountId;

				Farm farm = AccountMgr.Instance.CurrentFarm;
				if(farm==null)
				{
					// Without a current farm a fresh random id is used, so the query below matches
					// no rows and the base list comes back unchanged.
					farm = new Farm(){id = Guid.NewGuid().ToString()};
				}

				if(string.IsNullOrEmpty(farmId))
				{
					farmId=farm.id;
				}

                // get non deleted fields
                TableQuery<Field> data = SqliteDatabaseMgr.Instance.Conn.Table<Field>().Where(z => z.is_deleted == false && z.account_id == accountId && z.farm_id == farmId);

				// order them
				data = data.OrderBy (x => x.field_name);

				// any to fill?
				if(data.Any())
				{
					// yes, fill
					fields = data.ToList();
				}
			}

			// fields is replaced only when data.Any() is true, so when no rows match the list from
			// the base call is returned.
			return fields;
		}

		public override void AddComplete (Field item)
		{
			base.AddComplete (item);
			
			// make sure item is valid
			Field tmp = item as Field;
			if (tmp == null)
			{
				return;
			}
			
			List<GeoPos> geopos = new List<GeoPos> ();

			if(positions!=null)
			{
				for (int i=0; i<positions.Count; i++)
				{
					// Stamping the new field's id onto each point ties the position rows to the
					// field when they are inserted below.
					positions[i].field_id = tmp.id;
					geopos.Add(new GeoPos(positions[i].lat, positions[i].lon));
				}
				// The area is computed from the same points and set before the field row is
				// inserted, so it is stored with the row.
				tmp.field_area=Internationalization.Area.CalculateArea(geopos);
			}

			// The field row goes in before its positions, all under one lock on the shared
			// connection.
			lock (SqliteDatabaseMgr.Instance.Conn) 
			{
				// Add the field
				SqliteDatabaseMgr.Instance.Conn.Insert(tmp);
	
				if(positions!=null)
				{
					for(int i=0; i<positions.Count; i++)
					{
						SqliteDatabaseMgr.Instance.Conn.Insert(positions[i]);
					}
				}
			}


			// Overlay failures are swallowed so the sync below still runs.
			try
			{
				var latLngs = geopos.Select(x=>x.ToLatLng());

				// add overlay for new field
				OverlayMgr.Instance.AddOverlay( new FieldOverlay(tmp.id, latLngs.ToList ()));
			}
			catch
			{}

			// sync new item
			Sync (tmp);
		}

		public override void RemoveComplete (Field item)
		{
			base.RemoveComplete (item);
			
			EditRemoveComplete (item);
		}

		public override void EditComplete (Field item)
		{
			base.EditComplete (item);
			
			// edited and removed mean the same thing
			EditRemoveComplete (item);
		}

		/// <summary>
		/// Edits and deletes both store the whole row with Update. A delete differs only in having
		/// is_deleted set, which also removes the field's map overlay by id.
		/// </summary>
		private void EditRemoveComplete (Field item)
		{
			// make sure item is valid
			Field tmp = item as Field;
			if (tmp == null) 
			{
				return;
			}
			
			lock(SqliteDatabaseMgr.Instance.Conn) 
			{
				// update edited or removed
				SqliteDatabaseMgr.Instance.Conn.Update(tmp);
			}

			if(tmp.is_deleted)
			{
				OverlayMgr.Instance.RemoveOverlay(tmp.id);
			}
			
			// sync edited or removed
			Sync (tmp);
		}

		private void Sync(Field item)
		{
			// Sync errors are only written to the console, and the local row stays saved either
			// way.
			try 
			{
				// connect
				IZennoRioDataCloudService dataCloudConnection = SyncServiceConnectionFactory.GetConnection();
				SyncMgr.Instance.SyncBoundaryToServer(item, true, dataCloudConnection);

			} catch(Exception e) 
			{
				System.Console.WriteLine(e.Message);
			}
		}

		/// <summary>
		/// Stores the points before starting the add flow so that a later AddComplete can read
		/// them.
		/// </summary>
		public void Add(List<FieldPosition> positions)
		{
			this.positions = positions;
			Add();
		}
	}
}
