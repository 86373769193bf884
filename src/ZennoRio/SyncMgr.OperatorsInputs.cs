/*
 * Copies implements, operators and crop inputs from a remote data service into the local SQLite
 * database, and fetches boundaries the same way. Each public Sync…FromServer method asks the
 * service for records changed since that type's last sync time. It either calls the service
 * directly or goes through Utility.GetResult, whose On… callback takes the result from the async
 * state. The array is then handed to a Parse…FromServer method. Each parser inserts or updates
 * every record under a lock on the shared connection and tracks the newest last_modified. It
 * stores that time plus one second in a per-account DataSyncObj row and in lastSyncTimeDict, then
 * passes the records to SendObjectSyncedFromServer.
 */
namespace ZennoRio {
    using System;
    using System.Linq;
    using DorteTro;
    using SQLite;
    using DataModel;
    
    public partial class SyncMgr {

        //parses the implements received from the server and populates the local database
        private void ParseImplementsFromServer(Implement[] implements)
        {
            // Account id captured once and used in the lookup of this account's sync row below.
            string accountId = accountMgr.CurrentAccountId;
            // Starts ten years back so any real last_modified replaces it; e.g. records modified
            // at 10:00:00 and 10:05:00 leave lastMod at 10:05:00.
            DateTime lastMod = DateTime.UtcNow.AddYears(-10);

            foreach (var imp in implements)
            {
                // The status is set before the write, so the stored copy is marked as the initial
                // server state rather than as a pending local change.
                imp.sync_status = (int)SqliteDatabaseMgr.SyncStatus.INITIAL;
                // The lock is taken per record and covers both the existence check and the write,
                // so no other user of the connection can slip between them and cause a duplicate
                // insert.
                lock (sqliteMgr.Conn)
                {
                    //check if object exists locally
                    if (sqliteMgr.Conn.Table<Implement>().Any(u => u.id == imp.id))
                        sqliteMgr.Conn.Update(imp);
                    else //doesn't exist locally, insert
                        sqliteMgr.Conn.Insert(imp);
                }

                // Keeps the maximum last_modified across the batch, independent of the order the
                // server returned the records in.
                if (lastMod < imp.last_modified)
                    lastMod = imp.last_modified;
            }

            //if there are no updates, do nothing
            if (implements.Count() > 0)
            {
                //update last sync date
                lock (sqliteMgr.Conn)
                {
                    // There is one sync row per account and object name: it is updated if it
                    // exists, created otherwise.
                    if (sqliteMgr.Conn.Table<DataSyncObj>().Any(u => (u.account_id == accountId && u.obj_name == "Implement")))
                    {
                        var syncObj = sqliteMgr.Conn.Table<DataSyncObj>().First(u => (u.account_id == accountId && u.obj_name == "Implement"));
                        // One second past the newest record: for the 10:05:00 example the stored
                        // sync time becomes 10:05:01.
                        syncObj.sync_time = lastMod.AddSeconds(1);
                        // The in-memory entry is updated together with the stored row; this lock
                        // is taken while the connection lock is already held.
                        lock (lastSyncTimeDict)
                        {
                            lastSyncTimeDict["Implement"] = syncObj.sync_time;
                        }
                        sqliteMgr.Conn.Update(syncObj);
                    }
                    else
                    {
                        // This is the first sync of implements for this account, so a new row is
                        // created with a random GUID id.
                        var syncObj = new DataSyncObj();
                        syncObj.id = Guid.NewGuid().ToString();
                        syncObj.account_id = accountMgr.CurrentAccountId;
                        syncObj.sync_time = lastMod.AddSeconds(1);
                        lock (lastSyncTimeDict)
                        {
                            lastSyncTimeDict["Implement"] = syncObj.sync_time;
                        }
                        syncObj.obj_name = "Implement";
                        sqliteMgr.Conn.Insert(syncObj);
                    }
                }

                //save the sync'd objects
                SendObjectSyncedFromServer(implements);
            }
        }

        /// <summary>
        /// Returns without contacting the server when no account is active (empty id). The
        /// asynchronous flag chooses between the callback path and a blocking call on the caller's
        /// thread.
        /// </summary>
        public void SyncOperatorsFromServer(bool asynchronous, DorteTro.IZennoRioDataCloudService serv = null) {
            if (accountMgr.CurrentAccountId == "")
                return;

            // if serv is null (which it should always be coming here), set it to the current service
            if(serv == null)
                serv = service;

            try {
                if (asynchronous) {
                    // The lambda reads the last sync time when Utility.GetResult runs it; serv is
                    // passed along as extra state, which the callback reads as AsyncState2.
                    Utility.GetResult(() => serv.GetOperatorsByDate(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, GetLastSyncTime("Operator"), accountMgr.CurrentAccountId),
                        OnGetOperators, serv);
                } else {
                    // This is the blocking path: fetching and parsing both happen here, so
                    // failures from either reach the catch below.
                    var operators = serv.GetOperatorsByDate(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, GetLastSyncTime("Operator"), accountMgr.CurrentAccountId);
                    ParseOperatorsFromServer(operators);
                }
            } catch (Exception e) {
                // Logged and rethrown, so the caller still sees the failure.
                Console.WriteLine ("Exception getting Operator from server\n" + e.ToString ());
                throw;
            }
        }

        private void OnGetOperators(IAsyncResult mar) {
            // If mar is not a MyAsyncResult, tempRes is null and the next access throws, which the
            // catch below logs and rethrows.
            var tempRes = mar as MyAsyncResult;

            try {
                var serv = (DorteTro.IZennoRioDataCloudService)tempRes.AsyncState2;
                // AsyncState carries the service result; a non-Operator[] value becomes null, and
                // the parser's foreach then throws.
                var operators = tempRes.AsyncState as Operator[];

                ParseOperatorsFromServer(operators);
            } catch (Exception e) {
                Console.WriteLine ("Exception getting Operator from server\n" + e.ToString ());
                throw;
            }
        }

        /// <summary>
        /// Same upsert-and-record-sync-time sequence as for implements, keyed by "Operator" in both
        /// the sync table and lastSyncTimeDict.
        /// </summary>
        private void ParseOperatorsFromServer(Operator[] list) {
            string accountId = accountMgr.CurrentAccountId;
            // With an empty list lastMod stays at its seed, but the block below is skipped, so the
            // stored sync time is left unchanged.
            DateTime lastMod = DateTime.UtcNow.AddYears(-10);

            foreach (var imp in list) {
                imp.sync_status = (int)SqliteDatabaseMgr.SyncStatus.INITIAL;
                lock (sqliteMgr.Conn) {
                    //check if object exists locally
                    if (sqliteMgr.Conn.Table<Operator>().Any(u => u.id == imp.id))
                        sqliteMgr.Conn.Update(imp);
                    else //doesn't exist locally, insert
                        sqliteMgr.Conn.Insert(imp);
                }

                if (lastMod < imp.last_modified)
                    lastMod = imp.last_modified;
            }

            //if there are no updates, do nothing
            if (list.Count() > 0) {
                //update last sync date
                lock (sqliteMgr.Conn) {
                    // The lookup key must match the name passed to GetLastSyncTime in
                    // SyncOperatorsFromServer for the next request to use this time.
                    if (sqliteMgr.Conn.Table<DataSyncObj>().Any(u => (u.account_id == accountId && u.obj_name == "Operator"))) {
                        var syncObj = sqliteMgr.Conn.Table<DataSyncObj>().First(u => (u.account_id == accountId && u.obj_name == "Operator"));
                        syncObj.sync_time = lastMod.AddSeconds(1);
                        lock (lastSyncTimeDict)
                        {
                            lastSyncTimeDict["Operator"] = syncObj.sync_time;
                        }
                        sqliteMgr.Conn.Update(syncObj);
                    }
                    else {
                        var syncObj = new DataSyncObj();
                        syncObj.id = Guid.NewGuid().ToString();
                        syncObj.account_id = accountMgr.CurrentAccountId;
                        // The stored time is one second after the newest operator received.
                        syncObj.sync_time = lastMod.AddSeconds(1);
                        lock (lastSyncTimeDict)
                        {
                            lastSyncTimeDict["Operator"] = syncObj.sync_time;
                        }
                        syncObj.obj_name = "Operator";
                        sqliteMgr.Conn.Insert(syncObj);
                    }
                }

                //save the sync'd objects
                SendObjectSyncedFromServer(list);
            }
        }

        /// <summary>
        /// Same flow as the operator sync, for crop inputs under the "CropInput" key.
        /// </summary>
        public void SyncCropInputsFromServer(bool asynchronous, DorteTro.IZennoRioDataCloudService serv = null) {
            if (accountMgr.CurrentAccountId == "")
                return;

            // if serv is null (which it should always be coming here), set it to the current service
            if(serv == null)
                serv = service;

            try {
                if (asynchronous) {
                    Utility.GetResult(() => serv.GetCropInputsByDate(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, GetLastSyncTime("CropInput"), accountMgr.CurrentAccountId),
                        OnGetCropInputs, serv);
                } else {
                    // The blocking call; parsing runs on the caller's thread right after the
                    // service returns.
                    var cropInputs = serv.GetCropInputsByDate(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, GetLastSyncTime("CropInput"), accountMgr.CurrentAccountId);
                    ParseCropInputsFromServer(cropInputs);
                }
            } catch (Exception e) {
                Console.WriteLine ("Exception getting crop inputs from server\n" + e.ToString ());
                throw;
            }
        }

        /// <summary>
        /// Callback for the asynchronous crop-input fetch; it expects a MyAsyncResult whose
        /// AsyncState holds a CropInput array.
        /// </summary>
        private void OnGetCropInputs(IAsyncResult mar) {
            var tempRes = mar as MyAsyncResult;

            try {
                var serv = (DorteTro.IZennoRioDataCloudService)tempRes.AsyncState2;
                var cropInputs = tempRes.AsyncState as CropInput[];

                ParseCropInputsFromServer(cropInputs);
            } catch (Exception e) {
                Console.WriteLine ("Exception getting crop inputs from server\n" + e.ToString ());
                throw;
            }
        }

        /// <summary>
        /// Upserts crop inputs and advances the "CropInput" sync time; an empty array changes
        /// nothing and sends nothing.
        /// </summary>
        private void ParseCropInputsFromServer(CropInput[] cropInputs) {
            string accountId = accountMgr.CurrentAccountId;
            DateTime lastMod = DateTime.UtcNow.AddYears(-10);

            foreach (var cropInput in cropInputs) {
                // The status is reset to initial before each record is stored.
                cropInput.sync_status = (int)SqliteDatabaseMgr.SyncStatus.INITIAL;
                lock (sqliteMgr.Conn) {
                    //check if object exists locally
                    if (sqliteMgr.Conn.Table<CropInput>().Any(u => u.id == cropInput.id))
                        sqliteMgr.Conn.Update(cropInput);
                    else //doesn't exist locally, insert
                        sqliteMgr.Conn.Insert(cropInput);
                }

                if (lastMod < cropInput.last_modified)
                    lastMod = cropInput.last_modified;
            }

            //if there are no updates, do nothing
            if (cropInputs.Count() > 0) {
                //update last sync date
                lock (sqliteMgr.Conn) {
                    // Finds this account's crop-input sync row, or creates one in the else branch.
                    if (sqliteMgr.Conn.Table<DataSyncObj>().Any(u => (u.account_id == accountId && u.obj_name == "CropInput"))) {
                        var syncObj = sqliteMgr.Conn.Table<DataSyncObj>().First(u => (u.account_id == accountId && u.obj_name == "CropInput"));
                        syncObj.sync_time = lastMod.AddSeconds(1);
                        lock (lastSyncTimeDict)
                        {
                            lastSyncTimeDict["CropInput"] = syncObj.sync_time;
                        }
                        sqliteMgr.Conn.Update(syncObj);
                    }
                    else {
                        var syncObj = new DataSyncObj();
                        syncObj.id = Guid.NewGuid().ToString();
                        syncObj.account_id = accountMgr.CurrentAccountId;
                        // One second past the newest crop input received.
                        syncObj.sync_time = lastMod.AddSeconds(1);
                        lock (lastSyncTimeDict)
                        {
                            lastSyncTimeDict["CropInput"] = syncObj.sync_time;
                        }
                        syncObj.obj_name = "CropInput";
                        sqliteMgr.Conn.Insert(syncObj);
                    }
                }

                //save the sync'd objects
                SendObjectSyncedFromServer(cropInputs);
            }
        }

        /// <summary>
        /// Boundaries are requested with the sync time stored under "Field", not under a boundary
        /// name.
        /// </summary>
        public void SyncBoundariesFromServer(bool asynchronous, DorteTro.IZennoRioDataCloudService serv = null) {
            if (accountMgr.CurrentAccountId == "")
                return;

            // if serv is null (which it should always be coming here), set it to the current service
            if(serv == null)
                serv = service;

            try {
                if (asynchronous) {
                    Utility.GetResult(() => serv.GetBoundaries(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, GetLastSyncTime("Field"), accountMgr.CurrentAccountId),
                        OnGetBoundaries, serv);
                } else {
                    // The blocking path; the result goes straight to ParseBounariesFromServer.
                    var bounds = serv.GetBoundaries(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, GetLastSyncTime("Field"), accountMgr.CurrentAccountId);
                    ParseBounariesFromServer(bounds);
                }
            } catch (Exception e) {
                Console.WriteLine ("Exception getting boundaries from server\n" + e.ToString ());
                throw;
            }
        }

        /// <summary>
        /// Callback for the asynchronous boundary fetch; it expects AsyncState to hold a Boundary
        /// array.
        /// </summary>
        private void OnGetBoundaries(IAsyncResult mar) {
            var tempRes = mar as MyAsyncResult;

            try {
                var serv = (DorteTro.IZennoRioDataCloudService)tempRes.AsyncState2;
                // A non-Boundary[] state becomes null here before being passed to the parser.
                var bounds = tempRes.AsyncState as Boundary[];

                ParseBounariesFromServer(bounds);
            } catch (Exception e) {
                Console.WriteLine ("Exception getting boundaries from server\n" + e.ToString ());
                throw;
            }
        }
    }
}
