/*
 * Downloads job sessions one page at a time, stores the new ones in SQLite and moves each job's
 * last_worked_date forward. It then rebuilds the cached work history once the shared jobCount
 * counter reaches zero. ReloadWorkHistory reads the account's non-deleted jobs and builds
 * HistoryDetails entries with activity, field, crop and summed session area. It splits them into
 * manual and GPS lists with id-to-index dictionaries and swaps these into DataCacheMgr under a
 * lock. LoadScouting turns stored scoutings into ScoutDetail entries for FieldHistMgr. Every
 * database access here is serialized by locking sqliteMgr.Conn.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DorteTro;
using DataModel;
using JobStatus = DataModel.Job.JobStatus;
using SQLite;

namespace ZennoRio
{
	public partial class SyncMgr
	{
		/// <summary>
		/// Job work areas.
		/// </summary>
		private void OnGetJobSessionsByDate(IAsyncResult ar)
		{
			// This method is the callback for every page of a job's sessions, and jobCount is
			// decremented only on a job's final page or on failure.
			try
			{
				// AsyncState2 is the JobWorkedArea passed as the last argument to
				// Utility.GetResult, so it carries the job id into the follow-up request below.
				JobWorkedArea jwa = (JobWorkedArea)(ar as MyAsyncResult).AsyncState2;
				JobSessionQueryStatus jobSessionQuery = ar.AsyncState as JobSessionQueryStatus;

				// When the query fails, nothing is stored and only jobCount is decremented, so
				// that job's sessions are fetched again on a later sync.
				if (jobSessionQuery.Success == true)
				{
					lock (sqliteMgr.Conn)
					{					
						foreach (JobSession session in jobSessionQuery.jobSessions)
						{
							// A session already stored with the same id is skipped, so an
							// overlapping page neither inserts it twice nor touches
							// last_worked_date again.
							if (sqliteMgr.Conn.Table<JobSession>().Where(u => (u.id == session.id)).Any<JobSession>() == true)
								continue;

							//Add the job session to the database.
							sqliteMgr.Conn.Insert(session);

							//Update last update info for this job.
							string jobId = jobSessionQuery.JobId;							
							var dataTable = sqliteMgr.Conn.Table<Job>();
                            // First throws if no Job row has this id; the catch below then
                            // decrements jobCount and reports loading as done.
                            var record = dataTable.Where(u => (u.id == jobId)).First();

							//Only update when the newly added job session date_added is later than the last_worked_date.
							if (record.last_worked_date != null && !(record.last_worked_date < session.date_added))
								continue;

							// Example: with last_worked_date at 10:00, a 09:00 session is skipped
							// and an 11:00 session moves it to 11:00; a null last_worked_date
							// always takes the session date.
							record.last_worked_date = session.date_added;

							//Update.
							sqliteMgr.Conn.Update(record);
						}
					}

					//Request next set of results.
					if (jobSessionQuery.jobSessions.Count() == JobSyncStatus.MaxItemsToSync)
					{
						// A page holding exactly MaxItemsToSync items may not be the last, so the
						// next page starts at this page's last last_modified and comes back into
						// this method with the same jwa; when the total is an exact multiple, one
						// extra request returns a short page and ends the loop.
						Utility.GetResult(() => service.GetJobSessions(
                            accountMgr.User.usr_email,
                            accountMgr.User.password,
                            SqliteDatabaseMgr.Database,
                            jwa.jobID,
                            jobSessionQuery.jobSessions.Last().last_modified,
                            JobSyncStatus.MaxItemsToSync),
							OnGetJobSessionsByDate, jwa);
					}
					else
					{
						//Last download.  Load History after query returns.
						jobCount--;
					}
				}
				else
				{
					//Query failed. Resync next time.
					jobCount--;
				}
			}
			catch (Exception)
			{
				//Download failed. Resync next time.
				jobCount--;
				// Listeners are notified even while other jobs are still outstanding; if this
				// decrement reaches zero, the block below notifies again.
				SendOnDoneLoadingJobs();
			}

			// Only the callback that brings jobCount to zero rebuilds the history and stamps
			// HistoryUpdateTime.
			if (jobCount == 0)
			{
				ReloadWorkHistory();

				if (accountMgr.CurrentAccountSettings != null)
				{
					lock (AccountSettings.HistoryUpdateTimeObj)
					{
						// The timestamp is set under HistoryUpdateTimeObj and then persisted in a
						// separate step under the connection lock.
						accountMgr.CurrentAccountSettings.HistoryUpdateTime = DateTime.Now;
					}
                    lock (sqliteMgr.Conn)
					{
                        sqliteMgr.Conn.Update(accountMgr.CurrentAccountSettings);
					}
				}
                
                SendOnDoneLoadingJobs();
			}
		}

		/// <summary>
		/// Builds one ScoutDetail for each of the current account's scoutings and passes the list
		/// to FieldHistMgr.
		/// </summary>
		public void LoadScouting()
		{
			string accountId = accountMgr.CurrentAccountId;

			List<ScoutDetail> scoutList = new List<ScoutDetail>();

			lock (sqliteMgr.Conn)
			{
				//Iterate through all the scoutings.
				foreach (ScoutingInfo item in sqliteMgr.Conn.Table<ScoutingInfo>().Where(u => (u.account_id == accountId)))
				{
					// Scoutings with no field_id, or whose Field or CategoryType row is missing,
					// are dropped rather than added with placeholder names.
					if (!string.IsNullOrEmpty(item.field_id))
					{
                        string field_id = item.field_id;
                        var fieldTable = sqliteMgr.Conn.Table<Field>();
                        
                        //Check if field exists.
                        if (fieldTable.Where(u => (u.id == field_id)).Any<Field>())
                        {
                            Field field = fieldTable.Where(u => (u.id == field_id)).First();
                                                                                  
                            string catTypeId = item.type_id;
                            var catTypeTable = sqliteMgr.Conn.Table<CategoryType>();

                            //Check if CategoryType exists.
                            if (catTypeTable.Where(u => (u.id == catTypeId)).Any<CategoryType>())
                            {
                                CategoryType catType = catTypeTable.Where(u => (u.id == catTypeId)).First();

    							//Translate severity.
	    						string Severity = "Low";
		    					// Values outside Low, Medium and High fall through the switch and
		    					// keep the default "Low".
		    					switch ((ZennoRio.Severity)item.severity)
			    				{
				    				case ZennoRio.Severity.Low:
					    				Severity = "Low";
						    			break;
							    	case ZennoRio.Severity.Medium:
								    	Severity = "Medium";
        								break;
	    							case ZennoRio.Severity.High:
		    							Severity = "High";
			    						break;
				    			}

                                //Add scouting ToList.
                                scoutList.Add(new ScoutDetail(item.id,
                                            Utility.ScoutingCatIdToName[item.category_id],
       										catType.typeName, 
	     									Severity,
      										item.date_added,
                                            //Get Field_Name
                                            field.field_name,
                                            //Add field id
                                            item.field_id
                                            ));
                            }
                        }
					}
				}
			}

            // The list is handed over only after the connection lock is released.
            DataCacheMgr.FieldHistMgr.ProcessNewScoutingEntries(scoutList.ToArray());
		}

		/// <summary>
		/// Reloads the work history.
		/// </summary>
		public void ReloadWorkHistory()
		{
			// Rebuilds every history cache from the database, so it can run on its own as well as
			// at the end of a download.
			string accountId = this.accountMgr.CurrentAccountId;

			// Each temp dictionary maps a job id to its index: tempContainer into histories, and
			// the GPS and manual ones into their own lists.
			Dictionary<string, int> tempContainer = new Dictionary<string, int>();
			HistoryDetails[] histories = null;
			Dictionary<string, int> tempGpsContainer = new Dictionary<string, int>();
			List<HistoryDetails> gpsHistories = new List<HistoryDetails>();
			Dictionary<string, int> tempManContainer = new Dictionary<string, int>();
			List<HistoryDetails> manHistories = new List<HistoryDetails>();

			int index = 0;
			int gpsIndex = 0;
			int manIndex = 0;

            List<JobWithLastSession> result = new List<JobWithLastSession>();

            lock (sqliteMgr.Conn)
            {
                // The filter is applied to the Job table before GetJobWithLastSession maps each row.
                // The ordering then puts the most recently worked job at index 0, and jobs with a
                // null last_worked_date go last.
                result = sqliteMgr.Conn.Table<Job>()
                    .Where(u => u.is_deleted == false && u.account_id == accountId)
                    .Select<Job, JobWithLastSession>(GetJobWithLastSession)
                    .OrderByDescending(a => a.Job.last_worked_date)
                    .ToList();

                // The array is sized to the query result, and each job fills exactly one slot in
                // descending last_worked_date order.
                histories = new HistoryDetails[result.Count()];
            }

			//Add details to the History.
			foreach (var jobObj in result)
			{
				histories[index] = new HistoryDetails();

				Activity activity = null;
				Field field = null;
                Crop crop = null;
                double jobArea = 0d;

				lock (sqliteMgr.Conn)
				{
					DateTime tempDateAdded;

					// The displayed date is last_worked_date when set, otherwise the last
					// session's date_added, otherwise the job's date_added.
					if (jobObj.LastSession != null)
                        tempDateAdded = jobObj.LastSession.date_added;
					else
                        tempDateAdded = jobObj.Job.date_added;

                    if (jobObj.Job.last_worked_date != null)
                        tempDateAdded = (DateTime)jobObj.Job.last_worked_date;

					// A missing Activity, Field or Crop row leaves the variable null, and it shows
					// as an "Unknown" label below.
					var activityItem = from s in sqliteMgr.Conn.Table<Activity>() where s.id == jobObj.Job.activity_id select s;
					
					if (activityItem.Count() > 0)
						activity = activityItem.ElementAt(0);

					var fieldItem = from s in sqliteMgr.Conn.Table<Field>() where s.id == jobObj.Job.field_id select s;

					if (fieldItem.Count() > 0)
						field = fieldItem.ElementAt(0);

					var cropItem = from s in sqliteMgr.Conn.Table<Crop>() where s.id == jobObj.Job.crop_id select s;
					
					if (cropItem.Count() > 0)
						crop = cropItem.ElementAt(0);
					
	                // jobArea is the sum of worked_area over all of the job's sessions, so the
	                // ordering has no effect on it.
	                var sessionItem = from s in sqliteMgr.Conn.Table<JobSession>() where s.job_id == jobObj.Job.id orderby s.last_modified select s;

                    foreach (var session in sessionItem)
					{ 
						jobArea = jobArea + session.worked_area;
					}

					histories[index]._dateAdded = tempDateAdded.ToLocalTime();
                }

				if (jobObj.Job != null)
					histories[index]._fieldID = jobObj.Job.field_id;
				else
					histories[index]._fieldID = "";

				// Any job_type other than Manual is treated as GPS.
				if (jobObj.Job.job_type == (int)Job.JobType.Manual)
				{
					histories[index]._jobType = Job.JobType.Manual;
					manHistories.Add(histories[index]);

					// Removing the key before Add keeps the latest index if a job id repeats,
					// instead of Add throwing.
					if (tempManContainer.ContainsKey(jobObj.Job.id))
						tempManContainer.Remove(jobObj.Job.id);

					tempManContainer.Add(jobObj.Job.id, manIndex++);

				} else {
					histories[index]._jobType = Job.JobType.Gps;
					gpsHistories.Add(histories[index]);
					
					if (tempGpsContainer.ContainsKey(jobObj.Job.id))
						tempGpsContainer.Remove(jobObj.Job.id);
                    
					tempGpsContainer.Add(jobObj.Job.id, gpsIndex++);

				}

                // Any status other than Completed is shown as Pending.
                if (jobObj.Job.status == (int)JobStatus.Completed)
				{
					histories[index]._jobStatus = JobStatus.Completed;
				} else {
					histories[index]._jobStatus = JobStatus.Pending;
				}

				histories[index].dueDate = jobObj.Job.due_date;

				if (activity != null)
				{
					histories[index]._activity = activity.name;
				} else {
					histories[index]._activity = "Unknown Activity";
				}

				if (field != null)
				{
					histories[index]._field = field.field_name;
				} else {
					histories[index]._field = "Unknown Field";
				}

				if (crop != null)
				{
					histories[index]._crop = crop.name;
				} else {
					histories[index]._crop = "Unknown Crop";
				}

				// For manual jobs, this summed session area is overwritten just below with the
				// job's area_worked.
				histories[index]._area = jobArea;
				
					//There is no history for job session, so manually add them to the job table result.
					
					//Set global extent.
					if (jobObj.Job != null && jobObj.Job.job_type == (int)Job.JobType.Manual)
					{
						//Temporary use _area as Global Extent.
						histories[index]._area = jobObj.Job.area_worked;
					}
                    histories[index].sync_status = jobObj.Job.sync_status;
                    
				histories[index]._id = jobObj.Job.id;
					//Update the Container Dictionary.
					if (tempContainer.ContainsKey(jobObj.Job.id))
						tempContainer.Remove(jobObj.Job.id);
					
					// This index matches the job's position in histories, which is copied
					// unchanged into HistoryDetails.
					tempContainer.Add(jobObj.Job.id, index);
					
					index++;
			}
			
			//Lock DataCache
			lock (DataCacheMgr.DictHistoryDetails)
			{ 
				//Update HistoryCache.
				if (DataCacheMgr.HistoryDetails == null)
					DataCacheMgr.HistoryDetails = new List<HistoryDetails>();
				else
					DataCacheMgr.HistoryDetails.Clear();
				
					// HistoryDetails keeps the date-descending order built above.
					DataCacheMgr.HistoryDetails.AddRange(histories);

                //Clear field hist dictionary.
                DataCacheMgr.FieldHistMgr.Clear();

				//Update Work History Dictionary.
				DataCacheMgr.DictHistoryDetails.Clear();
				// DictHistoryDetails is the lock object here, so it is cleared and refilled in
				// place, while the GPS and manual dictionaries are replaced by new copies.
				foreach (var entry in tempContainer)
					DataCacheMgr.DictHistoryDetails.Add(entry.Key, entry.Value);
				
				//Update GPSHistoryCache.
				
				if (DataCacheMgr.GpsHistoryDetails == null)
					DataCacheMgr.GpsHistoryDetails = new List<HistoryDetails>();
				else
					DataCacheMgr.GpsHistoryDetails.Clear();
				
				if (DataCacheMgr.ManHistoryDetails == null)
					DataCacheMgr.ManHistoryDetails = new List<HistoryDetails>();
				else
					DataCacheMgr.ManHistoryDetails.Clear();

				DataCacheMgr.GpsHistoryDetails.AddRange(gpsHistories);

				//Sort the list based upon dueDate, this list will be read by WorkHistWorkPlan
                manHistories.Sort(delegate (HistoryDetails x, HistoryDetails y)
                {
                    // Comparing y to x sorts by due date, newest first, and a null dueDate counts
                    // as DateTime.MinValue and sorts last.
                    return DateTime.Compare(y.dueDate.GetValueOrDefault(), x.dueDate.GetValueOrDefault());
				});

                DataCacheMgr.ManHistoryDetails.AddRange(manHistories);
                
                //Update All the work histories dictionaries.
                DataCacheMgr.DictGpsHistoryDetails = new Dictionary<string, int>(tempGpsContainer);
                DataCacheMgr.DictManHistoryDetails = new Dictionary<string, int>(tempManContainer);
            }

            // Field entries are processed after the cache lock is released, using the same
            // histories array.
            DataCacheMgr.FieldHistMgr.ProcessNewFieldEntries(histories);

			SendOnDoneLoadingJobs();
			// SyncingHistory is cleared only after listeners have been notified.
			SyncingHistory = false;
		}
	}
}
