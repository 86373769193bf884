/*
 * Copies server-side setup records into the local SQLite database, one kind at a time. For each
 * kind it asks the service for records changed since that kind's last sync time, then inserts or
 * updates each record by id with sync_status set to 1, noting the newest last_modified it sees.
 * That newest time plus one second becomes the kind's new cursor, saved both in a DataSyncObj row
 * keyed by account id and kind name and in the in-memory lastSyncTimeDict. Every database access
 * here holds a lock on sqliteMgr.Conn, and lastSyncTimeDict is locked only while that connection
 * lock is held. After all kinds are done, the current account settings get a new setup update
 * time, OnSetupRefreshed is raised with it, and the settings row is saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using SQLite;
using Android.Content;
using DataModel;
using Android.Net;
using Android.Util;

namespace ZennoRio
{
    public partial class SyncMgr
    {
        /// <summary>
        /// Pulls each kind of setup data in a fixed order: vehicles, implements, fields, crop
        /// inputs, buildings, units of measure, operators, then account invites. Nothing here
        /// swallows exceptions, so a failing service call or write ends the method; kinds already
        /// saved stay saved and later kinds wait for the next run.
        /// </summary>
        public void SyncSetupItems()
        {
            // Starting point for the newest-time search, ten years before now; an item whose
            // last_modified is older than this never raises it.
            DateTime latestTime = DateTime.UtcNow.AddYears(-10);
            
            // Only an exact empty string stops the run here, before any service call; a null id
            // does not match this test and carries on.
            if (accountMgr.CurrentAccountId == "")
            {
                return;
            }

            // The cursor from GetLastSyncTime under the kind name "Vehicle" tells the service
            // which changes to return; each later block does the same under its own name.
            Vehicle[] vehs = service.GetVehiclesByDate(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, GetLastSyncTime("Vehicle"), accountMgr.CurrentAccountId);
            latestTime = DateTime.UtcNow.AddYears(-10);
            // Read once so that every DataSyncObj lookup below filters on the same account id.
            string accountId = accountMgr.CurrentAccountId;
            foreach (Vehicle vehic in vehs)
            {
                // Each pulled record is stored with sync_status 1, whether it is inserted or
                // updated.
                vehic.sync_status = 1;

                // The lock is taken per item, not around the whole loop, so other code that locks
                // the connection can run between items.
                lock (sqliteMgr.Conn)
                {
                    // Insert-or-update by id: the existence check and the write sit in one lock,
                    // so no other writer that locks the connection can add the same id between
                    // them.
                    if (sqliteMgr.Conn.Table<Vehicle>().Where(u => u.id == vehic.id).Any())
                        sqliteMgr.Conn.Update(vehic);
                    else
                        sqliteMgr.Conn.Insert(vehic);
                }

                // Example: items modified at 10:15:00 and 10:15:30 leave latestTime at 10:15:30.
                if (latestTime < vehic.last_modified)
                    latestTime = vehic.last_modified;
            }

            // An empty batch leaves both the stored cursor and the dictionary entry unchanged, so
            // the next run sends the same cutoff again.
            if (vehs.Count() > 0)
            {
                lock (sqliteMgr.Conn)
                {
                    // One cursor row per account and kind; if several match, First below updates
                    // only the first one returned.
                    if (sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == "Vehicle").Any())
                    {
                        DataSyncObj syncObj = sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == "Vehicle").First();
                        // With the newest item at 10:15:30, the cursor becomes 10:15:31, one
                        // second past the newest record received.
                        syncObj.sync_time = latestTime.AddSeconds(1);        // switching to seconds from ms (causing some frequent resyncing of some items)
                        // The dictionary lock is taken inside the connection lock, so the
                        // in-memory cursor and the database row change in the same critical
                        // section.
                        lock (lastSyncTimeDict)
                            lastSyncTimeDict["Vehicle"] = syncObj.sync_time;
                        sqliteMgr.Conn.Update(syncObj);
                    }
                    else
                    {
                        // No cursor row exists yet for this account and kind, so a new one is made
                        // with a fresh GUID id.
                        DataSyncObj ds = new DataSyncObj();
                        ds.id = Guid.NewGuid().ToString();
                        ds.account_id = accountMgr.CurrentAccountId;
                        ds.sync_time = latestTime.AddSeconds(1);        // switching to seconds from ms (causing some frequent resyncing of some items)
                        lock (lastSyncTimeDict)
                            lastSyncTimeDict["Vehicle"] = ds.sync_time;
                        ds.obj_name = "Vehicle";
                        sqliteMgr.Conn.Insert(ds);
                    }
                }
            }

            // sync implements
            latestTime = DateTime.UtcNow.AddYears(-10);
            // Implements follow the vehicle pattern exactly, with "Implement" as the cursor key.
            Implement[] imps = service.GetImplementsByDate(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, GetLastSyncTime("Implement"), accountMgr.CurrentAccountId);
            foreach (Implement imp in imps)
            {
                imp.sync_status = 1;

                lock (sqliteMgr.Conn)
                {
                    if (sqliteMgr.Conn.Table<Implement>().Where(u => u.id == imp.id).Any())
                        sqliteMgr.Conn.Update(imp);
                    else
                        sqliteMgr.Conn.Insert(imp);
                }

                // latestTime was reset just above, so the implement cursor depends only on
                // implement times.
                if (latestTime < imp.last_modified)
                    latestTime = imp.last_modified;
            }

            if (imps.Count() > 0)
            {
                lock (sqliteMgr.Conn)
                {
                    if (sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == "Implement").Any())
                    {
                        DataSyncObj syncObj = sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == "Implement").First();
                        syncObj.sync_time = latestTime.AddSeconds(1);        // switching to seconds from ms (causing some frequent resyncing of some items)
                        lock (lastSyncTimeDict)
                            lastSyncTimeDict["Implement"] = syncObj.sync_time;
                        sqliteMgr.Conn.Update(syncObj);
                    }
                    else
                    {
                        DataSyncObj ds = new DataSyncObj();
                        ds.id = Guid.NewGuid().ToString();
                        ds.account_id = accountMgr.CurrentAccountId;
                        ds.sync_time = latestTime.AddSeconds(1);        // switching to seconds from ms (causing some frequent resyncing of some items)
                        lock (lastSyncTimeDict)
                            lastSyncTimeDict["Implement"] = ds.sync_time;
                        ds.obj_name = "Implement";
                        sqliteMgr.Conn.Insert(ds);
                    }
                }
            }
            

            // sync boundaries and field positions
            Boundary[] bnds = service.GetBoundaries(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, GetLastSyncTime("Field"), accountMgr.CurrentAccountId);
            
            // Reset after the call, so the field cursor ignores times seen for implements.
            latestTime = DateTime.UtcNow.AddYears(-10);

            foreach (Boundary bnd in bnds)
            {
                lock (sqliteMgr.Conn)
                {
                    // Each boundary's field and all its positions are written in one transaction
                    // inside the connection lock, so a failed write rolls back that boundary's
                    // rows together.
                    sqliteMgr.Conn.RunInTransaction(() =>
                    {

                    // The flag is set on the field, not on the Boundary wrapper, since only the
                    // field and its positions are stored.
                    bnd.field.sync_status = 1;

                    if (sqliteMgr.Conn.Table<DataModel.Field>().Where(u => u.id == bnd.field.id).Any())
                        sqliteMgr.Conn.Update(bnd.field);
                    else
                        sqliteMgr.Conn.Insert(bnd.field);

                    // The closure updates the outer latestTime, so the "Field" cursor follows
                    // field last_modified values only; position times are never checked.
                    if (latestTime < bnd.field.last_modified)
                        latestTime = bnd.field.last_modified;

                    // boundaries as field positions
                    foreach (FieldPosition pos in bnd.fieldPositions)
                    {
                        // Positions already present are updated with whatever sync_status the
                        // service sent; only new positions are set to 1 before insert.
                        if (sqliteMgr.Conn.Table<FieldPosition>().Where(u => u.id == pos.id).Any())
                            sqliteMgr.Conn.Update(pos);
                        else
                        {
                            pos.sync_status = 1;
                            sqliteMgr.Conn.Insert(pos);
                        }
                    }

                    });
                }
            }

            // The cursor is keyed "Field", matching the name passed to GetLastSyncTime for the
            // boundary request.
            if (bnds.Count() > 0)
            {
                lock (sqliteMgr.Conn)
                {
                    if (sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == "Field").Any())
                    {
                        DataSyncObj syncObj = sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == "Field").First();
                        syncObj.sync_time = latestTime.AddSeconds(1);        // switching to seconds from ms (causing some frequent resyncing of some items)
                        lock (lastSyncTimeDict)
                            lastSyncTimeDict["Field"] = syncObj.sync_time;
                        sqliteMgr.Conn.Update(syncObj);
                    }
                    else
                    {
                        DataSyncObj ds = new DataSyncObj();
                        ds.id = Guid.NewGuid().ToString();
                        ds.account_id = accountMgr.CurrentAccountId;
                        ds.sync_time = latestTime.AddSeconds(1);        // switching to seconds from ms (causing some frequent resyncing of some items)
                        lock (lastSyncTimeDict)
                            lastSyncTimeDict["Field"] = ds.sync_time;
                        ds.obj_name = "Field";
                        sqliteMgr.Conn.Insert(ds);
                    }
                }
            }

            // CropInput
            CropInput[] cropInputs = service.GetCropInputsByDate(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, GetLastSyncTime("CropInput"), accountMgr.CurrentAccountId);
            // Reset so that crop input times alone decide the "CropInput" cursor.
            latestTime = DateTime.UtcNow.AddYears(-10);
            foreach (CropInput cropInput in cropInputs)
            {
                // Same insert-or-update pattern as vehicles, keyed by the crop input id.
                cropInput.sync_status = 1;

                lock (sqliteMgr.Conn)
                {
                    if (sqliteMgr.Conn.Table<CropInput>().Where(u => u.id == cropInput.id).Any())
                        sqliteMgr.Conn.Update(cropInput);
                    else
                        sqliteMgr.Conn.Insert(cropInput);
                }

                if (latestTime < cropInput.last_modified)
                    latestTime = cropInput.last_modified;
            }

            // Count() works on the array returned here and on the lists returned for later kinds.
            if (cropInputs.Count() > 0)
            {
                lock (sqliteMgr.Conn)
                {
                    if (sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == "CropInput").Any())
                    {
                        DataSyncObj syncObj = sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == "CropInput").First();
                        syncObj.sync_time = latestTime.AddSeconds(1);        // switching to seconds from ms (causing some frequent resyncing of some items)
                        lock (lastSyncTimeDict)
                            lastSyncTimeDict["CropInput"] = syncObj.sync_time;
                        sqliteMgr.Conn.Update(syncObj);
                    }
                    else
                    {
                        DataSyncObj ds = new DataSyncObj();
                        ds.id = Guid.NewGuid().ToString();
                        ds.account_id = accountMgr.CurrentAccountId;
                        ds.sync_time = latestTime.AddSeconds(1);        // switching to seconds from ms (causing some frequent resyncing of some items)
                        lock (lastSyncTimeDict)
                            lastSyncTimeDict["CropInput"] = ds.sync_time;
                        ds.obj_name = "CropInput";
                        sqliteMgr.Conn.Insert(ds);
                    }
                }
            }

            // Buildings
            List<Building> bldgs = service.GetBuildingsApp(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, GetLastSyncTime("Building"), accountMgr.CurrentAccountId);
            // Buildings come back as a List, but the loop, tracking and cursor steps are the same
            // as for the array kinds.
            latestTime = DateTime.UtcNow.AddYears(-10);

            foreach (Building item in bldgs)
            {
                item.sync_status = 1;

                lock (sqliteMgr.Conn)
                {
                    if (sqliteMgr.Conn.Table<Building>().Where(u => u.id == item.id).Any())
                        sqliteMgr.Conn.Update(item);
                    else
                        sqliteMgr.Conn.Insert(item);
                }

                if (latestTime < item.last_modified)
                    latestTime = item.last_modified;
            }

            // The cursor is saved under "Building", the same name used in the GetLastSyncTime call
            // above.
            if (bldgs.Count() > 0)
            {
                lock (sqliteMgr.Conn)
                {
                    if (sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == "Building").Any())
                    {
                        DataSyncObj syncObj = sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == "Building").First();
                        syncObj.sync_time = latestTime.AddSeconds(1);        // switching to seconds from ms (causing some frequent resyncing of some items)
                        lock (lastSyncTimeDict)
                            lastSyncTimeDict["Building"] = syncObj.sync_time;
                        sqliteMgr.Conn.Update(syncObj);
                    }
                    else
                    {
                        DataSyncObj ds = new DataSyncObj();
                        ds.id = Guid.NewGuid().ToString();
                        ds.account_id = accountMgr.CurrentAccountId;
                        ds.sync_time = latestTime.AddSeconds(1);        // switching to seconds from ms (causing some frequent resyncing of some items)
                        lock (lastSyncTimeDict)
                            lastSyncTimeDict["Building"] = ds.sync_time;
                        ds.obj_name = "Building";
                        sqliteMgr.Conn.Insert(ds);
                    }
                }
            }

            // Units of Measure
            List<UnitOfMeasure> uoms = service.GetUnitOfMeasuresApp(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, GetLastSyncTime("UnitOfMeasure"), accountMgr.CurrentAccountId);
            // Reset so that unit of measure times alone decide the "UnitOfMeasure" cursor.
            latestTime = DateTime.UtcNow.AddYears(-10);

            foreach (UnitOfMeasure item in uoms)
            {
                item.sync_status = 1;

                lock (sqliteMgr.Conn)
                {
                    if (sqliteMgr.Conn.Table<UnitOfMeasure>().Where(u => u.id == item.id).Any())
                        sqliteMgr.Conn.Update(item);
                    else
                        sqliteMgr.Conn.Insert(item);
                }

                if (latestTime < item.last_modified)
                    latestTime = item.last_modified;
            }

            // An empty list leaves the unit of measure cursor as it was.
            if (uoms.Count() > 0)
            {
                lock (sqliteMgr.Conn)
                {
                    if (sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == "UnitOfMeasure").Any())
                    {
                        DataSyncObj syncObj = sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == "UnitOfMeasure").First();
                        syncObj.sync_time = latestTime.AddSeconds(1);        // switching to seconds from ms (causing some frequent resyncing of some items)
                        lock (lastSyncTimeDict)
                            lastSyncTimeDict["UnitOfMeasure"] = syncObj.sync_time;
                        sqliteMgr.Conn.Update(syncObj);
                    }
                    else
                    {
                        DataSyncObj ds = new DataSyncObj();
                        ds.id = Guid.NewGuid().ToString();
                        ds.account_id = accountMgr.CurrentAccountId;
                        ds.sync_time = latestTime.AddSeconds(1);        // switching to seconds from ms (causing some frequent resyncing of some items)
                        lock (lastSyncTimeDict)
                            lastSyncTimeDict["UnitOfMeasure"] = ds.sync_time;
                        ds.obj_name = "UnitOfMeasure";
                        sqliteMgr.Conn.Insert(ds);
                    }
                }
            }

            // Operators
            Operator[] ops = service.GetOperatorsByDate(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, GetLastSyncTime("Operator"), accountMgr.CurrentAccountId);
            // Reset so that operator times alone decide the "Operator" cursor.
            latestTime = DateTime.UtcNow.AddYears(-10);
            foreach (Operator item in ops)
            {
                item.sync_status = 1;

                lock (sqliteMgr.Conn)
                {
                    if (sqliteMgr.Conn.Table<Operator>().Where(u => u.id == item.id).Any())
                        sqliteMgr.Conn.Update(item);
                    else
                        sqliteMgr.Conn.Insert(item);
                }

                if (latestTime < item.last_modified)
                    latestTime = item.last_modified;
            }

            // The operator cursor is written only when at least one operator came back.
            if (ops.Count() > 0)
            {
                lock (sqliteMgr.Conn)
                {
                    if (sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == "Operator").Any())
                    {
                        DataSyncObj syncObj = sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == "Operator").First();
                        syncObj.sync_time = latestTime.AddSeconds(1);        // switching to seconds from ms (causing some frequent resyncing of some items)
                        lock (lastSyncTimeDict)
                            lastSyncTimeDict["Operator"] = syncObj.sync_time;
                        sqliteMgr.Conn.Update(syncObj);
                    }
                    else
                    {
                        DataSyncObj ds = new DataSyncObj();
                        ds.id = Guid.NewGuid().ToString();
                        ds.account_id = accountMgr.CurrentAccountId;
                        ds.sync_time = latestTime.AddSeconds(1);        // switching to seconds from ms (causing some frequent resyncing of some items)
                        lock (lastSyncTimeDict)
                            lastSyncTimeDict["Operator"] = ds.sync_time;
                        ds.obj_name = "Operator";
                        sqliteMgr.Conn.Insert(ds);
                    }
                }
            }

            // AccountInvites
            List<AccountInvite> invites = service.GetAccountInvitesApp(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, Site.ZennoRio, GetLastSyncTime("AccountInvite"), null, accountMgr.CurrentAccountId);
            // Reset so that invite times alone decide the "AccountInvite" cursor.
            latestTime = DateTime.UtcNow.AddYears(-10);

            foreach (AccountInvite item in invites)
            {
                item.sync_status = 1;

                lock (sqliteMgr.Conn)
                {
                    if (sqliteMgr.Conn.Table<AccountInvite>().Where(u => u.id == item.id).Any())
                        sqliteMgr.Conn.Update(item);
                    else
                        sqliteMgr.Conn.Insert(item);
                }

                if (latestTime < item.last_modified)
                    latestTime = item.last_modified;
            }

            // The invite cursor follows the same rule: newest last_modified plus one second, and
            // only for a non-empty list.
            if (invites.Count() > 0)
            {
                lock (sqliteMgr.Conn)
                {
                    if (sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == "AccountInvite").Any())
                    {
                        DataSyncObj syncObj = sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == "AccountInvite").First();
                        syncObj.sync_time = latestTime.AddSeconds(1);        // switching to seconds from ms (causing some frequent resyncing of some items)
                        lock (lastSyncTimeDict)
                            lastSyncTimeDict["AccountInvite"] = syncObj.sync_time;
                        sqliteMgr.Conn.Update(syncObj);
                    }
                    else
                    {
                        DataSyncObj ds = new DataSyncObj();
                        ds.id = Guid.NewGuid().ToString();
                        ds.account_id = accountMgr.CurrentAccountId;
                        ds.sync_time = latestTime.AddSeconds(1);        // switching to seconds from ms (causing some frequent resyncing of some items)
                        lock (lastSyncTimeDict)
                            lastSyncTimeDict["AccountInvite"] = ds.sync_time;
                        ds.obj_name = "AccountInvite";
                        sqliteMgr.Conn.Insert(ds);
                    }
                }
            }
           
            // fire event to refresh lists
            if (accountMgr.CurrentAccountSettings != null)
            {
                // Setting the time and raising the event share one lock on the shared
                // SetupUpdateTimeObj, so handlers run on this thread while the lock is held.
                lock (AccountSettings.SetupUpdateTimeObj)
                {
                    // Local time is used here, while the cursor search above starts from UtcNow.
                    accountMgr.CurrentAccountSettings.SetupUpdateTime = DateTime.Now;
                    // With no subscribers the event is skipped, but the time is still set and
                    // saved.
                    if (OnSetupRefreshed != null)
                        OnSetupRefreshed(accountMgr.CurrentAccountSettings.SetupUpdateTime);
                }

                // The settings row is saved under the connection lock, as every other write in
                // this method is.
                lock (sqliteMgr.Conn)
                {
                    sqliteMgr.Conn.Update(accountMgr.CurrentAccountSettings);
                }
            }
        }
    }
}
