/*
 * Holds the shared state for syncing with the cloud service: worker threads, per-kind last-sync
 * timestamps, service connections, stop flags and queues of pending updates. The constructor takes
 * the account, database, job and subscription singletons, then calls StartBackgroundMgr. It then
 * seeds the "ArchivableMessage" queue and loads last-sync times only when an account is current.
 * Callers read timestamps through GetLastSyncTime. They commit or discard queued
 * archivable-message updates with Flush. They receive progress through the OnSyncProgressChanged
 * event, which SetProgress raises.
 */
using System;
using System.Threading;
using System.Collections.Generic;

using Android.Util;

namespace ZennoRio
{
	public partial class SyncMgr
	{
		/// <summary>
		/// Raised by SetProgress with a percentage, a message and a stage. As a public field, any
		/// caller can also replace or clear it.
		/// </summary>
		public EventHandler<ProgressArgs> OnSyncProgressChanged;

		AccountMgr accountMgr;
        SqliteDatabaseMgr sqliteMgr;
        JobMgr jobMgr;
		ZennoRio.AccountManagement.SubscriptionMgr subMgr;
		
		volatile bool IsHistorySync = false;
		int jobCount = 0;

		public volatile bool SyncingInbox = false;
		public volatile bool InboxLocked = false;
		private volatile bool _stopThreads = false;
		private volatile bool _threadStopSignaled = false;
		
		private DateTime? lastTime;

		private DateTime? autoKill;

		private Thread _firstTimeSyncThread;
		private Thread _logInSyncThread;
		private Thread _jobSyncThread;

		private volatile bool SyncJobBackGroundRunning = false;

		public DataModel.Job oldestUnsyncedJob = null;
		public DataModel.JobSession oldestUnsyncedSession = null;
		public DataModel.SessionWork oldestUnsyncedSessionWork = null;

		private Thread _backgroundSyncThread;
		private DateTime? lastSyncFROMServer;
		private DateTime? lastSyncTOServer;
		private DateTime? lastStaticSyncFROMServer;
		private DateTime? lastInboxSyncFromServer;
		private DateTime? lastJobSyncFromServer;
		
		private DorteTro.IZennoRioDataCloudService backgrounServ;

		private Thread _jobHistoryLoadThread;
		private Thread _messageLoadThread;
		private Thread _staticDataSyncThread;

		private Thread _switchAccountsSyncThread;

		private Thread _scoutingSyncThread;
		private DorteTro.IZennoRioDataCloudService scoutingService;
		private volatile bool _pullingScoutingData = false;

		private Thread _grainTrackingSyncThread;
		private DorteTro.IZennoRioDataCloudService grainTrackingService;
		private volatile bool _pullingGrainTrackingData = false;

		private volatile bool IsSyncUserData=false;

		private Thread _setupLoadThread;
		private DorteTro.IZennoRioDataCloudService setupServ;

		private DorteTro.IZennoRioDataCloudService inboxServ;
		private DorteTro.IZennoRioDataCloudService jobServ;
		
		#region Local Variables

		/// <summary>
		/// Maps a sync kind to the time it was last synced. GetLastSyncTime locks on this
		/// dictionary itself, so other writers should take the same lock.
		/// </summary>
		public Dictionary<string, DateTime> lastSyncTimeDict = new Dictionary<string, DateTime>();
		/// <summary>
		/// Per-kind queues of pending updates ordered by timestamp. Adding two entries with the
		/// same DateTime to one SortedList throws ArgumentException.
		/// </summary>
		public Dictionary<string, SortedList<DateTime, object>> pendingUpdatesDict = new Dictionary<string, SortedList<DateTime, object>>();

		object syncHistObj = new object();
		DorteTro.IZennoRioDataCloudService service = SyncServiceConnectionFactory.GetConnection();

		public object inboxLockedSyncObj = new object();

		object _stopThreadSync = new object();

		ManualResetEvent _threadsStopped = new ManualResetEvent(false);

        #endregion

        #region Local Variables

        public object threadMgrSyncObj = new object();
		volatile bool _runThreadMgr = true;
        Dictionary<string, Thread> runningThreadList = new Dictionary<string, Thread>();

        private volatile bool SyncJobInBackground = true;

		private string backgroundSyncName = "BackgroundSync";
		private string jobHistoryLoad = "JobHistoryLoad";
		private string messageLoad = "MessageLoad";
		private string scoutThreadName = "ScoutingThread";
		private object syncScountObj = new object();
		private string grainTrackingThreadName = "GrainTrackingThread";
		private object syncGrainTrackingObj = new object();
		private object syncUserObj = new object();
		private string setupLoad = "SeupUpLoad";


        #endregion

        private static SyncMgr _instance;

        /// <summary>
        /// Creates the manager on first access, which runs all of the constructor's side effects at
        /// that moment.
        /// </summary>
        public static SyncMgr Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SyncMgr();
                }
                return _instance;
            }
        }

		public SyncMgr()
		{
            accountMgr = AccountMgr.Instance;
            sqliteMgr = SqliteDatabaseMgr.Instance;
            jobMgr = JobMgr.Instance;
			subMgr = AccountManagement.SubscriptionMgr.Instance;
            
            StartBackgroundMgr();
			
			pendingUpdatesDict.Add("ArchivableMessage", new SortedList<DateTime, object>());
			
			// With no current account, last-sync times stay empty until ReInit is called.
			if(string.IsNullOrEmpty(accountMgr.CurrentAccountId) == false)
			{
				InitLastSyncTimes();
			}
		}

		/// <summary>
		/// The state argument must be a SyncMgr, or the cast throws InvalidCastException. The
		/// object-typed parameter lets this method serve as a callback.
		/// </summary>
		private void ApplyPendingUpdatesCallback(Object state)
		{
			((SyncMgr)state).ApplyPendingUpdates();
		}

		public DateTime GetLastSyncTime(string key)
		{
			// A missing key yields a time ten years before the call, far older than any recorded
			// sync.
			DateTime lastSync = DateTime.Now.AddYears(-10);
			lock(lastSyncTimeDict)
			{
				if(lastSyncTimeDict.ContainsKey(key) == true)
				{
					lastSync = lastSyncTimeDict[key];
				}
			}
			return lastSync;
		}

		/// <summary>
		/// True applies the queued updates. False drops the archivable-message queue without
		/// applying it. That queue's key is always added by the constructor, so the indexer finds
		/// it.
		/// </summary>
		public void Flush(bool bFlush)
		{
			if (bFlush)
			{
				ApplyPendingUpdates();
			}
			else
			{
				pendingUpdatesDict["ArchivableMessage"].Clear();
			}
		}

		/// <summary>
		/// Reloads last-sync times, for example once an account has become current after
		/// construction.
		/// </summary>
		public void ReInit()
		{
			InitLastSyncTimes();
		}


		public void PauseBackground()
		{

		}

		public void StartBackground()
		{

		}

		/// <summary>
		/// Does nothing when no handler is attached. Otherwise it builds a new ProgressArgs for
		/// each call.
		/// </summary>
		void SetProgress(int perc, string message, enumProgressStages stage)
		{
			if (OnSyncProgressChanged != null)
			{
				OnSyncProgressChanged(this, new ProgressArgs(perc, message, stage));
			}
		}
	}
}
