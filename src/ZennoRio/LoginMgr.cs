/*
 * Signs a user in by checking credentials against local SQLite tables first and, if that fails,
 * fetching the user's data from the sync server, storing it and retrying the local check. Login
 * and RegisterAndLogin do this work on a new thread, so callers learn the outcome only through
 * OnLogin. A local login starts a login sync, and its completion handler raises LoggedInLocally. A
 * server login starts a first-time initial sync, and its handler reloads local data and raises
 * LoggedInServer. Session state lives in the AccountMgr singleton, which Logout clears.
 */
using System;
using System.Linq;
using SQLite; //SQLite
using DataModel; //SQLite
using System.ServiceModel;
using System.Threading;

namespace ZennoRio
{
    public sealed class LoginMgr
    {
        /// <summary>
        /// Lazy with its default mode builds the instance once even if several threads read
        /// Instance together; the private constructor prevents any other instance.
        /// </summary>
        static readonly Lazy<LoginMgr> lazy =
           new Lazy<LoginMgr>(() => new LoginMgr());

        public static LoginMgr Instance { get { return lazy.Value; } }

        LoginMgr()
        {

        }

        /// <summary>
        /// LoginThreadMethod reads these two properties, so they must be set before Login or
        /// RegisterAndLogin is called.
        /// </summary>
        public string Username { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// These are public delegate fields rather than events, so outside code can also replace or
        /// invoke them; during login they are raised on the worker thread.
        /// </summary>
        public EventHandler<LoginArgs> OnLogin;
        public EventHandler<ProgressArgs> OnSyncProgressChanged;

        void HandleOnLoginSync(SyncMgr.LoginSyncStatus status)
        {
            // The handler removes itself so each subscription made in LoginThreadMethod fires at
            // most once before the regular sync starts.
            SyncMgr.Instance.OnLoginSync -= HandleOnLoginSync; //Just in case
            InvokeLoginEvent(enumLoginTypes.LoggedInLocally);
            SyncMgr.Instance.Start();
        }

        void HandleOnInitialSyncFromServ(SyncMgr.LoginSyncStatus status)
        {
            SyncMgr.Instance.OnInitialSyncFromServ -= HandleOnInitialSyncFromServ; //Just in case
            Utility.LoadLocalData();
            InvokeLoginEvent(enumLoginTypes.LoggedInServer);
            SyncMgr.Instance.Start();
        }

        void SyncMgr_OnSyncProgressChanged(object sender, ProgressArgs e)
        {
            if (OnSyncProgressChanged != null)
                OnSyncProgressChanged(this, e);
        }
 
        public bool LoginLocally(string username, string password)
        {
            UserInfo usr = null;
            lock (SqliteDatabaseMgr.Instance.Conn)
            {
                // The email is compared with the upper-cased username, so it matches only if the
                // stored usr_email is upper case; the password must match exactly. A null username
                // throws here.
                usr = SqliteDatabaseMgr.Instance.Conn.Table<UserInfo>().Where(u => u.usr_email == username.ToUpper() && u.password == password).FirstOrDefault();
            }

            if (usr == null)
                return false;

            //Get account profile
            AccountProfile prof = null;
            lock (SqliteDatabaseMgr.Instance.Conn)
            {
                // Valid credentials still fail the login when no profile is owned by the user, and
                // AccountMgr is then left untouched.
                prof = SqliteDatabaseMgr.Instance.Conn.Table<AccountProfile>().Where(u => u.userOwner_id == usr.id).FirstOrDefault();
            }

            if (prof == null)
                return false;

            // The current account and the home account both start as the profile's account.
            AccountMgr.Instance.CurrentAccountId = prof.account_id;
            AccountMgr.Instance.CurrentHomeAccountId = prof.account_id;
            AccountMgr.Instance.CurrentAccountProfileId = prof.id;
            AccountMgr.Instance.User = usr;
            AccountMgr.Instance.SetAccountType();

            AccountMgr.Instance.CurrentOperatorId = Utility.CreateDefaultOperator();
            AccountMgr.Instance.GetCurrentAccountSettings(AccountMgr.Instance.User.usr_email, username, password);
            AccountMgr.Instance.SetSubscriptionDetails();
            AccountMgr.Instance.Account = prof;
            Utility.LoadLocalData();

            // The assignment sets LoggedIn and yields true as the return value.
            return (AccountMgr.Instance.LoggedIn = true);
        }

        public bool LoginFromServer(string username, string password)
        {
            RegisteredUserData userData = null;
            try
            {
                // Every failure in this block, an unreachable host included, is swallowed and
                // leaves userData null, so the caller sees the same false as for wrong
                // credentials.
                SyncServiceConnectionFactory.GetConnection();
                if (!Reachability.IsHostReachable())
                    throw new NetworkUnavailableException();
                userData = SyncMgr.Instance.SyncRegisteredUserDataFromServer(username, password);

            }
            catch (NetworkUnavailableException)
            {

            }
            catch (Exception)
            {

            }



            if (userData != null)
            {
                // Storing the server data does not log in by itself; success still depends on
                // LoginLocally finding a matching user and profile in the local tables.
                AccountMgr.Instance.ProcessUserData(userData);
                return LoginLocally(username, password);
            }

            return false;
        }

        /// <summary>
        /// Upserts each record by id under the connection lock, so reads and writes by other
        /// threads using the same lock cannot interleave with it.
        /// </summary>
        public void ProcessUserData(RegisteredUserData userData)
        {
            lock (SqliteDatabaseMgr.Instance.Conn)
            {
                //First insert the org user
                if (SqliteDatabaseMgr.Instance.Conn.Table<UserInfo>().Where(u => u.id == userData.User.id).Any())
                {
                    UserInfo tmp = SqliteDatabaseMgr.Instance.Conn.Table<UserInfo>().Where(u => u.id == userData.User.id).First();
                    // A non-empty local password wins over the incoming one; an empty local
                    // password lets the incoming value through.
                    if (!string.IsNullOrEmpty(tmp.password))
                        userData.User.password = tmp.password; //Make sure we don't set the password to null on the local user
                    SqliteDatabaseMgr.Instance.Conn.Update(userData.User);
                }
                else
                    SqliteDatabaseMgr.Instance.Conn.Insert(userData.User);

                foreach (UserInfo usr in userData.Users)
                {
                    if (SqliteDatabaseMgr.Instance.Conn.Table<UserInfo>().Where(u => u.id == usr.id).Any())
                    {
                        UserInfo tmp = SqliteDatabaseMgr.Instance.Conn.Table<UserInfo>().Where(u => u.id == usr.id).First();
                        if (!string.IsNullOrEmpty(tmp.password))
                            usr.password = tmp.password; //Make sure we don't set the password to null on the local user
                        // The main user was already written above, so a copy of it in Users is not
                        // updated a second time.
                        if (userData.User.id != usr.id)
                            SqliteDatabaseMgr.Instance.Conn.Update(usr);
                    }
                    else
                        SqliteDatabaseMgr.Instance.Conn.Insert(usr);
                }

                // Access and profile records are upserted by id as they arrive, with no field kept
                // from the local row.
                foreach (AccountAccess aa in userData.AccountAccess)
                {
                    if (SqliteDatabaseMgr.Instance.Conn.Table<AccountAccess>().Where(u => u.id == aa.id).Any())
                        SqliteDatabaseMgr.Instance.Conn.Update(aa);
                    else
                        SqliteDatabaseMgr.Instance.Conn.Insert(aa);
                }

                foreach (AccountProfile ap in userData.AccountProfiles)
                {
                    if (SqliteDatabaseMgr.Instance.Conn.Table<AccountProfile>().Where(u => u.id == ap.id).Any())
                        SqliteDatabaseMgr.Instance.Conn.Update(ap);
                    else
                        SqliteDatabaseMgr.Instance.Conn.Insert(ap);
                }
            }
        }

        /// <summary>
        /// Uses the same matching rule as LoginLocally but changes no state.
        /// </summary>
        public bool UserIsLocal(string username, string password)
        {
            bool ret = true;

            lock (SqliteDatabaseMgr.Instance.Conn)
            {
                ret = SqliteDatabaseMgr.Instance.Conn.Table<UserInfo>().Where(u => u.usr_email == username.ToUpper() && u.password == password).Any();
            }

            return ret;
        }

        public void Login()
        {
            // A new Thread is a foreground thread by default, so the process stays alive until the
            // login finishes.
            Thread t = new Thread(new ThreadStart(LoginThreadMethod));
            t.Name = "ZennoRio_Login";
            t.Start();
        }

        public void RegisterAndLogin(UserInfo u, AccountProfile p, AccountAccess a)
        {
            Thread t = new Thread(() => RegisterLoginThreadMethod(u, p, a));
            t.Name = "ZennoRio_Register_Login";
            t.Start();
        }

        public void RegisterLoginThreadMethod(UserInfo u, AccountProfile p, AccountAccess a)
        {
            // Logging in after registering uses the Username and Password properties, not the
            // fields of u, so both must be set to the new credentials.
            bool registered = SyncMgr.Instance.RegisterNewUser(u, p, a).Valid;
            if (!registered)
            {
                InvokeLoginEvent(enumLoginTypes.RegisterFailed);
                return;
            }
            LoginThreadMethod();
        }

        /// <summary>
        /// The order of checks is: an existing session, then local credentials, then the server.
        /// Exactly one OnLogin is raised here only for AlreadyLoggedIn or LoginFailed; the success
        /// events come later from the sync handlers.
        /// </summary>
        public void LoginThreadMethod()
        {
            //try local login first
            if (AccountMgr.Instance.LoggedIn)
                InvokeLoginEvent(enumLoginTypes.AlreadyLoggedIn);
            else if (Instance.LoginLocally(Username, Password))
            {
                //startup the threads
                SyncMgr.Instance.EnableManagedThreads();
                SyncMgr.Instance.LoadLocalData();
                // Removing before adding keeps exactly one subscription when login runs more than
                // once.
                SyncMgr.Instance.OnLoginSync -= HandleOnLoginSync;
                SyncMgr.Instance.OnLoginSync += HandleOnLoginSync;
                SyncMgr.Instance.StartLoginSync();
            }
            else if (Instance.LoginFromServer(Username, Password))
            {
                //startup the threads
                SyncMgr.Instance.OnInitialSyncFromServ -= HandleOnInitialSyncFromServ;
                SyncMgr.Instance.OnInitialSyncFromServ += HandleOnInitialSyncFromServ;
                // Progress is forwarded only on the server path, where the first-time sync can be
                // long.
                SyncMgr.Instance.OnSyncProgressChanged -= SyncMgr_OnSyncProgressChanged;
                SyncMgr.Instance.OnSyncProgressChanged += SyncMgr_OnSyncProgressChanged;
                SyncMgr.Instance.EnableManagedThreads();
                SyncMgr.Instance.StartFirstTimeInitialSync();
            }
            //login invalid
            else
                InvokeLoginEvent(enumLoginTypes.LoginFailed);

        }

        public void Logout()
        {
            //clear the login 
            AccountMgr.Instance.RemoveDefaultLogin();
            // Clearing User after LoggedIn leaves no moment where LoggedIn is true with a null
            // user.
            AccountMgr.Instance.LoggedIn = false;
            AccountMgr.Instance.User = null;

            ZennoRio.Overlays.OverlayMgr.Instance.RemoveAllOverlay();
            ZennoRio.Overlays.OverlayMgr.Instance.Reset();


        }

        private void InvokeLoginEvent(enumLoginTypes type)
        {
            // The null check skips raising when no handler is attached.
            if (OnLogin != null)
                OnLogin(this, new LoginArgs(type));
        }
    }

    public class LoginArgs : EventArgs
    {
        public bool IsLoggedIn{ get; set;}
        public enumLoginTypes Type { get; set; }

        public LoginArgs()
        {
        }
        public LoginArgs(enumLoginTypes t)
        {
            this.Type = t;
            // Every type except LoginFailed and RegisterFailed counts as logged in, so
            // AlreadyLoggedIn gives IsLoggedIn true; the parameterless constructor leaves it
            // false.
            IsLoggedIn = t != enumLoginTypes.LoginFailed && t != enumLoginTypes.RegisterFailed;
        }
    }
}
