/*
 * Pulls account data from the cloud sync service into the local SQLite store and onto disk:
 * messages with their account invites, applied images, blob files, PCT layers, and own and partner
 * jobs. Each public Sync method picks a service connection and then either calls it directly and
 * processes the reply, or passes the call to Utility.GetResult with an OnGet... callback that
 * reads the reply from the returned MyAsyncResult and processes it later. Every database write is
 * done while holding a lock on sqliteMgr.Conn. The image and blob processors raise an event after
 * writing, and raise it with null when a download fails. SyncJobsFromServer sets SyncingHistory
 * and skips work while it is set; the job paths here clear it when they go offline or fail.
 */
using System;
using System.Data;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Collections;
using System.ServiceModel;
using System.IO;
using System.Data.Common;
using System.Linq;
using DataModel;

using DorteTro;

namespace ZennoRio
{
    public partial class SyncMgr
    {
        // MESSAGES ---------------------------------------------------------------------------
        private void ParseNewMessages(Message[] messages, bool forceReload)
        {
            // Running maximum of the batch's last_modified values, seeded ten years back so that
            // any real message time replaces it.
            DateTime last_modified = DateTime.UtcNow.AddYears(-10);
            {
                // Captured once and used for the sync-row lookup below; the insert branch reads
                // CurrentAccountId again instead.
                var accountId = accountMgr.CurrentAccountId;
                // The whole batch is written under one lock, so no other writer on this connection
                // can interleave with it.
                lock (sqliteMgr.Conn)
                {
                    foreach (var msg in messages)
                    {
                        // Example: messages stamped 10:00, 10:05 and 10:02 leave last_modified at
                        // 10:05, whatever order they arrive in.
                        if (last_modified < msg.last_modified)
                        {
                            last_modified = msg.last_modified;
                        }

                        // If we get a message that we have with a status of NEW, don't touch it but if
                        // we get a newer message, replace it.
                        SortedList<DateTime, object> list = pendingUpdatesDict["ArchivableMessage"];
                        // An unknown id is stored as a new row marked NEW.
                        if (!sqliteMgr.Conn.Table<ArchivableMessage>().Where(u => u.id == msg.id).Any())
                        {
                            var m = new ArchivableMessage(msg);
                            m.sync_status = (int)Utility.SyncStatus.NEW;
                            sqliteMgr.Conn.Insert(m);
                        }
                        else
                        {
                            // The comparison is strict, so a server copy with the same timestamp
                            // as the local row leaves the row unchanged.
                            ArchivableMessage archive_msg = sqliteMgr.Conn.Table<ArchivableMessage>().Where(u => u.id == msg.id).First();
                            if ((archive_msg.sync_status != (int)Utility.SyncStatus.NEW) && (msg.last_modified > archive_msg.last_modified))
                            {
                                // The local row is rebuilt entirely from the server copy, so any
                                // local-only field values are lost, and it is marked NEW again.
                                archive_msg = new ArchivableMessage(msg);
                                archive_msg.sync_status = (int)Utility.SyncStatus.NEW;
                                sqliteMgr.Conn.Update(archive_msg);
                            }
                        }

                        // An invite message carries an AccountInvite, which is kept in its own
                        // table under the same insert-or-newer-update rule as the message.
                        if (msg.message_type == (int)Message.MessageType.AccountInvite)
                        {
                            AccountInvite invite = msg.AccountInvite;
                            // Marked NEW before the existence check, so a newly inserted invite is
                            // also stored as NEW.
                            invite.sync_status = (int)Utility.SyncStatus.NEW;
                            if (!sqliteMgr.Conn.Table<AccountInvite>().Where(u => u.id == invite.id).Any())
                            {
                                sqliteMgr.Conn.Insert(invite);
                            }
                            else
                            {
                                AccountInvite archive_invite = sqliteMgr.Conn.Table<AccountInvite>().Where(u => u.id == invite.id).First();
                                // A local invite still marked NEW is left alone even if the server
                                // copy is newer; equal timestamps also leave it unchanged.
                                if ((archive_invite.sync_status != (int)Utility.SyncStatus.NEW) && (invite.last_modified > archive_invite.last_modified))
                                {
                                    invite.sync_status = (int)Utility.SyncStatus.NEW;
                                    sqliteMgr.Conn.Update(invite);
                                }
                            }
                        }

                    }
                }

                // With an empty batch the stored sync time stays as it was, so the next request
                // repeats the same window.
                if (messages.Count() > 0) // don't update sync info unless we got messages this time
                {
                    lock (sqliteMgr.Conn)
                    {
                        // update our last sync time so next call is up to date
                        if (sqliteMgr.Conn.Table<DataSyncObj>().Where(u => (u.account_id == accountId) && (u.obj_name == "Message")).Any())
                        { // update previous object
                            var db_sync_obj = sqliteMgr.Conn.Table<DataSyncObj>().Where(u => (u.account_id == accountId) && (u.obj_name == "Message")).First();
                            // One second past the newest message seen, so the next request starts
                            // after it; for example 10:05:00 becomes 10:05:01. The value comes
                            // from every message received, not only those written.
                            db_sync_obj.sync_time = last_modified.AddSeconds(1);
                            // The in-memory copy is updated under its own lock so that it matches
                            // the row saved just after.
                            lock (lastSyncTimeDict)
                            {
                                lastSyncTimeDict["Message"] = db_sync_obj.sync_time;
                            }
                            sqliteMgr.Conn.Update(db_sync_obj);
                        }
                        else
                        { // create new
                            // No sync row exists yet for this account and "Message", so one is
                            // created with a fresh Guid id.
                            DataSyncObj db_sync_obj = new DataSyncObj();
                            db_sync_obj.id = Guid.NewGuid().ToString();
                            db_sync_obj.account_id = accountMgr.CurrentAccountId;
                            db_sync_obj.sync_time = last_modified.AddSeconds(1);
                            lock (lastSyncTimeDict)
                            {
                                lastSyncTimeDict["Message"] = db_sync_obj.sync_time;
                            }
                            db_sync_obj.obj_name = "Message";
                            sqliteMgr.Conn.Insert(db_sync_obj);
                        }
                    }
                }

                // The inbox update time is stamped on every call, even when no messages came, and
                // uses local time rather than UTC.
                if (accountMgr.CurrentAccountSettings != null)
                {
                    lock (AccountSettings.InboxUpdateTimeObj)
                    {
                        accountMgr.CurrentAccountSettings.InboxUpdateTime = DateTime.Now;
                    }
                    lock (sqliteMgr.Conn)
                    {
                        sqliteMgr.Conn.Update(accountMgr.CurrentAccountSettings);
                    }
                }
            }
            // The inbox is reloaded outside every lock, and only when something arrived or the
            // caller asked for it.
            if ((messages.Count() > 0) || forceReload)
            {
                ReloadInbox();
            }
        }
        
        // apnix -----------------------------------------------------------------------------
        /// <summary>
        /// N.B. Needs to be called BEFORE asynchronous SyncJobsFromServer or SyncPartnerJobsFromServer methods
        /// </summary>
        public void SyncJobAppliedImageFromServer(bool asynchronous, String job_id, IZennoRioDataCloudService serv = null)
        {
            // With no service passed in, this falls back to the shared service field.
            if (serv == null)
            {
                serv = service;
            }
            try
            {
                if (asynchronous)
                {
                    // The since-date is ten years back, so the request covers the job's whole
                    // history. The reply reaches OnGetAppliedData, with serv carried as the second
                    // state.
                    Utility.GetResult(() => serv.GetAppliedData(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, DateTime.UtcNow.AddYears(-10), accountMgr.CurrentAccountId, job_id), OnGetAppliedData, serv);
                }
                else
                {
                    AppliedImageData appliedData = serv.GetAppliedData(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, DateTime.UtcNow.AddYears(-10), accountMgr.CurrentAccountId, job_id);
                    ProcessAppliedFromServer(appliedData);
                }
            }
            catch (Exception e)
            {
                // Listeners get null so that a waiting screen can stop waiting; the exception is
                // then rethrown to the caller.
                Console.WriteLine("Exception getting applied data from server\n" + e.ToString());

                if (this.OnAppliedImageDownloaded != null)
                {
                    OnAppliedImageDownloaded(null);
                }
                throw;
            }
        }
        private void OnGetAppliedData(IAsyncResult mar)
        {
            // GetResult's callback carries the service reply in AsyncState and the service in
            // AsyncState2.
            MyAsyncResult result = mar as MyAsyncResult;
            try
            {
                IZennoRioDataCloudService serv = result.AsyncState2 as IZennoRioDataCloudService;
                AppliedImageData appliedData = result.AsyncState as AppliedImageData;

                // Any exception thrown while saving is logged, reported to listeners as null, and
                // rethrown on the callback's thread.
                ProcessAppliedFromServer(appliedData);
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception getting applied data from server\n" + e.ToString());

                if (this.OnAppliedImageDownloaded != null)
                {
                    OnAppliedImageDownloaded(null);
                }
                throw;
            }
        }

        public delegate void AppliedImageDownloaded(AppliedImageData path);
        public event AppliedImageDownloaded OnAppliedImageDownloaded;

        private void ProcessAppliedFromServer(AppliedImageData appliedData)
        {
            lock (sqliteMgr.Conn)
            {
                // Only a reply with image bytes is saved; a null or empty reply skips the writes
                // but still reaches the event below.
                if ((appliedData != null) && (appliedData.appliedData != null) && (appliedData.appliedData.Length > 0))
                {
                    // Upsert keyed on id: update when a row exists, insert otherwise.
                    if (sqliteMgr.Conn.Table<AppliedImageData>().Where(u => u.id == appliedData.id).Any())
                    {
                        sqliteMgr.Conn.Update(appliedData);
                    }
                    else
                    {
                        sqliteMgr.Conn.Insert(appliedData);
                    }


                    // The bytes are also written to a file whose path is derived from the record
                    // id, while the database lock is still held.
                    string path = Utility.GetAppliedImagePath(appliedData.id);
                    Utility.WriteImageFile(appliedData.appliedData, path);
                }
            }
            // Raised outside the lock with whatever was received, which may be null or empty.
            if (this.OnAppliedImageDownloaded != null)
            {
                OnAppliedImageDownloaded(appliedData);
            }
        }

        // begin blob file calls ------------------------------------
        // N.B. Needs to be called BEFORE asynchronous CalculatePCT_OffJob
        public void SyncBlobFileFromServer(bool asynchronous, String layer_id, IZennoRioDataCloudService serv = null)
        {
            // Same fallback as the applied-image download: the shared service field is used when
            // no service is passed in.
            if (serv == null)
            {
                serv = service;
            }
            try
            {
                if (asynchronous)
                {
                    // Fetches the blob for one layer; the reply is handled by OnGetBlobFile.
                    Utility.GetResult(() => serv.GetBlobFile(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, accountMgr.CurrentAccountId, layer_id), OnGetBlobFile, serv);
                }
                else
                {
                    BlobFile blob = serv.GetBlobFile(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, accountMgr.CurrentAccountId, layer_id);
                    ProcessBlobFromServer(blob);
                }
            }
            catch (Exception e)
            {
                // On failure listeners get null before the exception is rethrown.
                Console.WriteLine("Exception getting blob from server\n" + e.ToString());

                if (this.OnBlobDownloaded != null)
                {
                    OnBlobDownloaded(null);
                }
                throw;
            }
        }

        private void OnGetBlobFile(IAsyncResult mar)
        {
            MyAsyncResult result = mar as MyAsyncResult;
            try
            {
                IZennoRioDataCloudService serv = result.AsyncState2 as IZennoRioDataCloudService;
                // The reply is cast from AsyncState; a reply of another type becomes null and
                // still reaches the event.
                BlobFile blob = result.AsyncState as BlobFile;

                ProcessBlobFromServer(blob);
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception getting blob from server\n" + e.ToString());

                if (this.OnBlobDownloaded != null)
                {
                    OnBlobDownloaded(null);
                }
                throw;
            }
        }

        public delegate void BlobDownloaded(BlobFile blob);
        public event BlobDownloaded OnBlobDownloaded;

        private void ProcessBlobFromServer(BlobFile blob)
        {
            lock (sqliteMgr.Conn)
            {
                // Blobs are not stored in the database, only written to a file named after
                // blob.Name, and only when they have bytes.
                if ((blob != null) && (blob.File != null) && (blob.File.Length > 0))
                {
                    string path = Utility.GetPCTImagePath(blob.Name);
                    Utility.WriteImageFile(blob.File, path);
                }
            }
            // Raised after the write, outside the lock, even for a null or empty blob.
            if (this.OnBlobDownloaded != null)
            {
                OnBlobDownloaded(blob);
            }
        }

        public void SyncPartnerJobsFromServer(bool asynchronous, bool forceReload, String partner_id, IZennoRioDataCloudService serv = null)
        {
            try
            {
                // Returns before touching SyncingHistory, so an early exit leaves the flag as it
                // was.
                if ((accountMgr.CurrentAccountId == null) || (accountMgr.CurrentAccountId == ""))
                {
                    return; // can't sync if there's no account ID set, this is common when app first starts
                }
                // The job connection is created lazily and shared with SyncJobsFromServer.
                if (this.jobServ == null)
                {
                    this.jobServ = SyncServiceConnectionFactory.GetConnection();
                }
                if (serv == null)
                {
                    serv = this.jobServ;
                }
                // A broken connection is swapped for a fresh one for this call only; the jobServ
                // field keeps the old one.
                if (SyncServiceConnectionFactory.ConnectionInBadState(serv))
                {
                    serv = SyncServiceConnectionFactory.GetConnection();
                }

                if (asynchronous)
                {
                    // Partner jobs are always requested from ten years back in local time, so each
                    // call fetches the full partner history instead of using a stored sync time.
                    Utility.GetResult(() => serv.GetPartnerJobs(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, DateTime.Now.AddYears(-10), accountMgr.CurrentAccountId, partner_id),
                        OnGetPartnerJobsFromServer, serv);
                }
                else
                {
                    Job[] jobs = null;
                        // Connectivity is checked only on the synchronous path; the asynchronous
                        // call is dispatched without this check.
                        if (Reachability.IsHostReachable())
                        {
                            jobs = serv.GetPartnerJobs(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, DateTime.Now.AddYears(-10), accountMgr.CurrentAccountId, partner_id);
                            ParseNewJobs(jobs, asynchronous, forceReload, serv);
                        }
                        else if (forceReload)
                        {
                            // Offline with forceReload, the locally stored history is reloaded so
                            // the screen still refreshes.
                            LoadJobHistory();
                            SyncingHistory = false; // tell whole app we're done syncing jobs, irrespective of connectivity!!!!
                        }
                        else
                        {
                            SyncingHistory = false; // tell whole app we're done syncing jobs, irrespective of connectivity!!!!
                        }
                }
            }
            catch (Exception e)
            {
                // A failure still reloads local history when forced and clears the flag, so the
                // app does not stay in the syncing state.
                if (forceReload)
                {
                    LoadJobHistory();
                }

                SyncingHistory = false; // tell whole app we're done syncing jobs, irrespective of connectivity!!!!
                Console.WriteLine("Exception getting new partner jobs from server\n" + e.ToString());
                throw;
            }
        }

        private void OnGetPartnerJobsFromServer(IAsyncResult mar)
        {
            MyAsyncResult result = mar as MyAsyncResult;
            try
            {
                IZennoRioDataCloudService serv = result.AsyncState2 as IZennoRioDataCloudService;

                Job[] jobs = result.AsyncState as Job[];

                // The caller's forceReload is not carried into the callback: ParseNewJobs always
                // gets asynchronous true, forceReload false and no service.
                ParseNewJobs(jobs, true, false, null);
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception getting new partner jobs from server\n" + e.ToString());
                SyncingHistory = false; // tell whole app we're done syncing jobs, irrespective of connectivity!!!!
                throw;
            }
        }

        // PCT
        public void SyncPCTLayersFromServer(bool asynchronous, IZennoRioDataCloudService serv = null)
        {
            try
            {
                if ((accountMgr.CurrentAccountId == null) || (accountMgr.CurrentAccountId == ""))
                {
                    return; // can't sync if there's no account ID set, this is common when app first starts
                }
                // PCT layers use the service field, not the jobServ connection used for jobs.
                if (this.service == null)
                {
                    this.service = SyncServiceConnectionFactory.GetConnection();
                }
                if (serv == null)
                {
                    serv = this.service;
                }
                if (SyncServiceConnectionFactory.ConnectionInBadState(serv))
                {
                    serv = SyncServiceConnectionFactory.GetConnection();
                }

                if (asynchronous)
                {
                    // The three trailing nulls are passed to GetPctLayers with no values set, and
                    // the since-date is ten years back, so all layers are requested every time.
                    Utility.GetResult(() => serv.GetPctLayers(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, DateTime.Now.AddYears(-10), accountMgr.CurrentAccountId, null, null, null),
                        OnGetPCTLayersFromServer, serv);
                }
                else
                {
                    PctLayer[] layers = null;
                    // When the host is unreachable the synchronous path does nothing and returns
                    // quietly.
                    if (Reachability.IsHostReachable())
                    {
                        layers = serv.GetPctLayers(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, DateTime.Now.AddYears(-10), accountMgr.CurrentAccountId, null, null, null).ToArray();
                        ParseNewPCTLayers(layers);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception getting new layers from server\n" + e.ToString());
                throw;
            }
        }

        private void OnGetPCTLayersFromServer(IAsyncResult mar)
        {
            MyAsyncResult result = mar as MyAsyncResult;
            try
            {
                IZennoRioDataCloudService serv = result.AsyncState2 as IZennoRioDataCloudService;

                // The asynchronous reply is read as a List<PctLayer>; a reply of any other type
                // makes the cast throw, and that is logged and rethrown below.
                PctLayer[] layers = ((List<PctLayer>)result.AsyncState).ToArray();

                ParseNewPCTLayers(layers);
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception getting layers from server\n" + e.ToString());
                throw;
            }
        }
        
        private void ParseNewPCTLayers(PctLayer[] layers)
        {
            // The lock is taken per layer, not per batch, so other writers may run between layers.
            foreach (var obj in layers)
            {
                lock (sqliteMgr.Conn)
                {
                    // Upsert keyed on id, the same pattern used for applied images.
                    if (sqliteMgr.Conn.Table<PctLayer>().Where(u => u.id == obj.id).Any())
                    {
                        sqliteMgr.Conn.Update(obj);
                    }
                    else
                    {
                        sqliteMgr.Conn.Insert(obj);
                    }
                }
            }
        }

        public void SyncJobsFromServer(bool asynchronous, bool forceReload, IZennoRioDataCloudService serv = null)
        {
            try
            {
                // Returns at once while a job sync is marked as running, so overlapping calls do
                // nothing.
                if (SyncingHistory)
                {
                    return;
                }
                if ((accountMgr.CurrentAccountId == null) || (accountMgr.CurrentAccountId == ""))
                {
                    return; // can't sync if there's no account ID set, this is common when app first starts
                }
                if (this.jobServ == null)
                {
                    this.jobServ = SyncServiceConnectionFactory.GetConnection();
                }
                if (serv == null)
                {
                    serv = this.jobServ;
                }
                // As in the partner sync, a bad connection is replaced only for this call.
                if (SyncServiceConnectionFactory.ConnectionInBadState(serv))
                {
                    serv = SyncServiceConnectionFactory.GetConnection();
                }

                if (asynchronous)
                {
                    // The flag is set before the call is dispatched, so a second call made
                    // meanwhile returns early at the check above.
                    SyncingHistory = true;
                    // Unlike partner jobs, this request is incremental and starts from the stored
                    // last sync time for "Job".
                    Utility.GetResult(() => serv.GetJobsByDate(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, GetLastSyncTime("Job"), accountMgr.CurrentAccountId),
                        OnGetJobsFromServer, serv);
                }
                else
                {
                    SyncingHistory = true;
                    Job[] jobs = null;
                    // Offline, the flag is cleared on both branches; forceReload also reloads the
                    // local history first.
                    if (Reachability.IsHostReachable())
                    {
                        DateTime lastSyncTime = GetLastSyncTime("Job");
                        jobs = serv.GetJobsByDate(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, lastSyncTime, accountMgr.CurrentAccountId);
                        ParseNewJobs(jobs, asynchronous, forceReload, serv);
                    }
                    else if (forceReload)
                    {
                        LoadJobHistory();
                        SyncingHistory = false; // tell whole app we're done syncing jobs, irrespective of connectivity!!!!
                    }
                    else
                    {
                        SyncingHistory = false; // tell whole app we're done syncing jobs, irrespective of connectivity!!!!
                    }
                }
            }
            catch (Exception e)
            {
                // On failure local history is reloaded when forced, the flag is cleared, and the
                // exception is rethrown.
                if (forceReload)
                {
                    LoadJobHistory();
                }

                SyncingHistory = false; // tell whole app we're done syncing jobs, irrespective of connectivity!!!!
                Console.WriteLine("Exception getting new jobs from server\n" + e.ToString());
                throw;
            }
        }

        private void OnGetJobsFromServer(IAsyncResult mar)
        {
            MyAsyncResult result = mar as MyAsyncResult;
            try
            {
                IZennoRioDataCloudService serv = result.AsyncState2 as IZennoRioDataCloudService;
                
                Job[] jobs = result.AsyncState as Job[];

                // The callback passes ParseNewJobs the same fixed arguments as the partner
                // callback: asynchronous true, forceReload false and no service.
                ParseNewJobs(jobs, true, false, null);
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception getting new jobs from server\n" + e.ToString());
                // The flag is cleared only when processing throws here.
                SyncingHistory = false; // tell whole app we're done syncing jobs, irrespective of connectivity!!!!
                throw;
            }
        }
    }
}
