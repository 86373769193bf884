/*
 * Loads reference lists and user data from the cloud service into the local SQLite tables and the
 * in-memory caches, and runs the background threads that keep them in sync. Each Populate method
 * fills its cache from local rows, then asks the service for rows using a date taken from the
 * local table, and merges the reply in a callback. Reply merging takes the connection lock before
 * the cache lock, the same order the Populate methods use. The StopThreads flag, the
 * running-thread list and the manager loop work together to signal ThreadsStopped once managed
 * threads have drained. First-time and login syncs run on their own background threads and report
 * a LoginSyncStatus when they finish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DorteTro;
using DataModel;
using System.ServiceModel;
using System.Data;

namespace ZennoRio
{
    //
    // The purpose of this class is to manage the reterival of all needed data from server
    // services. It is the responsibility of the SyncMgr to load local databases and
    // process events to the UI at the appropriate time. The synchronouse call for static load
    // is specifically for force upgrade on app launch. And the asynch call is for non critial
    // app load that is still needed before another part of app is accessed. Ex. all accounts
    // in house. And the syncs are to retrieve the data from the server. It is more
    // effecient to do the calls all in a single service to manage the login authentication
    // 1 time, as well as allow for true sync based on last_modified dates being bulked in
    // at the same time.
    //
    public partial class SyncMgr
    {
        //
        // In exception cases of the whole program, the syncmgr can provide a last hail
        // mary before the user experience crashing. A common case is if the screen locks
        // but the program continues to run. It can cause network exceptions or cuncurrency
        // exceptions as the call backs are suspended, but the calling code isn't. 
        //
        public void SyncAllSynchronous()
        {
            // Pushing runs before pulling, so local changes go up before server rows come down. An
            // exception in the push skips the pull, and any exception from either call is
            // swallowed, so callers never see a failure here.
            try
            {
                // push all local data up.
                SyncAllToCloud();

                // grab all data since last login sync.
                SyncAllFromCloud();

            }
            catch (Exception)
            { }
        }

        //
        // This method reloads the work history and scouting data on the app instance.
        //
        public void ReloadAll()
        {
            // Work history reloads before scouting; the two calls share no try block, so an
            // exception in the first prevents the second.
            ReloadWorkHistory();
            LoadScouting();
        }

        //
        // This method is to be used at application launch for items that must succeed due to 
        // version upgrades and such. 
        //
        public void AsynchStaticLoad()
        {
            // All four loads share one try block, so an exception in any of them skips the ones
            // after it. The first three only start service calls and return, while
            // PopulateAccountTypes waits for its result.
            try
            {
                PopulateCountries();
                PopulateBusinessCategories();
                PopulateUserTypes();
                PopulateAccountTypes();
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Unlike the other Populate methods, this one calls the service synchronously and always
        /// asks with a date ten years back in local time, ignoring what is already stored.
        /// </summary>
        public void PopulateAccountTypes()
        {
            AccountType[] types = service.GetAccountTypesByDate(accountMgr.User.usr_email,
                                                                          accountMgr.User.password,
                                                                          SqliteDatabaseMgr.Database,
                                                                          DateTime.Now.AddYears(-10));
            // The whole merge and the SetAccountType call run under the connection lock, so no
            // other sync can touch the database in between.
            lock (sqliteMgr.Conn)
            {
                foreach (AccountType at in types)
                {
                    // A match on id means the row is already stored and is only updated. Only rows
                    // that are new to the table are added to AccountTypDict.
                    if (sqliteMgr.Conn.Table<AccountType>().Where(u => u.id == at.id).Any())
                    {
                        //item already exists, need to update in place.
                        sqliteMgr.Conn.Update(at);

                    }
                    else
                    {
                        //not in our table.
                        accountMgr.AccountTypDict.Add(at.id, at);
                        sqliteMgr.Conn.Insert(at);
                    }
                }
                // Runs after every row has been merged, so it sees the complete set of types.
                accountMgr.SetAccountType();
            }
        }

        /// <summary>
        /// Ten years before the current UTC time is the date used when the local table is empty.
        /// </summary>
        public void PopulateCountries()
        {
            DateTime updateDate = DateTime.UtcNow.AddYears(-10);
            lock (sqliteMgr.Conn)
            {
                // The Any check is needed because First throws on an empty table.
                if (sqliteMgr.Conn.Table<Country>().Any())
                {
                    // For example, if the newest stored country changed at 2 a.m. UTC, that
                    // timestamp becomes the date argument instead of the ten-year default.
                    updateDate = sqliteMgr.Conn.Table<Country>().OrderByDescending(u => u.last_modified).First().last_modified;
                }
                var rows = sqliteMgr.Conn.Table<Country>();

                // The cache lock is taken inside the connection lock, the same order
                // OnGetCountries uses.
                lock (DataCacheMgr.Countries)
                {
                    foreach (var row in rows)
                    {
                        // Deleted rows are skipped and Contains prevents duplicates, so calling
                        // this again does not add the same name twice.
                        if (!row.is_deleted && !DataCacheMgr.Countries.Contains(row.country))
                        {
                            DataCacheMgr.Countries.Add(row.country);
                        }
                    }
                }

            }
            // Utility.GetResult runs the service call and hands its result to OnGetCountries. The
            // service is passed along so the callback can read it back from AsyncState2.
            Utility.GetResult(() => service.GetCountries(accountMgr.User.usr_email,
                                                                  accountMgr.User.password,
                                                                  SqliteDatabaseMgr.Database,
                                                                  updateDate), OnGetCountries, service);
        }

        /// <summary>
        /// The callback reads the Country array from AsyncState. Each row is matched by country
        /// name rather than id.
        /// </summary>
        void OnGetCountries(IAsyncResult mar)
        {

            var mas = mar as MyAsyncResult;
            var service = (DorteTro.IZennoRioDataCloudService)mas.AsyncState2;
            try
            {
                Country[] countries = mas.AsyncState as Country[];
                foreach (Country country in countries)
                {
                    // The lock is taken once per row, so other database users can interleave
                    // between rows of one reply.
                    lock (sqliteMgr.Conn)
                    {
                        if (sqliteMgr.Conn.Table<Country>().Where(u => u.country == country.country).Any())
                        {
                            //item already exists, need to update in place.
                            sqliteMgr.Conn.Update(country);
                            // A row the server marks deleted stays in the table but leaves the
                            // cache.
                            if (country.is_deleted)
                            {
                                lock (DataCacheMgr.Countries)
                                {
                                    if (DataCacheMgr.Countries.Contains(country.country))
                                    {
                                        DataCacheMgr.Countries.Remove(country.country);
                                    }
                                }
                            }
                        }
                        else
                        {
                            //not in our table.
                            sqliteMgr.Conn.Insert(country);
                            // This if controls the whole lock block below it, so deleted rows are
                            // inserted into the table but never reach the cache.
                            if (!country.is_deleted)
                            lock (DataCacheMgr.Countries)
                            {
                                DataCacheMgr.Countries.Add(country.country);
                            }
                        }
                    }
                }

            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Follows the same pattern as PopulateCountries, applied to business categories and the
        /// BizCats cache.
        /// </summary>
        public void PopulateBusinessCategories()
        {
            DateTime updateDate = DateTime.UtcNow.AddYears(-10);
            lock (sqliteMgr.Conn)
            {
                if (sqliteMgr.Conn.Table<BusinessCatetory>().Any())
                {
                    // The Any check above guards First against an empty table; the newest
                    // last_modified becomes the date argument.
                    updateDate = sqliteMgr.Conn.Table<BusinessCatetory>().OrderByDescending(u => u.last_modified).First().last_modified;
                }

                var rows = sqliteMgr.Conn.Table<BusinessCatetory>();

                lock (DataCacheMgr.BizCats)
                {
                    foreach (var row in rows)
                    {
                        if (!row.is_deleted && !DataCacheMgr.BizCats.Contains(row.business_cat))
                        {
                            DataCacheMgr.BizCats.Add(row.business_cat);
                        }
                    }
                }
            }
            // OnGetBizCategories receives the result of this call.
            Utility.GetResult(() => service.GetBizCategories(accountMgr.User.usr_email,
                                                                      accountMgr.User.password,
                                                                      SqliteDatabaseMgr.Database,
                                                                      updateDate), OnGetBizCategories, service);
        }

        /// <summary>
        /// Merges the reply one row at a time, matching rows by business_cat name, with the
        /// connection lock taken before the cache lock.
        /// </summary>
        void OnGetBizCategories(IAsyncResult mar)
        {

            var mas = mar as MyAsyncResult;
            var service = (DorteTro.IZennoRioDataCloudService)mas.AsyncState2;
            try
            {
                DataModel.BusinessCatetory[] Categories = mas.AsyncState as DataModel.BusinessCatetory[];
                foreach (BusinessCatetory bizCat in Categories)
                {

                    lock (sqliteMgr.Conn)
                    {
                        // An existing name is updated in place. If the updated row is deleted, its
                        // name is removed from the cache.
                        if (sqliteMgr.Conn.Table<BusinessCatetory>().Where(u => u.business_cat == bizCat.business_cat).Any())
                        {
                            //item already exists, need to update in place.
                            sqliteMgr.Conn.Update(bizCat);
                            if (bizCat.is_deleted)
                            {
                                lock (DataCacheMgr.BizCats)
                                {
                                    if (DataCacheMgr.BizCats.Contains(bizCat.business_cat))
                                    {
                                        DataCacheMgr.BizCats.Remove(bizCat.business_cat);
                                    }
                                }
                            }
                        }
                        else
                        {
                            //not in our table.
                            sqliteMgr.Conn.Insert(bizCat);
                            // The if controls the lock block that follows, so names of deleted
                            // rows never enter the cache.
                            if (!bizCat.is_deleted)
                            lock (DataCacheMgr.BizCats)
                            {
                                DataCacheMgr.BizCats.Add(bizCat.business_cat);
                            }
                        }
                    }
                }

            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Follows the same pattern as the other Populate methods, but it sorts local rows by
        /// user_type first, so the cache is filled in that order.
        /// </summary>
        public void PopulateUserTypes()
        {
            DateTime updateDate = DateTime.UtcNow.AddYears(-10);
            lock (sqliteMgr.Conn)
            {
                if (sqliteMgr.Conn.Table<UserType>().Any())
                {
                    updateDate = sqliteMgr.Conn.Table<UserType>().OrderByDescending(u => u.last_modified).First().last_modified;
                }

                // Sorting here only affects the initial fill. Names added later by OnGetUserTypes
                // are appended to the end.
                var rows = sqliteMgr.Conn.Table<UserType>().OrderBy(u => u.user_type);
                lock (DataCacheMgr.UserTypes)
                {
                    foreach (var row in rows)
                    {
                        if (!row.is_deleted && !DataCacheMgr.UserTypes.Contains(row.user_type))
                        {
                            DataCacheMgr.UserTypes.Add(row.user_type);
                        }
                    }
                }
            }
            // OnGetUserTypes receives the service result.
            Utility.GetResult(() => service.GetUserTypes(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, updateDate), OnGetUserTypes, service);
        }

        void OnGetUserTypes(IAsyncResult mar)
        {
            // AsyncState holds the UserType array from the service, and AsyncState2 holds the
            // service instance that GetResult passed along.
            var mas = mar as MyAsyncResult;
            var service = (DorteTro.IZennoRioDataCloudService)mas.AsyncState2;
            try
            {
                DataModel.UserType[] userTypes = mas.AsyncState as DataModel.UserType[];
                foreach (UserType usrType in userTypes)
                {
                    lock (sqliteMgr.Conn)
                    {
                        // Rows are matched by user_type name. An existing row is updated and, when
                        // it is flagged deleted, dropped from the cache.
                        if (sqliteMgr.Conn.Table<UserType>().Where(u => u.user_type == usrType.user_type).Any())
                        {
                            //item already exists, need to update in place.
                            sqliteMgr.Conn.Update(usrType);
                            if (usrType.is_deleted)
                            {
                                lock (DataCacheMgr.UserTypes)
                                {
                                    if (DataCacheMgr.UserTypes.Contains(usrType.user_type))
                                    {
                                        DataCacheMgr.UserTypes.Remove(usrType.user_type);
                                    }
                                }
                            }
                        }
                        else
                        {
                            //not in our table.
                            sqliteMgr.Conn.Insert(usrType);
                            // This if controls the following lock block, so a deleted row is
                            // stored but never cached.
                            if (!usrType.is_deleted)
                            lock (DataCacheMgr.UserTypes)
                            {
                                DataCacheMgr.UserTypes.Add(usrType.user_type);
                            }
                        }
                    }
                }

            }
            catch (Exception)
            { }

        }

        #region Singlethread BackGround Thread and Threadmanagement

        /// <summary>
        /// ReInit runs before any thread starts. Each Start method checks whether its thread is
        /// still alive, so calling Start again does not create duplicate threads.
        /// </summary>
        public void Start()
        {
            //Call this if app has lost network for too long reset the app to start syncing again.
            ReInit();
            StartBackgroundMgr();
            StartBackGroundSync();
            StartJobBackGroundSyncing();
        }

        public bool StopThreads
        {
            get { return _stopThreads; }
            // Setting the flag to true clears _threadStopSignaled, so the manager loop will signal
            // ThreadsStopped again for this new stop request.
            set
            {
                lock (_stopThreadSync)
                {
                    if (value == true)
                        _threadStopSignaled = false;
                    _stopThreads = value;
                }
            }
        }

        ////
        // Without manmagement the SyncMgr the app will not accept any service calls. Commonly, call this method
        // before trying a major synchronization. Such as for scouting user. Or User login/logout.
        ////
        public void HaltManagedThreads()
        {
            // threadMgrSyncObj serialises this call with EnableManagedThreads, so a halt and an
            // enable cannot interleave.
            lock (threadMgrSyncObj)
            {
                StopThreads = true;
            }
        }
        ////
        // With manamgement of SyncMgr the app will accept service calls. Commonly, call this on user login,
        // or after a user logs out.
        ////
        public void EnableManagedThreads()
        {
            lock (threadMgrSyncObj)
            {
                // The StopThreads setter takes _stopThreadSync again. Monitor locks are reentrant,
                // so the same thread does not block on itself.
                lock (_stopThreadSync)
                {
                    StopThreads = false;
                    // Clearing autoKill and the signal flag restarts the stop bookkeeping.
                    // Resetting the event makes later waiters block until the next drain.
                    autoKill = null;
                    _threadStopSignaled = false;
                    Instance.ThreadsStopped.Reset();
                }
            }
        }
        public ManualResetEvent ThreadsStopped
        {
            get { return _threadsStopped; }
            set { _threadsStopped = value; }
        }

        public bool RunThreadMgr
        {
            get { return _runThreadMgr; }
            set { _runThreadMgr = value; }
        }

        public void StartBackgroundMgr()
        {
            // A new manager thread is created only when none exists or the old one has exited.
            if (BackGroundMgrThread == null || BackGroundMgrThread.IsAlive == false)
            {
                try
                {
                    RunThreadMgr = true;
                    BackGroundMgrThread = new Thread(BackGroundThreadManager);
                    // As a background thread, it does not keep the process alive on exit.
                    BackGroundMgrThread.IsBackground = true;
                    BackGroundMgrThread.Name = "ZennoRio_Background_Manager";
                    BackGroundMgrThread.Start();
                }
                catch (Exception ex)
                {
                    Utility.Log("Error in SyncMgr.StartBackgroundMgr. " + ex.Message);
                }

            }

        }
        /// <summary>
        /// Only clears the loop flag. The manager exits on its next check, after at most one 300 ms
        /// sleep.
        /// </summary>
        public void StopBackgroundMgr()
        {
            if (BackGroundMgrThread != null && BackGroundMgrThread.IsAlive == true)
            {
                RunThreadMgr = false;
            }

        }

        /// <summary>
        /// Every 300 ms while a stop is requested, the loop either signals ThreadsStopped once the
        /// running list is empty, or times how long the stop has been pending.
        /// </summary>
        private void BackGroundThreadManager()
        {
            while (RunThreadMgr)
            {
                lock (_stopThreadSync)
                {
                    if (StopThreads == true)
                    {
                        lock (runningThreadList)
                        {
                            // The event is set only once per stop request, because
                            // _threadStopSignaled blocks repeats until StopThreads is set to true
                            // again.
                            if (runningThreadList.Count == 0 && _threadStopSignaled == false)
                            {
                                Instance.ThreadsStopped.Set();
                                _threadStopSignaled = true;
                            }
                            else
                            {
                                // The else branch runs both when threads remain and when the event
                                // was already signaled. autoKill records when this waiting began.
                                if (autoKill == null)
                                {
                                    autoKill = DateTime.Now;
                                }
                                // For example, if autoKill was stamped at 12:00:00, the first pass
                                // after 12:00:10 calls KillThreads and clears the stamp, and the
                                // timer then starts over.
                                if ((DateTime.Now - (DateTime)autoKill).TotalSeconds > 10)
                                {

                                    KillThreads();
                                    autoKill = null;
                                }
                                lastTime = DateTime.Now;
                            }
                        }
                    }
                }
                System.Threading.Thread.Sleep(300);
            }
        }

        private void KillThreads()
        {
        }

        /// <summary>
        /// The thread is passed by ref so the caller's field receives the new Thread. Nothing
        /// starts while a stop is requested, and a live thread is left alone.
        /// </summary>
        private void StartManagedThread(ref Thread _thread, ThreadStart threadStart, string name)
        {
            lock (_stopThreadSync)
            {
                if (StopThreads == true)
                {
                    return;
                }
                if (_thread == null || _thread.IsAlive == false)
                {
                    lock (runningThreadList)
                    {
                        // These threads keep the default foreground setting, unlike the manager
                        // and sync threads.
                        _thread = new Thread(threadStart);
                        _thread.Name = name;
                        _thread.Start();
                        // The thread is registered by name so the manager loop can count it. The
                        // manager waits until this list is empty before signaling ThreadsStopped.
                        runningThreadList.Add(name, _thread);
                    }
                }
            }
        }

        #endregion

        #region First Time Sync
        public void StartFirstTimeInitialSync()
        {
            // Only one first-time sync runs at a time; a call while one is alive does nothing.
            if (_firstTimeSyncThread == null || _firstTimeSyncThread.IsAlive == false)
            {
                _firstTimeSyncThread = new Thread(FirstTimeInitialSync);
                _firstTimeSyncThread.IsBackground = true;
                _firstTimeSyncThread.Start();
            }

        }

        private void FirstTimeInitialSync()
        {
            LoginSyncStatus status = LoginSyncStatus.SUCCESS;
            // Progress moves in steps of 16, from 0 through 80, and then jumps to 100.
            SetProgress(0, "", enumProgressStages.Start);
            try
            {
                ReInit();
                // A failed step ends the sync with NETWORK_FAILURE or FAILURE, as a failed ReInit
                // does.
                try
                {
                    SetProgress(16, "Scouting", enumProgressStages.Busy);
                    StartScoutingSyncFromServer();
                    SetProgress(32, "Static Data", enumProgressStages.Busy);
                    StartStaticDataSync();
                    SetProgress(48, "User Data", enumProgressStages.Busy);
                    SyncUserDataFromServer(false, null);
                    SetProgress(64, "Jobs", enumProgressStages.Busy);
                    SyncJobsFromServer(false, true, null);
                    SetProgress(80, "Inbox", enumProgressStages.Busy);
                    SyncInboxFromServer(false, true, null);
                    // This step and the next one have no progress update of their own, so the bar
                    // stays at 80 until both finish.
                    SyncPartnerJobsFromServer(false, true, "CC5FB633-0994-425F-B73A-AF04D88C9593", null);
                    SyncPCTLayersFromServer(false, null);
                    SetProgress(100, "Sync Complete", enumProgressStages.Busy);
                }
                catch (NetworkUnavailableException)
                {
                   // NO LOG - its is possible for the netowrk to become unavailable during the long process.
                    status = LoginSyncStatus.NETWORK_FAILURE;
                }
                catch (Exception)
                {
                    status = LoginSyncStatus.FAILURE;
                }
            }
            catch (NetworkUnavailableException)
            {
                status = LoginSyncStatus.NETWORK_FAILURE;
            }
            catch (Exception)
            {
                status = LoginSyncStatus.FAILURE;
            }
            // The status is reported whether the sync succeeded or failed. Progress is then reset
            // to 0, marked either Complete or Failed.
            SendIntitialSyncFromServer(status);
            SetProgress(0, "", status == LoginSyncStatus.SUCCESS ? enumProgressStages.Complete : enumProgressStages.Failed);


        }

        #endregion

        #region Login Sync

        /// <summary>
        /// Runs LoginSync on a single background thread; a call while that thread is alive is
        /// ignored.
        /// </summary>
        public void StartLoginSync()
        {
            if (_logInSyncThread == null || _logInSyncThread.IsAlive == false)
            {
                _logInSyncThread = new Thread(LoginSync);
                _logInSyncThread.IsBackground = true;
                _logInSyncThread.Start();
            }
        }

        private void LoginSync()
        {
            LoginSyncStatus status = LoginSyncStatus.SUCCESS;
            try
            {
                // Flush and ReInit run before any server sync, so local state is prepared before
                // new data arrives.
                Flush(false);
                ReInit();
                StartScoutingSyncFromServer();
                StartStaticDataSync();
                // Local data loads after the scouting and static syncs are started, and before the
                // history and message syncs.
                LoadLocalData();
                StartJobHistorySync();
                StartMessageLoadingSync();
            }
            catch (NetworkUnavailableException)
            {
                status = LoginSyncStatus.NETWORK_FAILURE;
            }
            catch (Exception)
            {
                status = LoginSyncStatus.FAILURE;
            }
            // Sent in every case, with SUCCESS only when no step threw.
            SendLoginSync(status);
        }

        #endregion

        /// <summary>
        /// Job history loads first, then the inbox, then scouting.
        /// </summary>
        public void LoadLocalData()
        {
            LoadJobHistory();
            ReloadInbox();
            LoadScouting();
        }


        public void StartJobBackGroundSyncing()
        {
            // The running flag is set before the thread check. If the old thread is still alive,
            // the flag is set but no new thread starts.
            if (SyncJobInBackground == true && SyncJobBackGroundRunning == false)
            {
                SyncJobBackGroundRunning = true;
                if (_jobSyncThread == null || _jobSyncThread.IsAlive == false)
                {
                    _jobSyncThread = new Thread(JobBackGroundSync);
                    _jobSyncThread.IsBackground = true;
                    _jobSyncThread.Start();
                }
            }
        }

    }
}
