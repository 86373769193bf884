/*
 * Vehicle list view built the same way as the crop input list. It loads the current account's
 * non-deleted vehicles from SQLite, ordered by description, and inserts added records or updates
 * edited and removed ones. Each saved record is then sent to the server, and a sync error is only
 * written to the console. Initialize stores an optional types array and must run after
 * construction to query and attach the adapter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using DorteTro;
using ZennoRio.SetupTab;

namespace ZennoRio
{
    public class VehicleListView : ListViewBase<DataModel.Vehicle>
    {
        /// <summary>
        /// Holds the array passed to Initialize, or null when none is given.
        /// </summary>
        string[] Types { get; set; }

        /// <summary>
        /// Every constructor calls Load, so the input layout and details helper are set before
        /// Initialize.
        /// </summary>
        public VehicleListView(Context context) : base(context) { Load(); }
        public VehicleListView(Context context, IAttributeSet attrs) : base(context, attrs) { Load(); }
        public VehicleListView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { Load(); }

        void Load()
        {
            InputLayout = Resource.Layout.ListViewInputControl_vehicle;
            listviewDetails = new VehicleListViewDetails<DataModel.Vehicle>();
        }
        public void Initialize(string[] types = null)
        {
            Types = types;
            var items = GetDatabaseInfo();
            SetMyAdapter(new VehicleListAdapter(context, items, Resource.Layout.ListViewRowLayout));
        }

        protected override List<DataModel.Vehicle> GetDatabaseInfo()
        {
            lock (SqliteDatabaseMgr.Instance.Conn)
            {
                string accountId = AccountMgr.Instance.CurrentAccountId;
                // ToList returns an empty list when nothing matches. The lock is released when the
                // method returns from inside it.
                return SqliteDatabaseMgr.Instance.Conn.Table<DataModel.Vehicle>().Where(z => z.is_deleted == false && z.account_id == accountId).OrderBy(x => x.description).ToList();
            }
        }

        public override void AddComplete(DataModel.Vehicle ide)
        {
            base.AddComplete(ide);

            var item = ide;
            // Skips storage and sync for a null item, after the base class has handled it.
            if (item == null) return;

            lock (SqliteDatabaseMgr.Instance.Conn)
            {
                // Only added records are inserted, while edits and removals go through Update.
                SqliteDatabaseMgr.Instance.Conn.Insert(item);
            }
            Sync(item);
        }

        public override void RemoveComplete(DataModel.Vehicle ide)
        {
            base.RemoveComplete(ide);
            // Removal is stored as an Update, so the row is only hidden from GetDatabaseInfo if
            // is_deleted has been set on it.
            EditRemoveComplete(ide);
        }

        public override void EditComplete(DataModel.Vehicle ide)
        {
            base.EditComplete(ide);
            EditRemoveComplete(ide);
        }

        void EditRemoveComplete(DataModel.Vehicle ide)
        {
            var item = ide;
            if (item == null) return;

            lock (SqliteDatabaseMgr.Instance.Conn)
            {
                SqliteDatabaseMgr.Instance.Conn.Update(item);
            }
            Sync(item);
        }

        void Sync(DataModel.Vehicle item)
        {
            try
            {
                // Gets a new connection for each record sent.
                var service = ZennoRio.SyncServiceConnectionFactory.GetConnection();
                SyncMgr.Instance.SyncVehicleToServer(item, true, service);
            }
            catch (Exception x)
            {
                // The local save is kept even when the server sync fails here.
                Console.WriteLine(x.Message);
            }
        }
    }
}
