/*
 * Farm list control: every constructor sets the input layout and a details prototype, and
 * Initialize loads farms from SQLite into a FarmListAdapter. Adds insert the row; edits and
 * deletes update it, because a delete only sets is_deleted. Each change is then pushed to the sync
 * service, and every database call locks the shared connection.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Android.Widget;
using Android.Util;
using Android.Content;
using Android.Runtime;

using ZennoRio.SetupTab;
using ZennoRio.Helpers;
using DataModel;

namespace ZennoRio
{
    public class FarmListView : ListViewBase<Farm>
    {
        public FarmListView(Context context) : base(context)
        {
            Load();
        }

        public FarmListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Load();
        }

        public FarmListView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Load();
        }

        private void Load()
        {
            InputLayout = Resource. Layout. FarmListInput;
            listviewDetails = new FarmListViewDetails<Farm>();
        }

        public void Initialize()
        {
            List<Farm> list = GetDatabaseInfo();
            SetMyAdapter(new FarmListAdapter(context, list, Resource.Layout.ListItem));
        }

        protected override List<Farm> GetDatabaseInfo()
        {
            List<Farm> ret = base.GetDatabaseInfo();

            lock (SqliteDatabaseMgr.Instance.Conn)
            {
                string accountId = AccountMgr.Instance.CurrentAccountId;
                Client client = AccountMgr.Instance.CurrentClient;

                // Without a current client, a placeholder with a new GUID is used, so the query
                // matches no farm and the base result is kept.
                if (client == null)
                {
                    client = new Client();
                    client.id = Guid.NewGuid().ToString();
                }

                var q = SqliteDatabaseMgr.Instance.Conn.Table<Farm>().Where(
                    z => z.is_deleted == false && z.account_id == accountId && z.client_id == client.id).OrderBy(
                        x => x.name);

                // An empty query also leaves the base list in place rather than an empty one.
                if (q.Count() > 0)
                {
                    ret = q.ToList<Farm>();
                }
            }

            return ret;
        }

        public override void AddComplete(Farm ide)
        {
            base.AddComplete(ide);

            lock (SqliteDatabaseMgr.Instance.Conn)
            {
                SqliteDatabaseMgr.Instance.Conn.Insert(ide);
            }

            // When the new farm is the only item after base.AddComplete, it becomes the current
            // and selected farm.
            if (adapter.items.Count == 1)
            {
                AccountMgr.Instance.SetCurrentFarm(ide);
                this.SelectId = ide.id;
            }

            Sync(ide);
        }

        public override void RemoveComplete(Farm ide)
        {
            base.RemoveComplete(ide);
            EditRemoveComplete(ide);
        }

        public override void EditComplete(Farm ide)
        {
            base.EditComplete(ide);
            EditRemoveComplete(ide);
        }

        /// <summary>
        /// Deletes reach here too: UpdateItem has already set is_deleted, so Update acts as a soft
        /// delete and the row drops out of later queries.
        /// </summary>
        private void EditRemoveComplete(Farm ide)
        {
            Farm temp = ide;

            if (temp == null)
            {
                return;
            }

            lock (SqliteDatabaseMgr.Instance.Conn)
            {
                SqliteDatabaseMgr.Instance.Conn.Update(temp);
            }

            Sync(temp);
        }

        private void Sync(Farm item)
        {
            try
            {
                DorteTro.IZennoRioDataCloudService service = SyncServiceConnectionFactory.GetConnection();
                SyncMgr.Instance.SyncFarmToServer(item, true, service);
            }
            catch (Exception ex)
            {
                // Sync failures are only logged; the local database change stays.
                Console.WriteLine(ex.Message);
            }
        }
    }
}
