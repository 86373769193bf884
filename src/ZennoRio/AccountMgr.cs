/*
 * Keeps the signed-in user's account state in one process-wide object and keeps it in step with a
 * local SQLite store reached through SqliteDatabaseMgr's Conn, which every query here locks before
 * use. After login, GetCurrentAccountSettings loads or creates the user's settings row, makes it
 * the single default login, runs app-version upkeep, then picks the current client and, from that
 * client, the current farm. SetCurrentClient and SetCurrentFarm change that selection later and
 * write it back to the same row. ProcessUserData upserts server-sent users, access rows and
 * profiles, and ProcessUserAccountStatus reads them back to raise OnAccountStatusUpdated when the
 * user or its account access is marked deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZennoRio.AccountManagement;
using DataModel;
using SQLite;

namespace ZennoRio
{
	public sealed class AccountMgr
	{
		#region lazy initialization

		/// <summary>
		/// Lazy&lt;T&gt; built with only a factory uses thread-safe initialization, so concurrent
		/// first reads of Instance still construct a single AccountMgr.
		/// </summary>
		static readonly Lazy<AccountMgr> lazy =
			new Lazy<AccountMgr>(() => new AccountMgr());

		public static AccountMgr Instance { get { return lazy.Value; } }

		#endregion

        public delegate void UpdatedAccountStatus(AccountStatus status);
        /// <summary>
        /// Raised only by ProcessUserAccountStatus, with either UserDeleted or
        /// AccountAccessDeleted, and only when a handler is attached.
        /// </summary>
        public event UpdatedAccountStatus OnAccountStatusUpdated;

        /// <summary>
        /// Captured once at construction; other methods reach the store through
        /// SqliteDatabaseMgr.Instance instead, and locks taken either way only exclude each other
        /// while both give the same Conn object.
        /// </summary>
        private SqliteDatabaseMgr sqliteMgr = SqliteDatabaseMgr.Instance;

        public Dictionary<string, AccountType> AccountTypDict = new Dictionary<string, AccountType>();

        private AccountMgr() {}
			

        #region Multiple accounts support

		public string CurrentHomeAccountId
		{
			get; set;
		}

        public AccountSettings CurrentAccountSettings
        {
            get;set;
        }
			
		public string CurrentAccountProfileId
        {
            get; set;
        }

        /// <summary>
        /// Used as the account filter by the client, farm and subscription queries and by
        /// CurrentAccountDeleted, so it must be set before any of them run.
        /// </summary>
        public string CurrentAccountId
        {
            get; set;
        }
			
		public string CurrentOperatorId
		{
			get; set;
		}

        public Client CurrentClient
        {
            get;set;
        }

        public Farm CurrentFarm
        {
            get;set;
        }

        /// <summary>
        /// Filled once by SetAccountType, which does nothing while this is non-null, so it must be
        /// cleared before another account's type can be loaded.
        /// </summary>
        public AccountType CurrentAccountType
        {
            get;set;
        }

        public SubscriptionDetails SubscriptionDetails
        {
            get;set;
        }

        public Dictionary<string, InboxMsg> CurrentAccountInboxMessages = new Dictionary<string, InboxMsg>();
        public Dictionary<string, InboxMsg> CurrentAccountInboxArchivedMessages = new Dictionary<string, InboxMsg>();
		
        #endregion


        /// <summary>
        /// Universally accessible User\Account properties
        /// </summary>
		public UserInfo User
        {
            get;set;
        }

        public bool LoggedIn
        {
            get;set;
        }

        public AccountProfile Account
        {
            get;set;
        }

        /// <summary>
        /// Check if user is deleted
        /// </summary>
        public bool UserDeleted
        {
            get
            {
                // Needs User to be non-null; a user with no stored row counts as not deleted.
                UserInfo user = null;
                lock (this.sqliteMgr.Conn)
                {
                    if (this.sqliteMgr.Conn.Table<UserInfo>().Any(u => u.id == this.User.id))
                    {
                        user = this.sqliteMgr.Conn.Table<UserInfo>().First(u => u.id == this.User.id);
                    }
                }

                if (user != null)
                {
                    if (user.is_deleted)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Check if AccountAccess is deleted
        /// </summary>
        public bool CurrentAccountDeleted
        {
            get
            {
                AccountAccess access = null;
                lock (this.sqliteMgr.Conn)
                {
                    // First throws InvalidOperationException when no profile has CurrentAccountId,
                    // whereas a missing access row below just yields false.
                    var prof = this.sqliteMgr.Conn.Table<AccountProfile>().First(u => u.account_id == this.CurrentAccountId);
                    if (this.sqliteMgr.Conn.Table<AccountAccess>().Any(u => u.userInfo_id == this.User.id && u.accountProfile_id == prof.id))
                    {
                        access = this.sqliteMgr.Conn.Table<AccountAccess>().First(u => u.userInfo_id == this.User.id && u.accountProfile_id == prof.id);
                    }
                }

                if (access != null)
                {
                    if (access.is_deleted)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public void SetAccountType()
        {
            // Skips the lookup when a type is already loaded, no profile is chosen, or no user is
            // known.
            if (this.CurrentAccountType == null && !string.IsNullOrEmpty(this.CurrentAccountProfileId) && this.User != null)
            {
                lock (SqliteDatabaseMgr.Instance.Conn)
                {
                    // Throws if the user has no access row for the current profile; if the
                    // referenced type id is not in AccountType, CurrentAccountType stays null.
                    string acctTypeString = SqliteDatabaseMgr.Instance.Conn.Table<AccountAccess>().First(u => u.accountProfile_id == this.CurrentAccountProfileId && u.userInfo_id == this.User.id).accountType_id;
                    if (SqliteDatabaseMgr.Instance.Conn.Table<AccountType>().Any(u => u.id == acctTypeString))
                    {
                        this.CurrentAccountType = SqliteDatabaseMgr.Instance.Conn.Table<AccountType>().First(u => u.id == acctTypeString);
                    }
                }
            }
        }

        public bool HasDefaultAccountSettings()
        {
            bool res = false;

            lock (SqliteDatabaseMgr.Instance.Conn)
            {
                // Only the first default-flagged row is read, and it counts only with both a
                // username and a password; a match also copies those credentials into LoginMgr as
                // a side effect.
                AccountSettings set = SqliteDatabaseMgr.Instance.Conn.Table<AccountSettings>().Where(u => u.IsDefaultLogIn == true).FirstOrDefault();
                if(set != null && !string.IsNullOrEmpty(set.Username) && !string.IsNullOrEmpty(set.Password))
                {
                    LoginMgr.Instance.Username = set.Username;
                    LoginMgr.Instance.Password = set.Password;
                    res = true;
                }
            }

            return res;
        }

        public void GetCurrentAccountSettings(string userid, string username, string password)
        {
            // Cleared first so a failed lookup leaves no settings from a previous user behind.
            this.CurrentAccountSettings = null;
            // Select if current one is default
            lock(SqliteDatabaseMgr.Instance.Conn)
            {
                this.CurrentAccountSettings = SqliteDatabaseMgr.Instance.Conn.Table<AccountSettings>().Where(u => u.user_id == userid).FirstOrDefault();
            }

            if(this.CurrentAccountSettings != null)
            {
                // A row that is already the default keeps its stored credentials; the username and
                // password passed in are written only when the row becomes the default.
                if(!this.CurrentAccountSettings.IsDefaultLogIn)
                {
                    // Wipes the flag and credentials on every settings row, this object included,
                    // before this row takes them, so at most one row remains the default login.
                    RemoveDefaultLogin();

                    this.CurrentAccountSettings.IsDefaultLogIn = true;
                    this.CurrentAccountSettings.Username = username;
                    this.CurrentAccountSettings.Password = password;

                    lock(SqliteDatabaseMgr.Instance.Conn)
                    {
                        SqliteDatabaseMgr.Instance.Conn.Update(this.CurrentAccountSettings);
                    }
                }
            }
            else
            {
                // A user with no settings row gets a new one built from the passed credentials and
                // inserted right away.
                this.CurrentAccountSettings = new AccountSettings(userid, username, password);
                lock (SqliteDatabaseMgr.Instance.Conn)
                {
                    SqliteDatabaseMgr.Instance.Conn.Insert(this.CurrentAccountSettings);
                }
            }
            if(this.CurrentAccountSettings.faceBookExpirationDate != null)
            {
                // A Facebook token whose expiry is before the local current time is dropped and
                // the row saved, so later readers see no token rather than a stale one.
                if(this.CurrentAccountSettings.faceBookExpirationDate < DateTime.Now)
                {
                    this.CurrentAccountSettings.faceBookExpirationDate = null;
                    this.CurrentAccountSettings.faceBookAccessToken = null;
                    lock (SqliteDatabaseMgr.Instance.Conn)
                    {
                        SqliteDatabaseMgr.Instance.Conn.Update(this.CurrentAccountSettings);
                    }
                }
            }


            // Perform App updates.
            if (AppUpdateController.IsNewVersion())
            {
                try
                {
                    string version = DeviceMgr.Instance.AppVersion;

                    // The global data version is advanced only after both local upkeep and the
                    // server call report success; any exception is caught and logged so client and
                    // farm selection still runs.
                    if (AppUpdateController.UpdateAppVersionMaintenance(version))
                    {
                        // send the most recent data on the device to the server
                        if (SyncMgr.Instance.PerformAppUpdateOnServer(version,null))
                        {
                            // update the global data
                            AppUpdateController.UpdateGlobalDataAppVersion(version);
                        }
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("Exception performing app update\n" + e.ToString());
                }
            }


            bool hasSetDefaultClient = false;
            // With no saved client, the alphabetically first non-deleted client of the account is
            // chosen; with a saved id, only that client counts, and if it is now deleted
            // CurrentClient becomes null while the stale id stays in the settings.
            if (string.IsNullOrEmpty(this.CurrentAccountSettings.SelectedClientId))
            {
                lock (SqliteDatabaseMgr.Instance.Conn)
                {
                    this.CurrentClient = SqliteDatabaseMgr.Instance.Conn.Table<Client>().Where(u => u.account_id == this.CurrentAccountId && u.is_deleted == false).OrderBy(o => o.name).FirstOrDefault();
                }
            }
            else
            {
                lock (SqliteDatabaseMgr.Instance.Conn)
                {
                    this.CurrentClient = SqliteDatabaseMgr.Instance.Conn.Table<Client>().Where(u => u.account_id == this.CurrentAccountId && u.id == this.CurrentAccountSettings.SelectedClientId && u.is_deleted == false).FirstOrDefault();
                }
            }
            if(this.CurrentClient != null)
            {
                this.CurrentAccountSettings.SelectedClientId = this.CurrentClient.id;
                hasSetDefaultClient = true;
            }

            bool hasSetDefaultFarm = false;
            // The farm default is filtered by SelectedClientId, so it follows the client picked
            // just above; a saved farm id is matched by account only, not checked against that
            // client.
            if (string.IsNullOrEmpty(this.CurrentAccountSettings.SelectedFarmId))
            {
                lock (SqliteDatabaseMgr.Instance.Conn)
                {
                    this.CurrentFarm = SqliteDatabaseMgr.Instance.Conn.Table<Farm>().Where(u => u.account_id == this.CurrentAccountId && u.client_id == this.CurrentAccountSettings.SelectedClientId && u.is_deleted == false).OrderBy(o => o.name).FirstOrDefault();
                }
            }
            else
            {
                lock (SqliteDatabaseMgr.Instance.Conn)
                {
                    this.CurrentFarm = SqliteDatabaseMgr.Instance.Conn.Table<Farm>().Where(u => u.account_id == this.CurrentAccountId && u.id == this.CurrentAccountSettings.SelectedFarmId && u.is_deleted == false).FirstOrDefault();
                }
            }
            if(this.CurrentFarm != null)
            {
                this.CurrentAccountSettings.SelectedFarmId = this.CurrentFarm.id;
                hasSetDefaultFarm = true;
            }

            // Settings are written back only when a client or a farm was actually found, storing
            // the chosen ids for the next login.
            if (this.CurrentAccountSettings != null && (hasSetDefaultClient || hasSetDefaultFarm))
            {
                lock (SqliteDatabaseMgr.Instance.Conn)
                {
                    SqliteDatabaseMgr.Instance.Conn.Update(this.CurrentAccountSettings);
                }
            }

        }

        public void SetSubscriptionDetails()
        {
            // Reads CurrentAccountId, so that id must be set first.
            this.SubscriptionDetails = GetSubscriptionDetails(this.CurrentAccountId);
        }

        public SubscriptionDetails GetSubscriptionDetails(string accountId)
        {
            SubscriptionDetails rc = null;

            rc = new SubscriptionDetails();
            // Defaults for an account with no usable purchase: 25 fields, 5 storage and 15
            // transactions.
            rc.FieldCount = 25;
            rc.StorageCapacity = 5;
            rc.Transactions = 15;

            DateTime yearAgo = DateTime.UtcNow.AddYears(-1);
            lock (this.sqliteMgr.Conn)
            {
                // Only non-deleted purchases added within the last year count; among them the one
                // with the latest date_added decides the plan.
                if (this.sqliteMgr.Conn.Table<PurchasedProduct>().Any(u => u.account_id == accountId && u.is_deleted == false && u.date_added > yearAgo))
                {
                    // Get details of the last purchase
                    PurchasedProduct pp = this.sqliteMgr.Conn.Table<PurchasedProduct>().Where(u => u.account_id == accountId && u.is_deleted == false && u.date_added > yearAgo).OrderByDescending(l => l.date_added).ElementAt(0);

                    string prodID = pp.product_id;
                    if (this.sqliteMgr.Conn.Table<Product>().Any(u => u.id == prodID && u.is_deleted == false))
                    {
                        Product prod = this.sqliteMgr.Conn.Table<Product>().First(u => u.id == prodID && u.is_deleted == false);

                        // The parsed specs replace the defaults above entirely, including
                        // Transactions, which ParseProductSpecs never sets. A purchase added 30
                        // days ago gets a RenewalDate 335 days ahead. If the product row is
                        // missing or deleted, the defaults are returned with no Name or
                        // RenewalDate.
                        rc = ParseProductSpecs(prod.product_specs);
                        rc.Name = prod.details;
                        rc.RenewalDate = pp.date_added.AddYears(1);
                    }
                }
            }

            return rc;
        }

        /// <summary>
        /// Reads a comma-separated list of key=value pairs; keys match case-insensitively and only
        /// FIELDS and STORAGE are used, e.g. "fields=40,storage=20,x=1" gives 40 and 20, while
        /// "fields=40" leaves storage at 10. Pieces without exactly one '=' are skipped, a
        /// non-numeric value makes int.Parse throw FormatException, and a null string throws on
        /// Split.
        /// </summary>
        private SubscriptionDetails ParseProductSpecs(string details)
        {
            SubscriptionDetails rc = new SubscriptionDetails();
            rc.FieldCount = 5;
            rc.StorageCapacity = 10;

            foreach (string str in details.Split(new char[] { ',' }))
            {
                string[] arr = str.Split(new char[] { '=' });
                if (arr.Count() == 2)
                {
                    switch (arr[0].ToUpper())
                    {
                        case "FIELDS":
                            rc.FieldCount = int.Parse(arr[1]);
                            break;
                        case "STORAGE":
                            rc.StorageCapacity = int.Parse(arr[1]);
                            break;
                    }
                }
            }

            return rc;
        }

        public void RemoveDefaultLogin()
        {
            lock(SqliteDatabaseMgr.Instance.Conn)
            {
                // Applies to every row in the table, not only the current user's, so no stored
                // login is left marked for automatic sign-in.
                SqliteDatabaseMgr.Instance.Conn.Execute("UPDATE AccountSettings SET IsDefaultLogIn = 0, Username = '', Password = ''");
                // The in-memory copy is cleared too, so a later Update of this object cannot write
                // the old flag and credentials back.
                if(this.CurrentAccountSettings != null)
                {
                    this.CurrentAccountSettings.IsDefaultLogIn = false;
                    this.CurrentAccountSettings.Username = string.Empty;
                    this.CurrentAccountSettings.Password = string.Empty;
                }
            }
        }

        /// <summary>
        /// Needs a non-null client and loaded CurrentAccountSettings; the farm selection is reset
        /// to the new client's alphabetically first non-deleted farm and both ids are saved
        /// together.
        /// </summary>
        public void SetCurrentClient(Client client)
        {
            this.CurrentClient = client;
            this.CurrentAccountSettings.SelectedClientId = client.id;

            Farm defFarm = null;
            lock (SqliteDatabaseMgr.Instance.Conn)
            {
                defFarm = SqliteDatabaseMgr.Instance.Conn.Table<Farm>().Where(u => u.account_id == this.CurrentAccountId && u.client_id == this.CurrentAccountSettings.SelectedClientId && u.is_deleted == false).OrderBy(o => o.name).FirstOrDefault();
            }

            // A client without farms leaves no farm selected (not the previous client's).
            this.CurrentFarm = defFarm;
            this.CurrentAccountSettings.SelectedFarmId = defFarm == null ? null : defFarm.id;

            lock (SqliteDatabaseMgr.Instance.Conn)
            {
                SqliteDatabaseMgr.Instance.Conn.Update(this.CurrentAccountSettings);
            }
        }

        /// <summary>
        /// The farm is not checked against the current client; its id is stored as given and the
        /// settings row is saved.
        /// </summary>
        public void SetCurrentFarm(Farm farm)
        {
            this.CurrentFarm = farm;
            this.CurrentAccountSettings.SelectedFarmId = farm.id;
            lock (SqliteDatabaseMgr.Instance.Conn)
            {
                SqliteDatabaseMgr.Instance.Conn.Update(this.CurrentAccountSettings);
            }
        }

        public void ProcessUserData(RegisteredUserData userData)
        {
            lock (this.sqliteMgr.Conn)
            {
                // Emails are stored upper-cased, so lookups by email elsewhere must compare in
                // upper case; a null email throws here.
                userData.User.usr_email = userData.User.usr_email.ToUpper();
                if (this.sqliteMgr.Conn.Table<UserInfo>().Any(u => u.id == userData.User.id))
                {
                    UserInfo tmp = this.sqliteMgr.Conn.Table<UserInfo>().First(u => u.id == userData.User.id);
                    // The stored password is kept only when the server sends none, so a password
                    // changed on the web replaces the old one.
                    if(!string.IsNullOrEmpty(tmp.password) && string.IsNullOrEmpty(userData.User.password))
                    {
                        userData.User.password = tmp.password;
                    }
                    this.sqliteMgr.Conn.Update(userData.User);
                }
                else
                {
                    this.sqliteMgr.Conn.Insert(userData.User);
                }

                // For the other users, a stored non-empty password always wins over the sent one,
                // the reverse of the rule for the main user above.
                foreach (UserInfo info in userData.Users)
                {
                    info.usr_email = info.usr_email.ToUpper();
                    if (this.sqliteMgr.Conn.Table<UserInfo>().Any(u => u.id == info.id))
                    {
                        UserInfo tmp = this.sqliteMgr.Conn.Table<UserInfo>().First(u => u.id == info.id);
                        if (!string.IsNullOrEmpty(tmp.password))
                        {
                            info.password = tmp.password;
                        }
                        // The entry for the main user is skipped so the row just written for it,
                        // with its own password rule, is not overwritten; this also covers a main
                        // user inserted moments earlier.
                        if(tmp.id != userData.User.id)
                        {
                            this.sqliteMgr.Conn.Update(info);
                        }
                    }
                    else
                    {
                        this.sqliteMgr.Conn.Insert(info);
                    }
                }

                // Access rows and profiles are upserted by id: an existing id is updated, any
                // other is inserted.
                foreach (AccountAccess acct in userData.AccountAccess)
                {
                    if (this.sqliteMgr.Conn.Table<AccountAccess>().Any(u => u.id == acct.id))
                    {
                        this.sqliteMgr.Conn.Update(acct);
                    }
                    else
                    {
                        this.sqliteMgr.Conn.Insert(acct);
                    }
                }

                foreach (AccountProfile prof in userData.AccountProfiles)
                {
                    if (this.sqliteMgr.Conn.Table<AccountProfile>().Any(u => u.id == prof.id))
                    {
                        this.sqliteMgr.Conn.Update(prof);
                    }
                    else
                    {
                        this.sqliteMgr.Conn.Insert(prof);
                    }
                }
            }
        }

        public void ProcessUserAccountStatus()
        {
            // A deleted user takes precedence and returns early, so a call raises at most one
            // event even when the account access is deleted as well.
            if (UserDeleted)
            {
                if (OnAccountStatusUpdated != null)
                {
                    OnAccountStatusUpdated(AccountStatus.UserDeleted);
                }
                return;
            }

            if (CurrentAccountDeleted)
            {
                if (OnAccountStatusUpdated != null)
                {
                    OnAccountStatusUpdated(AccountStatus.AccountAccessDeleted);
                }
            }
        }

    }
}
