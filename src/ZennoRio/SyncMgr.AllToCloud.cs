/*
 * Pushes each locally pending record of the current account to the remote service, one entity type
 * at a time, and marks a row as synced only after the service reports success. Each type follows
 * the same pattern. First, rows with sync_status 0 are queried under a lock on the shared
 * connection and the lock is released. Then the matching service method is called per row with the
 * signed-in user's email, password and the database name, and the lock is taken again to write
 * sync_status 1 back. A row whose call does not succeed keeps sync_status 0, so the next run
 * selects it again.
 */
using System.Collections.Generic;
using System.Linq;
using DataModel;

namespace ZennoRio
{
    public partial class SyncMgr
    {
        /// <summary>
        /// Runs on the calling thread and returns nothing. An exception thrown by a service call or
        /// a database step is not caught here, so it ends the pass and leaves every later row and
        /// entity type unsent until the next call.
        /// </summary>
        public void SyncAllToCloud()
        {
            // Read once, so the account-filtered queries below all use the same account even if
            // the current account changes during the pass; purchased products further down use the
            // home account instead.
            string currentAccountId = accountMgr.CurrentAccountId;

            List<Vehicle> lstVehicles = new List<Vehicle>();

            // The connection object is the lock shared with other code that uses it. It is held
            // only for the query and released before any network call, so a slow service call does
            // not block other database work.
            lock (sqliteMgr.Conn)
            {
                // ToList reads all the rows while the lock is still held. Ordering by
                // last_modified sends older edits first: a row changed earlier is sent before one
                // changed later.
                lstVehicles = (from u in sqliteMgr.Conn.Table<Vehicle>()
                               where u.sync_status == 0
                               && u.account_id == currentAccountId
                               orderby u.last_modified
                               select u).ToList();
            }

            foreach (var vehicle in lstVehicles)
            {
                // Only the Success flag of the response is checked. On a false result the row is
                // skipped and its status stays 0.
                if (service.AddVehicle(accountMgr.User.usr_email, accountMgr.User.password
                                        , SqliteDatabaseMgr.Database, vehicle).Success)
                {
                    // The status changes only after the service has accepted the row, so a
                    // rejected row is never marked as synced.
                    vehicle.sync_status = 1;
                    lock (sqliteMgr.Conn)
                    {
                        sqliteMgr.Conn.Update(vehicle);
                    }
                }
            }

            List<Implement> lstImplements = new List<Implement>();

            lock (sqliteMgr.Conn)
            {
                lstImplements = (from u in sqliteMgr.Conn.Table<Implement>()
                              where u.sync_status == 0
                                 && u.account_id == currentAccountId
                                 orderby u.last_modified
                                 select u).ToList();           
            }

            foreach (var implement in lstImplements)
            {
                if (service.AddImplement(accountMgr.User.usr_email, accountMgr.User.password
                                        , SqliteDatabaseMgr.Database, implement).Success)
                {
                    implement.sync_status = 1;
                    lock (sqliteMgr.Conn)
                    {
                        sqliteMgr.Conn.Update(implement);
                    }
                }

            }

            List<Field> lstFields = new List<Field>();

            lock (sqliteMgr.Conn)
            {
                lstFields = (from u in sqliteMgr.Conn.Table<Field>()
                             where u.sync_status == 0
                                 && u.account_id == currentAccountId
                             orderby u.last_modified
                             select u).ToList();
            }

            foreach (var field in lstFields)
            {
                // Fields are sent as a boundary that bundles the field with its unsent position
                // points, so the service receives the outline together with its field.
                Boundary b = new Boundary();
                b.field = field;

                List<FieldPosition> posList = new List<FieldPosition>();

                lock (sqliteMgr.Conn)
                {
                    // Positions are selected only by field id and their own sync_status, and
                    // ordered by series_id so the points keep their sequence. A field with no
                    // pending positions still goes out with an empty array.
                    posList = (from u in sqliteMgr.Conn.Table<FieldPosition>()
                               where u.field_id == b.field.id
                               && u.sync_status == 0
                               orderby u.series_id
                               select u).ToList();
                }

                b.fieldPositions = posList.ToArray();

                if (service.AddBoundary(accountMgr.User.usr_email, accountMgr.User.password
                                        , SqliteDatabaseMgr.Database, b).Success)
                {
                    // The field and all of its positions are marked synced inside one transaction.
                    // Either every status update is stored or, if one fails, none are, so the
                    // field cannot be left marked while its points are still pending.
                    lock (sqliteMgr.Conn)
                    {
                        sqliteMgr.Conn.RunInTransaction(() =>
                        {

                        b.field.sync_status = 1;
                        sqliteMgr.Conn.Update(b.field);

                        foreach (var item in b.fieldPositions)
                        {
                            item.sync_status = 1;
                            sqliteMgr.Conn.Update(item);
                        }

                        });
                    }

                }

            }

            List<CropInput> lstCropInputs = new List<CropInput>();

            lock (sqliteMgr.Conn)
            {
                lstCropInputs = (from u in sqliteMgr.Conn.Table<CropInput>()
                                 where u.sync_status == 0
                                     && u.account_id == currentAccountId
                                 orderby u.last_modified
                                 select u).ToList();
            }

            foreach (var item in lstCropInputs)
            {
                if (service.AddCropInput(accountMgr.User.usr_email, accountMgr.User.password
                                    , SqliteDatabaseMgr.Database, item).Success)
                {
                    item.sync_status = 1;
                    lock (sqliteMgr.Conn)
                    {
                        sqliteMgr.Conn.Update(item);
                    }
                }
            }

            List<AccountInvite> lstAccountInvite = new List<AccountInvite>();

            lock (sqliteMgr.Conn)
            {
                lstAccountInvite = (from u in sqliteMgr.Conn.Table<AccountInvite>()
                                 where u.sync_status == 0
                                     && u.account_id == currentAccountId
                                 orderby u.last_modified
                                 select u).ToList();
            }

            foreach (var accountInvite in lstAccountInvite)
            {
                if (service.AddAccountInvite(accountMgr.User.usr_email, accountMgr.User.password
                                    , SqliteDatabaseMgr.Database, accountInvite).Success)
                {
                    accountInvite.sync_status = 1;
                    lock (sqliteMgr.Conn)
                    {
                        sqliteMgr.Conn.Update(accountInvite);
                    }
                }
            }

            List<ArchivableMessage> lstMessage = new List<ArchivableMessage>();

            lock (sqliteMgr.Conn)
            {
                lstMessage = (from u in sqliteMgr.Conn.Table<ArchivableMessage>()
                           where u.sync_status == 0
                                && u.account_id == currentAccountId
                           orderby u.last_modified
                              select u).ToList();
            }

            foreach (var m in lstMessage)
            {
                // Each stored message is converted to the Message shape the service call takes
                // before it is sent.
                Message message = new Message(m);

                if (service.UpdateMessage(accountMgr.User.usr_email, accountMgr.User.password
                                    , SqliteDatabaseMgr.Database, message).Success)
                {
                    lock (sqliteMgr.Conn)
                    {
                        // The status is written through a new ArchivableMessage built from the
                        // sent message, not through m, so m itself keeps its old status in memory.
                        var tmpMsg = new ArchivableMessage(message);
                        tmpMsg.sync_status = 1;
                        // In C# the same thread can take a lock it already holds, so this inner
                        // lock on the same connection does not block.
                        lock (sqliteMgr.Conn)
                        {
                            sqliteMgr.Conn.Update(tmpMsg);
                        }
                    }
                }

            }

            //Scouting
            List<ScoutingInfo> lstScoutingInfo = new List<ScoutingInfo>();

            lock (sqliteMgr.Conn)
            {
                // Besides the pending and account filters, scouting rows whose type_id or
                // category_id is an empty string are left out and stay pending.
                lstScoutingInfo = (from u in sqliteMgr.Conn.Table<ScoutingInfo>()
                           where u.sync_status == 0
                                && u.account_id == currentAccountId
                                && u.type_id != ""
                                && u.category_id != ""
                           orderby u.last_modified
                                   select u).ToList();
            }

            foreach (var scoutingInfo in lstScoutingInfo)
            {
                var scoutingInfoDet = new ScoutingInfoDet(scoutingInfo);

                //Attempt to save the photo, if it exists
                if (Utility.ImageExists(Utility.GetImagePath(scoutingInfo.id)))
                {
                    // If a photo is stored under the row's id, it is read and attached to the
                    // detail object so it is uploaded in the same call. Rows without a photo are
                    // sent without image data.
                    scoutingInfoDet.imageData = Utility.ReadImageFile(Utility.GetImagePath(scoutingInfo.id));
                }


                if (service.AddScoutingInfo(accountMgr.User.usr_email, accountMgr.User.password
                                    , SqliteDatabaseMgr.Database, scoutingInfoDet).Success)
                {
                    // added_to_server is set together with sync_status, which records that the row
                    // now exists on the server.
                    scoutingInfo.sync_status = 1;
                    scoutingInfo.added_to_server = true;
                    lock (sqliteMgr.Conn)
                    {
                        sqliteMgr.Conn.Update(scoutingInfo);
                    }
                }
            }

            List<Building> lstBuilding = new List<Building>();

            lock (sqliteMgr.Conn)
            {
                lstBuilding = (from u in sqliteMgr.Conn.Table<Building>()
                                where u.sync_status == 0
                                     && u.account_id == currentAccountId
                                orderby u.last_modified
                                select u).ToList();
            }

            foreach (var b in lstBuilding)
            {
                // Buildings, and units of measure below, go through Save methods instead of Add
                // methods, but they are marked synced in the same way.
                if (service.SaveBuildingApp(accountMgr.User.usr_email, accountMgr.User.password
                                    , SqliteDatabaseMgr.Database, b).Success)
                {
                    b.sync_status = 1;
                    lock (sqliteMgr.Conn)
                    {
                        sqliteMgr.Conn.Update(b);
                    }
                }
            }

            List<UnitOfMeasure> lstUnitOfMeasure = new List<UnitOfMeasure>();

            lock (sqliteMgr.Conn)
            {
                lstUnitOfMeasure = (from u in sqliteMgr.Conn.Table<UnitOfMeasure>()
                               where u.sync_status == 0
                                    && u.account_id == currentAccountId
                               orderby u.last_modified
                                    select u).ToList();
            }
            foreach (var uom in lstUnitOfMeasure)
            {
                if (service.SaveUnitOfMeasureApp(accountMgr.User.usr_email, accountMgr.User.password
                                    , SqliteDatabaseMgr.Database, uom).Success)
                {
                    uom.sync_status = 1;
                    lock (sqliteMgr.Conn)
                    {
                        sqliteMgr.Conn.Update(uom);
                    }
                }
            }

            List<GrainTracking> lstGrainTracking = new List<GrainTracking>();

            lock (sqliteMgr.Conn)
            {
                lstGrainTracking = (from u in sqliteMgr.Conn.Table<GrainTracking>()
                                    where u.sync_status == 0
                                         && u.account_id == currentAccountId
                                    orderby u.last_modified
                                    select u).ToList();
            }

            foreach (var g in lstGrainTracking)
            {
                //Attempt to save the photo, if it exists
                if (Utility.ImageExists(Utility.GetAppliedImagePath(g.id)))
                {
                    // The grain record's image is read from the applied-image path for its id and
                    // placed on g itself before sending, unlike scouting, which puts its image on
                    // a separate detail object.
                    g.imageData = Utility.ReadImageFile(Utility.GetAppliedImagePath(g.id));
                }


                // Unlike the other calls, this one also passes Site.ZennoRio.
                if (service.SaveGrainTracking(accountMgr.User.usr_email, accountMgr.User.password
                                                , SqliteDatabaseMgr.Database, Site.ZennoRio, g).Success)
                {
                    // Both flags are set only on success; a failed grain record keeps its old
                    // flags and is retried on the next pass.
                    g.sync_status = 1;
                    g.added_to_server = true;
                    lock (sqliteMgr.Conn)
                    {
                        sqliteMgr.Conn.Update(g);
                    }
                }
            }

            List<PurchasedProduct> lstPurchasedProducts = new List<PurchasedProduct>();
            // Purchased products are filtered by the home account id, not by the current account
            // id read at the start, so they can belong to a different account than the rows above.
            string currentHomeAccountId = accountMgr.CurrentHomeAccountId;
            
            lock (sqliteMgr.Conn)
            {
                lstPurchasedProducts = (from u in sqliteMgr.Conn.Table<PurchasedProduct>()
                                  where u.sync_status == 0
                                       && u.account_id == currentHomeAccountId
                                  orderby u.last_modified
                                  select u).ToList();
            }

            foreach (var pp in lstPurchasedProducts)
            {
                if (service.InsertPurchasedProduct(accountMgr.User.usr_email, accountMgr.User.password
                                                        , SqliteDatabaseMgr.Database, pp).Success)
                {
                    pp.sync_status = 1;
                    lock (sqliteMgr.Conn)
                    {
                        sqliteMgr.Conn.Update(pp);
                    }
                }
            }

            // Deleted jobs are handled last, after all the inserts and updates above. The
            // arguments false and null are passed as they stand.
            SyncAllDeletedJobs(false, null);
        }


    }
}
