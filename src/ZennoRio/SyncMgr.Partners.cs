/*
 * Pulls partner reference data, account partners, products and inbox messages from a cloud data
 * service into the local SQLite database, and sends dealer connection requests. Each public Sync
 * method either calls the service inline and hands the returned array to a matching Parse method,
 * or passes the same call to Utility.GetResult with a callback that reads the array back from
 * MyAsyncResult.AsyncState and runs that same Parse method. The Parse methods write row by row,
 * keyed on id, while holding a lock on sqliteMgr.Conn, the connection object that serializes
 * database access. Dealer connect outcomes reach listeners through the OnDealerConnect event, on
 * success and on failure alike.
 */
using System;
using System.Linq;
using SQLite;
using Android.Graphics;
using Java.Net;
using Java.IO;
using System.Xml.Serialization;
using IO = System.IO;
using Android.OS;
using DorteTro;
using DataModel;


namespace ZennoRio
{
    public partial class SyncMgr
    {

        /// <summary>
        /// Marks every purchased product as synced and then writes it as an update or an insert,
        /// depending on whether a row with its id already exists. Subscription details are
        /// recomputed only when the array holds at least one item. Utility.SetAvailableProducts
        /// runs even for an empty array. A null array throws at the foreach.
        /// </summary>
        private void ParsePurchasedProducts(PurchasedProduct[] purchProducts)
        {
            foreach (var purchProd in purchProducts)
            {
                // The status is set before the write, so the stored row already says it matches
                // the server.
                purchProd.sync_status = (int)SyncStatus.Synced;
                // The lock is taken once per row, so other code that locks on Conn can run between
                // rows. The existence check and the write share one lock, so no other locker can
                // insert the same id between them.
                lock (sqliteMgr.Conn)
                {
                    if (sqliteMgr.Conn.Table<PurchasedProduct>().Where(u => u.id == purchProd.id).Any())
                        sqliteMgr.Conn.Update(purchProd);
                    else
                        sqliteMgr.Conn.Insert(purchProd);
                }
            }

            // For example, an empty array skips the recompute, while a single product triggers one
            // call to GetSubscriptionDetails for the current account.
            if (purchProducts.Count() > 0)
            {
                accountMgr.SubscriptionDetails = accountMgr.GetSubscriptionDetails(accountMgr.CurrentAccountId);
            }

            Utility.SetAvailableProducts();
        }

        /// <summary>
        /// Fetches partner details with their roles from the given service, falling back to the
        /// service field when none is passed. The first two arguments are empty strings, where the
        /// account-specific calls below pass the user's email and password. The date is ten years
        /// before the current UTC time. When asynchronous is true, the work runs through
        /// Utility.GetResult, and OnGetPartnerDetails later handles the result.
        /// </summary>
        public void SyncParterDetailsFromServer(bool asynchronous, IZennoRioDataCloudService serv=null)
        {
            if (serv == null)
            {
                serv = service;
            }

            try
            {
                if (asynchronous)
                {
                    // The lambda is passed uninvoked, so the service call runs inside
                    // Utility.GetResult, and serv is handed along as extra state.
                    Utility.GetResult(() => serv.GetPartnerDetailsByDate(
                        "",
                        "",
                        SqliteDatabaseMgr.Database,
                        DateTime.UtcNow.AddYears(-10)), OnGetPartnerDetails, serv);
                }
                else
                {
                    PartnerDetailsRoles[] partDetRoles = serv.GetPartnerDetailsByDate(
                        "",
                        "",
                        SqliteDatabaseMgr.Database,
                        DateTime.UtcNow.AddYears(-10));

                    ParsePartnerDetails(partDetRoles);
                }

            }
            catch (Exception e)
            {
                // The error is logged and then rethrown, so the caller still sees the failure.
                System.Console.WriteLine("Exception getting partner Details from server\n" + e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Callback for the asynchronous partner-details fetch. Both the MyAsyncResult cast and the
        /// array cast use "as". A wrong type therefore becomes null and surfaces as an exception in
        /// the try block, which is logged and rethrown.
        /// </summary>
        void OnGetPartnerDetails(IAsyncResult mar)
        {
            MyAsyncResult myar = mar as MyAsyncResult;

            try
            {
                var serv = (IZennoRioDataCloudService)myar.AsyncState2;

                var partDetRoles = myar.AsyncState as PartnerDetailsRoles[];
                ParsePartnerDetails(partDetRoles);


            }
            catch (Exception e)
            {
                System.Console.WriteLine("Exception getting partner Details from server\n" + e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Keeps the local PartnerDetails table to active partners only. An existing row whose
        /// incoming copy is inactive is deleted. An existing active one is updated. A new active
        /// one is inserted, and a new inactive one is skipped. For example, an existing id that
        /// arrives with is_active false is deleted. The roles attached to each entry are upserted
        /// whatever the partner's active state.
        /// </summary>
        private void ParsePartnerDetails(PartnerDetailsRoles[] partDetRoles)
        {
            foreach (var partDetRole in partDetRoles)
            {
                lock (sqliteMgr.Conn)
                {
                    if (sqliteMgr.Conn.Table<PartnerDetails>().Where(u => u.id == partDetRole.ParterDetails.id).Any())
                    {
                        if (!partDetRole.ParterDetails.is_active){
                            sqliteMgr.Conn.Delete(partDetRole.ParterDetails);
                        }else
                            sqliteMgr.Conn.Update(partDetRole.ParterDetails);
                    }
                    else if (partDetRole.ParterDetails.is_active)
                        sqliteMgr.Conn.Insert(partDetRole.ParterDetails);
                    // The roles loop runs inside the outer lock. The inner lock on the same object
                    // re-enters, because a thread that already holds a C# lock can take it again.
                    foreach (var role in partDetRole.Roles)
                    {
                        lock (sqliteMgr.Conn)
                        {
                            if (sqliteMgr.Conn.Table<Role>().Where(u => u.id == role.id).Any())
                                sqliteMgr.Conn.Update(role);
                            else
                                sqliteMgr.Conn.Insert(role);
                        }

                    }

                }
            }
        }

        /// <summary>
        /// Same pattern as the partner-details sync: optional service fallback, empty first two
        /// arguments, a ten-year window, an inline or callback path, and logging followed by a
        /// rethrow.
        /// </summary>
        public void SyncPartnerCategoriesFromServer(bool asynchronous, IZennoRioDataCloudService serv = null)
        {
            if (serv == null)
            {
                serv = service;
            }
            try
            {
                if (asynchronous)
                {
                    Utility.GetResult(() => serv.GetPartnerCategoriesByDate(
                        "",
                        "",
                        SqliteDatabaseMgr.Database,
                        DateTime.UtcNow.AddYears(-10)), OnGetPartnerCategories, serv);
                }
                else
                {
                    PartnerCategory[] partcats = serv.GetPartnerCategoriesByDate(
                        "",
                        "",
                        SqliteDatabaseMgr.Database,
                        DateTime.UtcNow.AddYears(-10));

                    ParsePartnerCategories(partcats);
                }

            }
            catch (Exception e)
            {
                System.Console.WriteLine("Exception getting partner categories from server\n" + e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Callback for the asynchronous category fetch; it pulls the PartnerCategory array from
        /// AsyncState and parses it.
        /// </summary>
        void OnGetPartnerCategories(IAsyncResult mar)
        {
            MyAsyncResult myar = mar as MyAsyncResult;

            try
            {
                var serv = (IZennoRioDataCloudService)myar.AsyncState2;

                var PartnerCats = myar.AsyncState as PartnerCategory[];
                ParsePartnerCategories(PartnerCats);


            }
            catch (Exception e)
            {
                System.Console.WriteLine("Exception getting partner categories from server\n" + e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Upserts each category by id. Local categories missing from the response are left in
        /// place, because nothing here deletes.
        /// </summary>
        private void ParsePartnerCategories(PartnerCategory[] PartnerCats)
        {
            foreach (var partcat in PartnerCats)
            {
                lock (sqliteMgr.Conn)
                {
                    if (sqliteMgr.Conn.Table<PartnerCategory>().Where(u => u.id == partcat.id).Any())
                        sqliteMgr.Conn.Update(partcat);
                    else
                        sqliteMgr.Conn.Insert(partcat);
                }
            }
        }

        /// <summary>
        /// Fetches partner types with the same argument pattern and inline or callback split as the
        /// category sync.
        /// </summary>
        public void SyncPartnerTypesFromServer(bool asynchronous, IZennoRioDataCloudService serv = null)
        {
            if (serv == null)
            {
                serv = service;
            }
            try
            {
                if (asynchronous)
                {
                    Utility.GetResult(() => serv.GetPartnerTypesByDate(
                        "",
                        "",
                        SqliteDatabaseMgr.Database,
                        DateTime.UtcNow.AddYears(-10)), OnGetPartnerTypes, serv);
                }
                else
                {
                    PartnerType[] partTypes = serv.GetPartnerTypesByDate(
                        "",
                        "",
                        SqliteDatabaseMgr.Database,
                        DateTime.UtcNow.AddYears(-10));

                    ParsePartnerTypes(partTypes);
                }

            }
            catch (Exception e)
            {
                System.Console.WriteLine("Exception getting partner types from server\n" + e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Callback for the asynchronous partner-type fetch.
        /// </summary>
        void OnGetPartnerTypes(IAsyncResult mar)
        {
            MyAsyncResult myar = mar as MyAsyncResult;

            try
            {
                var serv = (IZennoRioDataCloudService)myar.AsyncState2;

                var parterTypes = myar.AsyncState as PartnerType[];
                ParsePartnerTypes(parterTypes);


            }
            catch (Exception e)
            {
                System.Console.WriteLine("Exception getting partner types from server\n" + e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Upserts each partner type by id under the connection lock. It never removes rows.
        /// </summary>
        private void ParsePartnerTypes(PartnerType[] parterTypes)
        {
            foreach (var parttype in parterTypes)
            {
                lock (sqliteMgr.Conn)
                {
                    if (sqliteMgr.Conn.Table<PartnerType>().Where(u => u.id == parttype.id).Any())
                        sqliteMgr.Conn.Update(parttype);
                    else
                        sqliteMgr.Conn.Insert(parttype);
                }
            }
        }

        /// <summary>
        /// Fetches handshake types from the service and stores them through ParseHandShakeTypes,
        /// either inline or via OnGetHandshakeTypes.
        /// </summary>
        public void SyncHandShakeTypesFromServer(bool asynchronous, IZennoRioDataCloudService serv = null)
        {
            if (serv == null)
            {
                serv = service;
            }
            try
            {
                if (asynchronous)
                {
                    Utility.GetResult(() => serv.GetHandShakeTypesByDate(
                         "",
                         "",
                         SqliteDatabaseMgr.Database,
                         DateTime.UtcNow.AddYears(-10)), OnGetHandshakeTypes, serv);
                }
                else
                {
                    HandShakeType[] handShakeTypes = serv.GetHandShakeTypesByDate(
                         "",
                         "",
                         SqliteDatabaseMgr.Database,
                         DateTime.UtcNow.AddYears(-10));

                    ParseHandShakeTypes(handShakeTypes);
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine("Exception getting handshake types from server\n" + e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Callback for the asynchronous handshake-type fetch.
        /// </summary>
        void OnGetHandshakeTypes(IAsyncResult mar)
        {
            MyAsyncResult myar = mar as MyAsyncResult;

            try
            {
                var serv = (IZennoRioDataCloudService)myar.AsyncState2;

                var handShakeTypes = myar.AsyncState as HandShakeType[];
                ParseHandShakeTypes(handShakeTypes);


            }
            catch (Exception e)
            {
                System.Console.WriteLine("Exception getting handshake types from server\n" + e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Upserts each handshake type by id. A null array throws at the foreach, and the callers
        /// log and rethrow that exception.
        /// </summary>
        private void ParseHandShakeTypes(HandShakeType[] handShakeTypes)
        {
            foreach (var handShakeType in handShakeTypes)
            {
                lock (sqliteMgr.Conn)
                {
                    if (sqliteMgr.Conn.Table<HandShakeType>().Where(u => u.id == handShakeType.id).Any())
                        sqliteMgr.Conn.Update(handShakeType);
                    else
                        sqliteMgr.Conn.Insert(handShakeType);
                }
            }
        }

        /// <summary>
        /// Unlike the reference-data syncs, this call sends the user's email and password and the
        /// current home account id. So accountMgr.User must be set when the call is built or run,
        /// or the member access throws.
        /// </summary>
        public void SyncAccountPartnersFromServer(bool asynchronous, IZennoRioDataCloudService serv = null)
        {
            if (serv == null)
            {
                serv = service;
            }
            try
            {
                if (asynchronous)
                {
                    // In this branch, accountMgr values are read when the lambda runs inside
                    // Utility.GetResult, not at this line.
                    Utility.GetResult(() => serv.GetAccountPartnersByDate(
                         accountMgr.User.usr_email,
                         accountMgr.User.password,
                         SqliteDatabaseMgr.Database,
                         DateTime.UtcNow.AddYears(-10), accountMgr.CurrentHomeAccountId), OnGetGetAccountPartners, serv);
                }
                else
                {
                    AccountPartner[] accountPartners = serv.GetAccountPartnersByDate(
                        accountMgr.User.usr_email,
                        accountMgr.User.password,
                        SqliteDatabaseMgr.Database,
                        DateTime.UtcNow.AddYears(-10), accountMgr.CurrentHomeAccountId);

                    ParseAccountPartners(accountPartners);
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine("Exception getting account partners from server\n" + e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Callback for the asynchronous account-partner fetch; it parses the AccountPartner array
        /// from AsyncState.
        /// </summary>
        void OnGetGetAccountPartners(IAsyncResult mar)
        {
            MyAsyncResult myar = mar as MyAsyncResult;

            try
            {
                var serv = (IZennoRioDataCloudService)myar.AsyncState2;

                var accountPartners = myar.AsyncState as AccountPartner[];
                ParseAccountPartners(accountPartners);


            }
            catch (Exception e)
            {
                System.Console.WriteLine("Exception getting account partners from server\n" + e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Upserts each account partner by id under the connection lock.
        /// </summary>
        private void ParseAccountPartners(AccountPartner[] accountPartners)
        {
            foreach (var accoutPartner in accountPartners)
            {
                lock (sqliteMgr.Conn)
                {
                    if (sqliteMgr.Conn.Table<AccountPartner>().Where(u => u.id == accoutPartner.id).Any())
                        sqliteMgr.Conn.Update(accoutPartner);
                    else
                        sqliteMgr.Conn.Insert(accoutPartner);
                }
            }
        }

        /// <summary>
        /// Listeners receive whether the dealer connection succeeded and the message to show.
        /// </summary>
        public delegate void DealerConnectDelegate(bool success, string message);
        public event DealerConnectDelegate OnDealerConnect;

        /// <summary>
        /// The null check keeps the raise from throwing when nothing has subscribed.
        /// </summary>
        void SendDealerConnect(bool success, string message)
        {
            if (OnDealerConnect != null)
            {
                OnDealerConnect(success, message);
            }
        }

        /// <summary>
        /// Sends a dealer connection request with the user's credentials. A synchronous call parses
        /// the response right away. An asynchronous call leaves parsing to OnConnectToDealer.
        /// </summary>
        public void ConnectToDealer(HandShakeDealerConnect connect, bool asynchronous, IZennoRioDataCloudService serv = null)
        {
            if (serv == null)
            {
                serv = service;
            }

            try
            {
                if (asynchronous)
                {
                    Utility.GetResult(() => serv.ConnectToDealer(
                         accountMgr.User.usr_email,
                         accountMgr.User.password,
                         SqliteDatabaseMgr.Database, connect), OnConnectToDealer, serv);
                }
                else
                {
                    PartnerConnectResp connectResp = serv.ConnectToDealer(
                         accountMgr.User.usr_email,
                         accountMgr.User.password,
                         SqliteDatabaseMgr.Database, connect);

                    ParseDealerConnectResp(connectResp);
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine("Exception getting account partners from server\n" + e.ToString());
                // Listeners are told of the failure before the rethrow. A subscriber to
                // OnDealerConnect therefore hears about errors even if the caller's catch handles
                // them.
                SendDealerConnect(false, "Failed to connect");
                throw;
            }
        }

        /// <summary>
        /// Callback for the asynchronous dealer connect. It also raises a failed OnDealerConnect
        /// before rethrowing, so a failure on either path reaches listeners.
        /// </summary>
        void OnConnectToDealer(IAsyncResult mar)
        {
            MyAsyncResult myar = mar as MyAsyncResult;

            try
            {
                var serv = (IZennoRioDataCloudService)myar.AsyncState2;
                var connectResp = myar.AsyncState as PartnerConnectResp;
                ParseDealerConnectResp(connectResp);


            }
            catch (Exception e)
            {
                System.Console.WriteLine("Exception connecting to partner\n" + e.ToString());
                SendDealerConnect(false, "Failed to connect");
                throw;
            }
        }

        /// <summary>
        /// On success, stores the returned account partner, if one came back, and then raises
        /// OnDealerConnect with true. On failure, it writes nothing and raises false. Either way
        /// the listener gets the server's connect_message. A null response throws, and the caller's
        /// catch turns that into a false event with "Failed to connect".
        /// </summary>
        private void ParseDealerConnectResp(PartnerConnectResp connectResp)
        {
            if (connectResp.success)
            {
                if (connectResp.accountPartner != null)
                {
                    lock (sqliteMgr.Conn)
                    {
                        if (sqliteMgr.Conn.Table<AccountPartner>().Where(u => u.id == connectResp.accountPartner.id).Any())
                            sqliteMgr.Conn.Update(connectResp.accountPartner);
                        else
                            sqliteMgr.Conn.Insert(connectResp.accountPartner);
                    }
                }

                SendDealerConnect(true, connectResp.connect_message);
            }
            else
            {
                SendDealerConnect(false, connectResp.connect_message);
            }
        }

        /// <summary>
        /// It has no service parameter and always uses the service field. Otherwise it follows the
        /// fetch-then-parse pattern of the other syncs.
        /// </summary>
        public void SyncAvailableProductsFromServer(bool asynchronous)
        {
            try
            {
                if (asynchronous)
                {
                    Utility.GetResult(() => service.GetAvailableProducts(
                        accountMgr.User.usr_email,
                        accountMgr.User.password,
                        SqliteDatabaseMgr.Database,
                        DateTime.UtcNow.AddYears(-10)), OnGetAvailableProducts, service);
                }
                else
                {
                    Product[] products = service.GetAvailableProducts(
                        "",
                        "",
                        SqliteDatabaseMgr.Database,
                        DateTime.UtcNow.AddYears(-10));

                    ParseAvailableProducts(products);
                }

            }
            catch (Exception e)
            {
                System.Console.WriteLine("Exception getting available products from server\n" + e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Callback for the asynchronous product fetch; it parses the Product array from
        /// AsyncState.
        /// </summary>
        void OnGetAvailableProducts(IAsyncResult mar)
        {
            MyAsyncResult myar = mar as MyAsyncResult;


            try
            {
                var serv = (IZennoRioDataCloudService)myar.AsyncState2;

                var products = myar.AsyncState as Product[];
                ParseAvailableProducts(products);


            }
            catch (Exception e)
            {
                System.Console.WriteLine("Exception getting available products from server\n" + e.ToString());
                throw;
            }
        }


        /// <summary>
        /// Mirrors ParsePurchasedProducts. It marks each product as synced, upserts by id,
        /// recomputes subscription details only when at least one product arrived, and calls
        /// Utility.SetAvailableProducts in every case that reaches the end, an empty array
        /// included.
        /// </summary>
        private void ParseAvailableProducts(DataModel.Product[] products)
        {
            foreach (var prod in products)
            {
                prod.sync_status = (int)SyncStatus.Synced;
                lock (sqliteMgr.Conn)
                {
                    if (sqliteMgr.Conn.Table<DataModel.Product>().Where(u => u.id == prod.id).Any())
                        sqliteMgr.Conn.Update(prod);
                    else
                        sqliteMgr.Conn.Insert(prod);
                }
            }

            if (products.Count() > 0)
            {
                accountMgr.SubscriptionDetails = accountMgr.GetSubscriptionDetails(accountMgr.CurrentAccountId);
            }

            Utility.SetAvailableProducts();

        }

        /// <summary>
        /// Fetches new inbox messages. It uses a separate inboxServ connection, created on first
        /// use, rather than the service field. Only messages since the last recorded "Message" sync
        /// time are requested, not a ten-year window. It returns early without fetching when no
        /// current account id is set.
        /// </summary>
        public void SyncInboxFromServer(bool asynchronous, bool forceReload, IZennoRioDataCloudService serv = null)
        {

            try
            {
                if (inboxServ == null)
                {
                    inboxServ = SyncServiceConnectionFactory.GetConnection();
                }
                if (serv == null)
                {
                    serv = inboxServ;
                }
                // The health check also covers a service passed in by the caller. A replacement is
                // used for this call only and is not stored back into inboxServ.
                if (SyncServiceConnectionFactory.ConnectionInBadState(serv))
                {
                    serv = SyncServiceConnectionFactory.GetConnection();
                }


                // Null and empty account ids are both treated as "no account", so nothing is
                // requested.
                if (accountMgr.CurrentAccountId == null || accountMgr.CurrentAccountId == "")
                    return;

                if (asynchronous)
                {
                    Utility.GetResult(() => serv.GetMessages(
                        accountMgr.User.usr_email,
                        accountMgr.User.password,
                        SqliteDatabaseMgr.Database,
                        this.GetLastSyncTime("Message"), accountMgr.User.id), OnGetMessages, serv);
                }
                else
                {


                    // This check only guards the synchronous path. It stops the fetch when the
                    // manager's threads are being stopped.
                    if (this.StopThreads)
                        return;


                    DataModel.Message[] messages = serv.GetMessages(
                        accountMgr.User.usr_email,
                        accountMgr.User.password,
                        SqliteDatabaseMgr.Database,
                        this.GetLastSyncTime("Message"), accountMgr.User.id);

                    // This line sits in the non-asynchronous branch, so the flag is always false
                    // here, which matches what OnGetMessages passes.
                    ParseNewMessages(messages, asynchronous);



                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine("Exception getting new messages from server\n" + e.ToString());
                // When forceReload is set, the inbox is reloaded from local data before the
                // exception is rethrown, so the UI is refreshed even when the fetch fails.
                if (forceReload)
                {
                    ReloadInbox();
                }
                throw;
            }
        }

        /// <summary>
        /// Callback for the asynchronous message fetch. It parses the Message array from AsyncState
        /// with the asynchronous flag set to false.
        /// </summary>
        void OnGetMessages(IAsyncResult mar)
        {
            MyAsyncResult myar = mar as MyAsyncResult;

            try
            {
                var serv = (IZennoRioDataCloudService)myar.AsyncState2;

                var messages = myar.AsyncState as DataModel.Message[];
                ParseNewMessages(messages, false);


            }
            catch (Exception e)
            {
                System.Console.WriteLine("Exception getting new messages from server\n" + e.ToString());
                throw;
            }
        }

    }

}
