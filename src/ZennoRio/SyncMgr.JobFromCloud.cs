using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Json;
using DorteTro;
using DataModel;
using Android.OS;
using SQLite;
using System.Threading;

namespace ZennoRio
{
	/// <summary>
	/// Metadata object to track syncing of data from server to local storage
	/// </summary>
	public class DataSyncObj : BaseEntity
	{
		public string account_id { get; set; }
		public DateTime sync_time { get; set; }
		public string obj_name { get; set; }

		public DataSyncObj(){ }
	}

    public partial class SyncMgr
    {
		#region Get from Server

		#region AccountInvite

		public void OnGetAccountInvite(IAsyncResult mar)
		{
			MyAsyncResult result = mar as MyAsyncResult;
			try
			{
				IZennoRioDataCloudService service = (IZennoRioDataCloudService)result.AsyncState2;
				List<AccountInvite> list = result.AsyncState as List<AccountInvite>;

				ParseAccountInviteFromServer(list);
			}
			catch (Exception e)
			{
				Console.WriteLine("Exception getting OnGetAccountInvite from server\n" + e.ToString());
				throw;
			}
		}

		public void ParseAccountInviteFromServer(List<AccountInvite> list)
		{
			// Starting ten years back means any invite's last_modified replaces this, so an
			// empty-looking start date is never stored.
			DateTime lastestDate = DateTime.UtcNow.AddYears(-10);
			string accountId = accountMgr.CurrentAccountId;
			foreach (AccountInvite item in list)
			{
				item.sync_status = (int)SyncStatus.Synced;
				// find or create
				lock (sqliteMgr.Conn)
				{
					// try to get it
					if (sqliteMgr.Conn.Table<AccountInvite>().Where(u => u.id == item.id).Any())
					{
						sqliteMgr.Conn.Update(item);
					}
					// if not there, insert it
					else
					{
						sqliteMgr.Conn.Insert(item);
					}
				}
				// keep track of the latest record based on the last mod date
				if (lastestDate < item.last_modified)
				{
					lastestDate = item.last_modified;
				}
			}
			// if count is zero, just update so we can query next time
			if(list.Count() == 0)
			{
				SendObjectSyncedFromServer(list.ToArray());
				return;
			}
			lock (sqliteMgr.Conn)
			{
				if (sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId &&
                                                                   u.obj_name == "AccountInvite").Any())
				{
					var dataSyncObject = sqliteMgr.Conn.Table<DataSyncObj>().Where(
                        u => u.account_id == accountId && u.obj_name == "AccountInvite").First();
					// The stored time is one second past the newest record. For example, a newest
					// last_modified of 10:00:00 stores 10:00:01.
					dataSyncObject.sync_time = lastestDate.AddSeconds(1);
                    lock(lastSyncTimeDict)
					    lastSyncTimeDict["AccountInvite"] = dataSyncObject.sync_time;
					sqliteMgr.Conn.Update(dataSyncObject);
				}
				// if not, add the object
				else
				{
					DataSyncObj dataSyncObject = new DataSyncObj()
					{
						id = System.Guid.NewGuid().ToString(),
						account_id = accountMgr.CurrentAccountId,
						sync_time = lastestDate.AddSeconds(1)
					};
					// update the front end data
                    lock (lastSyncTimeDict)
                        lastSyncTimeDict["AccountInvite"] = dataSyncObject.sync_time;
					dataSyncObject.obj_name = "AccountInvite";
					sqliteMgr.Conn.Insert(dataSyncObject);
				}
			}
			SendObjectSyncedFromServer(list.ToArray());
		}

		#endregion

        #region Job


        #region Sync a single job from the cloud
			/// <summary>
			/// Ask the job sync service to cancel
			/// </summary>
			public static void CancelJobSync()
			{
				// The flag is static, so cancelling stops every job download in progress, not just
				// one. Each callback checks it before using its server result.
				_jobSyncCancelled = true;
			}

			/// <summary>
			/// Sync a job from the cloud, e.g. when join job and don't have the data locally
			/// </summary>
			/// <param name="job">The job obj that probably only has the ID</param>
			public void SyncJobFromCloud(Job job)
			{
				// Starting any download clears a cancel left over from an earlier one.
				_jobSyncCancelled = false;
				// Create an object to track the progress of downloading this job
				Guid statusId = System.Guid.NewGuid();
				JobSyncFromCloudStatus jobFromCloud = new JobSyncFromCloudStatus();
				jobFromCloud.job = job;
				// Callbacks find this status by statusId, so it must be in the dictionary before
				// the first request goes out.
				jobMgr.jobFromCloudDict.Add(statusId, jobFromCloud);
				if(job.sync_status == (int)SyncStatus.DeletedFromCloud)  // This means we really only want the session info, not the job
				{
					// A job marked DeletedFromCloud asks for sessions from ten years before its
					// last_modified, so older sessions are included.
					jobFromCloud.sessionLastModified = job.last_modified.AddYears(-10);
				}
				else
				{
					jobFromCloud.sessionLastModified = job.last_modified;
				}
				IZennoRioDataCloudService service = jobSync;
				JobSyncTransport jobSyncTransport = new JobSyncTransport()
				{
					service = jobSync,
					jobSyncStatusId = statusId,
				};
				try
				{
					Utility.GetResult(() =>
						service.GetJobSessions(accountMgr.User.usr_email, accountMgr.User.password,
						SqliteDatabaseMgr.Database, job.id, jobFromCloud.sessionLastModified, JobSyncStatus.MaxItemsToSync),
						OnGetJobSessions, jobSyncTransport);
				}
				catch (Exception /*e*/)
				{
					CancelJobSync();
				}

				jobMgr.JobSyncProgress = 0.0f;
				return;
			}

			/// <summary>
			/// Called repeatedly until a job is downloaded from cloud
			/// Requests of sessions are filtered by the latest session modified date.
			/// </summary>
			/// <param name="mar">Mar.</param>
			public void OnGetJobSessions(IAsyncResult mar)
			{
				MyAsyncResult result = mar as MyAsyncResult;
				JobSyncFromCloudStatus jobcloudStatus = null;
				try
				{
					JobSyncTransport jst = result.AsyncState2 as JobSyncTransport;
					jobcloudStatus = jobMgr.jobFromCloudDict[jst.jobSyncStatusId];
					JobSessionQueryStatus qs = result.AsyncState as JobSessionQueryStatus;
					// was server ok with request, no cancel, return true
					if (!_jobSyncCancelled && qs.Success)
					{
						jobMgr.BumpJobSyncProgress();
						// parse the data
						lock (sqliteMgr.Conn)
						{
							foreach (JobSession js in qs.jobSessions)
							{
								// only keep sessions that are not yet synced locally
								if (!sqliteMgr.Conn.Table<JobSession>().Where(u => u.id == js.id && u.sync_status == (int)SyncStatus.Synced).Any())
								{
									jobcloudStatus.jobSessionList.Add(js);
								}
							}
						}
						// if max returned, query again
						if (qs.jobSessions.Count() == JobSyncStatus.MaxItemsToSync)
						{
							jobcloudStatus.sessionLastModified = qs.jobSessions.Last().last_modified;
							Utility.GetResult(() =>
								jst.service.GetJobSessions(accountMgr.User.usr_email, accountMgr.User.password,
									SqliteDatabaseMgr.Database, jobcloudStatus.job.id,  jobcloudStatus.sessionLastModified, JobSyncStatus.MaxItemsToSync),
								OnGetJobSessions, jst);
						}
						// if there are any items we hopefuly downloaded, do so
						else if (jobcloudStatus.jobSessionList.Count() > 0)
						{
							// Each session gets an equal share of the progress bar. For example, 4
							// sessions gives 0.25 each.
							jobMgr._jobSyncProgressPerSession = 1/(float)jobcloudStatus.jobSessionList.Count();
							// Works are requested one session at a time, from the first in the list.
							jobcloudStatus.jobSessionIndex = 0;
							string sessionId = jobcloudStatus.jobSessionList[jobcloudStatus.jobSessionIndex].id;
							Utility.GetResult(() =>
								jst.service.GetSessionWorks(accountMgr.User.usr_email, accountMgr.User.password,SqliteDatabaseMgr.Database,
									sessionId, 0, JobSyncStatus.MaxItemsToSync),
								OnGetJobSessionWorks, jst);
						}
						// there's nothing (no more data) to download, therefore job is downloaded and complete
						else
						{
							// The job row is updated on its own thread, so the notification below
							// can run before the update finishes.
							new Thread(() =>
							{
								lock (sqliteMgr.Conn)
								{
									jobcloudStatus.job.sync_status = (int)SyncStatus.Synced;
									jobcloudStatus.job.added_to_server = true;
									sqliteMgr.Conn.Update(jobcloudStatus.job);
									subMgr.UpdateTotalTransactions (accountMgr.CurrentAccountId);
								}
								// Remove the status so we don't confuse ourselves with job sync recursive table object pointers
				                jobMgr.jobFromCloudDict.Remove(jst.jobSyncStatusId);
							}).Start();
							if(jobcloudStatus != null)
							{
								jobMgr.SendJobsChanged(jobcloudStatus.job.id);
							}
						}
					}
					// something went wrong, cancel
					else
					{
						// A failed or cancelled request marks the local job DeletedFromCloud and
						// drops its download status.
						jobcloudStatus = jobMgr.jobFromCloudDict[jst.jobSyncStatusId];
						new Thread(() =>
						{
							lock (sqliteMgr.Conn)
							{
								// must confirm that local copy is no more
								jobcloudStatus.job.sync_status = (int)SyncStatus.DeletedFromCloud;
								sqliteMgr.Conn.Update(jobcloudStatus.job);
							}
							// Remove the status so we don't confuse ourselves with job sync recursive table object pointers
			                jobMgr.jobFromCloudDict.Remove(jst.jobSyncStatusId);
						}).Start();
						if(jobcloudStatus != null)
						{
							jobMgr.SendJobsChanged(jobcloudStatus.job.id);
						}
					}
				}
				catch (Exception /*e*/)
				{
					CancelJobSync();
					if(jobcloudStatus != null)
					{
						jobMgr.SendJobsChanged(jobcloudStatus.job.id);
					}
					else
					{
						jobMgr.SendJobsChanged("");
					}
				}
			}

			/// <summary>
			/// Called repeatedly until a session is downloaded from cloud
			/// Requests of sessions are filtered by the latest session modified date.
			/// </summary>
			/// <param name="mar">Mar.</param>
			public void OnGetJobSessionWorks(IAsyncResult mar)
			{
				MyAsyncResult result = mar as MyAsyncResult;
				JobSyncFromCloudStatus jobcloudStatus = null;
				try
				{
					JobSyncTransport jst = result.AsyncState2 as JobSyncTransport;
					jobcloudStatus = jobMgr.jobFromCloudDict[jst.jobSyncStatusId];
					SessionWorkQueryStatus qs = result.AsyncState as SessionWorkQueryStatus;
					// was server ok with request, no cancel, return true
					if (!_jobSyncCancelled && qs.Success)
					{
						jobMgr.BumpJobSyncProgress();
						// parse the data
						foreach (SessionWork sw in qs.SessionWorks)
						{
							jobcloudStatus.jobSessionWorkList.Add(sw);
						}
						// Once a session's works are all in, the next session's works are requested;
						// the snapshots follow the last session's works.
						if (qs.Count < JobSyncStatus.MaxItemsToSync && ++jobcloudStatus.jobSessionIndex < jobcloudStatus.jobSessionList.Count)
						{
							jobcloudStatus.jobSessionWorkSeriesCount = 0;
							Utility.GetResult(() =>
								jst.service.GetSessionWorks(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database,
									jobcloudStatus.jobSessionList[jobcloudStatus.jobSessionIndex].id, 0, JobSyncStatus.MaxItemsToSync),
								OnGetJobSessionWorks, jst);
							return;
						}
						// no session works, go save
						if (jobcloudStatus.jobSessionWorkList.Count == 0) {                                                
							CommitSession (jobcloudStatus, jst);
							return;
						}
						// if max returned, query again
						jobcloudStatus.jobSessionWorkSeriesCount += qs.Count;
						if ((qs.Count == JobSyncStatus.MaxItemsToSync))
						{
							Utility.GetResult(() =>
								jst.service.GetSessionWorks(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database,
									jobcloudStatus.jobSessionList[jobcloudStatus.jobSessionIndex].id, jobcloudStatus.jobSessionWorkSeriesCount, JobSyncStatus.MaxItemsToSync),
								OnGetJobSessionWorks, jst);

						}
						else    // go follow the work list and request a single assetSnapshot
						{
							
							// A work's share of progress is its session's share split across the
							// works. For example, 0.25 across 5 works gives 0.05.
							jobMgr._jobSyncProgressPerWork = jobMgr._jobSyncProgressPerSession/jobcloudStatus.jobSessionWorkList.Count();
							// Snapshots are then fetched one work at a time, each starting from
							// offset 0.
							jobcloudStatus.jobSessionWorkIndex = 0;
							jobcloudStatus.assetSnapshotSeriesCount = 0;
							Utility.GetResult(() =>
								jst.service.GetAssetSnapshots(accountMgr.User.usr_email, accountMgr.User.password,
									SqliteDatabaseMgr.Database, jobcloudStatus.jobSessionWorkList[jobcloudStatus.jobSessionWorkIndex].id, 
									jobcloudStatus.assetSnapshotSeriesCount, JobSyncStatus.MaxItemsToSync),
								OnGetAssetSnapshots, jst);
							// This counts full snapshot pages for the current work and is passed
							// to UpdateJobSyncProgress.
							_snapshotBatchCount = 0;
						}
					}
					// something went wrong, cancel
					else
					{
						jobcloudStatus = jobMgr.jobFromCloudDict[jst.jobSyncStatusId];
						new Thread(() =>
						{
							lock (sqliteMgr.Conn)
							{
								// must confirm that local copy is no more
								jobcloudStatus.job.sync_status = (int)SyncStatus.DeletedFromCloud;
								sqliteMgr.Conn.Update(jobcloudStatus.job);
							}
							// Remove the status so we don't confuse ourselves with job sync recursive table object pointers
			                jobMgr.jobFromCloudDict.Remove(jst.jobSyncStatusId);
						}).Start();
						if(jobcloudStatus != null)
						{
							jobMgr.SendJobsChanged(jobcloudStatus.job.id);
						}
					}
				}
				catch (Exception/* e*/)
				{
					CancelJobSync();
					if(jobcloudStatus != null)
					{
						jobMgr.SendJobsChanged(jobcloudStatus.job.id);
					}
					else
					{
						jobMgr.SendJobsChanged("");
					}
				}
			}

			/// Called repeatedly until a session is downloaded from cloud
			/// Requests of sessions are filtered by the latest session modified date.
			public void OnGetAssetSnapshots(IAsyncResult mar)
			{
				MyAsyncResult result = mar as MyAsyncResult;
				JobSyncFromCloudStatus jobcloudStatus = null;
				try
				{
					JobSyncTransport jst = result.AsyncState2 as JobSyncTransport;
					jobcloudStatus = jobMgr.jobFromCloudDict[jst.jobSyncStatusId];
					AssetSnapQueryStatus qs = result.AsyncState as AssetSnapQueryStatus;
					// was server ok with request, no cancel, return true
					if (!_jobSyncCancelled && qs.Success)
					{
						// parse the data
						foreach (AssetSnapshot ss in qs.Snapshots)
						{
							jobcloudStatus.snapShotList.Add(ss);
						}
						// The snapshot offset is kept per work. Snapshots from all works collect
						// in one list.
						jobcloudStatus.assetSnapshotSeriesCount += qs.Count;
						// if max returned, query again
						if (qs.Count == JobSyncStatus.MaxItemsToSync)
						{
							Utility.GetResult(() =>
								jst.service.GetAssetSnapshots(accountMgr.User.usr_email, accountMgr.User.password,
									SqliteDatabaseMgr.Database, jobcloudStatus.jobSessionWorkList[jobcloudStatus.jobSessionWorkIndex].id,
									jobcloudStatus.assetSnapshotSeriesCount, JobSyncStatus.MaxItemsToSync),
								OnGetAssetSnapshots, jst);
							_snapshotBatchCount++;
						}
						// if there are any sessionWorks left, go do more work
						else 
						{
							// The index is advanced before the comparison, so after the last work
							// it equals the list count.
							if (++jobcloudStatus.jobSessionWorkIndex < jobcloudStatus.jobSessionWorkList.Count())
							{
								// A new work's snapshots start again from offset 0.
								jobcloudStatus.assetSnapshotSeriesCount = 0;
								Utility.GetResult(() =>
									jst.service.GetAssetSnapshots(accountMgr.User.usr_email, accountMgr.User.password,
										SqliteDatabaseMgr.Database, jobcloudStatus.jobSessionWorkList[jobcloudStatus.jobSessionWorkIndex].id, 
										jobcloudStatus.assetSnapshotSeriesCount, JobSyncStatus.MaxItemsToSync),
									OnGetAssetSnapshots, jst);
								_snapshotBatchCount = 0;
							}
							else
							{
								_snapshotBatchCount = 0;
								// Done ! Save to db
								CommitSession (jobcloudStatus, jst);
							}
						}
						// Progress is reported after every snapshot page, whichever branch was
						// taken.
						jobMgr.UpdateJobSyncProgress(jobcloudStatus, _snapshotBatchCount);
					}
					// something went wrong, cancel
					else
					{
						jobcloudStatus = jobMgr.jobFromCloudDict[jst.jobSyncStatusId];
						new Thread(() =>
						{
							lock (sqliteMgr.Conn)
							{
								// must confirm that local copy is no more
								jobcloudStatus.job.sync_status = (int)SyncStatus.DeletedFromCloud;
								sqliteMgr.Conn.Update(jobcloudStatus.job);
							}
							// Remove the status so we don't confuse ourselves with job sync recursive table object pointers
			                jobMgr.jobFromCloudDict.Remove(jst.jobSyncStatusId);
						}).Start();
						if(jobcloudStatus != null)
						{
							jobMgr.SendJobsChanged(jobcloudStatus.job.id);
						}
					}
				}
				catch (Exception /*e*/)
				{
					CancelJobSync();
					if(jobcloudStatus != null)
					{
						jobMgr.SendJobsChanged(jobcloudStatus.job.id);
					}
					else
					{
						jobMgr.SendJobsChanged("");
					}
				}
			}

			/// <summary>
			/// Sessions, works and snapshots are saved together on a background thread while
			/// holding the connection lock. The snapshot and work lists are not grouped by session,
			/// so every snapshot and work is written again for each session in the list.
			/// </summary>
			private void CommitSession(JobSyncFromCloudStatus jobcloudStatus, JobSyncTransport jobSyncTransport)
			{
				bool bMoreWork = false;
				Thread commitThread = new Thread(() =>
				{
					// now that we have all the snapshots and all the session works, save them to the DB !
					lock (sqliteMgr.Conn)
					{
						foreach (JobSession sess in jobcloudStatus.jobSessionList)
						{
							// get workers
							if (jobcloudStatus.jobSessionWorkList == null)
							{
								continue;
							}
							foreach (SessionWork sesswork in jobcloudStatus.jobSessionWorkList)
							{
								// get snapshots
								if (jobcloudStatus.snapShotList == null)
								{
									continue;
								}
								foreach (AssetSnapshot snap in jobcloudStatus.snapShotList)
								{
									if (snap.id == null)
									{
										continue;
									}
									// add if NOT exist, otherwise replace
									var query = sqliteMgr.Conn.Table<AssetSnapshot>().Where(u => u.id == snap.id && u.sync_status == (int)SyncStatus.PulledFromCloud);
									if (query.Any())
									{
										sqliteMgr.Conn.Update(snap);
									}
									else
									{
										sqliteMgr.Conn.Insert(snap);
									}
								}
								// add if NOT exist, otherwise replace
								var query2 = sqliteMgr.Conn.Table<SessionWork>().Where(u => u.id == sesswork.id && u.sync_status == (int)SyncStatus.PulledFromCloud);
								if (query2.Any())
								{
									sqliteMgr.Conn.Update(sesswork);
								}
								else
								{
									sqliteMgr.Conn.Insert(sesswork);
								}
							}
							// add if NOT exist, otherwise replace
							var query3 = sqliteMgr.Conn.Table<JobSession>().Where(u => u.id == sess.id && u.sync_status == (int)SyncStatus.PulledFromCloud);
							if (query3.Any())
							{
								sqliteMgr.Conn.Update(sess);
							}
							else
							{
								sqliteMgr.Conn.Insert(sess);
							}
						}

						if(jobcloudStatus.job == null)
						{
							throw new Exception("job must not be null");
						}

						// A job not yet marked PulledFromCloud is saved here for the first time
						// and then flags one more session round. A job that already has that
						// status is simply saved.
						if (jobcloudStatus.job.sync_status != (int)SyncStatus.PulledFromCloud)   // means we've done the job sync...need to query again with the sessions last modified date
						{
							jobcloudStatus.job.sync_status = (int)SyncStatus.PulledFromCloud;     // now we have the job, get its work
							// add if NOT exist, otherwise replace
							var query = sqliteMgr.Conn.Table<Job>().Where(u => u.id == jobcloudStatus.job.id);
							if (query.Any())
							{
								// An existing local job moves straight to Synced, overriding the
								// PulledFromCloud set just above.
								jobcloudStatus.job.sync_status = (int)SyncStatus.Synced;     // now we have the job, get its work
								sqliteMgr.Conn.Update(jobcloudStatus.job);
								subMgr.UpdateTotalTransactions (accountMgr.CurrentAccountId);
							}
							else
							{
								sqliteMgr.Conn.Insert(jobcloudStatus.job);
							}
							// need to go get the sessions again but this time for real now - we have the job, we have the work, now let's get all the details for this job
							bMoreWork = true;
						}
						else
						{
							// add if NOT exist, otherwise replace
							var query = sqliteMgr.Conn.Table<Job>().Where(u => u.id == jobcloudStatus.job.id);
							if (query.Any())
							{
								jobcloudStatus.job.sync_status = (int)SyncStatus.Synced;     // now we have the job, get its work
								sqliteMgr.Conn.Update(jobcloudStatus.job);
								subMgr.UpdateTotalTransactions (accountMgr.CurrentAccountId);
							}
							else
							{
								sqliteMgr.Conn.Insert(jobcloudStatus.job);
							}
						}
						// Remove the status so we don't confuse ourselves with job sync recursive table object pointers
						if (!bMoreWork)
		                	jobMgr.jobFromCloudDict.Remove(jobSyncTransport.jobSyncStatusId);
					}
				});
				commitThread.Start();
				commitThread.Join();

				// Exceptions from starting the next request or from the change notification are
				// swallowed here.
				try
				{
					if(bMoreWork)
					{
						Utility.GetResult(() =>
							jobSyncTransport.service.GetJobSessions(accountMgr.User.usr_email, accountMgr.User.password,
								SqliteDatabaseMgr.Database, jobcloudStatus.job.id, jobcloudStatus.sessionLastModified, JobSyncStatus.MaxItemsToSync),
							OnGetJobSessions, jobSyncTransport);
					}
					else
					{					
						jobMgr.SendJobsChanged(jobcloudStatus.job.id);
					}
				}
				catch (Exception)
				{
				}
			}

			/// <summary>
			/// Sync the job with the server - if not synced, always use the last_modified for sessions, force update of all job info
			/// </summary>
			/// <param name="job">Job.</param>
			public void SyncJobToCloud(Job job, JobSyncTransport jobSyncTrans)
			{
				// The connection lock stays held while the session or job is handed on for upload.
				lock (sqliteMgr.Conn)
				{
					// if this job has sessions, go for them first
					if (sqliteMgr.Conn.Table<JobSession>().Where(u => u.job_id == job.id && u.sync_status == (int)SyncStatus.PulledFromCloud).Any())
					{
						JobSession sess = sqliteMgr.Conn.Table<JobSession>().Where(u => u.job_id == job.id && u.sync_status == (int)SyncStatus.PulledFromCloud)
							.OrderBy(s => s.date_added).First();
						// If the session details fail to upload, listeners are notified and the
						// session itself is not sent.
						if (!SyncJobSessionDetailsToCloud(sess))
						{
							jobMgr.SendJobsChanged(job.id);
							return;
						}

						SyncSessionToCloud(sess, jobSyncTrans);
						return;
					}
					// there are no sessions or we have just synced them all, now do the job
					else
					{
						// The job is only sent once no session with PulledFromCloud status is
						// left.
						JobSyncStatus jobSyncStatus = jobMgr.jobSyncDict[jobSyncTrans.jobSyncStatusId];
						// take the last_modified date of the most recently added session in this job:
						JobSession sess = sqliteMgr.Conn.Table<JobSession>().Where(u => u.job_id == job.id)
							.OrderBy(s => s.date_added).LastOrDefault();
						if (sess != null)
							jobSyncStatus.sessionLastModified = sess.last_modified;

						SendJobToCloud(job, jobSyncTrans);
					}
				}
			}
			#endregion Sync a single job from the cloud
        #endregion Job

        #endregion Get from Server
    }
}
