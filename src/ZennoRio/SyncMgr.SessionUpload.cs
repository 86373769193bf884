/*
 * Uploads a job's locally stored sessions to the cloud service as a chain of asynchronous calls,
 * where each result callback starts the next step. For a session, the oldest unsynced work goes
 * first: its unsynced asset snapshots are sent in capped batches, then the work itself. The
 * session is looked at again until no unsynced work remains, and then the session and finally the
 * owning job are sent. One chain's progress is kept in the JobSyncStatus stored in
 * jobMgr.jobSyncDict under the transport's id, and the upload steps lock sqliteMgr.Conn around
 * their database reads and writes. A failed reply marks the job NotSynced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using System.ServiceModel;
using System.Collections.Concurrent;

using System.Threading;

using DorteTro;
using DataModel;

using SQLite;
using ZennoRio.AccountManagement;


namespace ZennoRio
{
	public partial class SyncMgr
	{		
		public static Thread				BackGroundMgrThread = null;
		private static int					secondsToSyncFromServer = 180;
		private static int					secondsToSyncToServer = 300;
		private static int					secondsToStaticSyncFROMServer = 300;
		private static int					secondsToSyncInboxFromServer = 300;
		private static int					secondsToSyncJobFromServer = 300;
		/// <summary>
		/// Created when the type is initialised; the upload methods here call the service carried
		/// in each JobSyncTransport instead.
		/// </summary>
		public static IZennoRioDataCloudService	jobSync = SyncServiceConnectionFactory.GetConnection();
		/// <summary>
		/// Checked by the snapshot, work and session callbacks; while true, those callbacks take
		/// their failure path and the chain stops.
		/// </summary>
		private static bool					_jobSyncCancelled = false;
		private static int					_snapshotBatchCount = 0;

		/// <summary>
		/// Entry step for one session. It hands the oldest unsynced SessionWork to the work step,
		/// and only when none is left does it send the session record. OnSessionWorkAdded calls
		/// back here after each work is done, so the session is revisited until all its work is
		/// Synced.
		/// </summary>
		public void SyncSessionToCloud( DataModel.JobSession session , JobSyncTransport jobSyncTrans)
		{
			// Storing the session here lets the later callbacks, which receive only the transport,
			// find it again.
			JobSyncStatus	jobSyncStatus = jobMgr.jobSyncDict[jobSyncTrans.jobSyncStatusId];
			jobSyncStatus.session = session;

			lock(sqliteMgr.Conn)
			{
				var anyWork = sqliteMgr.Conn.Table<DataModel.SessionWork>().Where(u => u.session_id == session.id && u.sync_status == DataModel.BaseEntity.SyncType.NotSynced).Any();

				if (anyWork)
				{
					// Same filter as the Any check, ordered by date_added so the oldest work goes
					// first.
					DataModel.SessionWork			sessWork = sqliteMgr.Conn.Table<DataModel.SessionWork>().Where(u => u.session_id == session.id && u.sync_status == DataModel.BaseEntity.SyncType.NotSynced).OrderBy(sess => sess.date_added).First();
					jobSyncStatus.sessionWork = sessWork;
					SyncSessionWorkToCloud( sessWork , jobSyncTrans);
				}
				else
				{
					SendSessionToCloud(session, jobSyncTrans);
				}
			}
		}

		/// <summary>
		/// Sends a work's snapshots before the work itself. Each batch's reply reaches
		/// OnAddAssetSnapShots, which marks the batch and calls back here. With 25 unsynced
		/// snapshots and a limit of 10, the calls send 10, 10 and 5; the fourth call finds none
		/// left and sends the work.
		/// </summary>
		public void SyncSessionWorkToCloud( DataModel.SessionWork sessWork , JobSyncTransport jobSyncTran)
		{
			JobSyncStatus	jobSyncStatus = jobMgr.jobSyncDict[jobSyncTran.jobSyncStatusId];
			jobSyncStatus.sessionWork = sessWork;

			lock(sqliteMgr.Conn)
			{
				// Snapshots are sent in batches of at most MaxItemsToSync. When no unsynced
				// snapshot is left for this work, the work itself is sent.
				if (sqliteMgr.Conn.Table<DataModel.AssetSnapshot>().Where(u => u.sessionWork_id == sessWork.id && u.sync_status == DataModel.BaseEntity.SyncType.NotSynced).Any())
				{
					DataModel.AssetSnapshot[]	snaps = sqliteMgr.Conn.Table<DataModel.AssetSnapshot>().Where(u => u.sessionWork_id == sessWork.id && u.sync_status == DataModel.BaseEntity.SyncType.NotSynced).Take(JobSyncStatus.MaxItemsToSync).ToArray();
					// Take already caps the array, so this is simply the batch length;
					// OnAddAssetSnapShots uses it to know how many rows to mark.
					jobSyncStatus.CountCurrentlySyncing = Math.Min(JobSyncStatus.MaxItemsToSync, snaps.Count() );

					// The boolean reply and the transport reach OnAddAssetSnapShots as AsyncState
					// and AsyncState2 of MyAsyncResult.
					Utility.GetResult(() => jobSyncTran.service.AddAssetSnapshots( accountMgr.User.usr_email , accountMgr.User.password , SqliteDatabaseMgr.Database , snaps), OnAddAssetSnapShots, jobSyncTran);
				}
				else
				{
					SendSessionWorkToCloud( sessWork , jobSyncTran);
				}
			}
		}

		public void OnAddAssetSnapShots(IAsyncResult mar)
		{
			MyAsyncResult		amr = mar as MyAsyncResult;
			JobSyncStatus		jobSyncStatus = null;

			try
			{
				JobSyncTransport	jobSyncTransport =  (JobSyncTransport) amr.AsyncState2;
				jobSyncStatus	= jobMgr.jobSyncDict[jobSyncTransport.jobSyncStatusId];

				bool	success = (bool)amr.AsyncState;

				if (!SyncMgr._jobSyncCancelled && success)
				{
					// The batch just sent is marked Synced under the connection lock before the
					// next batch is queried.
					lock(sqliteMgr.Conn)
					{
						DataModel.SessionWork		sessWork = jobSyncStatus.sessionWork;
						// Rows are chosen by re-running the send's query with the stored count,
						// rather than from the array that was sent.
						foreach (DataModel.AssetSnapshot snap in sqliteMgr.Conn.Table<DataModel.AssetSnapshot>().Where(u => u.sessionWork_id == sessWork.id && u.sync_status == DataModel.BaseEntity.SyncType.NotSynced).Take(jobSyncStatus.CountCurrentlySyncing).ToArray())
						{
							snap.sync_status = DataModel.BaseEntity.SyncType.Synced;
							sqliteMgr.Conn.Update(snap);
						}
						sqliteMgr.Conn.Update(sessWork);
					}

					// any more ??
					SyncSessionWorkToCloud( jobSyncStatus.sessionWork , jobSyncTransport);

					// add in the number of assets we have just synced...
					jobMgr._syncedSnapshotCount += jobSyncStatus.CountCurrentlySyncing;
					jobMgr.UpdateJobSyncProgress();
				}
				else
				{
					// On failure or cancellation the job is marked NotSynced on a separate thread.
					// Unlike the other callbacks, this path leaves the jobSyncDict entry in place.
					JobSyncStatus		jobsyncStatus = jobMgr.jobSyncDict[jobSyncTransport.jobSyncStatusId];
					new Thread( () => { lock(sqliteMgr.Conn) { jobsyncStatus.job.sync_status = DataModel.BaseEntity.SyncType.NotSynced; sqliteMgr.Conn.Update(jobsyncStatus.job); } } ).Start();

					jobMgr.SendJobsChanged( jobsyncStatus.job.id );
				}
			}
			catch (Exception ex)
			{
				// Any exception, such as a missing dictionary entry or a bad cast of the reply,
				// ends the chain. Listeners get the job id if it was found, otherwise an empty id.
				if (jobSyncStatus != null)
					jobMgr.SendJobsChanged( jobSyncStatus.job.id );
				else
					jobMgr.SendJobsChanged( "" );
			}
		}

		// result handler callback when we have synced a jobsession
		public void OnSessionAdded(IAsyncResult mar)
		{
			MyAsyncResult		amr = mar as MyAsyncResult;
			JobSyncStatus		jobSyncStatus = null;

			try
			{
				JobSyncTransport	jobSyncTransport =  (JobSyncTransport) amr.AsyncState2;
				jobSyncStatus	= jobMgr.jobSyncDict[jobSyncTransport.jobSyncStatusId];

				DataModel.JobSessionStatus jss = amr.AsyncState as DataModel.JobSessionStatus;

				// If the reply is not a JobSessionStatus, jss is null, and reading Success throws
				// into the catch.
				if (!SyncMgr._jobSyncCancelled && jss.Success )
				{
					jobMgr.BumpJobSyncProgress();

					// Kept so the job step can send this date, unless the job has a
					// last_worked_date, which SendJobToCloud uses instead.
					jobSyncStatus.sessionLastModified = jss.date;

					// This runs on its own thread, so SyncJobToCloud below may start before the
					// session row is saved as Synced.
					new Thread( () =>
							{ 
								lock(sqliteMgr.Conn) 
								{ 
									jobSyncStatus.session.sync_status = DataModel.BaseEntity.SyncType.Synced; 
									jobSyncStatus.session.last_modified = jss.date;
									sqliteMgr.Conn.Update(jobSyncStatus.session); 
								} 
							}
					).Start();

					// push the owning job to the cloud, if we have just synced a session
					SyncJobToCloud(jobSyncStatus.job , jobSyncTransport);
				}
				else
				{
					// Failure path: mark the job NotSynced, then remove this chain's entry from
					// jobSyncDict.
					JobSyncStatus		jobsyncStatus = jobMgr.jobSyncDict[jobSyncTransport.jobSyncStatusId];
					new Thread( () =>
							{ 
								lock(sqliteMgr.Conn) 
								{ 
									jobsyncStatus.job.sync_status = DataModel.BaseEntity.SyncType.NotSynced; 
									sqliteMgr.Conn.Update(jobsyncStatus.job); 
								} 

								jobMgr.jobSyncDict.Remove( jobSyncTransport.jobSyncStatusId );
							}
					).Start();

					jobMgr.SendJobsChanged( jobsyncStatus.job.id );
				}
			}
			catch (Exception ex)
			{
				if (jobSyncStatus != null)
					jobMgr.SendJobsChanged( jobSyncStatus.job.id );
				else
					jobMgr.SendJobsChanged( "" );
			}
		}

		// result handler callback when we have synced a jobsessionwork
		public void OnSessionWorkAdded(IAsyncResult mar)
		{
			MyAsyncResult		rar = mar as MyAsyncResult;
			JobSyncStatus		jobSyncStatus = null;

			try
			{
				JobSyncTransport	jobSyncTransport =  (JobSyncTransport) rar.AsyncState2;
				jobSyncStatus	= jobMgr.jobSyncDict[jobSyncTransport.jobSyncStatusId];

				bool	success = (bool)rar.AsyncState;

				if (!SyncMgr._jobSyncCancelled && success )
				{
					jobMgr.BumpJobSyncProgress();

					// set to synced
								lock(sqliteMgr.Conn) 
								{ 
									jobSyncStatus.sessionWork.sync_status = DataModel.BaseEntity.SyncType.Synced; 
									sqliteMgr.Conn.Update(jobSyncStatus.sessionWork); 
								} 

					// sync the jobsession details if necessary
					if ( !SyncJobSessionDetailsToCloud( jobSyncStatus.session) )
					{
						jobMgr.SendJobsChanged( jobSyncStatus.job.id );
						return;
					}

					// Loops back to pick the session's next unsynced work, or to send the session
					// once none is left.
					SyncSessionToCloud(jobSyncStatus.session , jobSyncTransport);

				}
				else
				{
					JobSyncStatus		jobsyncStatus = jobMgr.jobSyncDict[jobSyncTransport.jobSyncStatusId];
					new Thread( () =>
							{ 
								lock(sqliteMgr.Conn) 
								{ 
									jobsyncStatus.job.sync_status = DataModel.BaseEntity.SyncType.NotSynced; 
									sqliteMgr.Conn.Update(jobsyncStatus.job); 
								} 

								jobMgr.jobSyncDict.Remove( jobSyncTransport.jobSyncStatusId );
							}
					).Start();

					if ( jobSyncStatus != null )
						jobMgr.SendJobsChanged( jobSyncStatus.job.id );
				}
			}
			catch (Exception ex)
			{
				if (jobSyncStatus != null)
					jobMgr.SendJobsChanged( jobSyncStatus.job.id );
				else
					jobMgr.SendJobsChanged( "" );
			}
		}

		/// <summary>
		/// The boolean reply goes to OnSessionWorkAdded.
		/// </summary>
		public void SendSessionWorkToCloud( DataModel.SessionWork sessWork , JobSyncTransport jobSyncTrans)
		{
			Utility.GetResult(() => jobSyncTrans.service.AddSessionWork( accountMgr.User.usr_email , accountMgr.User.password , SqliteDatabaseMgr.Database , sessWork) , OnSessionWorkAdded, jobSyncTrans);
		}

		/// <summary>
		/// The JobSessionStatus reply goes to OnSessionAdded.
		/// </summary>
		public void SendSessionToCloud( DataModel.JobSession session , JobSyncTransport jobSyncTrans)
		{
			Utility.GetResult(() => jobSyncTrans.service.AddJobSession( accountMgr.User.usr_email , accountMgr.User.password , SqliteDatabaseMgr.Database , session) , OnSessionAdded, jobSyncTrans);
		}

		/// <summary>
		/// Final upload step; JobSyncProgress is held at 0.99 while the job is in flight. The date
		/// sent with the job is its last_worked_date when set, otherwise the session date stored by
		/// OnSessionAdded.
		/// </summary>
		public void SendJobToCloud( DataModel.Job job , JobSyncTransport jobSyncTran)
		{
			jobMgr.JobSyncProgress = 0.99f;

			JobSyncStatus			jobSyncStatus = jobMgr.jobSyncDict[jobSyncTran.jobSyncStatusId];

			if ( job.last_worked_date != null )
				jobSyncStatus.sessionLastModified = (System.DateTime) job.last_worked_date;

			Utility.GetResult(() => jobSyncTran.service.AddJob( accountMgr.User.usr_email , accountMgr.User.password , SqliteDatabaseMgr.Database , job , jobSyncStatus.sessionLastModified) , OnAddJob, jobSyncTran);
		}

		/// <summary>
		/// On success, a new thread gives the job row Synced, added_to_server and the server's
		/// LastModified, recounts the account's transactions, removes the chain's entry and
		/// notifies listeners. A failed reply marks the job NotSynced and removes the entry without
		/// notifying. _jobSyncCancelled is not checked here.
		/// </summary>
		public void OnAddJob(IAsyncResult mar)
		{
			MyAsyncResult		amr = mar as MyAsyncResult;
			JobSyncStatus		jobSyncStatus = null;

			try
			{
				JobSyncTransport	jobSyncTransport =  (JobSyncTransport) amr.AsyncState2;
				jobSyncStatus	= jobMgr.jobSyncDict[jobSyncTransport.jobSyncStatusId];

				DataModel.JobServerSyncStatus		status = amr.AsyncState as DataModel.JobServerSyncStatus;

				// A reply that is not a JobServerSyncStatus leaves status null, and this line then
				// throws into the catch.
				if ( status.Success )
				{
					new Thread( () =>
												{ 
													lock(sqliteMgr.Conn) 
													{ 
														jobSyncStatus.job.sync_status = DataModel.BaseEntity.SyncType.Synced; 
														jobSyncStatus.job.added_to_server = true;
														jobSyncStatus.job.last_modified = status.LastModified; 
														sqliteMgr.Conn.Update(jobSyncStatus.job);
														subMgr.UpdateTotalTransactions(accountMgr.CurrentAccountId);  
													} 

													jobMgr.jobSyncDict.Remove( jobSyncTransport.jobSyncStatusId );

													// inform rest of app about syncing
													if ( jobSyncStatus != null )
														jobMgr.SendJobsChanged( jobSyncStatus.job.id );
												}
					).Start();
				}
				else
				{
					JobSyncStatus		jobsyncStatus = jobMgr.jobSyncDict[jobSyncTransport.jobSyncStatusId];
					new Thread( () =>
							{ 
								lock(sqliteMgr.Conn) 
								{ 
									jobsyncStatus.job.sync_status = DataModel.BaseEntity.SyncType.NotSynced; 
									sqliteMgr.Conn.Update(jobsyncStatus.job); 
								} 

								jobMgr.jobSyncDict.Remove( jobSyncTransport.jobSyncStatusId );
							}
					).Start();
				}
			}
			catch (Exception ex)
			{
				if (jobSyncStatus != null)
					jobMgr.SendJobsChanged( jobSyncStatus.job.id );
				else
					jobMgr.SendJobsChanged( "" );
			}
		}


		#region App Update Functions

		/// <summary>
		/// Reports a version change to the server and uses the service field when serv is null. The
		/// old version comes from the user's AccountSettings row and stays empty if there is no row
		/// or the stored value is blank. Both versions pass through
		/// AppUpdateController.ExtractVersion. SyncSetup runs only when the server returns true;
		/// any exception is written to the console and rethrown.
		/// </summary>
		public bool PerformAppUpdateOnServer( string newVersion , IZennoRioDataCloudService serv = null)
		{
			if (serv == null)
				serv = service;

			try
			{
				string			oldVersion = "";
				string			usr_email = accountMgr.User.usr_email;

				lock(sqliteMgr.Conn)
				{
					if (sqliteMgr.Conn.Table<AccountSettings>().Where( u => u.user_id ==  usr_email).Any())
					{
						oldVersion = sqliteMgr.Conn.Table<AccountSettings>().Where( u => u.user_id ==  usr_email).First().CurrentAppVersion;
					}
				}

				string		oldVer = "";
				if ( !string.IsNullOrEmpty(oldVersion) ) oldVer = AppUpdateController.ExtractVersion( oldVersion );

				string		newVer = AppUpdateController.ExtractVersion( newVersion );


				bool success = serv.UpdateAndroidAppVersion(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, oldVer , newVer );

				if (success)
				{
					SyncSetup();
				}

				return success;
			}
			catch(Exception ex)
			{
				Console.WriteLine( "Exception performing app update on server\n" + ex );
				throw;
			}
		}

		/// <summary>
		/// Pairs an EndAsyncNamedObj delegate with an object name; the constructor leaves service
		/// unset.
		/// </summary>
		private class NamedAsyncHelper<T> where T : DataModel.BaseEntity, new()
		{
			public string objName;
			public IZennoRioDataCloudService service;

			public EndAsyncNamedObj<T> del;

			public NamedAsyncHelper(EndAsyncNamedObj<T> delName, string _objName)
			{
				del = delName;
				objName = _objName;
			}
		}
		#endregion

		/// <summary>
		/// Returns the job together with its session that has the latest date_added, or a null
		/// LastSession when the job has none.
		/// </summary>
		private JobWithLastSession GetJobWithLastSession( DataModel.Job job )
		{
			JobWithLastSession		result = new JobWithLastSession();
			result.Job = job;
			result.LastSession = sqliteMgr.Conn.Table<DataModel.JobSession>().Where(s => s.job_id == job.id).OrderBy(s => s.date_added).LastOrDefault();
			return result;
		}

		/// <summary>
		/// Runs the same query and returns the same result as GetJobWithLastSession.
		/// </summary>
		private JobWithLastSession GetJobWithLatestSession( DataModel.Job job )
		{
			JobWithLastSession		result = new JobWithLastSession();
			result.Job = job;
			result.LastSession = sqliteMgr.Conn.Table<DataModel.JobSession>().Where(s => s.job_id == job.id).OrderBy(s => s.date_added).LastOrDefault();
			return result;
		}

		/// <summary>
		/// Holds a job id together with a service reference.
		/// </summary>
		public class JobWorkedArea
		{
			public string					jobID;
			public IZennoRioDataCloudService	serv;
		}

		public class JobWithLastSession
		{
			public DataModel.Job			Job;
			public DataModel.JobSession		LastSession;
		}
	}
}
