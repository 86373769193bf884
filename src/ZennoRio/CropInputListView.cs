/*
 * List view for crop inputs. It loads the current account's non-deleted records from SQLite,
 * sorted by description, and writes each add, edit or remove back to the database before sending
 * that record to the server. The constructors only set the input layout and the details helper, so
 * Initialize must be called afterwards to run the query and attach the adapter. Every database
 * access here locks on the shared connection object.
 */
using System;
using Android.Content;
using Android.Util;
using System.Linq;
using System.Collections.Generic;
using DorteTro;
using ZennoRio.GeneralControls.Base;
using ZennoRio;
using ZennoRio.SetupTab;

namespace ZennoRio
{
    public class CropInputListView : ListViewBase<DataModel.CropInput>
    {
    #region Constructor

        /// <summary>
        /// Every constructor calls Load, so the layout and details helper are set however the view
        /// is created.
        /// </summary>
        public CropInputListView(Context context) : base(context) { Load(); }
        public CropInputListView(Context context, IAttributeSet attrs) : base(context, attrs) { Load(); }
        public CropInputListView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { Load(); }

        void Load()
        {
            InputLayout = Resource.Layout.ListViewInputControl_cropInput;
            // A details object with no view bound to it.
            listviewDetails = new CropInputListViewDetails<DataModel.CropInput>();
        }
        public void Initialize()
        {
            var items = GetDatabaseInfo();
            SetMyAdapter(new CropInputListAdapter(context, items, Resource.Layout.ListViewRowLayout));
        }

    #endregion

    #region Protected Functions

        protected override List<DataModel.CropInput> GetDatabaseInfo()
        {
            var sList = new List<DataModel.CropInput>();
            // Locking on the connection object makes these queries wait for any other code that
            // locks the same object.
            lock (SqliteDatabaseMgr.Instance.Conn)
            {
                var accountId = AccountMgr.Instance.CurrentAccountId;
                var items = SqliteDatabaseMgr.Instance.Conn.Table<DataModel.CropInput>().Where(z => z.is_deleted == false && z.account_id == accountId).OrderBy(x => x.description);
                // An empty result keeps the new empty list, so callers never get null.
                if (items.Count() > 0) sList = items.ToList();
            }
            return sList;
        }

        public override void AddComplete(DataModel.CropInput ide)
        {
            base.AddComplete(ide);

            var item = ide;
            // Null is checked after the base call, so the base still sees a null item.
            if (item == null) return;

            lock (SqliteDatabaseMgr.Instance.Conn)
            {
                // New records are inserted, while edits and removals use Update.
                SqliteDatabaseMgr.Instance.Conn.Insert(item);
            }
            Sync(item);
        }

        public override void RemoveComplete(DataModel.CropInput ide)
        {
            base.RemoveComplete(ide);
            // Removal is stored as an Update, so the row stays in the table. GetDatabaseInfo hides
            // it only once is_deleted is set, which CropInputListViewDetails.UpdateItem does for
            // the Delete dialog type.
            EditRemoveComplete(ide);
        }

        public override void EditComplete(DataModel.CropInput ide)
        {
            base.EditComplete(ide);
            EditRemoveComplete(ide);
        }

        void EditRemoveComplete(DataModel.CropInput ide)
        {
            var item = ide;
            if (item == null) return;

            lock (SqliteDatabaseMgr.Instance.Conn)
            {
                SqliteDatabaseMgr.Instance.Conn.Update(item);
            }
            Sync(item);
        }

        void Sync(DataModel.CropInput item)
        {
            // A failed server sync is only written to the console. The local insert or update has
            // already been saved and is kept.
            try
            {
                var service = ZennoRio.SyncServiceConnectionFactory.GetConnection();
                SyncMgr.Instance.SyncCropInputToServer(item, true, service);
            }
            catch (Exception x)
            {
                System.Console.WriteLine(x.Message);
            }
        }

    #endregion
    }
}
