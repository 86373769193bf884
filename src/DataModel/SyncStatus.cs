namespace DataModel
{
	/// <summary>
	/// The values of every entity's sync_status. 0 is a row not yet on the server: the uploads
	/// send the rows with 0. BaseEntity.SyncType, ItemSyncStatus and SqliteDatabaseMgr.SyncStatus
	/// derive from this class and give the same values.
	/// </summary>
	public class SyncStatus
	{
		public const int Added = 0;
		public const int NotSynced = Added;
		public const int ModifiedOnDevice = Added;

		public const int Synced = 1;
		public const int SYNCED_WITH_SERVER = Synced;
		public const int DONE = Synced;
		/// <summary>A row as it first comes from the server.</summary>
		public const int INITIAL = Synced;

		/// <summary>A job that came from the server and is not to be sent back (SyncMgr.CloudPull writes 2).</summary>
		public const int AddedAttemptedSync = 2;
		/// <summary>A local job that a newer server copy overwrote (SyncMgr.CloudPull writes 3).</summary>
		public const int Modified = 3;

		/// <summary>A job whose sessions are being downloaded (SyncMgr.JobFromCloud).</summary>
		public const int PulledFromCloud = 4;
		/// <summary>A job whose download failed: the server has no copy to give.</summary>
		public const int DeletedFromCloud = 5;
	}

	public class ItemSyncStatus : SyncStatus
	{
		public const int eCloudCopyInsertOrUpdateFromRemoteCopy = Synced;
	}
}
