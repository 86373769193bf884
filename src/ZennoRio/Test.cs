/*
 * Syncs the app's data with a remote service into a local SQLite database and reports each stage
 * through OnProgressChanged. StartInitialSync starts a thread that looks up the user from the
 * stored credentials, then downloads each table in a fixed order and upserts every row.
 * StartBackgroundSync needs that user first; it repeatedly runs each registered ThreadInfo job on
 * its own thread and waits for all of them to report completion. The credentials, the user and the
 * per-job sync times are static and shared across threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DorteTro;
using SQLite;
using DataModel;

namespace ZennoRio
{
    public sealed class Test
    {
        /// <summary>
        /// Lazy&lt;T&gt; with a factory is thread-safe by default, so only one instance is created,
        /// and InitList runs once, on first access.
        /// </summary>
        public static Test Instance { get { return lazy.Value; } }
        private static readonly Lazy<Test> lazy = new Lazy<Test>(() => new Test());

        /// <summary>
        /// This is a public delegate field, not an event; handlers run synchronously on whichever
        /// sync thread calls Raise, not on the UI thread.
        /// </summary>
        public EventHandler<ProgressArgs> OnProgressChanged;

        /// <summary>
        /// Each entry is one background sync job: LastSync is the cutoff passed to the job, and
        /// IsComplete is the flag BackgroundData polls to end a round.
        /// </summary>
        class ThreadInfo
        {                
            public string Name { get; set; }
            public DateTime LastSync { get; set; }
            public Method SyncMethod { get; set; }
            public bool IsComplete { get; set; }

            public ThreadInfo(string n, DateTime d, Method m)
            {
                this.Name = n;
                this.LastSync = d;
                this.SyncMethod = m;
                // Starts true; BackgroundData clears it before launching the job, and
                // SetLastUpdated sets it back.
                this.IsComplete = true;
            }

            public delegate void Method();
        }

        public static string Username;
        public static string Password;
        public static int DebugFlag;
        private Test() { InitList(); }
        /// <summary>
        /// BackgroundData checks this only between rounds, so setting it stops the loop once the
        /// current round's jobs have all completed.
        /// </summary>
        public static bool EndSync { get; set; }

        static Thread BackgroundThread;
        static List<ThreadInfo> threadInfo;
        public static UserInfo user;

        public void StartInitialSync(string username, string password)
        {
            Username = username;
            Password = password;
            DebugFlag = 1;

            // The sync runs off the caller's thread, so progress and errors arrive only through
            // OnProgressChanged.
            Thread myFirstThread = new Thread(new ThreadStart(DataThread));
            myFirstThread.Name = "ZennoRio_Initial_Sync";
            myFirstThread.Start();
        }
        private void DataThread()
        {
            Thread.Sleep(200);
            Raise(0, "Start");
            var progressMessage = string.Empty;
            try
            {
                GetData();     
                Thread.Sleep(1000);
            }
            catch (Exception ex)
            {
                // A failure in GetData skips the remaining stages; the error goes out as the final
                // 100% message, still with the Busy stage and HasError false.
                progressMessage = "Error: " + ex.Message;
            }
            // A successful run therefore raises 100 twice: "Complete" from GetData, then "End"
            // here.
            Raise(100, string.IsNullOrEmpty(progressMessage) ? "End" : progressMessage);
        }

        private void GetData()
        {
            var data = SyncServiceConnectionFactory.GetConnection();
            // Sets the static user that later stages and StartBackgroundSync depend on; an empty
            // result aborts the whole sync.
            user = data.GetUsersLike( Username, Password, DebugFlag, Username ).FirstOrDefault();
            if (user == null)
            {
                throw new Exception("Unknown User");
            }
            // Copies the entered password onto the user object, which UpdateRow(user) writes
            // locally at the end.
            user.password = Password;

            Raise(7, "Account Profile");
            // A cutoff ten years back requests rows modified within that window; most later stages
            // pass the same cutoff.
            var account = data.GetAccountProfileFromOwnerId(Username, Password, DebugFlag, DateTime.Now.AddYears(-10), user.id);
            UpdateRow(account);

            Raise(15, "Account Access");
            foreach (var item in data.GetAccountAccess(Username, Password, DebugFlag, DateTime.Now.AddYears(-10), user.id))
            {
                UpdateRow(item);
            }

            Raise(23, "Account Type");
            foreach (var item in data.GetAccountTypesByDate(Username, Password, DebugFlag, DateTime.Now.AddYears(-10)))
            {
                UpdateRow(item);
            }

            Raise(30, "Operator");
            foreach (var item in data.GetOperatorsByDate(Username, Password, DebugFlag, DateTime.Now.AddYears(-10), user.account_id))
            {  
                UpdateRow(item);
            }

            Raise(38, "Field");
            var field = data.GetFieldsByDate(Username, Password, DebugFlag, DateTime.Now.AddYears(-10), user.account_id);
            foreach (var item in field)
            {
                UpdateRow(item);
            }

            Raise(46, "Field Position");
            //Check to make sure we match to whats on the Phone
            var position = data.GetBoundaries(Username, Password, DebugFlag, DateTime.Now.AddYears(-10), user.account_id);
            int count = 0;
            foreach (var item in position)
            {
                // Boundaries whose field was not returned by the Field stage are skipped, so their
                // positions are never stored.
                if (field.Any(x => x.id == item.field.id))
                {
                    foreach (var fp in item.fieldPositions)
                    {
                        UpdateRow(fp);
                    }
                    count++;
                }
            }            

            Raise(53, "Activity");
            foreach (var item in data.GetActivities(Username, Password, DebugFlag))
            {
                UpdateRow(item);
            }

            Raise(61, "Job");
            var job = data.GetJobs(Username, Password, DebugFlag, user.account_id);
            foreach (var item in job)
            {
                UpdateRow(item);
            }

            Raise(69, "Crop");
            var crop = data.GetCropsByDate(Username, Password, DebugFlag, DateTime.Now.AddYears(-10), "");
            foreach (var item in crop)
            {
                UpdateRow(item);
            }

            Raise(76, "Crop Input");
            var cropInput = data.GetCropInputsByDate(Username, Password, DebugFlag, DateTime.Now.AddYears(-10), user.account_id);
            foreach (var item in cropInput)
            {
                UpdateRow(item);
            }

            Raise(84, "Implement");
            var imp = data.GetImplementsByDate(Username, Password, DebugFlag, DateTime.Now.AddYears(-10), user.account_id);
            foreach (var item in imp)
            {
                UpdateRow(item);
            }

            Raise(92, "Vehicle");
            var veh = data.GetVehiclesByDate(Username, Password, DebugFlag, DateTime.Now.AddYears(-10), user.account_id);
            foreach (var item in veh)
            {
                UpdateRow(item);
            }

            Raise(94, "Scouting Category");
            foreach (var item in data.GetScoutingCategoriesByDate(Username, Password, DebugFlag, DateTime.Now.AddYears(-10)))
            {
                UpdateRow(item);
            }

            Raise(96, "Scouting Type");
            foreach (var item in data.GetScoutingCategoriesTypeByDate(Username, Password, DebugFlag, DateTime.Now.AddYears(-10), ""))
            {
                UpdateRow(item);
            }

            Raise(98, "User Info");

            // The user row is written last, after every other stage has succeeded.
            UpdateRow(user);

            Raise(100, "Complete");

        }


        public void StartBackgroundSync()
        {
            // Without a user from a successful initial sync, nothing starts.
            if (user == null)
            {
                return;
            }
            EndSync = false;
            BackgroundThread = new Thread(new ThreadStart(BackgroundData));
            BackgroundThread.Name = "ZennoRio_Background_Sync";
            BackgroundThread.Start();
        }

        void BackgroundData()
        {
            while (!EndSync)
            {
                foreach (var item in threadInfo)
                {
                    // Each job gets a fresh thread every round, with a 100 ms pause between
                    // starts.
                    Thread th = new Thread(new ThreadStart(item.SyncMethod));
                    th.Name = item.Name;
                    item.IsComplete = false;
                    th.Start();
                    Thread.Sleep(100);
                }
                // The round ends only when every job has set IsComplete back to true, which
                // SyncField does through SetLastUpdated.
                while (!threadInfo.All(x => x.IsComplete))
                {
                    Thread.Sleep(500);
                }
            }
        }

        
        public void SyncField()
        {
            // The cutoff is the time stored for this job, which starts as the moment InitList ran.
            var lastSync = GetLastUpdated("Field");
            var service = SyncServiceConnectionFactory.GetConnection();
            //Push out Field Changes
            foreach (var item in SelectUpdated<Field>(lastSync))
            {
                service.AddField(Username, Password, DebugFlag, item);                      
            }
            //Recieve Updates
            var fields = service.GetFieldsByDate(Username, Password, DebugFlag, lastSync, user.account_id);
            // Example: with a cutoff of 10:00 and server rows modified at 10:02 and 10:05,
            // lastSync ends at 10:05 and becomes the next round's cutoff.
            foreach (var item in fields)
            {
                UpdateRow(item);
                if (item.last_modified > lastSync)
                {
                    lastSync = item.last_modified;
                }
            }
            // This also marks the job complete, which lets BackgroundData finish the round.
            SetLastUpdated("Field", lastSync);
        }

        void InitList()
        {
            threadInfo = new List<ThreadInfo>();                  
            // Field is the only registered background job; its first cutoff is construction time,
            // so the first background round fetches changes made after that moment.
            threadInfo.Add(new ThreadInfo("Field", DateTime.Now, SyncField));            
        }

        void UpdateRow<T>(T item) where T : BaseEntity, new()
        {
            // Locking the shared connection keeps the existence check and the write together with
            // respect to other threads that lock it, such as the initial sync and the background
            // jobs.
            lock (SqliteDatabaseMgr.Instance.Conn)
            {
                // Rows are matched by id: an existing id is updated and a new one is inserted.
                var query = SqliteDatabaseMgr.Instance.Conn.Table<T>().Where(x => x.id == item.id).Count();
                if (query > 0)
                {
                    SqliteDatabaseMgr.Instance.Conn.Update(item);
                }
                else
                {
                    SqliteDatabaseMgr.Instance.Conn.Insert(item);
                }
            }
        }

        List<T> SelectUpdated<T>(DateTime lastSync) where T : BaseEntity, new()
        {
            // Returns the local rows of T modified after lastSync, or an empty list when none
            // match.
            List<T> list = new List<T>();
            lock (SqliteDatabaseMgr.Instance.Conn)
            {
                var query = SqliteDatabaseMgr.Instance.Conn.Table<T>().Where(x => x.last_modified > lastSync);
                if (query.Count() > 0)
                {
                    list = query.ToList();                   
                }
            }
            return list;
        }

        DateTime GetLastUpdated(string name)
        {           
            var item = threadInfo.FirstOrDefault(x => x.Name == name);
            if (item == null)
            {
                // An unknown name falls back to the current UTC time.
                return DateTime.UtcNow;
            }
            return item.LastSync;
            
        }
        void SetLastUpdated(string name, DateTime lastMod)
        {
            var item = threadInfo.FirstOrDefault(x => x.Name == name);
            if (item == null)
            {
                return;
            }
            item.LastSync = lastMod;
            item.IsComplete = true;

        }

        void Raise(int percent, string message)
        {
            if (OnProgressChanged != null)
                OnProgressChanged(this, new ProgressArgs(percent, message, enumProgressStages.Busy));
        }
    }
}
