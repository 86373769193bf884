/*
 * Merges a batch of server jobs into the local SQLite store and then pulls each job's work
 * sessions from the cloud service. Under a lock on the shared connection, new jobs are inserted,
 * and existing ones are either overwritten or partly merged depending on their local sync status
 * and timestamps. Crop input components are upserted in both cases. The newest server
 * last_modified seen, plus one second, is saved as the "Job" sync time in DataSyncObj and in
 * lastSyncTimeDict. Sessions are then fetched for each job id, either through a callback or
 * synchronously in pages, before job history is reloaded and listeners are told loading finished.
 */
using System;
using System.Linq;
using SQLite;
using System.Linq.Expressions;
using ZennoRio.AccountManagement;
using DorteTro;

namespace ZennoRio
{
	/// <summary>
	/// Sync mgr.
	/// </summary>
	public partial class SyncMgr
	{
		/// <summary>
		/// A null serv falls back to jobServ; serv is used only by the synchronous session fetch.
		/// </summary>
		private void ParseNewJobs(DataModel.Job[] jobs, Boolean asynchronous, Boolean forceReload, DorteTro.IZennoRioDataCloudService serv = null) {
			var toProcess = new string[jobs.Count()];
			int count = 0;
			if (serv == null) {
				serv = jobServ;
			}
			// An empty batch notifies listeners straight away but still runs the rest of the
			// method.
			if (jobs.Count() == 0) {
				this.SendOnDoneLoadingJobs();
			}
			lock (sqliteMgr.Conn) {
				// Starts ten years back so that any real job timestamp replaces it; every insert
				// and update branch below raises it to the server's last_modified.
				DateTime maxDate = DateTime.UtcNow.AddYears(-10);
				foreach (DataModel.Job serverJob in jobs) {
					// Ids are collected here so sessions can be fetched after the connection lock
					// is released.
					toProcess[count++] = serverJob.id;
					if (sqliteMgr.Conn.Table<DataModel.Job>().Where(u => u.id == serverJob.id).Any() == false) {
						// A new job that is not completed and has no task id is marked
						// AddedAttemptedSync; any other new job is marked Synced.
						if (serverJob.status != (int)DataModel.Job.JobStatus.Completed && string.IsNullOrEmpty(serverJob.task_id)) {
							//in the past, sync status ignored jobs and jobs without a task id.  if they are in state ignored or the user deleted the task, then delete it
							serverJob.sync_status = (int)DataModel.SyncStatus.AddedAttemptedSync;
						} else {
							serverJob.sync_status = (int)DataModel.SyncStatus.Synced;
						}
						// A missing last_worked_date defaults to date_added.
						if (serverJob.last_worked_date == null)
							serverJob.last_worked_date = serverJob.date_added;
						sqliteMgr.Conn.Insert(serverJob);
						if (maxDate < serverJob.last_modified)
							maxDate = serverJob.last_modified;
						//do crop_inputs
						if (serverJob.crop_inputs != null) {
							foreach (DataModel.CropInpJobComp component in serverJob.crop_inputs) {
								if(sqliteMgr.Conn.Table<DataModel.CropInpJobComp>().Where(u => u.id == component.id).Any() == false)
								{
									sqliteMgr.Conn.Insert(component);
								}else{
									sqliteMgr.Conn.Update(component);
								}
							}
						}
					} else { //exists in local store
						//update the job
						DataModel.Job job = sqliteMgr.Conn.Table<DataModel.Job>().Where(u => u.id == serverJob.id).First();
						// The server copy wins only when the local row is not a pending add and
						// the server is newer. The comparison uses the date and then whole
						// seconds, so sub-second differences are ignored. For example, local
						// 10:00:05.9 and server 10:00:05.2 both give 36005 seconds, so the code
						// takes the else branch.
						if (job.sync_status != (int)DataModel.SyncStatus.Added
							&& job.sync_status != (int)DataModel.SyncStatus.AddedAttemptedSync
							&& ((job.last_modified.Date < serverJob.last_modified.Date)
							|| (job.last_modified.Date == serverJob.last_modified.Date && ((int)job.last_modified.TimeOfDay.TotalSeconds < (int)serverJob.last_modified.TimeOfDay.TotalSeconds)))) {
							//in that case don't worry about sync status, it should get overwritten
							job.sync_status = (int)DataModel.SyncStatus.Modified;
							job.is_deleted = serverJob.is_deleted;
							job.activity_id = serverJob.activity_id;
							job.comments = serverJob.comments;
							job.crop_id = serverJob.crop_id;
							job.crop_inputs = serverJob.crop_inputs;
							job.due_date = serverJob.due_date;
							job.field_id = serverJob.field_id;
							job.operator_id = serverJob.operator_id;
							job.job_type = serverJob.job_type;
							job.status = serverJob.status;
							job.vehicle_id = serverJob.vehicle_id;
							job.has_applied_image = serverJob.has_applied_image;
							// last_worked_date and area_worked only move forward: each keeps the
							// later or larger of the local and server values.
							if (serverJob.last_worked_date != null) {
								if (job.last_worked_date == null || job.last_worked_date < serverJob.last_worked_date) {
									job.last_worked_date = serverJob.last_worked_date;
								}
							}
							if (serverJob.area_worked > job.area_worked) {
								job.area_worked = serverJob.area_worked;
							}
							sqliteMgr.Conn.Update(job);
							if (maxDate < serverJob.last_modified) {
								maxDate = serverJob.last_modified;
							}
						} else {
							//deal with a situation where the user may have completed the job but the sync didn't happen or user marked as complete later
							if (serverJob.status == (int)DataModel.Job.JobStatus.Completed) {
								serverJob.sync_status = (int)DataModel.SyncStatus.Synced;
								sqliteMgr.Conn.Update(serverJob);
								if (maxDate < serverJob.last_modified) {
									maxDate = serverJob.last_modified;
								}
							} else {
								job.is_deleted = serverJob.is_deleted;
								job.has_applied_image = serverJob.has_applied_image;
								if (serverJob.last_worked_date != null) {
									if (job.last_worked_date == null || job.last_worked_date < serverJob.last_worked_date) {
										job.last_worked_date = serverJob.last_worked_date;
									}
								}
								if (serverJob.area_worked > job.area_worked) {
									job.area_worked = serverJob.area_worked;
								}
								sqliteMgr.Conn.Update(job);
								if (maxDate < serverJob.last_modified) {
									maxDate = serverJob.last_modified;
								}
							}
						}
						if (serverJob.crop_inputs != null) {
							foreach (DataModel.CropInpJobComp component in serverJob.crop_inputs) {
								if (sqliteMgr.Conn.Table<DataModel.CropInpJobComp>().Where(u => u.id == component.id).Any() == false) {
									sqliteMgr.Conn.Insert(component);
								} else {
									sqliteMgr.Conn.Update(component);
								}
							}
						}
					}
				}//done with for loop.
				// The stored sync time is one second past the newest last_modified; for example, a
				// newest value of 12:00:00 stores 12:00:01.
				if (jobs.Count() > 0) {
					subMgr.UpdateTotalTransactions(accountMgr.CurrentAccountId);
					// Taking the same lock again is allowed because C# Monitor locks are
					// re-entrant on the owning thread.
					lock (sqliteMgr.Conn) {
						//update last syncdate for the account for this obj
						if (sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountMgr.CurrentAccountId && u.obj_name == "Job").Any() == true) {
							var dso = sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountMgr.CurrentAccountId && u.obj_name == "Job").First();
							dso.sync_time = maxDate.AddSeconds(1);
							lock (lastSyncTimeDict) {
								lastSyncTimeDict["Job"] = dso.sync_time;
							}
							sqliteMgr.Conn.Update(dso);
						} else {
							DataSyncObj dso = new DataSyncObj();
							dso.id = Guid.NewGuid().ToString();
							dso.account_id = accountMgr.CurrentAccountId;
							dso.sync_time = maxDate.AddSeconds(1);
							lock (lastSyncTimeDict) {
								lastSyncTimeDict["Job"] = dso.sync_time;
							}
							dso.obj_name = "Job";
							sqliteMgr.Conn.Insert(dso);
						}
					}
				}
			}
			jobCount = toProcess.Length;
			foreach (var id in toProcess) {
				JobWorkedArea jwa = new JobWorkedArea();
				jwa.jobID = id;
				jwa.serv = this.service;
				try {
					if (asynchronous) {
						// Hands the request, OnGetJobSessionsByDate and jwa to Utility.GetResult
						// instead of processing the results here.
						Utility.GetResult(() => service.GetJobSessions(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, jwa.jobID, DateTime.UtcNow.AddYears(-7), JobSyncStatus.MaxItemsToSync), OnGetJobSessionsByDate, jwa);
					} else {
						DataModel.JobSessionQueryStatus res = null;
						DateTime since = DateTime.UtcNow.AddYears(-7);
						// Pages through sessions: since advances to the newest session
						// last_modified, and the loop repeats while a page comes back full at
						// MaxItemsToSync items.
						do {
							if (Reachability.IsHostReachable()) {
								res = serv.GetJobSessions(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, jwa.jobID, since, JobSyncStatus.MaxItemsToSync);
								if (res.Success == true) {
									lock (sqliteMgr.Conn) {
										foreach (DataModel.JobSession session in res.jobSessions) {
											if (session.last_modified > since) {
												since = session.last_modified;
											}
											// Only sessions not already stored are inserted; each
											// raises the job's last_worked_date to the session's
											// date_added if that is later.
											if (sqliteMgr.Conn.Table<DataModel.JobSession>().Where(u => u.id == session.id).Any() == false) {
												sqliteMgr.Conn.Insert(session);
												var theJobId = res.JobId;
												var job = sqliteMgr.Conn.Table<DataModel.Job>().Where(u => u.id == theJobId).First();
												if (job.last_worked_date == null || job.last_worked_date < session.date_added) {
													job.last_worked_date = session.date_added;
													sqliteMgr.Conn.Update(job);
												}
											}
										}
									}
								}
							} else {//show old sessions	
								// When the host is unreachable and a reload is forced, the code
								// shows existing history and returns, skipping the remaining jobs.
								if (forceReload) {
									LoadJobHistory();
									SyncingHistory = false;
									return;
								}
							}
						} while (res.Success == true && res.jobSessions.Count() == JobSyncStatus.MaxItemsToSync);
					}
				} catch (Exception) {
					// A synchronous forced reload stops at the first exception and returns without
					// reloading history; otherwise the exception is swallowed and the next job is
					// tried.
					if (!asynchronous & forceReload) {
						//bail out - don't update LastSyncTime
						SyncingHistory = false;
						this.SendOnDoneLoadingJobs();
						return;//service.GetJobSessions threw an exception;
					}
				}
			}
			// The synchronous path reloads history once, after all jobs are processed.
			if (!asynchronous) {
				if (forceReload || jobCount != 0) {
					LoadJobHistory();
					SyncingHistory = false;
				}
			}
			// An empty batch clears the syncing flag and notifies listeners here as well.
			if (jobCount == 0) {
				SyncingHistory = false;
				this.SendOnDoneLoadingJobs();
				return;
			}
		}
	}
}
