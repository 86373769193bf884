/*
 * Lists the current account's non-deleted implements, sorted by name, and saves add, edit and
 * remove results to the local SQLite database, each followed by a push to the sync service. Edits
 * and removals share one update path. A removal is stored as a row flagged deleted, which Update
 * writes, rather than being erased.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataModel;
using ZennoRio.SetupTab;
using DorteTro;

using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace ZennoRio
{
	public class ImplementListView:ListViewBase<Implement>
	{
		public ImplementListView (Context context):base(context)
		{
			Load ();
		}
		public ImplementListView (Context context, IAttributeSet attrs):base(context, attrs)
		{
			Load ();
		}
		public ImplementListView (Context context, IAttributeSet attrs, int defStyle):base(context, attrs, defStyle)
		{
			Load ();
		}

		private void Load()
		{
			InputLayout = Resource.Layout.NewImplementInputLayout;
			listviewDetails = new ImplementListViewDetails<Implement> ();
		}

		/// <summary>
		/// Loads rows and attaches a new adapter, so it must run before the list can show data.
		/// </summary>
		public void Initialize()
		{
			List<Implement> data = GetDatabaseInfo ();
			SetMyAdapter (new ImplementListAdapter(this.context, data, Resource.Layout.ImplementRow));
		}
		
		protected override List<Implement> GetDatabaseInfo()
		{
			List<Implement> implements = base.GetDatabaseInfo ();

			// Access to the shared connection is locked on the connection object, as in the field
			// list.
			lock(SqliteDatabaseMgr.Instance.Conn) 
			{
				string accountId = AccountMgr.Instance.CurrentAccountId;

				// get non deleted 
				var data = SqliteDatabaseMgr.Instance.Conn.Table<Implement> ().Where (z => z.is_deleted == false && z.account_id == accountId);

				// order them
				data = data.OrderBy (x => x.name);

				// any to fill?
				if(data.Count() > 0)
				{
					// yes, fill
					implements= data.ToList();
				}
			}

			// When no rows match, the list from the base call is returned as is.
			return implements;
		}

		public override void AddComplete (Implement item)
		{
			base.AddComplete (item);
			
			// make sure item is valid
			var tmp = item as Implement;
			if (tmp == null) 
			{
				return;
			}
			
			// The insert happens before the sync, so the implement is kept locally even if the
			// push fails.
			lock (SqliteDatabaseMgr.Instance.Conn) 
			{
				// Add the Impl
				SqliteDatabaseMgr.Instance.Conn.Insert(tmp);
			}
			
			// sync Impl
			Sync (tmp);
		}

		public override void RemoveComplete (Implement item)
		{
			base.RemoveComplete (item);
			
			EditRemoveComplete (item);
		}

		public override void EditComplete (Implement item)
		{
			base.EditComplete (item);
			
			EditRemoveComplete (item);
		}

		private void EditRemoveComplete (Implement item)
		{
			// make sure item is valid
			var tmp = item as Implement;
			if (tmp == null) 
			{
				return;
			}
			
			lock(SqliteDatabaseMgr.Instance.Conn) 
			{
				// update edited or removed
				SqliteDatabaseMgr.Instance.Conn.Update(tmp);
			}
			
			// sync edited or removed
			Sync (tmp);
		}
		
		/// <summary>
		/// Sync failures are only logged to the console. The local insert or update has already
		/// happened and is not undone.
		/// </summary>
		private void Sync(Implement item)
		{
			try 
			{
				// connect
				IZennoRioDataCloudService dataCloudConnection = SyncServiceConnectionFactory.GetConnection();
				SyncMgr.Instance.SyncImplementToServer(item, true, dataCloudConnection);

			} catch(Exception e) 
			{
				System.Console.WriteLine(e.Message);
			}
		}
	}
}
