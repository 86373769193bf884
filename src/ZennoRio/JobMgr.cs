using System;
using System.Collections.Generic;

using DataModel;
using DorteTro;

namespace ZennoRio
{
	/// <summary>
	/// The job being run on this device and the state of job uploads and downloads, which
	/// SyncMgr keys by the Guid that travels in each JobSyncTransport.
	/// </summary>
	public sealed class JobMgr
	{
		static readonly Lazy<JobMgr> lazy = new Lazy<JobMgr>(() => new JobMgr());

		public static JobMgr Instance { get { return lazy.Value; } }

		private JobMgr() {}

		public Dictionary<Guid, JobSyncStatus> jobSyncDict = new Dictionary<Guid, JobSyncStatus>();
		public Dictionary<Guid, JobSyncFromCloudStatus> jobFromCloudDict = new Dictionary<Guid, JobSyncFromCloudStatus>();

		public Job CurrentJob { get; set; }
		public JobSession CurrentSession { get; set; }
		public SessionWork CurrentSessionWork { get; set; }
		public volatile bool bRunningJob = false;

		/// <summary>
		/// Raised with the id of the job whose sync ended or failed; an empty id when it is not known.
		/// </summary>
		public event Action<string> OnJobsChanged;

		public void SendJobsChanged(string jobId)
		{
			if (OnJobsChanged != null)
			{
				OnJobsChanged(jobId);
			}
		}

		#region Job sync progress (0 to 1)

		public float JobSyncProgress { get; set; }
		public float _jobSyncProgressPerSession = 0.0f;
		public float _jobSyncProgressPerWork = 0.0f;
		public int _syncedSnapshotCount = 0;

		/// <summary>
		/// A small step for each answer of the server, kept under the 0.99 that the final job
		/// upload sets.
		/// </summary>
		public void BumpJobSyncProgress()
		{
			JobSyncProgress = Math.Min(JobSyncProgress + 0.01f, 0.98f);
		}

		/// <summary>
		/// Upload: each page of snapshots sent brings the progress nearer to 0.98.
		/// </summary>
		public void UpdateJobSyncProgress()
		{
			JobSyncProgress = 0.98f * _syncedSnapshotCount / (_syncedSnapshotCount + JobSyncStatus.MaxItemsToSync);
		}

		/// <summary>
		/// Download: the works done so far plus a part of the current work that grows with its
		/// count of full snapshot pages.
		/// </summary>
		public void UpdateJobSyncProgress(JobSyncFromCloudStatus status, int snapshotBatchCount)
		{
			float progress = status.jobSessionWorkIndex * _jobSyncProgressPerWork
				+ _jobSyncProgressPerWork * snapshotBatchCount / (snapshotBatchCount + 1);
			JobSyncProgress = Math.Min(progress, 0.98f);
		}

		#endregion
	}

	/// <summary>
	/// One job being uploaded: the session and work being sent and the count of snapshots in
	/// the page on its way.
	/// </summary>
	public class JobSyncStatus
	{
		/// <summary>
		/// Page size of every job, session, work and snapshot request, up and down.
		/// </summary>
		public static int MaxItemsToSync = 100;

		public Job job;
		public JobSession session;
		public SessionWork sessionWork;
		public DateTime sessionLastModified;
		public int CountCurrentlySyncing;
	}

	/// <summary>
	/// One job being downloaded: what has arrived so far and where the paging stands.
	/// </summary>
	public class JobSyncFromCloudStatus
	{
		public Job job;
		public DateTime sessionLastModified;
		public List<JobSession> jobSessionList = new List<JobSession>();
		public List<SessionWork> jobSessionWorkList = new List<SessionWork>();
		public List<AssetSnapshot> snapShotList = new List<AssetSnapshot>();
		public int jobSessionWorkSeriesCount;
		public int jobSessionIndex;
		public int jobSessionWorkIndex;
		public int assetSnapshotSeriesCount;
	}

	/// <summary>
	/// Handed as the state of each asynchronous call of a job sync: the connection to use and the
	/// key of the job's status in JobMgr.
	/// </summary>
	public class JobSyncTransport
	{
		public IZennoRioDataCloudService service;
		public Guid jobSyncStatusId;
	}
}
