/*
 * Pulls scouting records and job history from a cloud service into the local SQLite store, driven
 * by timer callbacks that each stop early when the host is unreachable. Scouting records come one
 * per request: each reply is upserted with sync_status 1, the per-account "ScoutingInfo" sync time
 * moves one second past its last_modified, and the next request goes out, until the server answers
 * null. Jobs come as one batch newer than the latest local job, are merged by sync_status, and a
 * "Job" sync time is saved before one session request per job id is issued. SyncingHistory keeps
 * two history pulls from overlapping, and SendOnDoneLoadingJobs stamps HistoryUpdateTime and
 * raises OnDoneLoadingJobs. Most methods catch and discard every exception.
 */
using System;
using System.ServiceModel;
using System.Collections.Generic;
using DataModel;
using System.Linq.Expressions;
using System.Collections;
using SQLite;
using DorteTro;

using System.Linq;

namespace ZennoRio
{
    // This class is responsible to sync data to and from the cloud.
    public partial class SyncMgr
    {
        // Apply pending updates;
        private void ApplyPendingUpdates()
        {
            // Writes each queued ArchivableMessage to SQLite as an update or an insert, in the
            // ascending DateTime key order of the SortedList, while holding the pendingUpdatesDict
            // lock so nothing can be queued in the middle.
            try
            {
                // Apply pending updated only when it has someting
                // i.e. after syncing those information from the cloud.
                lock (pendingUpdatesDict)
                {
                    SortedList<DateTime, object> updates = pendingUpdatesDict["ArchivableMessage"];

                    DateTime minDate = DateTime.Now.AddDays(-10);
                    // loop over pending updates
                    foreach (ArchivableMessage msg in updates.Values)
                    {

                        // The connection lock is taken per message, so the existence check and the
                        // write that follows cannot interleave with other code that locks the same
                        // connection.
                        lock (sqliteMgr.Conn)
                        {
                            // if it already exists
                            if (sqliteMgr.Conn.Table<ArchivableMessage>().Where(u => u.id == msg.id).Any())
                            {
                                sqliteMgr.Conn.Update(msg); // Do update
                            }
                            else
                            {
                                sqliteMgr.Conn.Insert(msg); // Do insert
                            }

                            DateTime lastModified = msg.last_modified;

                        }
                    } // foreach

                    // Clear runs only after every message has been written; if a write throws, the
                    // catch outside the lock skips it and the queued messages stay for the next
                    // call.
                    updates.Clear();
                } // lock
            }
            catch (Exception e)
            {
            }
        }

        // Proceed to sync, called by timer
        // timer dictates we check network
        // each time by the timer, to make sure we're
        // taking advantage of the cheaper 3G non-spotty internet.
        private void SyncFromCloudLowFreqCallback(Object state)
        {
            try
            {
                // If state is not a SyncMgr the cast throws and the catch discards the error, so
                // nothing is synced on that tick.
                SyncMgr syncMgr = (SyncMgr)state;

                // check network
                if (!Reachability.IsHostReachable())
                {
                    return;
                }

                // Runs the three low-frequency pulls in this order; each one only starts its own
                // request chain, as the scouting and history methods below show.
                SyncScoutingFromServer2();
                SyncAllFromCloud();
                SyncWorkHistoryFromCloud();

                
            }
            catch (Exception e)
            {
            }
        }

        
        /// <summary>
        /// Raised with an empty array when the server has nothing newer, and with a one-element
        /// array after each stored record.
        /// </summary>
        public event ScoutingSyncComplete OnScoutingSyncComplete;
        /// <summary>
        /// Starts the scouting chain with the cached ScoutingInfo sync time.
        /// OnGetSingleScoutingInfo then keeps asking again until a null reply ends it.
        /// </summary>
        public void SyncScoutingFromServer2()
        {
            Utility.GetResult(() =>
            {
                return service.GetSingleScoutingInfo(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, GetLastSyncTime("ScoutingInfo"), accountMgr.CurrentAccountId);
            }, (ar) =>
            {
                OnGetSingleScoutingInfo(ar);
            }, service);
        }

        // call back for syncing scouting info
        private void OnGetSingleScoutingInfo(IAsyncResult ar)
        {
            try
            {
                // The service handle comes back through AsyncState2 so the callback can send the
                // next request in the chain on it.
                IZennoRioDataCloudService service = (IZennoRioDataCloudService)((MyAsyncResult)ar).AsyncState2;
                String accountId = accountMgr.CurrentAccountId;


                // The server's reply is carried in AsyncState; a null or non-ScoutingInfoDet value
                // takes the end-of-sync branch.
                DataModel.ScoutingInfoDet info = ar.AsyncState as DataModel.ScoutingInfoDet;

                // update last sync time
                if (info == null)
                {
                    // save last sync time
                    if (accountMgr.CurrentAccountSettings != null)
                    {
                        // End of the chain: stamp ScoutingUpdateTime under its own lock, persist
                        // the settings row, signal completion with no records, and return without
                        // issuing another request.
                        lock (AccountSettings.ScoutingUpdateTimeObj)
                        {
                            accountMgr.CurrentAccountSettings.ScoutingUpdateTime = DateTime.Now;
                        }

                        lock (sqliteMgr.Conn)
                        {
                            sqliteMgr.Conn.Update(accountMgr.CurrentAccountSettings);
                        }
                    }

                    // send event
                    if (OnScoutingSyncComplete != null)
                    {
                        OnScoutingSyncComplete(new DataModel.ScoutingInfo[0]);
                    }

                    return;
                }


                // convert to sqlite obj
                ScoutingInfo scouting = new ScoutingInfo(info);
                // we need to dirty flag so that we don't sync it back up
                scouting.sync_status = 1;


                // Upsert by id under the connection lock; the completion event below is raised
                // while this lock is still held, so handlers run inside it.
                lock (sqliteMgr.Conn)
                {
                    if (sqliteMgr.Conn.Table<ScoutingInfo>().Where(u => u.id == scouting.id).Any())
                    {
                        sqliteMgr.Conn.Update(scouting);
                    }
                    else
                    {
                        sqliteMgr.Conn.Insert(scouting);
                    }

                    // send event
                    if (OnScoutingSyncComplete!=null)
                    {
                        OnScoutingSyncComplete(new DataModel.ScoutingInfo[] { scouting });
                    }

                    // update last sync time
                    if (sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == "ScoutingInfo").Any())
                    {
                        DataSyncObj syncObj = sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == "ScoutingInfo").First();
                        // The stored time is one second past the record, e.g. last_modified
                        // 10:00:05.300 gives 10:00:06.300, which the next
                        // GetLastSyncTime("ScoutingInfo") request passes to the server.
                        syncObj.sync_time = scouting.last_modified.AddSeconds(1);
                        lock (lastSyncTimeDict)
                        {
                            lastSyncTimeDict["ScoutingInfo"] = syncObj.sync_time;
                        }
                        sqliteMgr.Conn.Update(syncObj);
                    }
                    else
                    {
                        // First scouting sync for this account: a new DataSyncObj row with a fresh
                        // GUID id is inserted instead of updated.
                        DataSyncObj syncObj = new DataSyncObj();
                        syncObj.id = Guid.NewGuid().ToString();
                        syncObj.account_id = accountMgr.CurrentAccountId;
                        syncObj.sync_time = scouting.last_modified.AddSeconds(1);
                        lock (lastSyncTimeDict)
                        {
                            lastSyncTimeDict["ScoutingInfo"] = syncObj.sync_time;
                        }
                        syncObj.obj_name = "ScoutingInfo";
                        sqliteMgr.Conn.Insert(syncObj);
                    }
                }

                // Recomputes the account's transaction total after a record has been stored.
                subMgr.UpdateTotalTransactions(accountMgr.CurrentAccountId);

                // write image to file if any; minor optimization
                string path = Utility.GetImagePath(info.id);
                // The image file is written only when the reply has non-null, non-empty imageData;
                // otherwise the computed path goes unused.
                if (info.imageData != null)
                {
                    if (info.imageData.Length != 0)
                    {
                        Utility.WriteImageFile(info.imageData, path);
                    }
                }

                // keep looping until empty return from server
                Utility.GetResult(() =>
                {
                    // Each successful record issues the next request with the sync time just
                    // advanced, so the loop moves forward one record per round trip.
                    return service.GetSingleScoutingInfo(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, GetLastSyncTime("ScoutingInfo"), accountMgr.CurrentAccountId);
                }, (ar2) =>
                {
                    OnGetSingleScoutingInfo(ar2);
                }, service);
            }
            catch (Exception e)
            {
            }
        }

        // Proceed to sync, called by timer
        // timer dictates we check network
        // each time by the timer, to make sure we're
        // taking advantage of the cheaper 3G non-spotty internet.
        private void SyncFromCloudHighFreqCallback(Object state)
        {
            try
            {
                // Same reachability gate as the low-frequency callback, but only the inbox pull
                // runs here.
                SyncMgr syncMgr = (SyncMgr)state;

                // check network
                if (!Reachability.IsHostReachable())
                {
                    return;
                }

                SyncInboxFromCloud();
            }
            catch (Exception e)
            {
            }
        }

        // Proceed to sync, called by timer
        // timer dictates we check network
        private void SyncToCloudCallback(Object state)
        {
            try
            {
                SyncMgr syncMgr = (SyncMgr)state;
                // check network
                if (!Reachability.IsHostReachable())
                {
                    return;
                }

                // Only the upload side runs on this timer, once the host is reachable.
                SyncAllToCloud();
            }
            catch (Exception e)
            {

            }
        }



        // notify when done loading jobs
        public event DoneLoadingJobs OnDoneLoadingJobs;

        // notify syncing historys
        public event SyncingHistoryStatus OnSyncingHistory;

        // notify done
        public void SendOnDoneLoadingJobs()
        {
            // save last sync time
            if (accountMgr.CurrentAccountSettings != null)
            {
                // Records when history loading finished. The settings row is persisted only when
                // the account has settings, but the event is raised either way.
                lock (AccountSettings.HistoryUpdateTimeObj)
                {
                    accountMgr.CurrentAccountSettings.HistoryUpdateTime = DateTime.Now;
                }

                lock (sqliteMgr.Conn)
                {
                    sqliteMgr.Conn.Update(accountMgr.CurrentAccountSettings);
                }
            }
            if (OnDoneLoadingJobs != null)
            {
                OnDoneLoadingJobs();
            }
        }

        // if syncing history
        public bool SyncingHistory
        {
            get
            {
                // Reads and writes go through syncHistObj. The setter raises OnSyncingHistory
                // while still holding that lock, so a handler that blocks holds up other readers.
                lock (syncHistObj)
                {
                    return IsHistorySync;
                }
            }
            set
            {
                lock (syncHistObj)
                {
                    IsHistorySync = value;
                    if (OnSyncingHistory != null)
                    {
                        OnSyncingHistory(IsHistorySync);
                    }
                }
            }
        }
    
        /// <summary>
        /// Fetches all jobs changed since the newest local job. OnGetJobsByDate then merges them
        /// and asks for each job's sessions.
        /// </summary>
        public void SyncWorkHistoryFromCloud()
        {
            try
            {
                // currently syncing; just return, we will return when done
                if (SyncingHistory)
                {
                    // A pull already in progress is left to finish; its completion path resets the
                    // flag.
                    return;
                }

                // no user or empty account id
                if (accountMgr.CurrentAccountId == null || accountMgr.CurrentAccountId == "")
                {
                    return;
                }

                // mark sync flag
                SyncingHistory = true;
                // The flag is set before the request is sent, so a timer tick during the round
                // trip returns early above.
                DateTime lastOperationDate = GetLastModifiedJobDate();
                Utility.GetResult(() =>
                {
                    return service.GetJobsByDate(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, lastOperationDate, accountMgr.CurrentAccountId);
                }, (ar) =>
                {
                    OnGetJobsByDate(ar);
                }, service);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Takes the newest last_modified among this account's local jobs and adds one millisecond,
        /// e.g. 08:15:30.250 becomes 08:15:30.251. With no jobs the ten-years-back default is
        /// returned without the increment.
        /// </summary>
        private DateTime GetLastModifiedJobDate()
        {
            DateTime lastOperationDate = DateTime.Now.AddYears(-10);
            lastOperationDate.ToString("yyyy-MM-dd HH:mm:ss.fff");
            // get a latest jobs
            try
            {
                lock (sqliteMgr.Conn)
                {
                    string accountId = accountMgr.CurrentAccountId;
                    List<DataModel.Job> jobs = null;
                    jobs = sqliteMgr.Conn.Table<DataModel.Job>().Where(u => u.account_id == accountId).ToList();
                    // Every job row of the account is loaded and scanned here, instead of asking
                    // the database for the maximum.
                    if (jobs != null && jobs.Count() > 0)
                    {
                        foreach (DataModel.Job job in jobs)
                        {
                            // job.last_modified in UTC
                            job.last_modified.ToString("yyyy-MM-dd HH:mm:ss.fff");
                            if (job.last_modified > lastOperationDate)
                            {
                                lastOperationDate = job.last_modified;
                            }
                        }

                        // We need to increment by 1 millisecond to get next.
                        lastOperationDate = lastOperationDate.AddMilliseconds(1);
                    }
                }
            }
            catch (Exception e)
            {
            }
            lastOperationDate.ToString("yyyy-MM-dd HH:mm:ss.fff");
            return lastOperationDate;
        }

        private void OnGetJobsByDate(IAsyncResult ar)
        {
            try
            {
                // A null reply makes jobs.Count() throw; the catch then clears SyncingHistory and
                // signals done.
                DataModel.Job[] jobs = ar.AsyncState as DataModel.Job[];
                String[] jobIDs = new String[jobs.Count()];
                int ji = 0;
                // With an empty batch done is signalled here, and since jobCount ends at 0 the
                // check after the loop clears SyncingHistory and signals again.
                if (jobs.Count() == 0)
                {
                    SendOnDoneLoadingJobs();
                }
                lock (sqliteMgr.Conn)
                {
                    // maxDate starts far in the past and becomes the latest server last_modified
                    // among the jobs written in this batch.
                    DateTime maxDate = DateTime.UtcNow;
                    maxDate = maxDate.AddYears(-10);
                    foreach (DataModel.Job job in jobs)
                    {
                        jobIDs[ji++] = job.id;
                        if (!sqliteMgr.Conn.Table<DataModel.Job>().Where(u => u.id == job.id).Any())
                        {
                            // New jobs are stored with sync_status 2, and a missing
                            // last_worked_date is filled from date_added.
                            job.sync_status = 2;
                            if (!job.last_worked_date.HasValue)
                            {
                                job.last_worked_date = job.date_added;
                            }
                            sqliteMgr.Conn.Insert(job);
                            if(maxDate < job.last_modified)
                            {
                                maxDate = job.last_modified;
                            }
                        }
                        else
                        {
                            DataModel.Job localJob = sqliteMgr.Conn.Table<DataModel.Job>().Where(u => u.id == job.id).First();
                            // Rows with sync_status 0 or 2 are replaced by the server copy, unless a
                            // row with sync_status 0 holds unsent edits newer than that copy.
                            // For other statuses, when the server is newer, only is_deleted is
                            // taken and the row is marked 3, so local fields are kept.
                            if(localJob.sync_status != 0 && localJob.sync_status != 2)
                            {
                                // if the server job is more recent, then mark local as dirty
                                if(localJob.last_modified.Date < job.last_modified.Date || // compare whole seconds only
                                    (localJob.last_modified.Date == job.last_modified.Date &&
                                     (int)localJob.last_modified.TimeOfDay.TotalSeconds < (int)job.last_modified.TimeOfDay.TotalSeconds))
                                {
                                    // Reached when the server copy is later by whole seconds:
                                    // local 09:00:04.900 vs server 09:00:05.100 compares 32404 <
                                    // 32405; at 09:00:05.900 vs 09:00:05.100 both give 32405, so
                                    // it falls through to the full replace below.
                                    localJob.sync_status = 3;
                                    localJob.is_deleted = job.is_deleted;
                                    sqliteMgr.Conn.Update(localJob);
                                    if (maxDate < job.last_modified)
                                    {
                                        maxDate = job.last_modified;
                                    }
                                    // Skips the full replace so the local fields other than
                                    // is_deleted survive.
                                    continue;
                                }
                            }
                            localJob.is_deleted = job.is_deleted;
                            // The local row is kept only when its status is 0 and its
                            // last_modified is strictly newer; in every other case the server job
                            // overwrites it. Either way is_deleted comes from the server.
                            sqliteMgr.Conn.Update((localJob.sync_status == 0 && localJob.last_modified > job.last_modified) ? localJob : job);
                            if (maxDate < job.last_modified)
                            {
                                maxDate = job.last_modified;
                            }
                        }
                    }

                    // update last sync time
                    if (jobs.Count() > 0)
                    {
                        subMgr.UpdateTotalTransactions(accountMgr.CurrentAccountId);

                        // Taking the connection lock again on the same thread does not block,
                        // since C# lock is re-entrant.
                        lock (sqliteMgr.Conn)
                        {
                            string accountId = accountMgr.CurrentAccountId;
                            if (sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == "Job").Any())
                            {
                                DataSyncObj syncObj = sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == "Job").First();
                                // Saves one second past the latest stored server time, and caches
                                // it in lastSyncTimeDict as well as in the DataSyncObj row.
                                syncObj.sync_time = maxDate.AddSeconds(1);
                                lock (lastSyncTimeDict)
                                {
                                    lastSyncTimeDict["Job"] = syncObj.sync_time;
                                }
                                sqliteMgr.Conn.Update(syncObj);
                            }
                            else
                            {
                                DataSyncObj syncObj = new DataSyncObj();
                                syncObj.id = Guid.NewGuid().ToString();
                                syncObj.account_id = accountMgr.CurrentAccountId;
                                syncObj.sync_time = maxDate.AddSeconds(1);
                                lock (lastSyncTimeDict)
                                {
                                    lastSyncTimeDict["Job"] = syncObj.sync_time;
                                }
                                syncObj.obj_name = "Job";
                                sqliteMgr.Conn.Insert(syncObj);
                            }
                        }
                    }
                }
                // jobCount holds the number of session requests sent. Each request gets its own
                // JobWorkedArea as state, carrying the job id and service, and asks for up to
                // JobSyncStatus.MaxItemsToSync sessions from the last seven years.
                jobCount = jobIDs.Length;
                foreach (String id in jobIDs)
                {
                    JobWorkedArea jwa = new JobWorkedArea();
                    jwa.jobID = id;
                    jwa.serv = service;
                    Utility.GetResult(() =>
                    {
                        return service.GetJobSessions(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, jwa.jobID, DateTime.UtcNow.AddYears(-7), JobSyncStatus.MaxItemsToSync);
                    }, (a) =>
                    {
                        OnGetJobSessionsByDate(a);
                    }, jwa);
                }
                // With no jobs there are no session callbacks, so the flag is cleared and done is
                // signalled here.
                if (jobCount == 0)
                {
                    SyncingHistory = false;
                    SendOnDoneLoadingJobs();
                }
            }
            catch (Exception e)
            {
                // On any failure the guard is released and listeners are told loading ended, so a
                // later SyncWorkHistoryFromCloud call is not blocked.
                SyncingHistory = false;
                SendOnDoneLoadingJobs();
            }
        }

    } // SyncMgr
} // namespace ZennoRio
