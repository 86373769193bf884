/*
 * Runs a background loop that uploads locally stored jobs to the server, one record per pass, for
 * the current account. Each pass picks the oldest unsynced job, then that job's oldest unsynced
 * session, then that session's oldest unsynced work, and caches them in the shared fields
 * oldestUnsyncedJob, oldestUnsyncedSession and oldestUnsyncedSessionWork. Records are uploaded
 * from the bottom up: asset snapshots first, then the session work, then the session, then the
 * job. Each SQLite access is taken under a lock on sqliteMgr.Conn, and the record that jobMgr is
 * currently running is left for a later pass.
 */
using System;
using System.Linq;
using SQLite;
using System.Threading;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace ZennoRio
{
	using DataModel;

	public partial class SyncMgr
	{
		/// <summary>
		/// Loops until SyncJobBackGroundRunning is cleared, and keeps its position between passes
		/// in the three cached fields. A field is cleared only once its record is uploaded, deleted
		/// or rejected, so a record whose upload is skipped or throws is picked up again on the
		/// next pass.
		/// </summary>
		private void JobBackGroundSync()
		{
            while (SyncJobBackGroundRunning)
            {
                string account_id = accountMgr.CurrentAccountId;

                // With no signed-in account the pass does no work and goes straight to the
                // reachability wait at the bottom.
                if (!string.IsNullOrEmpty(account_id))
                {
                    try
                    {
                        // no job waiting to be sycn, see if there is one
                        if (oldestUnsyncedJob == null)
                        {
                            lock (sqliteMgr.Conn)
                            {
                                // Picks the unsynced, non-deleted job of this account with the
                                // earliest last_modified.
                                if (sqliteMgr.Conn.Table<Job>().Any(u => u.sync_status == 0 && u.is_deleted == false && u.account_id == account_id))
                                {
                                    oldestUnsyncedJob = sqliteMgr.Conn.Table<Job>().Where(u => u.sync_status == 0 && u.is_deleted == false && u.account_id == account_id).OrderBy(u => u.last_modified).First();
                                    // A job that has never reached the server is dropped once the
                                    // subscription's transaction limit is reached. Jobs with
                                    // added_to_server set are still synced.
                                    if (!oldestUnsyncedJob.added_to_server && subMgr.ReachedTransactionLimit)
                                    {
                                        // only sync the job if it is already added to the server, trap another way to sync to future releases
                                        oldestUnsyncedJob = null;
                                    }
                                }
                            }
                        }

                        // did not find a job to sync so existing
                        if (oldestUnsyncedJob == null)
                        {
                            // This early continue skips the reachability wait below, so an idle
                            // loop polls the database every 5 seconds.
                            Thread.Sleep(5000);
                            continue;
                        }

                        // A session is looked up only when none is cached, so a session stays the
                        // target until it is uploaded or its job disappears.
                        if (oldestUnsyncedJob != null && oldestUnsyncedSession == null)
                        {
                            string job_id = oldestUnsyncedJob.id;

                            lock (sqliteMgr.Conn)
                            {
                                if (sqliteMgr.Conn.Table<JobSession>().Any(u => u.job_id == job_id && u.sync_status == 0))
                                    oldestUnsyncedSession = sqliteMgr.Conn.Table<JobSession>().Where(u => u.job_id == job_id && u.sync_status == 0).OrderBy(u => u.last_modified).First();
                            }
                        }

                        // Same pattern one level down: the oldest unsynced work of the cached
                        // session.
                        if (oldestUnsyncedSession != null && oldestUnsyncedSessionWork == null)
                        {
                            string session_id = oldestUnsyncedSession.id;

                            lock (sqliteMgr.Conn)
                            {
                                if (sqliteMgr.Conn.Table<SessionWork>().Any(u => u.session_id == session_id && u.sync_status == 0))
                                    oldestUnsyncedSessionWork = sqliteMgr.Conn.Table<SessionWork>().Where(u => u.session_id == session_id && u.sync_status == 0).OrderBy(u => u.last_modified).First();
                            }
                        }

                        // Checks again whether the cached job still exists and is not deleted,
                        // because it may have been cached on an earlier pass. If it is gone, the
                        // cached session and work are cleared with it, since they belong to that
                        // job.
                        if (oldestUnsyncedJob != null)
                        {
                            lock (sqliteMgr.Conn)
                            {
                                string jobID = oldestUnsyncedJob.id;

                                if (sqliteMgr.Conn.Table<Job>().Any(u => u.id == jobID) == false)
                                    oldestUnsyncedJob = null;
                                else
                                {
                                    if (sqliteMgr.Conn.Table<Job>().First(u => u.id == jobID).is_deleted)
                                        oldestUnsyncedJob = null;
                                }

                                if (oldestUnsyncedJob == null)
                                {
                                    oldestUnsyncedSession = null;
                                    oldestUnsyncedSessionWork = null;
                                }
                            }

                            // The job itself is sent only when it has no unsynced session left. So
                            // a job is uploaded only after all of its sessions have been uploaded.
                            if (oldestUnsyncedJob != null && oldestUnsyncedSession == null)
                            {
                                // A job that jobMgr is actively running is not uploaded. It stays
                                // cached and is tried again on a later pass.
                                if ((jobMgr.CurrentJob == null || oldestUnsyncedJob.id != jobMgr.CurrentJob.id || !jobMgr.bRunningJob))
                                {
                                    if (SyncJobDetailsToCloud(oldestUnsyncedJob))
                                    {
                                        // Picks the timestamp sent with the job. It starts as the
                                        // job's last_modified, is replaced by the latest
                                        // last_modified among its synced sessions, and is replaced
                                        // again by last_worked_date when that has a value. For
                                        // example, a job edited at 10:00 with a synced session at
                                        // 11:00 and no last_worked_date sends 11:00.
                                        DateTime last_modified = oldestUnsyncedJob.last_modified;

                                        lock (sqliteMgr.Conn)
                                        {
                                            string jobId = oldestUnsyncedJob.id;

                                            if (sqliteMgr.Conn.Table<JobSession>().Any(u => u.job_id == jobId && u.sync_status == 1))
                                                last_modified = sqliteMgr.Conn.Table<JobSession>().Where(u => u.job_id == jobId && u.sync_status == 1).OrderByDescending(u => u.last_modified).First().last_modified;
                                        }

                                        if (oldestUnsyncedJob.last_worked_date.HasValue)
                                            last_modified = oldestUnsyncedJob.last_worked_date.Value;

                                        // Attaches all of the job's crop input records, oldest
                                        // date_added first, so they go up together with the job.
                                        List<CropInpJobComp> lst_jc = new List<CropInpJobComp>();

                                        lock (sqliteMgr.Conn)
                                        {
                                            string jobID = oldestUnsyncedJob.id;

                                            if (sqliteMgr.Conn.Table<CropInpJobComp>().Any(u => u.job_id == jobID) == true)
                                                lst_jc = sqliteMgr.Conn.Table<CropInpJobComp>().Where(u => u.job_id == jobID).OrderBy(d => d.date_added).ToList();
                                        }

                                        if (lst_jc != null)
                                            oldestUnsyncedJob.crop_inputs = lst_jc.ToArray();

                                        JobServerSyncStatus jssStatus = service.AddJob(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database,
                                                 oldestUnsyncedJob, last_modified);

                                        // The running-job check is repeated after the upload,
                                        // because the job may have become the running job while
                                        // the call was in flight. In that case the local row is
                                        // left unsynced and the job stays cached.
                                        if (jssStatus.Success)
                                        {
                                            if ((jobMgr.CurrentJob == null || oldestUnsyncedJob.id != jobMgr.CurrentJob.id || !jobMgr.bRunningJob))
                                            {
                                                lock (sqliteMgr.Conn)
                                                {
                                                    oldestUnsyncedJob.last_modified = jssStatus.LastModified;
                                                    oldestUnsyncedJob.sync_status = 1;
                                                    oldestUnsyncedJob.added_to_server = true;
                                                    sqliteMgr.Conn.Update(oldestUnsyncedJob);

                                                    subMgr.UpdateTotalTransactions(accountMgr.CurrentAccountId);
                                                }

                                                jobMgr.SendJobsChanged(oldestUnsyncedJob.id);

                                                oldestUnsyncedJob = null;
                                            }                                        
                                        }
                                        else
                                        {
                                            // On a rejected upload the cached job is cleared, so
                                            // the next pass queries the database for the oldest
                                            // job again.
                                            oldestUnsyncedJob = null;
                                        }

                                        subMgr.UpdateTotalTransactions(accountMgr.CurrentAccountId);
                                    }
                                }
                            }
                        }

                        // Session stage: runs only when the job still has an unsynced session.
                        if (oldestUnsyncedJob != null && oldestUnsyncedSession != null)
                        {
                            // Session details are sent only when no unsynced work is cached. So
                            // all of a session's work is uploaded before the session itself.
                            if (oldestUnsyncedSessionWork == null)
                            {
                                if (jobMgr.CurrentSession == null || jobMgr.CurrentSession.id != oldestUnsyncedSession.id || !jobMgr.bRunningJob)
                                {
                                    // sync up session details first
                                    if (SyncJobSessionDetailsToCloud(oldestUnsyncedSession))
                                    {
                                        // Reloads the session row just before sending it, so edits
                                        // made since it was cached are included. If the row was
                                        // removed, the cached session is cleared.
                                        string sessionID = oldestUnsyncedSession.id;

                                        lock (sqliteMgr.Conn)
                                        {
                                            if (sqliteMgr.Conn.Table<JobSession>().Any(u => u.id == sessionID))
                                                oldestUnsyncedSession = sqliteMgr.Conn.Table<JobSession>().Where(u => u.id == sessionID).First();
                                            else
                                                oldestUnsyncedSession = null;
                                        }

                                        if (oldestUnsyncedSession != null)
                                        {
                                            if (service.AddJobSession(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database,
                                                oldestUnsyncedSession).Success)
                                            {
                                                lock (sqliteMgr.Conn)
                                                {
                                                    // Marks the session synced and clears it from the
                                                    // cache. The next pass then picks the job's next
                                                    // session, or the job itself if no session is left.
                                                    oldestUnsyncedSession.sync_status = 1;
                                                    sqliteMgr.Conn.Update(oldestUnsyncedSession);
                                                }

                                                oldestUnsyncedSession = null;
                                            }
                                        }
                                    }
                                }
                            }

                            // Work stage: pending snapshots of the work are sent before the work
                            // record.
                            if (oldestUnsyncedSessionWork != null)
                            {
                                string sessionWorkId = oldestUnsyncedSessionWork.id;

                                bool bAssetSnapShots = false;

                                lock (sqliteMgr.Conn)
                                    bAssetSnapShots = sqliteMgr.Conn.Table<AssetSnapshot>().Any(u => u.sessionWork_id == sessionWorkId && u.sync_status == 0);

                                if (bAssetSnapShots)
                                {
                                    List<AssetSnapshot> lstAssetSnapShots = new List<AssetSnapshot>();

                                    lock (sqliteMgr.Conn)
                                    {
                                        // Sends at most JobSyncStatus.MaxItemsToSync snapshots per
                                        // pass. The work stays cached, so further batches go on
                                        // the following passes until none are left unsynced.
                                        lstAssetSnapShots = sqliteMgr.Conn.Table<AssetSnapshot>().Where(u => u.sessionWork_id == sessionWorkId && u.sync_status == 0).Take(JobSyncStatus.MaxItemsToSync).ToList();
                                    }

                                    AssetSnapshot[] arrayAssetSnapShots = lstAssetSnapShots.ToArray();

                                    if (service.AddAssetSnapshots(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, arrayAssetSnapShots))
                                    {
                                        // Each snapshot is marked synced only after the whole
                                        // batch call succeeds. If the call fails, all snapshots in
                                        // the batch are sent again later.
                                        foreach (AssetSnapshot snapshot in arrayAssetSnapShots)
                                        {
                                            snapshot.sync_status = 1;

                                            lock (sqliteMgr.Conn)
                                            {
                                                sqliteMgr.Conn.Update(snapshot);
                                            }
                                        }
                                    }
                                }
                                else if (jobMgr.CurrentSessionWork == null || oldestUnsyncedSessionWork.id != jobMgr.CurrentSessionWork.id || !jobMgr.bRunningJob)
                                {
                                    if (service.AddSessionWork(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database,
                                    oldestUnsyncedSessionWork))
                                    {
                                        lock (sqliteMgr.Conn)
                                        {
                                            oldestUnsyncedSessionWork.sync_status = 1;
                                            sqliteMgr.Conn.Update(oldestUnsyncedSessionWork);
                                        }

                                        // Clearing the work lets the next pass pick the session's
                                        // next unsynced work, or move on to the session itself
                                        // once none remain.
                                        oldestUnsyncedSessionWork = null;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                // Waits at least 2 seconds after each pass, and keeps waiting while the server
                // host cannot be reached, unless the loop is stopped in the meantime.
                do
                {
                    Thread.Sleep(2000);
                }
                while (SyncJobBackGroundRunning && !Reachability.IsHostReachable());
            }

            // Clears the flag on exit, so the loop is shown as stopped no matter how it ended.
            SyncJobBackGroundRunning = false;
		
		}



	}
}
