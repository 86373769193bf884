/*
 * Pulls crops, field boundaries, activities and scouting categories and types from the cloud
 * service into the local SQLite store. Each public Sync…FromServer method either hands the service
 * call to Utility.GetResult, with a matching On… callback and the service as extra state, or calls
 * the service directly; both paths end in a Parse…FromServer method. The parse methods mark
 * incoming rows as synced and insert or update them by id, each write under a lock on the shared
 * sqliteMgr.Conn. Except for activities, they then store the newest last_modified plus one second
 * per account and object name, both in a DataSyncObj row and in lastSyncTimeDict, under the same
 * keys later passed to GetLastSyncTime. Most finish by passing the records to
 * SendObjectSyncedFromServer.
 */
using DorteTro;
using DataModel;
using SQLite;
using System;
using System.Linq;

namespace ZennoRio
{
	public partial class SyncMgr
    {
        #region Bounaries Sync
        void ParseBounariesFromServer(Boundary[] boundaries)
        {
            // Starting ten years back means the first row's last_modified almost surely replaces
            // it; the running maximum ends up as the stored sync time.
            DateTime results_mod_time = DateTime.UtcNow.AddYears(-10);
            String accountId = accountMgr.CurrentAccountId;

            foreach (var bound in boundaries)
            {
                // Each boundary gets its own lock and transaction, so other threads can use the
                // connection between boundaries, but a field and its positions are written
                // together and rolled back together if a write throws.
                lock (sqliteMgr.Conn)
                {
                    sqliteMgr.Conn.RunInTransaction(() =>
                    {

                    //From Server means the boundary is already synced to the server
                    bound.field.sync_status = (int)SyncStatus.DONE;
                    // Upsert by id: an existing row is overwritten with the server copy, otherwise
                    // a new row is inserted.
                    if (sqliteMgr.Conn.Table<Field>().Where(u => u.id == bound.field.id).Any())
                        sqliteMgr.Conn.Update(bound.field);
                    else
                        sqliteMgr.Conn.Insert(bound.field);

                    // The lambda captures results_mod_time, so this assignment updates the
                    // method-level maximum used after the loop.
                    if (results_mod_time < bound.field.last_modified)
                    {
                        results_mod_time = bound.field.last_modified;
                    }

                    // Unlike the field, an existing position is updated with whatever sync_status
                    // the server sent; only newly inserted positions are forced to DONE.
                    foreach (FieldPosition fp in bound.fieldPositions)
                    {
                        if (sqliteMgr.Conn.Table<FieldPosition>().Where(u => u.id == fp.id).Any())
                            sqliteMgr.Conn.Update(fp);
                        else
                        {
                            fp.sync_status = (int)SyncStatus.DONE;
                            sqliteMgr.Conn.Insert(fp);
                        }
                    }

                    });
                }
            }
            // With no boundaries the listeners are still notified, but the stored sync time is
            // left unchanged, since the ten-years-back baseline would otherwise be saved.
            if (boundaries.Count() == 0)
            {
                SendObjectSyncedFromServer(boundaries);
                return;
            }
            //Update DataSync
            lock (sqliteMgr.Conn)
            {
                // One DataSyncObj row per account and object name holds the sync point; it is
                // looked up once to test existence and again to fetch it.
                if (sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == "Field").Any())
                {
                    DataSyncObj cropSyncObj = sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == "Field").First();
                    // Example: if the newest field was modified at 10:00:00, the sync point
                    // becomes 10:00:01, just past every record already stored.
                    cropSyncObj.sync_time = results_mod_time.AddSeconds(1);
                    // The in-memory copy is set under its own lock so readers of lastSyncTimeDict
                    // see the same time as the table row.
                    lock (lastSyncTimeDict)
                    {
                        lastSyncTimeDict["Field"] = cropSyncObj.sync_time;
                    }
                    sqliteMgr.Conn.Update(cropSyncObj);
                }
                else
                {
                    DataSyncObj cropSyncObj = new DataSyncObj();
                    cropSyncObj.id = System.Guid.NewGuid().ToString();
                    cropSyncObj.account_id = accountMgr.CurrentAccountId;
                    cropSyncObj.sync_time = results_mod_time.AddSeconds(1);
                    lock (lastSyncTimeDict)
                    {
                        lastSyncTimeDict["Field"] = cropSyncObj.sync_time;
                    }
                    cropSyncObj.obj_name = "Field";
                    sqliteMgr.Conn.Insert(cropSyncObj);
                }
            }
            // Reached only for a non-empty array, after the sync point is saved.
            SendObjectSyncedFromServer(boundaries);

        }

        #endregion
        #region Crop Sync
        /// <summary>
        /// Exceptions from the direct call or from starting the asynchronous request are logged and
        /// rethrown to the caller.
        /// </summary>
        public void SyncCropFromServer(bool asynchronous)
        {
            try
            {
                if (asynchronous)
                {
                    // The request asks for crops changed since the stored "Crop" sync point for
                    // the current account; the first two arguments are empty strings.
                    Utility.GetResult(() => service.GetCropsByDate("", "", SqliteDatabaseMgr.Database, GetLastSyncTime("Crop"), accountMgr.CurrentAccountId), OnGetCrops, service);
                }
                else
                {
                    Crop[] crops = service.GetCropsByDate("", "", SqliteDatabaseMgr.Database, GetLastSyncTime("Crop"), accountMgr.CurrentAccountId);
                    // The synchronous path parses on the calling thread before returning.
                    ParseCropsFromServer(crops);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception getting crop from server\n" + e);
                throw;
            }
        }

        /// <summary>
        /// Callback for the asynchronous crop request: the result array arrives in AsyncState and
        /// the service object in AsyncState2, matching the third argument given to
        /// Utility.GetResult.
        /// </summary>
        void OnGetCrops(IAsyncResult mar)
        {
            // If mar is not a MyAsyncResult, ret is null and the next access throws inside the
            // try, so it is logged and rethrown.
            var ret = mar as MyAsyncResult;
            try
            {
                IZennoRioDataCloudService service = (IZennoRioDataCloudService)ret.AsyncState2;
                Crop[] crops = ret.AsyncState as Crop[];
                ParseCropsFromServer(crops);
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception getting crop from server\n" + e);
                throw;
            }
        }

        /// <summary>
        /// Same flow as the boundary parser, but each crop is a single write under its own lock,
        /// with no transaction.
        /// </summary>
        void ParseCropsFromServer(Crop[] crops)
        {
            DateTime results_mod_time = DateTime.UtcNow.AddYears(-10);
            String accountId = accountMgr.CurrentAccountId;

            foreach (var crop in crops)
            {
                lock (sqliteMgr.Conn)
                {
                    //From Server means the crop is already synced to the server
                    crop.sync_status = (int)SyncStatus.DONE;
                    // Upsert by id, with sync_status already set to DONE for both branches.
                    if (sqliteMgr.Conn.Table<Crop>().Where(u => u.id == crop.id).Any())
                        sqliteMgr.Conn.Update(crop);
                    else
                        sqliteMgr.Conn.Insert(crop);

                    if (results_mod_time < crop.last_modified)
                    {
                        results_mod_time = crop.last_modified;
                    }
                }
            }
            // An empty result leaves the "Crop" sync point and the listeners untouched.
            if (crops.Count() > 0)
            {
                //Update DataSync
                lock (sqliteMgr.Conn)
                {
                    if (sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == "Crop").Any())
                    {
                        DataSyncObj cropSyncObj = sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == "Crop").First();
                        // The next "Crop" request starts one second after the newest crop seen
                        // here.
                        cropSyncObj.sync_time = results_mod_time.AddSeconds(1);
                        lock (lastSyncTimeDict)
                        {
                            lastSyncTimeDict["Crop"] = cropSyncObj.sync_time;
                        }
                        sqliteMgr.Conn.Update(cropSyncObj);
                    }
                    else
                    {
                        DataSyncObj cropSyncObj = new DataSyncObj();
                        cropSyncObj.id = System.Guid.NewGuid().ToString();
                        cropSyncObj.account_id = accountMgr.CurrentAccountId;
                        cropSyncObj.sync_time = results_mod_time.AddSeconds(1);
                        lock (lastSyncTimeDict)
                        {
                            lastSyncTimeDict["Crop"] = cropSyncObj.sync_time;
                        }
                        cropSyncObj.obj_name = "Crop";
                        sqliteMgr.Conn.Insert(cropSyncObj);
                    }
                }
                SendObjectSyncedFromServer(crops);
            }
        }
        #endregion
        #region Activity Sync
        /// <summary>
        /// Activities are fetched without a date filter, so every call returns the full set and no
        /// sync point is kept.
        /// </summary>
        public void SyncActivitiesFromServer(bool asynchronous)
        {
            try
            {
                if (asynchronous)
                {
                    // The asynchronous path sends the current user's email and password; the
                    // synchronous path below sends empty strings.
                    Utility.GetResult(() => service.GetActivities(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database), OnGetActivities, service);
                }
                else
                {
                    Activity[] activities = service.GetActivities("", "", SqliteDatabaseMgr.Database);
                    ParseActivitiesFromServer(activities);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception getting activities from server\n" + e);
                throw;
            }
        }

        /// <summary>
        /// Result array in AsyncState, service in AsyncState2; any exception is logged and
        /// rethrown.
        /// </summary>
        void OnGetActivities(IAsyncResult mar)
        {
            var ret = mar as MyAsyncResult;
            try
            {
                IZennoRioDataCloudService service = (IZennoRioDataCloudService)ret.AsyncState2;
                Activity[] activities = ret.AsyncState as Activity[];
                ParseActivitiesFromServer(activities);
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception getting activities from server\n" + e);
                throw;
            }
        }

        /// <summary>
        /// Marks each activity as synced and upserts it by id, one lock per activity.
        /// </summary>
        void ParseActivitiesFromServer(Activity[] activities)
        {
            foreach (var act in activities)
            {
                lock (sqliteMgr.Conn)
                {
                    act.sync_status = (int)SyncStatus.DONE;
                    if (sqliteMgr.Conn.Table<Activity>().Where(u => u.id == act.id).Any())
                        sqliteMgr.Conn.Update(act);
                    else
                        sqliteMgr.Conn.Insert(act);
                }
            }
            // Listeners hear about activities only when at least one arrived.
            if (activities.Count() > 0)
            {
                SendObjectSyncedFromServer(activities);
            }
        }
        #endregion
        #region Scouting Cat Sync

        /// <summary>
        /// Same pattern as crops, keyed "Category" and without an account id in the request.
        /// </summary>
        public void SyncScoutingCatsFromServer(bool asynchronous)
        {
            try
            {
                if (asynchronous)
                {
                    // Only categories modified since the stored "Category" sync point are
                    // requested.
                    Utility.GetResult(() => service.GetScoutingCategoriesByDate("", "", SqliteDatabaseMgr.Database, GetLastSyncTime("Category")), OnGetScoutingCats, service);
                }
                else
                {
                    Category[] categories = service.GetScoutingCategoriesByDate("", "", SqliteDatabaseMgr.Database, GetLastSyncTime("Category"));
                    ParseScoutingCatsFromServer(categories);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception getting Scouting Categories from server\n" + e);
                throw;
            }
        }

        /// <summary>
        /// Unwraps the category array from AsyncState and parses it; failures are logged and
        /// rethrown.
        /// </summary>
        void OnGetScoutingCats(IAsyncResult mar)
        {
            var ret = mar as MyAsyncResult;
            try
            {
                IZennoRioDataCloudService service = (IZennoRioDataCloudService)ret.AsyncState2;
                Category[] categories = ret.AsyncState as Category[];
                ParseScoutingCatsFromServer(categories);
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception getting Categories from server\n" + e);
                throw;
            }
        }

        /// <summary>
        /// Besides upserting, this parser fills the shared Utility.ScoutingCatIdToName map and sets
        /// local image paths.
        /// </summary>
        void ParseScoutingCatsFromServer(Category[] categories)
        {
            DateTime results_mod_time = DateTime.UtcNow.AddYears(-10);
            String accountId = accountMgr.CurrentAccountId;
            foreach (var cat in categories)
            {
                lock (sqliteMgr.Conn)
                {

                    cat.sync_status = (int)SyncStatus.DONE;
                    // The five known category names get a fixed gray image path before storing;
                    // any other name keeps the imageName the server sent.
                    if(cat.name == "Weed")
                    {
                        cat.imageName = "Images/weed-gray.png";
                    }
                    else if(cat.name == "Insect")
                    {
                        cat.imageName = "Images/insect-gray.png";
                    }
                    else if(cat.name == "Disease")
                    {
                        cat.imageName = "Images/disease-gray.png";
                    }
                    else if(cat.name == "Pest")
                    {
                        cat.imageName = "Images/pest-gray.png";
                    }
                    else if(cat.name == "Other")
                    {
                        cat.imageName = "Images/other-gray.png";
                    }
                    if (sqliteMgr.Conn.Table<Category>().Where(u => u.id == cat.id).Any())
                    {
                        // The id-to-name map is only added to, never overwritten, so an id already
                        // present keeps its earlier name even if the server renamed it.
                        lock (Utility.ScoutingCatIdToName)
                        {
                            if (!Utility.ScoutingCatIdToName.ContainsKey(cat.id))
                            {
                                Utility.ScoutingCatIdToName.Add(cat.id, cat.name);
                            }
                        }
                        sqliteMgr.Conn.Update(cat);
                    }
                    else
                    {
                        // New categories get the same map update as existing ones before the
                        // insert.
                        lock (Utility.ScoutingCatIdToName)
                        {
                            if (!Utility.ScoutingCatIdToName.ContainsKey(cat.id))
                            {
                                Utility.ScoutingCatIdToName.Add(cat.id, cat.name);
                            }
                        }
                        sqliteMgr.Conn.Insert(cat);
                    }

                    // Tracks the newest category last_modified for the "Category" sync point.
                    if (results_mod_time < cat.last_modified)
                    {
                        results_mod_time = cat.last_modified;
                    }
                }
            }
            // As with crops, an empty result changes neither the sync point nor the listeners.
            if (categories.Count() > 0)
            {
                //Update DataSync
                lock (sqliteMgr.Conn)
                {
                    if (sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == "Category").Any())
                    {
                        DataSyncObj scoutCatSyncObj = sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == "Category").First();
                        // Example: a newest category modified at 08:15:30 gives a stored sync
                        // point of 08:15:31.
                        scoutCatSyncObj.sync_time = results_mod_time.AddSeconds(1);
                        lock (lastSyncTimeDict)
                        {
                            lastSyncTimeDict["Category"] = scoutCatSyncObj.sync_time;
                        }
                        sqliteMgr.Conn.Update(scoutCatSyncObj);
                    }
                    else
                    {
                        DataSyncObj scoutCatSyncObj = new DataSyncObj();
                        scoutCatSyncObj.id = System.Guid.NewGuid().ToString();
                        scoutCatSyncObj.account_id = accountMgr.CurrentAccountId;
                        scoutCatSyncObj.sync_time = results_mod_time.AddSeconds(1);
                        lock (lastSyncTimeDict)
                        {
                            lastSyncTimeDict["Category"] = scoutCatSyncObj.sync_time;
                        }
                        scoutCatSyncObj.obj_name = "Category";
                        sqliteMgr.Conn.Insert(scoutCatSyncObj);
                    }
                }
                // Notification happens after both the rows and the sync point are written.
                SendObjectSyncedFromServer(categories);
            }
        }

        #endregion
        #region Scouting Type Sync
        /// <summary>
        /// Types use the "CategoryType" sync point; the first two and the last request arguments
        /// are empty strings.
        /// </summary>
        public void SyncScoutingTypesFromServer(bool asynchronous)
        {
            try
            {
                if (asynchronous)
                {
                    Utility.GetResult(() => service.GetScoutingCategoriesTypeByDate("", "", SqliteDatabaseMgr.Database, GetLastSyncTime("CategoryType"), ""), OnGetScoutingTypes, service);
                }
                else
                {
                    // Fetched and parsed on the calling thread when asynchronous is false.
                    CategoryType[] types = service.GetScoutingCategoriesTypeByDate("", "", SqliteDatabaseMgr.Database, GetLastSyncTime("CategoryType"), "");
                    ParseScoutingTypesFromServer(types);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception getting Scouting types from server\n" + e);
                throw;
            }
        }

        /// <summary>
        /// Unwraps the type array from AsyncState and passes it to ParseScoutingTypesFromServer;
        /// exceptions are logged and rethrown.
        /// </summary>
        void OnGetScoutingTypes(IAsyncResult mar)
        {
            var ret = mar as MyAsyncResult;
            try
            {
                IZennoRioDataCloudService service = (IZennoRioDataCloudService)ret.AsyncState2;
                CategoryType[] types = ret.AsyncState as CategoryType[];
                ParseScoutingTypesFromServer(types);
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception getting Scouting types from server\n" + e);
                throw;
            }
        }
        #endregion
	}
}
