/*
 * Pulls the signed-in user's data from the cloud service into the local SQLite database, one
 * entity type after another, for SyncMgr. Crops, scouting categories and scouting category types
 * are fetched incrementally: each is asked for with a last-sync time and then writes back a new
 * per-account watermark to both a DataSyncObj row and lastSyncTimeDict. Activities, account
 * access, purchased products and available products are fetched in full and upserted by id. Every
 * database touch is done under a lock on sqliteMgr.Conn. At the end, subscription details,
 * available products and account settings are refreshed, and ReloadAll runs if any tracked item
 * arrived.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SQLite;
using Android.Graphics;
using System.Net.Http;
using Android.Provider;
using Android.Graphics.Drawables;
using DataModel;
using System.Net.NetworkInformation;
using Android.Media;
using Java.IO;
using DorteTro;

namespace ZennoRio
{
    public partial class SyncMgr
    {
        public void SyncAllFromCloud()
        {
            // Floor for the newest-modified search; it is reset before each incremental type so
            // one type's watermark never comes from another type's rows.
            DateTime lastModifiedDate = DateTime.UtcNow.AddYears(-10);
            // Set only by crops, activities, purchased products and products; categories and
            // category types alone do not make it true.
            bool itemSynced = false;

            // With no current account nothing is fetched or written.
            if (accountMgr.CurrentAccountId == "")
            {
                return;
            }

            // Inbox and setup items are synced before every other type here.
            SyncInboxFromCloud();
            SyncSetupItems();

            // Captured once so the DataSyncObj lookups below compare against a plain local rather
            // than a property inside the query expression.
            var accountId = accountMgr.CurrentAccountId;

            // Asks only for crops changed since the stored "Crop" watermark, scoped to the current
            // account.
            Crop[] crops = service.GetCropsByDate(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database,
                GetLastSyncTime("Crop"), accountMgr.CurrentAccountId);
            lastModifiedDate = DateTime.UtcNow.AddYears(-10);
            foreach (Crop crop in crops)
            {
                // Marks the row as a copy taken from the cloud before it is stored.
                crop.sync_status = (int)ItemSyncStatus.eCloudCopyInsertOrUpdateFromRemoteCopy;
                itemSynced = true;
                // Holding the connection lock across the Any check and the write keeps other code
                // that locks the same connection from inserting the same id between the two steps.
                lock (sqliteMgr.Conn)
                {
                    if (sqliteMgr.Conn.Table<Crop>().Any(u => u.id == crop.id))
                        sqliteMgr.Conn.Update(crop);
                    else
                        sqliteMgr.Conn.Insert(crop);
                }
                // Keeps the largest last_modified seen, e.g. crops at 09:00:00 and 10:15:30 leave
                // 10:15:30.
                if (lastModifiedDate < crop.last_modified)
                    lastModifiedDate = crop.last_modified;
            }
            // An empty result leaves the stored watermark untouched, so the next call asks from
            // the same time again.
            if (crops.Count() > 0)
            {
                lock (sqliteMgr.Conn)
                {
                    if (sqliteMgr.Conn.Table<DataSyncObj>().Any(u => u.account_id == accountId && u.obj_name == "Crop"))
                    {
                        var cropSyncInfo = sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == "Crop").First();
                        // Watermark is one second past the newest row, e.g. 10:15:30 becomes
                        // 10:15:31; the DB row and lastSyncTimeDict get the same value.
                        cropSyncInfo.sync_time = lastModifiedDate.AddSeconds(1);
                        // The dictionary has its own lock, taken inside the connection lock; keep
                        // this nesting order consistent elsewhere to avoid deadlock.
                        lock (lastSyncTimeDict)
                        {
                            lastSyncTimeDict[nameof(Crop)] = cropSyncInfo.sync_time;
                        }
                        sqliteMgr.Conn.Update(cropSyncInfo);
                    }
                    else
                    {
                        // First incremental sync of crops for this account: a new tracking row
                        // with a fresh GUID id is created.
                        var syncTime = new DataSyncObj();
                        syncTime.id = Guid.NewGuid().ToString();
                        syncTime.account_id = accountMgr.CurrentAccountId;
                        syncTime.sync_time = lastModifiedDate.AddSeconds(1);
                        lock (lastSyncTimeDict)
                        {
                            lastSyncTimeDict[nameof(Crop)] = syncTime.sync_time;
                        }
                        syncTime.obj_name = "Crop";
                        sqliteMgr.Conn.Insert(syncTime);
                    }
                }
            }


            // Activities carry no date or account filter, so the full list is fetched and upserted
            // on every call and no watermark is kept.
            DataModel.Activity[] activity = service.GetActivities(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database);
            foreach (DataModel.Activity act in activity)
            {
                act.sync_status = (int)ItemSyncStatus.eCloudCopyInsertOrUpdateFromRemoteCopy;
                itemSynced = true;
                lock (sqliteMgr.Conn)
                {
                    if (sqliteMgr.Conn.Table<DataModel.Activity>().Any(u => u.id == act.id))
                        sqliteMgr.Conn.Update(act);
                    else
                        sqliteMgr.Conn.Insert(act);
                }
            }



            // Categories are filtered by their own "Category" watermark but not by account.
            DataModel.Category[] scoutingCategoryArray = service.GetScoutingCategoriesByDate(accountMgr.User.usr_email, accountMgr.User.password,
                SqliteDatabaseMgr.Database, GetLastSyncTime("Category"));
            lastModifiedDate = DateTime.UtcNow.AddYears(-10);
            foreach (DataModel.Category cat in scoutingCategoryArray)
            {
                cat.sync_status = (int)ItemSyncStatus.eCloudCopyInsertOrUpdateFromRemoteCopy;

                lock (sqliteMgr.Conn)
                {
                    // Known category names get a fixed gray image path; any other name keeps the
                    // imageName the service sent.
                    if (cat.name == "Weed")
                    {
                        cat.imageName = "Images/weed-gray.png";
                    }
                    else if (cat.name == "Insect")
                    {
                        cat.imageName = "Images/insect-gray.png";
                    }
                    else if (cat.name == "Disease")
                    {
                        cat.imageName = "Images/disease-gray.png";
                    }
                    else if (cat.name == "Pest")
                    {
                        cat.imageName = "Images/pest-gray.png";
                    }
                    else if (cat.name == "Other")
                    {
                        cat.imageName = "Images/other-gray.png";
                    }
                    if (sqliteMgr.Conn.Table<DataModel.Category>().Any(u => u.id == cat.id))
                    {
                        // The id-to-name map is only added to, never overwritten, so a category
                        // renamed on the server keeps its old name here until the map is rebuilt
                        // elsewhere.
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
                        lock (Utility.ScoutingCatIdToName)
                        {
                            if (!Utility.ScoutingCatIdToName.ContainsKey(cat.id))
                            {
                                Utility.ScoutingCatIdToName.Add(cat.id, cat.name);
                            }
                        }
                        sqliteMgr.Conn.Insert(cat);
                    }
                }

                if (lastModifiedDate < cat.last_modified)
                    lastModifiedDate = cat.last_modified;
            }
            // Same watermark step as crops, under the "Category" object name.
            if (scoutingCategoryArray.Count() > 0)
            {
                lock (sqliteMgr.Conn)
                {
                    if (sqliteMgr.Conn.Table<DataSyncObj>().Any(u => u.account_id == accountId && u.obj_name == "Category"))
                    {
                        var catSyncInfo = sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == "Category").First();
                        catSyncInfo.sync_time = lastModifiedDate.AddSeconds(1);
                        lock (lastSyncTimeDict)
                        {
                            lastSyncTimeDict[nameof(DataModel.Category)] = catSyncInfo.sync_time;
                        }
                        sqliteMgr.Conn.Update(catSyncInfo);
                    }
                    else
                    {
                        var syncTime = new DataSyncObj();
                        syncTime.id = Guid.NewGuid().ToString();
                        syncTime.account_id = accountMgr.CurrentAccountId;
                        syncTime.sync_time = lastModifiedDate.AddSeconds(1);
                        lock (lastSyncTimeDict)
                        {
                            lastSyncTimeDict[nameof(DataModel.Category)] = syncTime.sync_time;
                        }
                        syncTime.obj_name = "Category";
                        sqliteMgr.Conn.Insert(syncTime);
                    }
                }
            }

            // Category types use the "CategoryType" watermark; the last argument is passed as
            // null.
            CategoryType[] scoutingCatTypeArray = service.GetScoutingCategoriesTypeByDate(accountMgr.User.usr_email, accountMgr.User.password,
                SqliteDatabaseMgr.Database, GetLastSyncTime("CategoryType"), null);
            lastModifiedDate = DateTime.UtcNow.AddYears(-10);
            foreach (CategoryType catType in scoutingCatTypeArray)
            {
                catType.sync_status = (int)ItemSyncStatus.eCloudCopyInsertOrUpdateFromRemoteCopy;

                lock (sqliteMgr.Conn)
                {

                    // Upsert by id, filling Utility.ScoutingTypeIdToName with typeName on first
                    // sight of each id, as for categories.
                    if (sqliteMgr.Conn.Table<CategoryType>().Any(u => u.id == catType.id))
                    {
                        lock (Utility.ScoutingTypeIdToName)
                        {
                            if (!Utility.ScoutingTypeIdToName.ContainsKey(catType.id))
                            {
                                Utility.ScoutingTypeIdToName.Add(catType.id, catType.typeName);
                            }
                        }
                        sqliteMgr.Conn.Update(catType);
                    }
                    else
                    {
                        lock (Utility.ScoutingTypeIdToName)
                        {
                            if (!Utility.ScoutingTypeIdToName.ContainsKey(catType.id))
                            {
                                Utility.ScoutingTypeIdToName.Add(catType.id, catType.typeName);
                            }
                        }
                        sqliteMgr.Conn.Insert(catType);
                    }
                }

                if (lastModifiedDate < catType.last_modified)
                    lastModifiedDate = catType.last_modified;
            }
            // Same watermark step as crops, under the "CategoryType" object name.
            if (scoutingCatTypeArray.Count() > 0)
            {
                lock (sqliteMgr.Conn)
                {
                    if (sqliteMgr.Conn.Table<DataSyncObj>().Any(u => u.account_id == accountId && u.obj_name == "CategoryType"))
                    {
                        var catSyncInfo = sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == "CategoryType").First();
                        catSyncInfo.sync_time = lastModifiedDate.AddSeconds(1);
                        lock (lastSyncTimeDict)
                        {
                            lastSyncTimeDict[nameof(CategoryType)] = catSyncInfo.sync_time;
                        }
                        sqliteMgr.Conn.Update(catSyncInfo);
                    }
                    else
                    {
                        var syncTime = new DataSyncObj();
                        syncTime.id = Guid.NewGuid().ToString();
                        syncTime.account_id = accountMgr.CurrentAccountId;
                        syncTime.sync_time = lastModifiedDate.AddSeconds(1);
                        lock (lastSyncTimeDict)
                        {
                            lastSyncTimeDict[nameof(CategoryType)] = syncTime.sync_time;
                        }
                        syncTime.obj_name = "CategoryType";
                        sqliteMgr.Conn.Insert(syncTime);
                    }
                }
            }


            AccountProfile homeAccount = null;
            lock (sqliteMgr.Conn)
            {
                // Copied to a local so the query predicate compares against a plain value.
                var accountIdTemp = accountMgr.CurrentHomeAccountId;
                // Requires an AccountProfile row for the home account; First fails when none
                // matches, which ends the whole sync here.
                homeAccount = sqliteMgr.Conn.Table<AccountProfile>().Where(u => u.account_id == accountIdTemp).First();
            }

            // A start time ten years back (local time here, not UTC) makes this a full fetch of
            // access records for the home account profile.
            var access = service.GetAccountAccessByProfile(accountMgr.User.usr_email, accountMgr.User.password,
                SqliteDatabaseMgr.Database,
                DateTime.Now.AddYears(-10), homeAccount.id);
            foreach (AccountManagementData accessData in access)
            {
                var userId = accessData.User.id;
                lock (sqliteMgr.Conn)
                {
                    // The signed-in user's own entry is skipped, so neither their local UserInfo
                    // row nor its AccountAccess row is replaced by this data.
                    if (userId != accountMgr.User.id)
                    {
                        if (sqliteMgr.Conn.Table<UserInfo>().Any(u => u.id == userId))
                            sqliteMgr.Conn.Update(accessData.User);
                        else
                            sqliteMgr.Conn.Insert(accessData.User);

                        // Access rows are upserted by their own id, separately from the user row.
                        var accessId = accessData.AccountAccess.id;
                        if (sqliteMgr.Conn.Table<AccountAccess>().Any(u => u.id == accessId))
                            sqliteMgr.Conn.Update(accessData.AccountAccess);
                        else
                            sqliteMgr.Conn.Insert(accessData.AccountAccess);
                    }
                }
            }


            // Purchased products are read for the home account first, then for the current
            // account; rows with the same id from both calls end up as one upserted row.
            PurchasedProduct[] purchProdArray = service.GetPurchasedProducts(accountMgr.User.usr_email, accountMgr.User.password,
                SqliteDatabaseMgr.Database, accountMgr.CurrentHomeAccountId);
            foreach (PurchasedProduct purchProd in purchProdArray)
            {
                purchProd.sync_status = (int)ItemSyncStatus.eCloudCopyInsertOrUpdateFromRemoteCopy;
                itemSynced = true;

                lock (sqliteMgr.Conn)
                {
                    if (sqliteMgr.Conn.Table<PurchasedProduct>().Any(u => u.id == purchProd.id))
                        sqliteMgr.Conn.Update(purchProd);
                    else
                        sqliteMgr.Conn.Insert(purchProd);
                }
            }
            // Reuses purchProdArray, so from here on it holds only the current account's
            // purchases.
            purchProdArray = service.GetPurchasedProducts(accountMgr.User.usr_email, accountMgr.User.password,
                SqliteDatabaseMgr.Database, accountMgr.CurrentAccountId);
            foreach (PurchasedProduct purchProd in purchProdArray)
            {
                purchProd.sync_status = (int)ItemSyncStatus.eCloudCopyInsertOrUpdateFromRemoteCopy;
                itemSynced = true;

                lock (sqliteMgr.Conn)
                {
                    if (sqliteMgr.Conn.Table<PurchasedProduct>().Any(u => u.id == purchProd.id))
                        sqliteMgr.Conn.Update(purchProd);
                    else
                        sqliteMgr.Conn.Insert(purchProd);
                }
            }
            // Ten years back fetches the whole product catalogue each time.
            DataModel.Product[] productArray = service.GetAvailableProducts(accountMgr.User.usr_email, accountMgr.User.password,
                SqliteDatabaseMgr.Database, DateTime.UtcNow.AddYears(-10));
            foreach (DataModel.Product prod in productArray)
            {
                prod.sync_status = (int)ItemSyncStatus.eCloudCopyInsertOrUpdateFromRemoteCopy;
                itemSynced = true;

                lock (sqliteMgr.Conn)
                {
                    if (sqliteMgr.Conn.Table<DataModel.Product>().Any(u => u.id == prod.id))
                        sqliteMgr.Conn.Update(prod);
                    else
                        sqliteMgr.Conn.Insert(prod);
                }
            }

            // Subscription details are recomputed when the catalogue or the current account's
            // purchases came back non-empty.
            if (productArray.Count() > 0 ||  purchProdArray.Count() > 0)
            {
                subMgr.SubscriptionDetails = subMgr.GetSubscriptionDetails(accountMgr.CurrentAccountId);
            }

            // Runs after the product tables are written so it sees the rows just stored.
            Utility.SetAvailableProducts();

            lock (sqliteMgr.Conn)
            {
                // Writes the in-memory current account settings back to the database on every
                // completed sync.
                sqliteMgr.Conn.Update(accountMgr.CurrentAccountSettings);
            }

            // The reload happens only after all writes, and only when crops, activities, purchased
            // products or products arrived.
            if (itemSynced)
            {
                ReloadAll();
            }
        }
    }
}
