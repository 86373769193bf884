/*
 * Pushes the lookup records that a job or job session points at up to the cloud sync service. It
 * also runs the periodic background sync loop, plus one-off threads for job history, inbox
 * messages and static data. The two push methods lock the shared SQLite connection and upload each
 * referenced row that still has sync_status 0, then mark it 1 on success. They stop with false at
 * the first rejected upload or exception. BackGroundSync repeats until StopThreads is set, running
 * each kind of sync only when its own interval has passed since its last timestamp. Each managed
 * thread removes its own name from runningThreadList when it ends.
 */
using Android.App;
using Android.Util;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Timers;
using SQLite;
using DorteTro;
using System.ServiceModel;
using DataModel;

namespace ZennoRio
{
    public partial class SyncMgr
    {
        #region Public methods
        /// <summary>
        /// Uploads the crop, activity, implement and field referenced by the job, in that order,
        /// each only while its local row is still pending (sync_status 0). Holding the connection
        /// lock keeps other threads from changing these rows between the count, the read and the
        /// update. Returns true when every pending row was accepted or nothing was pending. A
        /// rejection returns false at once, so earlier records stay marked 1 and later ones are not
        /// sent.
        /// </summary>
        public bool SyncJobDetailsToCloud(Job job)
        {
            try
            {
                lock (sqliteMgr.Conn)
                {
                    string cropID = job.crop_id;
                    string activityID = job.activity_id;
                    string fieldID = job.field_id;
                    string implementID = job.implement_id;

                    IZennoRioDataCloudService client = SyncServiceConnectionFactory.GetConnection();

                    // Counting first means a null or unknown id simply skips this step instead of
                    // making First throw on an empty result.
                    if (sqliteMgr.Conn.Table<Crop>().Count(u => u.id == cropID && u.sync_status == 0) > 0)
                    {
                        Crop cropToCloud = sqliteMgr.Conn.Table<Crop>().Where(u => u.id == cropID && u.sync_status == 0).First();

                        // Every call carries the signed-in user's email and password. The status
                        // becomes 1 only on a Success response, so a refused row stays 0 and is
                        // offered again on the next call.
                        if (client.AddCrop(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, cropToCloud).Success)
                        {
                            cropToCloud.sync_status = 1;
                            sqliteMgr.Conn.Update(cropToCloud);
                        }
                        else
                        {
                            // Returning from inside the lock releases it; the activity, implement
                            // and field are not attempted.
                            return false;
                        }
                    }

                    if (sqliteMgr.Conn.Table<DataModel.Activity>().Count(u => u.id == activityID && u.sync_status == 0) > 0)
                    {
                        DataModel.Activity activityToCloud = sqliteMgr.Conn.Table<DataModel.Activity>().Where(u => u.id == activityID && u.sync_status == 0).First();

                        if (client.AddActivity(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database,
                            activityToCloud).Success)
                        {
                            activityToCloud.sync_status = 1;
                            sqliteMgr.Conn.Update(activityToCloud);
                        }
                        else
                        {
                            return false;
                        }
                    }

                    if (sqliteMgr.Conn.Table<Implement>().Count(u => u.id == implementID && u.sync_status == 0) > 0)
                    {
                        Implement implementToCloud = sqliteMgr.Conn.Table<Implement>().Where(u => u.id == implementID && u.sync_status == 0).First();

                        if (client.AddImplement(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database,
                             implementToCloud).Success)
                        {
                            implementToCloud.sync_status = 1;
                            sqliteMgr.Conn.Update(implementToCloud);
                        }
                        else
                        {
                            return false;
                        }
                    }

                    if (sqliteMgr.Conn.Table<Field>().Count(u => u.id == fieldID && u.sync_status == 0) > 0)
                    {
                        Field fieldToCloud = sqliteMgr.Conn.Table<Field>().Where(u => u.id == fieldID && u.sync_status == 0).First();
                        // A field is sent as a Boundary that bundles the field row with all of its
                        // FieldPosition rows, ordered by series_id so the points arrive in
                        // sequence. The positions are read whatever their own state, and only the
                        // field row is marked synced afterwards.
                        Boundary newBoundary = new Boundary();
                        newBoundary.field = fieldToCloud;
                        newBoundary.fieldPositions = sqliteMgr.Conn.Table<FieldPosition>().Where(u => u.field_id == fieldToCloud.id).OrderBy(pos => pos.series_id).ToArray();
                        if (client.AddBoundary(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, newBoundary).Success)
                        {
                            fieldToCloud.sync_status = 1;
                            sqliteMgr.Conn.Update(fieldToCloud);
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, from the service call or the database, becomes false. Rows
                // already marked 1 before the failure keep that status.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same pattern for a job session: the vehicle is pushed first, then the operator, each
        /// only while pending. The method returns false on the first refusal or exception.
        /// </summary>
        public bool SyncJobSessionDetailsToCloud(JobSession jobSession)
        {
            try
            {
                lock (sqliteMgr.Conn)
                {
                    string opID = jobSession.operator_id;
                    string vehicleID = jobSession.vehicle_id;
                    IZennoRioDataCloudService client = SyncServiceConnectionFactory.GetConnection();

                    if (sqliteMgr.Conn.Table<Vehicle>().Count(u => u.id == vehicleID && u.sync_status == 0) > 0)
                    {
                        // This read filters by id alone; the count just above has already shown
                        // that a pending row with this id exists.
                        Vehicle vehicle = sqliteMgr.Conn.Table<Vehicle>().Where(u => u.id == vehicleID).First();
                        if (client.AddVehicle(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, vehicle).Success)
                        {
                            vehicle.sync_status = 1;
                            sqliteMgr.Conn.Update(vehicle);
                        }
                        else
                        {
                            return false;
                        }
                    }

                    if (sqliteMgr.Conn.Table<Operator>().Count(u => u.id == opID && u.sync_status == 0) > 0)
                    {
                        Operator _operator = sqliteMgr.Conn.Table<Operator>().Where(u => u.id == opID && u.sync_status == 0).First();
                        if (client.AddOperator(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, _operator).Success)
                        {
                            _operator.sync_status = 1;
                            sqliteMgr.Conn.Update(_operator);
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return false;
            }
            return true;
        }
        #endregion

        #region Background worker
        /// <summary>
        /// Runs BackGroundSync on a thread tracked through _backgroundSyncThread under the name
        /// backgroundSyncName.
        /// </summary>
        public void StartBackGroundSync()
        {
            StartManagedThread(ref _backgroundSyncThread, BackGroundSync, backgroundSyncName);
        }

        /// <summary>
        /// True when there has been no run yet (null) or when strictly more than secondInterval
        /// seconds have passed, measured in local time. Example: with the last run at 10:00:00 and
        /// an interval of 60, 10:01:00 gives exactly 60 seconds and returns false, while 10:01:01
        /// returns true.
        /// </summary>
        private bool TimeToSync(DateTime? lastSync, int secondInterval)
        {
            if (!lastSync.HasValue)
            {
                return true;
            }
            else if ((DateTime.Now - lastSync.Value).TotalSeconds > secondInterval)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each pass tries five kinds of sync in a fixed order: user data pull, push of all local
        /// data, static data, inbox, then jobs. StopThreads is checked between them so a stop
        /// request ends the loop before the next network call. Each kind keeps its own timestamp,
        /// so a pass usually runs only the kinds whose interval has elapsed.
        /// </summary>
        private void BackGroundSync()
        {
            while (!StopThreads)
            {
                // The service connection is created lazily and shared by the pull, push, inbox and
                // job steps. Each of those steps swaps in a new one when ConnectionInBadState
                // reports the current one as unusable.
                if (backgrounServ == null)
                {
                    backgrounServ = SyncServiceConnectionFactory.GetConnection();
                }
                if (TimeToSync(lastSyncFROMServer, secondsToSyncFromServer))
                {
                    try
                    {
                        if (SyncServiceConnectionFactory.ConnectionInBadState(backgrounServ))
                        {
                            backgrounServ = SyncServiceConnectionFactory.GetConnection();
                        }
                        if (Reachability.IsHostReachable())
                        {
                            SyncUserDataFromServer(false, backgrounServ);
                        }
                    }
                    catch (NetworkUnavailableException ex)
                    {
                        //Network in unavailable, don't sync until next cycle
                    }
                    catch (Exception ex)
                    {
                    }
                    finally
                    {
                        // Set in finally, so the user data pull waits a full interval even after
                        // an exception or an unreachable host.
                        lastSyncFROMServer = DateTime.Now;
                    }
                }
                if (StopThreads)
                {
                    break;
                }
                if (TimeToSync(lastSyncTOServer, secondsToSyncToServer))
                {
                    try
                    {
                        if (SyncServiceConnectionFactory.ConnectionInBadState(backgrounServ))
                        {
                            backgrounServ = SyncServiceConnectionFactory.GetConnection();
                        }
                        if (Reachability.IsHostReachable())
                        {
                            SyncAllToServer(false, backgrounServ);
                            // Stamped only after SyncAllToServer returns, so a failed or skipped
                            // push is tried again on the very next pass.
                            lastSyncTOServer = DateTime.Now;
                        }
                    }
                    catch (NetworkUnavailableException ex)
                    {
                    }
                    catch (Exception ex)
                    {
                    }
                }
                if (StopThreads)
                {
                    break;
                }
                if (TimeToSync(lastStaticSyncFROMServer, secondsToStaticSyncFROMServer))
                {
                    try
                    {
                        // Static data does not use the shared connection. StartStaticDataSync only
                        // launches a thread, so this timestamp records when that thread started,
                        // not when it finished.
                        if (Reachability.IsHostReachable())
                        {
                            StartStaticDataSync();
                            lastStaticSyncFROMServer = DateTime.Now;
                        }
                    }
                    catch (NetworkUnavailableException ex)
                    {
                    }
                    catch (Exception ex)
                    {
                    }
                }
                if (StopThreads)
                {
                    break;
                }
                if (TimeToSync(lastInboxSyncFromServer, secondsToSyncInboxFromServer))
                {
                    try
                    {
                        if (SyncServiceConnectionFactory.ConnectionInBadState(backgrounServ))
                        {
                            backgrounServ = SyncServiceConnectionFactory.GetConnection();
                        }
                        if (Reachability.IsHostReachable())
                        {
                            SyncInboxFromServer(false, false, backgrounServ);
                        }
                        // Stamped even when the host was unreachable, but not when the sync threw;
                        // after an exception the inbox is retried on the next pass.
                        lastInboxSyncFromServer = DateTime.Now;
                    }
                    catch (NetworkUnavailableException ex)
                    {
                    }
                    catch (Exception ex)
                    {
                    }
                }
                if (StopThreads)
                {
                    break;
                }
                if (TimeToSync(lastJobSyncFromServer, secondsToSyncJobFromServer))
                {
                    try
                    {
                        if (SyncServiceConnectionFactory.ConnectionInBadState(backgrounServ))
                        {
                            backgrounServ = SyncServiceConnectionFactory.GetConnection();
                        }
                        if (Reachability.IsHostReachable())
                        {
                            SyncJobsFromServer(false, false, backgrounServ);
                            // Own jobs, partner jobs for the fixed identifier and PCT layers run
                            // in sequence. An exception in any of them skips the rest and the
                            // timestamp, so the whole group is retried on the next pass.
                            SyncPartnerJobsFromServer(false, true, "CC5FB633-0994-425F-B73A-AF04D88C9593", backgrounServ);
                            SyncPCTLayersFromServer(false, backgrounServ);
                            lastJobSyncFromServer = DateTime.Now;
                        }
                    }
                    catch (NetworkUnavailableException ex)
                    {
                    }
                    catch (Exception ex)
                    {
                    }
                }
                if (StopThreads)
                {
                    break;
                }
                // Each pass waits at least 500 ms, then keeps polling every 500 ms while the host
                // is unreachable, so the loop never spins. A stop request ends the wait.
                do {
                    Thread.Sleep(500);
                }while(!StopThreads && !Reachability.IsHostReachable());
            }
            // Runs only after the loop exits. The name is removed under the list's lock because
            // the other sync threads also change runningThreadList.
            lock (runningThreadList)
            {
                if (runningThreadList.ContainsKey(backgroundSyncName))
                {
                    runningThreadList.Remove(backgroundSyncName);
                }
            }
        }

        public void StartJobHistorySync()
        {
            StartManagedThread(ref _jobHistoryLoadThread, JobHistorySync, jobHistoryLoad);
        }

        /// <summary>
        /// If SyncingHistory is already set, the thread only removes its name and returns.
        /// Otherwise it pulls own jobs, partner jobs and PCT layers, passing null instead of the
        /// shared background connection. Every exception is absorbed, so the name is always removed
        /// at the end.
        /// </summary>
        private void JobHistorySync()
        {
            if (SyncingHistory)
            {
                lock (runningThreadList)
                {
                    if (runningThreadList.ContainsKey(jobHistoryLoad))
                    {
                        runningThreadList.Remove(jobHistoryLoad);
                    }
                }
                return;
            }
            try
            {
                if (Reachability.IsHostReachable())
                {
                    SyncJobsFromServer(false, true, null);
                    SyncPartnerJobsFromServer(false, true, "CC5FB633-0994-425F-B73A-AF04D88C9593", null);
                    SyncPCTLayersFromServer(false, null);
                }
            }
            catch (NetworkUnavailableException ex)
            {
                //Network in unavailable, don't sync until next cycle
            }
            catch (Exception ex)
            {
            }
            lock (runningThreadList)
            {
                if (runningThreadList.ContainsKey(jobHistoryLoad))
                {
                    runningThreadList.Remove(jobHistoryLoad);
                }
            }
        }

        public void StartMessageLoadingSync()
        {
            StartManagedThread(ref _messageLoadThread, MessageSync, messageLoad);
        }

        /// <summary>
        /// SyncingInbox stays true for the whole run, so a second call while one is in progress
        /// only removes its name and returns without loading.
        /// </summary>
        private void MessageSync()
        {
            if (SyncingInbox)
            {
                lock (runningThreadList)
                {
                    if (runningThreadList.ContainsKey(messageLoad))
                    {
                        runningThreadList.Remove(messageLoad);
                    }
                }
                return;
            }
            SyncingInbox = true;
            try
            {
                if (Reachability.IsHostReachable())
                {
                    // A null connection is passed here, so this pull does not share the background
                    // loop's connection.
                    SyncInboxFromServer(false, true, null);
                }
            }
            catch (NetworkUnavailableException ex)
            {
                //Network in unavailable, don't sync until next cycle
            }
            catch (Exception ex)
            {
            }
            lock (runningThreadList)
            {
                if (runningThreadList.ContainsKey(messageLoad))
                {
                    runningThreadList.Remove(messageLoad);
                }
            }
            // Cleared on every path that gets past the early return, because both catch blocks
            // absorb all exceptions before this point.
            SyncingInbox = false;
        }

        /// <summary>
        /// A new thread starts only when none exists or the previous one has finished. This stops
        /// the background loop and other callers from running two static syncs at once. Marking it
        /// as a background thread means it does not keep the process alive.
        /// </summary>
        public void StartStaticDataSync()
        {

            if (_staticDataSyncThread == null || !_staticDataSyncThread.IsAlive)
            {
                _staticDataSyncThread = new Thread(StaticDataSync);
                _staticDataSyncThread.IsBackground = true;
                _staticDataSyncThread.Start();
            }
        }

        /// <summary>
        /// Reports the result through SendStaticSyncFromServer: SUCCESS after the sync completes,
        /// NETWORK_FAILURE for NetworkUnavailableException, and FAILURE for any other exception.
        /// </summary>
        private void StaticDataSync()
        {
            try
            {
                SyncStaticDataFromServer(false);
                SendStaticSyncFromServer(LoginSyncStatus.SUCCESS);
            }
            catch (NetworkUnavailableException ex)
            {
                //Network in unavailable, don't sync until next cycle
                SendStaticSyncFromServer(LoginSyncStatus.NETWORK_FAILURE);
            }
            catch (Exception ex)
            {
                SendStaticSyncFromServer(LoginSyncStatus.FAILURE);
            }
        }
        #endregion
    }
}
