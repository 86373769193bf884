/*
 * Pulls live views, business views, business categories, buildings, units of measure and account
 * invites from the cloud service into the local SQLite store, and pushes single live views back
 * up. Most fetches come in two forms: a synchronous call that parses its result at once, or a
 * lambda handed to Utility.GetResult together with a callback, which reads the result from
 * MyAsyncResult.AsyncState and the service from AsyncState2. Each Parse method upserts rows by key
 * while holding a lock on sqliteMgr.Conn, then raises a refresh or synced notification. Buildings
 * and units of measure also record a per-account high-water sync time, both in a DataSyncObj row
 * and in lastSyncTimeDict.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataModel;
using System.Net.Sockets;
using DorteTro;
using System.ServiceModel;
using System.Net.NetworkInformation;
using System.Xml.Serialization;


namespace ZennoRio
{
    public partial class SyncMgr
    {
        /// <summary>
        /// Upserts each received LiveView by id and then raises the live-view refresh notification.
        /// A null array throws at Count() before anything is written.
        /// </summary>
        public void ParseLiveViewsFromServer(LiveView[] lvs)
        {
            Console.WriteLine("LiveView: Synced view count=" + lvs.Count());

            // The whole batch runs under one lock on the shared connection. Other threads that
            // lock it cannot interleave writes until every view has been stored.
            lock (sqliteMgr.Conn)
            {
                foreach (var lv in lvs)
                {
                    // Upsert by id: an existing row with the same id is overwritten with the
                    // server copy; otherwise a new row is inserted. Two entries with the same id
                    // in one batch leave the later one stored.
                    if (sqliteMgr.Conn.Table<LiveView>().Where(u => u.id == lv.id).Any())
                    {
                        sqliteMgr.Conn.Update(lv);
                    }
                    else
                    {
                        sqliteMgr.Conn.Insert(lv);
                    }
                }
            }
            // Raised after the lock is released, so handlers can query the connection without
            // waiting on this method.
            SendLiveViewRefreshed();
        }



        #region Live View

        /// <summary>
        /// Sends one LiveView to the service with the signed-in user's credentials. A null serv
        /// falls back to the instance's default service.
        /// </summary>
        public void SyncLiveViewToServer(LiveView lv, bool asynchronous, IZennoRioDataCloudService serv = null)
        {
            if (serv == null)
            {
                serv = this.service;
            }

            // The asynchronous path passes a null callback, so the service's return value is not
            // read here.
            if (asynchronous)
            {
                Utility.GetResult(() =>
                {
                    return serv.AddLiveView(accountMgr.User.usr_email, accountMgr.User.password,
                        SqliteDatabaseMgr.Database, lv);
                }, null, serv);
            }
            else
            {
                serv.AddLiveView(accountMgr.User.usr_email, accountMgr.User.password,
                SqliteDatabaseMgr.Database, lv);
            }
        }

        /// <summary>
        /// Handlers are notified after a batch of BizViews has been written locally.
        /// </summary>
        public delegate void BizViewRefreshed();
        public event BizViewRefreshed OnBizViewRefreshed;
        private void SendBizViewRefreshed()
        {
            if (OnBizViewRefreshed != null)
            {
                OnBizViewRefreshed();
            }
        }

        /// <summary>
        /// Fetches every BizView from the server. Nothing is requested when there is no current
        /// account id.
        /// </summary>
        public void SyncBizViewsFromServer(bool asynchronous, IZennoRioDataCloudService serv = null)
        {
            if (serv == null)
            {
                serv = this.service;
            }
            if (accountMgr.CurrentAccountId == "")
            {
                return;
            }
            try
            {
                // The since-time is ten years before now rather than a stored sync time, so each
                // call asks for the full set. For example, a call made now asks for everything
                // changed in the past ten years.
                var lastSync = DateTime.Now.AddYears(-10);
                if (asynchronous)
                {
                    // OnGetBizViews receives the result once the call completes; serv travels
                    // along so the callback can read it from AsyncState2.
                    Utility.GetResult(() =>
                    {
                        return serv.GetBizViews(accountMgr.User.usr_email, accountMgr.User.password,
                            SqliteDatabaseMgr.Database, lastSync);
                    }, OnGetBizViews, serv);
                }
                else
                {
                    var bvs = serv.GetBizViews(accountMgr.User.usr_email, accountMgr.User.password,
                        SqliteDatabaseMgr.Database, lastSync);
                    // An empty result skips parsing, so no refresh notification is raised when
                    // nothing came back.
                    if (bvs.Count() > 0)
                    {
                        ParseBizViewsFromServer(bvs);
                    }
                }

            }
            catch (Exception ex)
            {
                // Logged and rethrown with a bare throw, which keeps the original stack trace for
                // the caller.
                Console.WriteLine("Exception getting BizViews from server\n" + ex.ToString());
                throw;
            }

        }

        /// <summary>
        /// Callback for the asynchronous BizView fetch. It expects a MyAsyncResult whose AsyncState
        /// holds a BizView[].
        /// </summary>
        public void OnGetBizViews(IAsyncResult mar)
        {
            MyAsyncResult ar = (mar as MyAsyncResult);
            try
            {
                var serv = (IZennoRioDataCloudService)ar.AsyncState2;
                // If AsyncState is not a BizView[], the as-cast gives null, Count() throws, and
                // the exception is logged and rethrown.
                var bvs = (ar.AsyncState as BizView[]);

                if (bvs.Count() > 0)
                {
                    ParseBizViewsFromServer(bvs);
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception getting BizViews from server\n" + ex.ToString());
                throw;
            }

        }

        /// <summary>
        /// Same upsert-by-id pattern as the live views, under one lock for the whole batch,
        /// followed by the BizView refresh notification.
        /// </summary>
        public void ParseBizViewsFromServer(BizView[] bvs)
        {
            Console.WriteLine("BizView: Synced view count=" + bvs.Count());

            lock (sqliteMgr.Conn)
            {
                foreach (var bv in bvs)
                {
                    if (sqliteMgr.Conn.Table<BizView>().Where(u => u.id == bv.id).Any())
                    {
                        sqliteMgr.Conn.Update(bv);
                    }
                    else
                    {
                        sqliteMgr.Conn.Insert(bv);
                    }
                }
            }
            SendBizViewRefreshed();
        }
        #endregion Business Stuff


        #region New User Stuff


        /// <summary>
        /// Registration call. It passes empty strings where the other calls pass the signed-in
        /// user's email and password.
        /// </summary>
        public UserQueryStatus RegisterNewUser(UserInfo user, AccountProfile accountProf, AccountAccess accountAccess)
        {
            return service.RegisterNewUser("", "", SqliteDatabaseMgr.Database, user, accountProf, accountAccess);
        }



        /// <summary>
        /// Asks the service whether the given user name is free. It uses empty credentials, as
        /// registration does.
        /// </summary>
        public bool UsernameAvaiable(string usrname)
        {
            return service.UsernameAvailable("", "", SqliteDatabaseMgr.Database, usrname);
        }

        /// <summary>
        /// Checks the credentials against the service; the result comes straight from the remote
        /// call.
        /// </summary>
        public bool ValidateUser(string usrname, string pass)
        {
            return service.ValidateUser(usrname, pass, SqliteDatabaseMgr.Database);
        }

        /// <summary>
        /// Fetches the registered user record for the given credentials. The same pair is sent both
        /// as the authenticating credentials and as the user being looked up.
        /// </summary>
        public RegisteredUserData SyncRegisteredUserDataFromServer(String user, string pass, bool asynchronous = false, IZennoRioDataCloudService serv = null)
        {
            RegisteredUserData dat = null;
            if (serv == null)
            {
                serv = this.service;
            }

            // Only this method checks the connection state. A connection in a bad state is swapped
            // for a fresh one from the factory before the call is made.
            if (SyncServiceConnectionFactory.ConnectionInBadState(serv))
            {
                serv = SyncServiceConnectionFactory.GetConnection();
            }

            // Only the synchronous path fills dat.
            if (!asynchronous)
            {
                dat = serv.GetRegisteredUser(user, pass,
                        SqliteDatabaseMgr.Database, user, pass);
            }
            else
            {
                Utility.GetResult(() =>
                {
                    return serv.GetRegisteredUser(user, pass,
                        SqliteDatabaseMgr.Database, user, pass);
                }, null, serv);
            }
            // On the asynchronous path dat is still null here, because the lambda's result goes to
            // Utility.GetResult with no callback, so the caller receives null.
            return dat;
        }
        #endregion New User Stuff

        /// <summary>
        /// Fetches business categories from the default service. Like BizViews, it asks for
        /// everything changed in the last ten years rather than using a stored sync time.
        /// </summary>
        public void SyncBusinessCategoriesFromServer(bool asynchronous)
        {
            try
            {

                if (asynchronous)
                {
                    Utility.GetResult(() =>
                    {
                        return service.GetBizCategories("", "",
                            SqliteDatabaseMgr.Database, DateTime.UtcNow.AddYears(-10));
                    }, OnBusinessCategoriesFromServer, service);
                }
                else
                {
                    var cats = service.GetBizCategories("", "",
                             SqliteDatabaseMgr.Database, DateTime.Now.AddYears(-10));
                    ParseBusinessCategoriesFromServer(cats);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception getting Business Categories from server\n" + ex.ToString());
                throw;
            }
        }



        /// <summary>
        /// Callback for the asynchronous category fetch. The result is read from AsyncState as a
        /// BusinessCatetory[].
        /// </summary>
        private void OnBusinessCategoriesFromServer(IAsyncResult mar)
        {
            MyAsyncResult ar = (mar as MyAsyncResult);
            var serv = (IZennoRioDataCloudService)ar.AsyncState2;
            try
            {
                var cats = (ar.AsyncState as BusinessCatetory[]);
                ParseBusinessCategoriesFromServer(cats);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception getting Business Categories from server\n" + ex.ToString());
                throw;
            }

        }

        /// <summary>
        /// Upserts categories and keeps the in-memory DataCacheMgr.BizCats list in step. Categories
        /// are matched by their business_cat name, not by id.
        /// </summary>
        private void ParseBusinessCategoriesFromServer(BusinessCatetory[] bizCategories)
        {


            foreach (var cat in bizCategories)
            {
                // The lock is taken per category, so other writers can interleave between
                // categories. The cache lock is always taken inside the connection lock, which
                // gives a fixed lock order.
                lock (sqliteMgr.Conn)
                {
                    var catName = cat.business_cat;
                    if (sqliteMgr.Conn.Table<BusinessCatetory>().Where(
                        u => u.business_cat == catName).Any())
                    {
                        sqliteMgr.Conn.Update(cat);
                        // A category flagged is_deleted stays in the table with its updated flag
                        // but is dropped from the cache. A category that is not deleted and
                        // already in the table leaves the cache unchanged.
                        if (cat.is_deleted && DataCacheMgr.BizCats.Contains(cat.business_cat))
                        {
                            lock (DataCacheMgr.BizCats)
                            {
                                DataCacheMgr.BizCats.Remove(cat.business_cat);
                            }
                        }
                    }
                    else
                    {
                        // A new category is inserted and appended to the cache. The cache is not
                        // checked for an existing entry first.
                        sqliteMgr.Conn.Insert(cat);
                        lock (DataCacheMgr.BizCats)
                        {
                            DataCacheMgr.BizCats.Add(cat.business_cat);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Incremental building fetch for the current account. It asks only for changes since
        /// GetLastSyncTime("Building") and returns early when there is no current account.
        /// </summary>
        public void SyncBuildingsFromServer(bool asynchronous, IZennoRioDataCloudService serv = null)
        {
            if (serv == null)
            {
                serv = this.service;
            }
            if (accountMgr.CurrentAccountId == "")
            {
                return;
            }
            try
            {

                if (asynchronous)
                {
                    // OnGetBuildings receives the result; it expects a List<Building> in
                    // AsyncState.
                    Utility.GetResult(() =>
                    {
                        return serv.GetBuildingsApp(accountMgr.User.usr_email, accountMgr.User.password,
                            SqliteDatabaseMgr.Database, GetLastSyncTime("Building"),
                            accountMgr.CurrentAccountId);
                    }, OnGetBuildings, serv);
                }
                else
                {
                    var buildings = serv.GetBuildingsApp(accountMgr.User.usr_email, accountMgr.User.password,
                             SqliteDatabaseMgr.Database, GetLastSyncTime("Building"),
                             accountMgr.CurrentAccountId);
                    ParseBuildingsFromServer(buildings);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception getting SyncBuildingsFromServer from server\n" + ex.ToString());
                throw;
            }
        }


        /// <summary>
        /// Callback for the asynchronous building fetch. A result that is not a
        /// List&lt;Building&gt; becomes null and makes the parse throw inside the try, where it is
        /// logged and rethrown.
        /// </summary>
        public void OnGetBuildings(IAsyncResult mar)
        {
            MyAsyncResult ar = (mar as MyAsyncResult);
            try
            {
                var serv = (IZennoRioDataCloudService)ar.AsyncState2;
                var buildings = (ar.AsyncState as List<Building>);
                ParseBuildingsFromServer(buildings);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception getting OnGetBuildings from server\n" + ex.ToString());
                throw;
            }

        }

        /// <summary>
        /// Stores buildings as synced, then moves the account's Building sync marker to one second
        /// past the newest last_modified seen.
        /// </summary>
        public void ParseBuildingsFromServer(List<Building> list)
        {
            // Starting value for the running maximum. Any item modified within the last ten years
            // replaces it.
            DateTime maxSyncTime = DateTime.UtcNow.AddYears(-10);

            String accountId = accountMgr.CurrentAccountId;
            foreach (var item in list)
            {
                // Marked before storing so that the local row records the server copy as already
                // in sync.
                item.sync_status = SyncStatus.SYNCED_WITH_SERVER;
                // Lock per item, as for categories. The running maximum is computed outside the
                // lock because it touches only local variables.
                lock (sqliteMgr.Conn)
                {
                    if (sqliteMgr.Conn.Table<Building>().Where(u => u.id == item.id).Any())
                    {
                        sqliteMgr.Conn.Update(item);
                    }
                    else
                    {
                        sqliteMgr.Conn.Insert(item);
                    }
                }

                // Example: items with last_modified 10:00:00 and 10:05:30 leave maxSyncTime at
                // 10:05:30, and the stored marker becomes 10:05:31.
                if (maxSyncTime < item.last_modified)
                {
                    maxSyncTime = item.last_modified;
                }
            }


            // With no items the marker is left as it is, so the next request uses the same
            // since-time. Listeners are still notified, with an empty array.
            if (list.Count() == 0)
            {
                SendObjectSyncedFromServer(list.ToArray());
                return;
            }
            // A single DataSyncObj row per account and object name holds the marker. It is updated
            // if found, otherwise created.
            lock (sqliteMgr.Conn)
            {
                if (sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId
                    && u.obj_name == "Building").Any())
                {
                    var dobj = sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId
                     && u.obj_name == "Building").First();
                    // The added second keeps the newest item from being requested again, assuming
                    // the server returns items modified at or after the time sent.
                    dobj.sync_time = maxSyncTime.AddSeconds(1);
                    // The in-memory copy is updated under its own lock, taken inside the
                    // connection lock, so the two stores agree once this block exits.
                    lock (lastSyncTimeDict)
                    {
                        lastSyncTimeDict["Building"] = dobj.sync_time;
                    }
                    sqliteMgr.Conn.Update(dobj);

                }
                else
                {
                    // The first sync for this account and object name creates the marker row with
                    // a new GUID as its id.
                    var dobj = new DataSyncObj();
                    dobj.id = Guid.NewGuid().ToString();
                    dobj.account_id = accountMgr.CurrentAccountId;
                    dobj.sync_time = maxSyncTime.AddSeconds(1);
                    lock (lastSyncTimeDict)
                    {
                        lastSyncTimeDict["Building"] = dobj.sync_time;
                    }
                    dobj.obj_name = "Building";
                    sqliteMgr.Conn.Insert(dobj);
                }
            }
            // Raised after both locks are released, with every item just stored.
            SendObjectSyncedFromServer(list.ToArray());
        }


        /// <summary>
        /// Incremental unit-of-measure fetch. It mirrors SyncBuildingsFromServer, with
        /// "UnitOfMeasure" as the sync key.
        /// </summary>
        public void SyncUnitOfMeasureFromServer(bool asynchronous, IZennoRioDataCloudService serv = null)
        {
            if (serv == null)
            {
                serv = this.service;
            }
            if (accountMgr.CurrentAccountId == "")
            {
                return;
            }
            try
            {

                if (asynchronous)
                {
                    Utility.GetResult(() =>
                    {
                        return serv.GetUnitOfMeasuresApp(accountMgr.User.usr_email, accountMgr.User.password,
                            SqliteDatabaseMgr.Database, GetLastSyncTime("UnitOfMeasure"),
                            accountMgr.CurrentAccountId);
                    }, OnGetUnitOfMeasure, serv);
                }
                else
                {
                    var uoms = serv.GetUnitOfMeasuresApp(accountMgr.User.usr_email, accountMgr.User.password,
                             SqliteDatabaseMgr.Database, GetLastSyncTime("UnitOfMeasure"),
                             accountMgr.CurrentAccountId);
                    ParseUnitOfMeasureFromServer(uoms);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception getting SyncUnitOfMeasureFromServer from server\n" + ex.ToString());
                throw;
            }
        }


        /// <summary>
        /// Callback for the asynchronous unit fetch. It expects a List&lt;UnitOfMeasure&gt; in
        /// AsyncState.
        /// </summary>
        public void OnGetUnitOfMeasure(IAsyncResult mar)
        {
            MyAsyncResult ar = (mar as MyAsyncResult);
            try
            {
                var serv = (IZennoRioDataCloudService)ar.AsyncState2;
                var uoms = (ar.AsyncState as List<UnitOfMeasure>);
                ParseUnitOfMeasureFromServer(uoms);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception getting OnGetUnitOfMeasure from server\n" + ex.ToString());
                throw;
            }

        }

        /// <summary>
        /// Same upsert and high-water-marker logic as ParseBuildingsFromServer, keyed on
        /// "UnitOfMeasure". Both the DataSyncObj row and lastSyncTimeDict["UnitOfMeasure"] are set
        /// to the newest last_modified plus one second.
        /// </summary>
        public void ParseUnitOfMeasureFromServer(List<UnitOfMeasure> list)
        {
            DateTime maxSyncTime = DateTime.UtcNow.AddYears(-10);

            String accountId = accountMgr.CurrentAccountId;
            foreach (var item in list)
            {
                item.sync_status = SyncStatus.SYNCED_WITH_SERVER;
                lock (sqliteMgr.Conn)
                {
                    if (sqliteMgr.Conn.Table<UnitOfMeasure>().Where(u => u.id == item.id).Any())
                    {
                        sqliteMgr.Conn.Update(item);
                    }
                    else
                    {
                        sqliteMgr.Conn.Insert(item);
                    }
                }

                if (maxSyncTime < item.last_modified)
                {
                    maxSyncTime = item.last_modified;
                }
            }


            // An empty batch leaves the stored marker untouched but still notifies listeners.
            if (list.Count() == 0)
            {
                SendObjectSyncedFromServer(list.ToArray());
                return;
            }
            lock (sqliteMgr.Conn)
            {
                if (sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId
                    && u.obj_name == "UnitOfMeasure").Any())
                {
                    var dobj = sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId
                     && u.obj_name == "UnitOfMeasure").First();
                    dobj.sync_time = maxSyncTime.AddSeconds(1);
                    lock (lastSyncTimeDict)
                    {
                        lastSyncTimeDict["UnitOfMeasure"] = dobj.sync_time;
                    }
                    sqliteMgr.Conn.Update(dobj);

                }
                else
                {
                    var dobj = new DataSyncObj();
                    dobj.id = Guid.NewGuid().ToString();
                    dobj.account_id = accountMgr.CurrentAccountId;
                    dobj.sync_time = maxSyncTime.AddSeconds(1);
                    lock (lastSyncTimeDict)
                    {
                        lastSyncTimeDict["UnitOfMeasure"] = dobj.sync_time;
                    }
                    dobj.obj_name = "UnitOfMeasure";
                    sqliteMgr.Conn.Insert(dobj);
                }
            }
            SendObjectSyncedFromServer(list.ToArray());
        }




        #region Account Stuff




        /// <summary>
        /// Incremental invite fetch for the current account, keyed on "AccountInvite". It returns
        /// early when there is no current account.
        /// </summary>
        public void SyncAccountInviteFromServer(bool asynchronous, IZennoRioDataCloudService serv = null)
        {
            if (serv == null)
            {
                serv = this.service;
            }
            if (accountMgr.CurrentAccountId == "")
            {
                return;
            }
            try
            {

                if (asynchronous)
                {
                    Utility.GetResult(() =>
                    {
                        // Site.ZennoRio selects the site, and the argument after the since-time is
                        // passed as null. The result goes to OnGetAccountInvite on the
                        // asynchronous path and to ParseAccountInviteFromServer on the synchronous
                        // one.
                        return serv.GetAccountInvitesApp(accountMgr.User.usr_email, accountMgr.User.password,
                            SqliteDatabaseMgr.Database, Site.ZennoRio, GetLastSyncTime("AccountInvite"), null,
                            accountMgr.CurrentAccountId);
                    }, OnGetAccountInvite, serv);
                }
                else
                {
                    var invts = serv.GetAccountInvitesApp(accountMgr.User.usr_email, accountMgr.User.password,
                             SqliteDatabaseMgr.Database, Site.ZennoRio, GetLastSyncTime("AccountInvite"), null,
                             accountMgr.CurrentAccountId);
                    ParseAccountInviteFromServer(invts);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception getting SyncAccountInviteFromServer from server\n" + ex.ToString());
                throw;
            }
        }




        #endregion Account Stuff
    }
}
