/*
 * Builds the in-memory job history caches from the local SQLite database, and pulls reference data
 * (countries, user types, account types, live views) from the cloud service. LoadJobHistory reads
 * the current account's non-deleted, partnerless jobs and resolves each one's activity, field,
 * crop and worked area under the shared connection lock. It builds the full, manual and GPS lists
 * with id-to-position dictionaries in temporaries, then publishes them into DataCacheMgr under
 * threadMgrSyncObj before loading scouting and raising the done event. Each Sync*FromServer method
 * either calls the service and parses the result directly, or hands a lambda to Utility.GetResult
 * with an On* callback that takes the array from MyAsyncResult.AsyncState and parses it. The Parse
 * methods upsert rows into SQLite and keep DataCacheMgr or accountMgr collections in step.
 */
using System;
using System.Collections.Generic;
using SQLite;
using Android.Content;
using Android.App;
using Android.Runtime;
using DataModel;
using JobStatus = DataModel.Job.JobStatus;
using ZennoRio.AccountManagement;
using DorteTro;
using System.Linq;

namespace ZennoRio
{
    public partial class SyncMgr
    {
        /////////////// User Stuff End /////////
        public void LoadJobHistory()
        {
            // Maps job id to its slot in tempHistoryDetails. All results are built in local
            // temporaries so the shared caches are touched only once, at the end, under lock.
            Dictionary<string, int> tempDictHistoryIndex = new Dictionary<string, int>();
            HistoryDetails[] tempHistoryDetails = null;
         
            // Manual jobs get their own list and index; this index is rebuilt after the list is
            // re-sorted by due date.
            Dictionary<string, int> tempDictManHistoryIndex = new Dictionary<string, int>();
            List<HistoryDetails> tempManHistory = new List<HistoryDetails>();

            // GPS jobs keep the main list's order, so the positions recorded during the loop stay
            // valid.
            Dictionary<string, int> tempDictGpsHistoryIndex = new Dictionary<string, int>();
            List<HistoryDetails> tempGpsHistory = new List<HistoryDetails>();

            //
            // Retrieve all jobs for load
            //
            var accountId = accountMgr.CurrentAccountId;

            var jobs = new List<JobWithLastSession>();
            // The whole query and projection run under the connection lock because sqliteMgr.Conn
            // is shared with other threads. The ordering is done in memory on a nullable date, so
            // jobs never worked (null last_worked_date) sort after all dated jobs.
            lock (sqliteMgr.Conn)
            {
                // The local variable must be used within the LINQ statement.
                jobs = (from u in sqliteMgr.Conn.Table<Job>()
                                where u.is_deleted == false
                                      && (u.account_id == accountId)
                                      && (u.partner_id == null || u.partner_id == "")
                                select GetJobWithLastSession(u)
                  ).OrderByDescending(a => a.Job.last_worked_date).ToList();

                // The array is sized to the job count so every job fills exactly one slot,
                // addressed by jobCount.
                tempHistoryDetails = new HistoryDetails[jobs.Count()];
            }

            // Create the HistoryDetail
            int jobCount = 0;
            // Running positions within the GPS and manual lists, used as dictionary values.
            int gpsJobCount = 0;
            int manJobCount = 0;

            foreach (JobWithLastSession jobObj in jobs)
            {
                tempHistoryDetails[jobCount] = new HistoryDetails();

                DataModel.Activity activity = null;
                Field field = null;
                DataModel.Crop crop = null;
                double jobArea = 0.0;

                // The lock is taken per job rather than for the whole loop, so other threads can
                // use the connection between jobs.
                lock (sqliteMgr.Conn)
                {
                    // Get the activity, field and crop names
                  

                    DateTime dt;

                    // Displayed date precedence: the last session's date_added, or the job's own
                    // date_added when there is no session, but last_worked_date overrides both
                    // when set. For example, a job with a session and a last_worked_date shows the
                    // last_worked_date.
                    if (jobObj.LastSession != null) {
                        dt = jobObj.LastSession.date_added;

                    } else
                        dt = jobObj.Job.date_added;

                    if (jobObj.Job.last_worked_date.HasValue)
                        dt = (DateTime)jobObj.Job.last_worked_date;

                    // Each lookup keeps the first matching row or leaves the variable null, which
                    // later becomes an "Unknown ..." label.
                    var o = from u in sqliteMgr.Conn.Table<DataModel.Activity>()
                            where u.id == jobObj.Job.activity_id
                            select u;

                    if (o.Count() > 0)
                    {
                        activity = o.ElementAt(0);
                    }

                    var p = from u in sqliteMgr.Conn.Table<Field>()
                            where u.id == jobObj.Job.field_id
                            select u;

                    if (p.Count() > 0)
                    {
                        field = p.ElementAt(0);
                    }

                    var q = from u in sqliteMgr.Conn.Table<DataModel.Crop>()
                            where u.id == jobObj.Job.crop_id
                            select u;

                    if (q.Count() > 0)
                    {
                        crop = q.ElementAt(0);
                    }

                    //
                    // Sum the area of the job's sessions
                    //
                    var o1 = sqliteMgr.Conn.Table<JobSession>().Where(u=>u.job_id == jobObj.Job.id).OrderBy(u => u.last_modified);

                    // Sums worked_area over every session of the job; the ordering does not change
                    // the total. For three sessions of 1.5, 2.0 and 0.5 the area is 4.0.
                    foreach (JobSession job in o1)
                    {
                        jobArea += job.worked_area;
                    }

                    // ToLocalTime treats an Unspecified-kind value as UTC and leaves a Local-kind
                    // value unchanged.
                    tempHistoryDetails[jobCount]._dateAdded = dt.ToLocalTime();
                }

                if (jobObj.Job != null)
                {
                    tempHistoryDetails[jobCount]._fieldID = jobObj.Job.field_id;
                }
                else
                {
                    // Falls back to an empty string for the field id.
                    tempHistoryDetails[jobCount]._fieldID = "";
                }

                //
                // Sort our histories
                //
                if (jobObj.Job.job_type == (int)Job.JobType.Manual)
                {
                    tempHistoryDetails[jobCount]._jobType = Job.JobType.Manual;
                    tempManHistory.Add(tempHistoryDetails[jobCount]);

                    // Dictionary.Add throws on a duplicate key, so a repeated job id first drops
                    // its old entry and the later position wins. Both entries remain in the list.
                    if (tempDictManHistoryIndex.ContainsKey(jobObj.Job.id))
                    {
                        tempDictManHistoryIndex.Remove(jobObj.Job.id);
                    }

                    tempDictManHistoryIndex.Add(jobObj.Job.id, manJobCount++);
                }
                else
                {
                    tempHistoryDetails[jobCount]._jobType = Job.JobType.Gps;
                    tempGpsHistory.Add(tempHistoryDetails[jobCount]);

                    if (tempDictGpsHistoryIndex.ContainsKey(jobObj.Job.id))
                    {
                        tempDictGpsHistoryIndex.Remove(jobObj.Job.id);
                    }

                    tempDictGpsHistoryIndex.Add(jobObj.Job.id, gpsJobCount++);
                }

                // Get the Status from the job
                if ((JobStatus)jobObj.Job.status == JobStatus.Completed)
                {
                    tempHistoryDetails[jobCount]._jobStatus = JobStatus.Completed;
                }
                else
                {
                    tempHistoryDetails[jobCount]._jobStatus = JobStatus.Pending;
                }

                tempHistoryDetails[jobCount].dueDate = jobObj.Job.due_date;

                if (activity != null)
                {
                    tempHistoryDetails[jobCount]._activity = activity.name;

                }
                else
                {
                    tempHistoryDetails[jobCount]._activity = "Unknown Activity";
                }

                if (field != null)
                {
                    tempHistoryDetails[jobCount]._field = field.field_name;

                }
                else
                {
                    tempHistoryDetails[jobCount]._field = "Unknown Field";
                }

                if (crop != null)
                {
                    tempHistoryDetails[jobCount]._crop = crop.name;
                }
                else
                {
                    tempHistoryDetails[jobCount]._crop = "Unknown Crop";
                }

                tempHistoryDetails[jobCount]._area = jobArea;

                // Manual jobs replace the summed session area with the area stored on the job
                // itself.
                if (jobObj.Job.job_type == (int)Job.JobType.Manual)
                {
                    tempHistoryDetails[jobCount]._area = jobObj.Job.area_worked;
                }

                tempHistoryDetails[jobCount].sync_status = jobObj.Job.sync_status;
                tempHistoryDetails[jobCount]._id = jobObj.Job.id;

                // Same duplicate-id handling as above, for the main index.
                if (tempDictHistoryIndex.ContainsKey(jobObj.Job.id))
                {
                    tempDictHistoryIndex.Remove(jobObj.Job.id);
                }

                tempDictHistoryIndex.Add(jobObj.Job.id, jobCount);

                jobCount++;
            }

            // If thread shutdown has been requested, the freshly built results are discarded and
            // no cache is touched, and neither scouting nor the done event runs.
            lock (threadMgrSyncObj)
            {
                if (StopThreads == true)
                    return;

                // Lists are cleared and refilled in place rather than replaced, so anyone holding
                // a reference to them sees the new contents.
                lock (DataCacheMgr.DictHistoryDetails)
                {
                    //
                    /// Here are lists jobs and their order in main list
                    //
                    if (DataCacheMgr.HistoryDetails == null)
                        DataCacheMgr.HistoryDetails = new List<HistoryDetails>();
                    else
                        DataCacheMgr.HistoryDetails.Clear();

                    DataCacheMgr.HistoryDetails.AddRange(tempHistoryDetails);

                    // Field history is emptied here and repopulated further down from the same
                    // array.
                    DataCacheMgr.FieldHistMgr.Clear();

                    // The main dictionary is also refilled in place, so its indexes match
                    // HistoryDetails.
                    DataCacheMgr.DictHistoryDetails.Clear();
                    foreach (var entry in tempDictHistoryIndex)
                        DataCacheMgr.DictHistoryDetails.Add(entry.Key, entry.Value);

                    /////////////Man and Gps History Lists
                    if (DataCacheMgr.GpsHistoryDetails == null)
                        DataCacheMgr.GpsHistoryDetails = new List<HistoryDetails>();
                    else
                        DataCacheMgr.GpsHistoryDetails.Clear();

                    if (DataCacheMgr.ManHistoryDetails == null)
                        DataCacheMgr.ManHistoryDetails = new List<HistoryDetails>();
                    else
                        DataCacheMgr.ManHistoryDetails.Clear();

                    // The GPS list stays in last-worked-descending order, matching
                    // tempDictGpsHistoryIndex.
                    DataCacheMgr.GpsHistoryDetails.AddRange(tempGpsHistory);

                    // Manual jobs are sorted by due date, newest first; a missing dueDate counts
                    // as DateTime.MinValue and sorts last. Because positions change, the index is
                    // rebuilt, and the indexer assignment tolerates duplicate ids. Example: A (no
                    // due date), B (later), C (earlier) becomes B, C, A, with B→0, C→1, A→2.
                    tempManHistory.Sort((x, y) => DateTime.Compare(y.dueDate.GetValueOrDefault(), x.dueDate.GetValueOrDefault()));
                    tempDictManHistoryIndex.Clear();
                    for (int i = 0; i < tempManHistory.Count; i++)
                        tempDictManHistoryIndex[tempManHistory[i]._id] = i;
                    DataCacheMgr.ManHistoryDetails.AddRange(tempManHistory);


                    // Unlike the lists, the GPS and manual dictionaries are replaced with fresh
                    // copies.
                    DataCacheMgr.DictGpsHistoryDetails = new Dictionary<string, int>(tempDictGpsHistoryIndex);
                    DataCacheMgr.DictManHistoryDetails = new Dictionary<string, int>(tempDictManHistoryIndex);
                }
                // Feeds the full array, including both job types, to the field history manager.
                DataCacheMgr.FieldHistMgr.ProcessNewFieldEntries(tempHistoryDetails);
              
                // Scouting loads and the done notification fires inside threadMgrSyncObj, so
                // listeners are told only after all caches are published.
                LoadScouting();

                SendOnDoneLoadingJobs();
            }
        }
        /////////////////// User Stuff Begin /////////////////////////
        public void SyncCountriesFromServer(bool asynchronous)
        {

            // Errors are logged and rethrown. In the asynchronous branch, only errors raised while
            // starting the call reach this handler.
            try
            {
                if (asynchronous)
                {
                    // Requests everything changed within the last ten years with empty
                    // credentials. The service is passed along as state for the callback.
                    Utility.GetResult(() => service.GetCountries("", "", SqliteDatabaseMgr.Database, DateTime.UtcNow.AddYears(-10)),
                        OnRecievedCountries, service);
                }
                else
                {
                    // The synchronous path blocks on the service call and parses on the caller's
                    // thread.
                    Country[] serverCountries = service.GetCountries("", "", SqliteDatabaseMgr.Database, DateTime.UtcNow.AddYears(-10));
                    ParseCountriesFromServer(serverCountries);

                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception getting countries from server\n" + e.ToString());
                throw;
            }
        }


        private void OnRecievedCountries(IAsyncResult mar)
        {
            // The fetched array arrives in AsyncState and the service in AsyncState2.
            var myResult = mar as MyAsyncResult;
            var service = myResult.AsyncState2 as DorteTro.IZennoRioDataCloudService;

            try
            {
                var serverCountries = myResult.AsyncState as Country[];
                ParseCountriesFromServer(serverCountries);
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception getting countries from server\n" + e.ToString());
                throw;
            }
        }


        /// <summary>
        /// Upserts countries keyed on the country name, taking the connection lock once per
        /// country. An existing row is updated and removed from the cache if it is flagged deleted.
        /// A new row is inserted and its name is added to DataCacheMgr.Countries.
        /// </summary>
        private void ParseCountriesFromServer(Country[] countries)
        {
            foreach (DataModel.Country serverCountry in countries)
            {
                lock (sqliteMgr.Conn)
                {
                    // The name is copied into a local so the query expression compares against a
                    // plain value.
                    string countryName = serverCountry.country;

                    if (sqliteMgr.Conn.Table<Country>().Where(u => u.country == countryName).Any())
                    {
                        sqliteMgr.Conn.Update(serverCountry);

                        // Membership is checked before taking the Countries lock; only the removal
                        // happens under it.
                        if (serverCountry.is_deleted && DataCacheMgr.Countries.Contains(serverCountry.country))
                        {
                            lock (DataCacheMgr.Countries)
                            {
                                DataCacheMgr.Countries.Remove(serverCountry.country);
                            }
                        }
                    }
                    else
                    {
                        // It doesn't exist, so insert it:
                        sqliteMgr.Conn.Insert(serverCountry);
                        lock (DataCacheMgr.Countries)
                        {
                            DataCacheMgr.Countries.Add(serverCountry.country);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as the countries sync, applied to user types.
        /// </summary>
        public void SyncUserTypesFromServer(bool asynchronous)
        {

            try
            {
                if (asynchronous)
                {
                    Utility.GetResult(() => service.GetUserTypes("", "", SqliteDatabaseMgr.Database, DateTime.UtcNow.AddYears(-10)),
                        OnUserTypesFromServer, service);
                }
                else
                {
                    UserType[] serverUsertypes = service.GetUserTypes("", "", SqliteDatabaseMgr.Database, DateTime.UtcNow.AddYears(-10));
                    ParseUserTypesFromServer(serverUsertypes);

                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception getting userTypes from server\n" + e.ToString());
                throw;
            }
        }


        /// <summary>
        /// The callback takes the user type array from AsyncState and parses it on the callback's
        /// thread.
        /// </summary>
        private void OnUserTypesFromServer(IAsyncResult mar)
        {
            var myResult = mar as MyAsyncResult;
            var service = myResult.AsyncState2 as DorteTro.IZennoRioDataCloudService;

            try
            {
                var serverUsertypes = myResult.AsyncState as UserType[];
                ParseUserTypesFromServer(serverUsertypes);
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception getting user Types from server\n" + e.ToString());
                throw;
            }
        }


        /// <summary>
        /// Upserts user types keyed on the user_type name and keeps DataCacheMgr.UserTypes in step:
        /// deleted existing entries are removed, and new entries are inserted and added.
        /// </summary>
        private void ParseUserTypesFromServer(UserType[] usrTypes)
        {
            foreach (DataModel.UserType serverUserType in usrTypes)
            {
                lock (sqliteMgr.Conn)
                {
                    string usrTypeName = serverUserType.user_type;

                    if (sqliteMgr.Conn.Table<UserType>().Where(u => u.user_type == usrTypeName).Any())
                    {
                        sqliteMgr.Conn.Update(serverUserType);
                        // Membership is tested outside the UserTypes lock; only the removal takes
                        // it.
                        if (serverUserType.is_deleted && DataCacheMgr.UserTypes.Contains(serverUserType.user_type))
                        {
                            lock (DataCacheMgr.UserTypes)
                            {
                                DataCacheMgr.UserTypes.Remove(serverUserType.user_type);
                            }
                        }
                    }
                    else
                    {
                        // It doesn't exist, so insert it:
                        sqliteMgr.Conn.Insert(serverUserType);

                        lock (DataCacheMgr.UserTypes)
                        {
                            DataCacheMgr.UserTypes.Add(serverUserType.user_type);
                        }
                    }
                }
            }
        }
        


        /// <summary>
        /// Sends a snapshot of the device and current user, with last_login set to now in UTC.
        /// There is no try/catch here, so a synchronous failure propagates without being logged.
        /// </summary>
        public void SyncUserStatsToServer(bool asynchronous, DorteTro.IZennoRioDataCloudService serv = null)
        {
            UserStats uStats = new UserStats();

            var deviceMgr = ZennoRio.AccountManagement.DeviceMgr.Instance;
            uStats.usr_id = accountMgr.User.id;
            uStats.app_name = "ZennoRio_Android";
            uStats.app_version = deviceMgr.AppVersion;
            uStats.model = deviceMgr.Model;
            uStats.system_version = deviceMgr.OSVersion;
            uStats.make = deviceMgr.Make;
            uStats.last_login = DateTime.UtcNow;

            // Uses the caller's service if one is given; otherwise it falls back to the shared
            // one.
            if (serv == null)
            {
                serv = service;
            }

            if (asynchronous)
            {
                // A null callback means the asynchronous result is not processed.
                Utility.GetResult(() => serv.AddUpdateUserStats(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, uStats),
                     null, serv);
            }
            else
            {
                serv.AddUpdateUserStats(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, uStats);
            }
        }

        /// <summary>
        /// Same fetch pattern as countries, using the date-filtered account type call.
        /// </summary>
        public void SyncAccountTypesFromServer(bool asynchronous)
        {
            try
            {
                if (asynchronous)
                {
                    Utility.GetResult(() => service.GetAccountTypesByDate("", "", SqliteDatabaseMgr.Database, DateTime.UtcNow.AddYears(-10)),
                        OnAccountTypesFromServer, service);
                }
                else
                {
                    AccountType[] serverAccountTypes = service.GetAccountTypesByDate("", "", SqliteDatabaseMgr.Database, DateTime.Now.AddYears(-10));
                    ParseAccountTypesFromServer(serverAccountTypes);

                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception getting Account Types from server\n" + e.ToString());
                throw;
            }
        }


        /// <summary>
        /// The callback takes the account type array from AsyncState and parses it.
        /// </summary>
        private void OnAccountTypesFromServer(IAsyncResult mar)
        {
            var myResult = mar as MyAsyncResult;
            var service = myResult.AsyncState2 as DorteTro.IZennoRioDataCloudService;

            try
            {
                var serverAccountTypes = myResult.AsyncState as AccountType[];
                ParseAccountTypesFromServer(serverAccountTypes);
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception getting Account Types from server\n" + e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Upserts account types keyed on id, holding the connection lock for the whole batch. New
        /// types go into accountMgr.AccountTypDict before insertion; Dictionary.Add throws if that
        /// id is already present there. Updated types are written to SQLite only. SetAccountType
        /// runs once after the batch, still under the lock.
        /// </summary>
        private void ParseAccountTypesFromServer(AccountType[] accountTypes)
        {
            lock (sqliteMgr.Conn)
            {
                foreach (AccountType serverAccountType in accountTypes)
                {
                    if (sqliteMgr.Conn.Table<AccountType>().Where(u => u.id == serverAccountType.id).Any())
                    {
                        sqliteMgr.Conn.Update(serverAccountType);
                    }
                    else
                    {
                        // It doesn't exist, so insert it:
                        accountMgr.AccountTypDict.Add(serverAccountType.id, serverAccountType);
                        sqliteMgr.Conn.Insert(serverAccountType);
                    }
                }

                accountMgr.SetAccountType();
            }
        }
        /// <summary>
        /// Parameterless notification raised through SendLiveViewRefreshed.
        /// </summary>
        public delegate void LiveViewRefreshed();
        public event LiveViewRefreshed OnLiveViewRefreshed;

        private void SendLiveViewRefreshed()
        {
            // With no subscribers, raising the event does nothing.
            if (OnLiveViewRefreshed != null)
            {
                OnLiveViewRefreshed();
            }
        }
        /// <summary>
        /// Fetches live views for the current account, using the caller's service if one is given.
        /// </summary>
        public void SyncLiveViewsFromServer(bool asynchronous, DorteTro.IZennoRioDataCloudService serv = null)
        {
            if (serv == null)
            {
                serv = service;
            }

            // Without a current account there is nothing to fetch, so the method returns before
            // any service call.
            if (accountMgr.CurrentAccountId == "")
                return;

            try
            {
                // The since-date is fixed at ten years back in local time, so every fetch asks for
                // the full set.
                DateTime lastSync = DateTime.Now.AddYears(-10);

                if (asynchronous)
                {
                    Utility.GetResult(() => serv.GetLiveViews(accountMgr.User.usr_email, accountMgr.User.password,
                         SqliteDatabaseMgr.Database, lastSync, accountMgr.CurrentAccountId),
                         OnGetLiveViews, serv);
                }
                else
                {
                    LiveView[] serverLiveViews = serv.GetLiveViews(accountMgr.User.usr_email, accountMgr.User.password,
                         SqliteDatabaseMgr.Database, lastSync, accountMgr.CurrentAccountId);

                    // An empty response skips parsing. A null array would throw inside Count() and
                    // be logged and rethrown below.
                    if (serverLiveViews.Count() > 0)
                    {
                        ParseLiveViewsFromServer(serverLiveViews);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception getting LiveViews from server\n" + e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Public callback for the asynchronous live view fetch; it applies the same empty-array
        /// check before parsing.
        /// </summary>
        public void OnGetLiveViews(IAsyncResult mar)
        {
            var myResult = mar as MyAsyncResult;

            try
            {
                var serviceMgr = myResult.AsyncState2 as IZennoRioDataCloudService;
                // The live view array arrives in AsyncState, as with the other callbacks.
                var serverLiveViews = myResult.AsyncState as DataModel.LiveView[];

                if (serverLiveViews.Count() > 0)
                {
                    ParseLiveViewsFromServer(serverLiveViews);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception getting LiveViews from server\n" + e.ToString());
                throw;
            }
        }
    }
}
