/*
 * Pulls scouting and grain-tracking records for the current account from the sync service into the
 * local SQLite store, runs the account-switch sequence, and pushes pending local data to the cloud
 * in a fixed order. Each pull runs on a background worker and is guarded by a locked "pulling"
 * flag that raises an event whenever it is set. It asks the service for one record newer than a
 * stored cursor, upserts that record, and moves the cursor both in the per-account DataSyncObj row
 * and in lastSyncTimeDict before asking again. A pull ends when the service returns null,
 * StopThreads is set, the host becomes unreachable or an exception escapes. Apart from the early
 * exit when a pull is already running, each end reloads local data, removes the worker's name from
 * runningThreadList and clears the flag; the completion event gets an empty array unless
 * StopThreads is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.ServiceModel;
using SQLite;
using DataModel;
using System.IO;
using DorteTro;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using ZennoRio.AccountManagement;

using File = System.IO.File;
using System.Net.NetworkInformation;

namespace ZennoRio
{
    public partial class SyncMgr
    {
        #region frame

        #region SwitchAccount
        /// <summary>
        /// Starts the account-switch sequence on a new background thread only when no earlier one
        /// exists or the earlier one has finished, so a second call during a switch does nothing.
        /// Being a background thread, it does not keep the process alive on exit.
        /// </summary>
        public void StartSwitchAccounts()
        {
            if (_switchAccountsSyncThread == null || !_switchAccountsSyncThread.IsAlive)
            {
                _switchAccountsSyncThread = new Thread(SwitchAccountsSync);
                _switchAccountsSyncThread.IsBackground = true;
                _switchAccountsSyncThread.Start();
            }
        }
        /// <summary>
        /// Flush(false) and ReInit() run outside the try, so an exception from them is not turned
        /// into a status and OnSwitchAccountsSync is not raised. Steps inside the try run in order,
        /// and the first failure skips the rest: a NetworkUnavailableException yields
        /// NETWORK_FAILURE, and any other exception yields FAILURE.
        /// </summary>
        private void SwitchAccountsSync()
        {
            var status = LoginSyncStatus.SUCCESS;
            Flush(false);
            ReInit();
            try
            {
                // The flag is cleared under inboxLockedSyncObj, the same object other code can
                // lock to read or write InboxLocked consistently.
                lock (inboxLockedSyncObj)
                {
                    InboxLocked = false;
                }
                StartScoutingSyncFromServer();
                LoadLocalData();
                StartJobHistorySync();
                // Purchased products are fetched only when the host is reachable; when it is not,
                // the status stays SUCCESS.
                if (Reachability.IsHostReachable())
                {
                    SyncPurchasedProductsFromServer(false);
                }
            }
            catch (NetworkUnavailableException)
            {
                status = LoginSyncStatus.NETWORK_FAILURE;
            }
            catch
            {
                status = LoginSyncStatus.FAILURE;
            }
            // Reached after either catch as well as after success, so listeners get exactly one
            // status for each switch that gets past ReInit.
            SendSwitchAccountsSync(status);
        }

        #endregion

        #region Scouting

        /// <summary>
        /// Hands the scouting pull to StartManagedThread, together with the thread field it stores
        /// into and the name that the pull later removes from runningThreadList.
        /// </summary>
        public void StartScoutingSyncFromServer()
        {
            StartManagedThread(ref _scoutingSyncThread, SyncScoutingFromServer, scoutThreadName);
        }
        #region LockData
        public delegate void SyncingScoutingStatus(bool status);
        public event SyncingScoutingStatus OnPullingScouting;
        /// <summary>
        /// Reads and writes go through syncScountObj. The setter raises OnPullingScouting while
        /// still holding that lock, and it does so on every assignment, even when the value does
        /// not change.
        /// </summary>
        public bool PullingScoutingData
        {
            get
            {
                lock (syncScountObj)
                {
                    return _pullingScoutingData;
                }
            }
            set
            {
                lock (syncScountObj)
                {
                    _pullingScoutingData = value;
                    if (OnPullingScouting != null)
                    {
                        OnPullingScouting(_pullingScoutingData);
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// The account id is captured once and used for the first query and for finding the
        /// DataSyncObj row. Later queries and any newly created DataSyncObj row read
        /// CurrentAccountId again.
        /// </summary>
        private void SyncScoutingFromServer()
        {
            var accountId = accountMgr.CurrentAccountId;
            // The cursor is read before the pulling check, so it comes from the cache or the table
            // even when the method returns straight away.
            var dtLastWorkDay = GetLastSyncTime("ScoutingInfo");
            // The check and the later assignment take the lock separately. This early return
            // leaves the flag, the event and runningThreadList untouched.
            if (PullingScoutingData)
            {
                return;
            }
            PullingScoutingData = true;
            // The service connection is created on first use and replaced whenever
            // ConnectionInBadState reports it unusable, so one pull can start with a fresh proxy.
            if (scoutingService == null)
            {
                scoutingService = SyncServiceConnectionFactory.GetConnection();
            }
            ScoutingInfoDet scout;
            try
            {
                if (SyncServiceConnectionFactory.ConnectionInBadState(scoutingService))
                {
                    scoutingService = SyncServiceConnectionFactory.GetConnection();
                }
                // Offline path: the completion event fires with an empty array even when
                // StopThreads is set, and the scouting view is rebuilt from local data only.
                if (!Reachability.IsHostReachable())
                {
                    if (OnScoutingSyncComplete != null)
                    {
                        OnScoutingSyncComplete(new ScoutingInfo[] { });
                    }
                    lock (runningThreadList)
                    {
                        if (runningThreadList.ContainsKey(scoutThreadName))
                        {
                            runningThreadList.Remove(scoutThreadName);
                        }
                    }
                    LoadScouting();
                    PullingScoutingData = false;
                    return;
                }
                // The host was reachable a moment earlier, so this branch is taken when
                // StopThreads is set or the connection drops between the two checks. While
                // stopping, the completion event is suppressed.
                if (StopThreads || !Reachability.IsHostReachable())
                {
                    if ((!StopThreads) && OnScoutingSyncComplete != null)
                    {
                        OnScoutingSyncComplete(new ScoutingInfo[] { });
                    }
                    lock (runningThreadList)
                    {
                        if (runningThreadList.ContainsKey(scoutThreadName))
                        {
                            runningThreadList.Remove(scoutThreadName);
                        }
                    }
                    LoadScouting();
                    PullingScoutingData = false;
                    return;
                }
                // Requests the single next record after dtLastWorkDay, sending the user's email
                // and password, the database name and the account id.
                scout = scoutingService.GetSingleScoutingInfo(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, dtLastWorkDay, accountId);
                // One record per round trip. Each record is saved and the cursor moved before the
                // next request, so an interrupted pull keeps every record it has stored.
                while (scout != null)
                {
                    // The service object is converted to the DataModel row type and marked as
                    // synced with the server rather than left in a pending state.
                    var scoutInfo = new DataModel.ScoutingInfo(scout);
                    scoutInfo.sync_status = (int)SyncStatus.SYNCED_WITH_SERVER;
                    // The upsert and the cursor update share one lock on the connection, so other
                    // code locking the same connection cannot run between them.
                    lock (sqliteMgr.Conn)
                    {
                        // This is an upsert keyed on id: an existing row is overwritten with the
                        // server copy, and a new id is inserted.
                        if (sqliteMgr.Conn.Table<DataModel.ScoutingInfo>().Where(u => u.id == scoutInfo.id).Any())
                        {
                            sqliteMgr.Conn.Update(scoutInfo);
                        }
                        else
                        {
                            sqliteMgr.Conn.Insert(scoutInfo);
                        }
                        // The cursor becomes the record's last_modified plus one second. For
                        // example, a record modified at 10:15:30 sets sync_time and the cached
                        // value to 10:15:31, and the next request uses that time.
                        if (sqliteMgr.Conn.Table<DataSyncObj>().Where(u => (u.account_id == accountId) && (u.obj_name == "ScoutingInfo")).Any())
                        {
                            DataSyncObj syncw = sqliteMgr.Conn.Table<DataSyncObj>().Where(u => (u.account_id == accountId) && (u.obj_name == "ScoutingInfo")).First();
                            syncw.sync_time = scoutInfo.last_modified.AddSeconds(1);
                            lock (lastSyncTimeDict)
                            {
                                lastSyncTimeDict["ScoutingInfo"] = syncw.sync_time;
                            }
                            sqliteMgr.Conn.Update(syncw);
                        }
                        else
                        {
                            // The first record pulled for this account creates the cursor row with
                            // a fresh GUID id and the object name "ScoutingInfo".
                            DataSyncObj syncw = new DataSyncObj();
                            syncw.id = System.Guid.NewGuid().ToString();
                            syncw.account_id = accountMgr.CurrentAccountId;
                            syncw.sync_time = scoutInfo.last_modified.AddSeconds(1);
                            lock (lastSyncTimeDict)
                            {
                                lastSyncTimeDict["ScoutingInfo"] = syncw.sync_time;
                            }
                            syncw.obj_name = "ScoutingInfo";
                            sqliteMgr.Conn.Insert(syncw);
                        }
                    }
                    // Transaction totals are updated once per pulled record, outside the
                    // connection lock.
                    subMgr.UpdateTotalTransactions(accountMgr.CurrentAccountId);
                    // The image file is written only when the record carries non-empty image data;
                    // a record without data leaves any existing file at that path alone.
                    var path = Utility.GetImagePath(scout.id);
                    if ((scout.imageData != null) && scout.imageData.Length > 0)
                    {
                        Utility.WriteImageFile(scout.imageData, path);
                    }
                    // The value read back here is the one the block above just stored, so the next
                    // request starts one second past this record.
                    lock (lastSyncTimeDict)
                    {
                        dtLastWorkDay = lastSyncTimeDict["ScoutingInfo"];
                    }
                    // Checked between records, so a stop or a lost connection ends the pull after
                    // the current record is saved.
                    if (StopThreads || !Reachability.IsHostReachable())
                    {
                        if ((!StopThreads) && OnScoutingSyncComplete != null)
                        {
                            OnScoutingSyncComplete(new ScoutingInfo[] { });
                        }
                        lock (runningThreadList)
                        {
                            if (runningThreadList.ContainsKey(scoutThreadName))
                            {
                                runningThreadList.Remove(scoutThreadName);
                            }
                        }
                        LoadScouting();
                        PullingScoutingData = false;
                        return;
                    }
                    scout = scoutingService.GetSingleScoutingInfo(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, dtLastWorkDay, accountMgr.CurrentAccountId);
                }
                // The loop only exits when scout is null, so this block always runs on normal
                // completion. It stamps ScoutingUpdateTime with the current UTC time under its
                // lock and then saves the settings row.
                if (scout == null)
                {
                    if (accountMgr.CurrentAccountSettings != null)
                    {
                        lock (AccountSettings.ScoutingUpdateTimeObj)
                        {
                            accountMgr.CurrentAccountSettings.ScoutingUpdateTime = DateTime.UtcNow;
                        }
                        lock (sqliteMgr.Conn)
                        {
                            sqliteMgr.Conn.Update(accountMgr.CurrentAccountSettings);
                        }
                    }
                    if ((!StopThreads) && OnScoutingSyncComplete != null)
                    {
                        OnScoutingSyncComplete(new ScoutingInfo[] { });
                    }
                    lock (runningThreadList)
                    {
                        if (runningThreadList.ContainsKey(scoutThreadName))
                        {
                            runningThreadList.Remove(scoutThreadName);
                        }
                    }
                    LoadScouting();
                    PullingScoutingData = false;
                    return;
                }
            }
            catch (System.Exception)
            {
                if ((!StopThreads) && OnScoutingSyncComplete != null)
                {
                    OnScoutingSyncComplete(new ScoutingInfo[] { });
                }
                LoadScouting();
            }
            // Only the catch path reaches this cleanup, because every branch in the try returns
            // after doing the same work itself.
            lock (runningThreadList)
            {
                if (runningThreadList.ContainsKey(scoutThreadName))
                {
                    runningThreadList.Remove(scoutThreadName);
                }
            }
            PullingScoutingData = false;
        }
        #endregion

        #region GrainTracking
        /// <summary>
        /// Hands the grain-tracking pull to StartManagedThread, together with its own thread field
        /// and grainTrackingThreadName.
        /// </summary>
        public void StartGrainTrackingSyncFromServer()
        {
            StartManagedThread(ref _grainTrackingSyncThread, SyncGrainTrackingFromServer, grainTrackingThreadName);
        }
        #region LockData
        /// <summary>
        /// Subscribers to this event get an empty array at every exit in the pull below.
        /// </summary>
        public delegate void GrainTrackingSyncComplete(GrainTracking[] grainTracking);
        public event GrainTrackingSyncComplete OnGrainTrackingSyncComplete;
        public delegate void SyncingGrainTrackingStatus(bool status);
        public event SyncingGrainTrackingStatus OnPullingGrainTracking;
        /// <summary>
        /// Same pattern as PullingScoutingData, but it uses its own lock, syncGrainTrackingObj, so
        /// the two pulls never wait on each other's flag.
        /// </summary>
        public bool PullingGrainTrackingData
        {
            get
            {
                lock (syncGrainTrackingObj)
                {
                    return _pullingGrainTrackingData;
                }
            }
            set
            {
                lock (syncGrainTrackingObj)
                {
                    _pullingGrainTrackingData = value;
                    if (OnPullingGrainTracking != null)
                    {
                        OnPullingGrainTracking(_pullingGrainTrackingData);
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// This mirrors the scouting pull with a separate service field, cursor key
        /// "GrainTracking", its own thread name and its own settings timestamp. Its shown code
        /// diverges only in the query arguments, the image path and the absence of a type
        /// conversion.
        /// </summary>
        private void SyncGrainTrackingFromServer()
        {
            var accountId = accountMgr.CurrentAccountId;
            var dtLastWorkDay = GetLastSyncTime("GrainTracking");
            if (PullingGrainTrackingData)
            {
                return;
            }
            PullingGrainTrackingData = true;
            if (grainTrackingService == null)
            {
                grainTrackingService = SyncServiceConnectionFactory.GetConnection();
            }
            try
            {
                DataModel.GrainTracking grainTrackingItem;
                if (SyncServiceConnectionFactory.ConnectionInBadState(grainTrackingService))
                {
                    grainTrackingService = SyncServiceConnectionFactory.GetConnection();
                }
                // Offline path: like the scouting pull, it fires the completion event with an
                // empty array even when StopThreads is set.
                if (!Reachability.IsHostReachable())
                {
                    if (OnGrainTrackingSyncComplete != null)
                    {
                        OnGrainTrackingSyncComplete(new GrainTracking[] { });
                    }
                    lock (runningThreadList)
                    {
                        if (runningThreadList.ContainsKey(grainTrackingThreadName))
                        {
                            runningThreadList.Remove(grainTrackingThreadName);
                        }
                    }
                    LoadGrainTracking();
                    PullingGrainTrackingData = false;
                    return;
                }
                if (StopThreads || !Reachability.IsHostReachable())
                {
                    if ((!StopThreads) && OnGrainTrackingSyncComplete != null)
                    {
                        OnGrainTrackingSyncComplete(new GrainTracking[] { });
                    }
                    lock (runningThreadList)
                    {
                        if (runningThreadList.ContainsKey(grainTrackingThreadName))
                        {
                            runningThreadList.Remove(grainTrackingThreadName);
                        }
                    }
                    LoadGrainTracking();
                    PullingGrainTrackingData = false;
                    return;
                }
                // The query also passes Site.ZennoRio and a null argument. The first request uses
                // the captured account id and later ones use CurrentAccountId.
                grainTrackingItem = grainTrackingService.GetGrainTrackingSingle(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, Site.ZennoRio, dtLastWorkDay, null, accountId);
                while (grainTrackingItem != null)
                {
                    // The object returned by the service is stored as is, with no conversion,
                    // after being marked as synced with the server.
                    grainTrackingItem.sync_status = (int)SyncStatus.SYNCED_WITH_SERVER;
                    lock (sqliteMgr.Conn)
                    {
                        if (sqliteMgr.Conn.Table<DataModel.GrainTracking>().Where(u => u.id == grainTrackingItem.id).Any())
                        {
                            sqliteMgr.Conn.Update(grainTrackingItem);
                        }
                        else
                        {
                            sqliteMgr.Conn.Insert(grainTrackingItem);
                        }
                        if (sqliteMgr.Conn.Table<DataSyncObj>().Where(u => (u.account_id == accountId) && (u.obj_name == "GrainTracking")).Any())
                        {
                            var sync = sqliteMgr.Conn.Table<DataSyncObj>().Where(u => (u.account_id == accountId) && (u.obj_name == "GrainTracking")).First();
                            // The cursor moves one second past the item's last_modified, just as
                            // for scouting: 08:00:00 becomes 08:00:01.
                            sync.sync_time = grainTrackingItem.last_modified.AddSeconds(1);
                            lock (lastSyncTimeDict)
                            {
                                lastSyncTimeDict["GrainTracking"] = sync.sync_time;
                            }
                            sqliteMgr.Conn.Update(sync);
                        }
                        else
                        {
                            var sync = new DataSyncObj();
                            sync.id = System.Guid.NewGuid().ToString();
                            sync.account_id = accountMgr.CurrentAccountId;
                            sync.sync_time = grainTrackingItem.last_modified.AddSeconds(1);
                            lock (lastSyncTimeDict)
                            {
                                lastSyncTimeDict["GrainTracking"] = sync.sync_time;
                            }
                            sync.obj_name = "GrainTracking";
                            sqliteMgr.Conn.Insert(sync);
                        }
                    }
                    subMgr.UpdateTotalTransactions(accountMgr.CurrentAccountId);
                    // The image path comes from GetAppliedImagePath rather than the scouting image
                    // path, so the two kinds of image are kept apart.
                    var path = Utility.GetAppliedImagePath(grainTrackingItem.id);
                    if ((grainTrackingItem.imageData != null) && grainTrackingItem.imageData.Length > 0)
                    {
                        Utility.WriteImageFile(grainTrackingItem.imageData, path);
                    }
                    lock (lastSyncTimeDict)
                    {
                        dtLastWorkDay = lastSyncTimeDict["GrainTracking"];
                    }
                    // Checked after each saved item, so stopping keeps everything pulled so far
                    // and the next pull resumes from the stored cursor.
                    if (StopThreads || !Reachability.IsHostReachable())
                    {
                        if ((!StopThreads) && OnGrainTrackingSyncComplete != null)
                        {
                            OnGrainTrackingSyncComplete(new GrainTracking[] { });
                        }
                        lock (runningThreadList)
                        {
                            if (runningThreadList.ContainsKey(grainTrackingThreadName))
                            {
                                runningThreadList.Remove(grainTrackingThreadName);
                            }
                        }
                        LoadGrainTracking();
                        PullingGrainTrackingData = false;
                        return;
                    }
                    grainTrackingItem = grainTrackingService.GetGrainTrackingSingle(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, Site.ZennoRio, dtLastWorkDay, null, accountMgr.CurrentAccountId);
                }
                // Normal completion stamps GrainTrackingUpdateTime under its own lock object and
                // saves the settings row under the connection lock.
                if (grainTrackingItem == null)
                {
                    if (accountMgr.CurrentAccountSettings != null)
                    {
                        lock (AccountSettings.GrainTrackingUpdateTimeObj)
                        {
                            accountMgr.CurrentAccountSettings.GrainTrackingUpdateTime = DateTime.UtcNow;
                        }
                        lock (sqliteMgr.Conn)
                        {
                            sqliteMgr.Conn.Update(accountMgr.CurrentAccountSettings);
                        }
                    }
                    if ((!StopThreads) && OnGrainTrackingSyncComplete != null)
                    {
                        OnGrainTrackingSyncComplete(new GrainTracking[] { });
                    }
                    lock (runningThreadList)
                    {
                        if (runningThreadList.ContainsKey(grainTrackingThreadName))
                        {
                            runningThreadList.Remove(grainTrackingThreadName);
                        }
                    }
                    LoadGrainTracking();
                    PullingGrainTrackingData = false;
                    return;
                }
            }
            catch (System.Exception)
            {
                if ((!StopThreads) && OnGrainTrackingSyncComplete != null)
                {
                    OnGrainTrackingSyncComplete(new GrainTracking[] { });
                }
                LoadGrainTracking();
            }
            lock (runningThreadList)
            {
                if (runningThreadList.ContainsKey(grainTrackingThreadName))
                {
                    runningThreadList.Remove(grainTrackingThreadName);
                }
            }
            PullingGrainTrackingData = false;
        }
        public void LoadGrainTracking()
        {
            var accId = accountMgr.CurrentAccountId;
            var grains = new List<GrainTracking>(); 
        }
        #endregion

        #region RegularSyncing
        /// <summary>
        /// Each Send helper raises its event only when it has at least one subscriber, so raising
        /// with no listeners does nothing.
        /// </summary>
        public delegate void ObjectSyncDelegate(object obj);
        public event ObjectSyncDelegate OnObjectSyncedToServer;
        private void SendObjectSyncedToServer(object obj)
        {
            if (OnObjectSyncedToServer != null)
            {
                OnObjectSyncedToServer(obj);
            }
        }

        public delegate void ObjectsSyncFromDelegate(object[] objs);
        public event ObjectsSyncFromDelegate OnObjectsSyncedFromServer;
        private void SendObjectSyncedFromServer(object[] obj)
        {
            if (OnObjectsSyncedFromServer != null)
            {
                OnObjectsSyncedFromServer(obj);
            }
        }
        #region Regular Login
        /// <summary>
        /// The initial-sync and static-sync events have separate delegate types with the same
        /// LoginSyncStatus signature, so handlers for one cannot be attached to the other.
        /// </summary>
        public delegate void InitialSyncFromServDelegate(LoginSyncStatus status);
        public event InitialSyncFromServDelegate OnInitialSyncFromServ;

        public delegate void StaticSyncFromServDelegate(LoginSyncStatus status);
        public event StaticSyncFromServDelegate OnStaticSyncFromServ;
        private void SendStaticSyncFromServer(LoginSyncStatus status)
        {
            if (OnStaticSyncFromServ != null)
            {
                OnStaticSyncFromServ(status);
            }
        }

        private void SendIntitialSyncFromServer(LoginSyncStatus status)
        {
            if (OnInitialSyncFromServ != null)
            {
                OnInitialSyncFromServ(status);
            }
        }

        public delegate void LoginSyncDelegate(LoginSyncStatus status);
        public event LoginSyncDelegate OnLoginSync;
        private void SendLoginSync(LoginSyncStatus status)
        {
            if (OnLoginSync != null)
            {
                OnLoginSync(status);
            }
        }

        public delegate void SwitchAccountsSyncDelegate(LoginSyncStatus status);
        public event SwitchAccountsSyncDelegate OnSwitchAccountsSync;
        /// <summary>
        /// This is the last step of SwitchAccountsSync and passes on the status it worked out.
        /// </summary>
        private void SendSwitchAccountsSync(LoginSyncStatus status)
        {
            if (OnSwitchAccountsSync != null)
            {
                OnSwitchAccountsSync(status);
            }
        }
        #endregion
        /// <summary>
        /// Pushes pending data in a fixed order: vehicles, farms, clients, implements, crop inputs,
        /// boundaries, messages, scouting, grain tracking, purchased products, then deleted jobs.
        /// Each step has its own try, so one failure sets the result to false without skipping
        /// later steps. The asynchronous flag is passed to every step.
        /// </summary>
        public bool SyncAllToServer(bool asynchronous, DorteTro.IZennoRioDataCloudService serv = null)
        {
            var success = true;
            try
            {
                // Reachability is checked again before each step, so a step skipped while offline
                // does not count as a failure. If the connection drops after farms, the remaining
                // steps are skipped and the result stays true unless an earlier step threw.
                if (Reachability.IsHostReachable())
                {
                    SyncAllPendingVehiclesToCloud(asynchronous);
                }
            }
            catch (System.Exception exc)
            {
                success = false;
            }
            try
            {
                if (Reachability.IsHostReachable())
                {
                    SyncAllPendingFarmsToCloud(asynchronous);
                }
            }
            catch (System.Exception exc)
            {
                success = false;
            }
            try
            {
                if (Reachability.IsHostReachable())
                {
                    SyncAllPendingClientsToCloud(asynchronous);
                }
            }
            catch (System.Exception exc)
            {
                success = false;
            }
            // StopThreads is first checked only after the first three steps, then after each later
            // step except the last. Stopping returns false at once, even if every step so far
            // succeeded.
            if (StopThreads)
            {
                return false;
            }
            try
            {
                if (Reachability.IsHostReachable())
                {
                    SyncAllPendingImplementsToCloud(asynchronous);
                }
            }
            catch (System.Exception exc)
            {
                success = false;
            }
            if (StopThreads)
            {
                return false;
            }
            try
            {
                if (Reachability.IsHostReachable())
                {
                    SyncAllPendingCropInputsToCloud(asynchronous);
                }
            }
            catch (System.Exception exc)
            {
                success = false;
            }
            if (StopThreads)
            {
                return false;
            }
            try
            {
                if (Reachability.IsHostReachable())
                {
                    SyncAllPendingBoundariesToCloud(asynchronous);
                }
            }
            catch (System.Exception exc)
            {
                success = false;
            }
            if (StopThreads)
            {
                return false;
            }
            try
            {
                if (Reachability.IsHostReachable())
                {
                    SyncAllPendingMessagesToCloud(asynchronous);
                }
            }
            catch (System.Exception exc)
            {
                success = false;
            }
            if (StopThreads)
            {
                return false;
            }
            try
            {
                if (Reachability.IsHostReachable())
                {
                    SyncAllPendingScoutingToCloud(asynchronous);
                }
            }
            catch (System.Exception exc)
            {
                success = false;
            }
            if (StopThreads)
            {
                return false;
            }
            try
            {
                if (Reachability.IsHostReachable())
                {
                    SyncAllPendingGrainTrackingToCloud(asynchronous);
                }
            }
            catch (System.Exception exc)
            {
                success = false;
            }
            if (StopThreads)
            {
                return false;
            }
            try
            {
                if (Reachability.IsHostReachable())
                {
                    SyncAllPurchProdsToCloud(asynchronous);
                }
            }
            catch (System.Exception exc)
            {
                success = false;
            }
            if (StopThreads)
            {
                return false;
            }
            try
            {
                if (Reachability.IsHostReachable())
                {
                    // Deleted jobs go last, and no StopThreads check follows, so once this step
                    // starts the result depends only on exceptions.
                    SyncAllDeletedJobs(asynchronous);
                }
            }
            catch (System.Exception exc)
            {
                success = false;
            }
            return success;
        }
        #endregion

        #endregion
    }
}
