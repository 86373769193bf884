using System;

using DataModel;

namespace ZennoRio
{
	/// <summary>
	/// One row per account and synced object name: the UTC time of that object's last sync
	/// (SyncMgr.2.cs reads and writes it).
	/// </summary>
	public class DataSyncObj : BaseEntity
	{
		public string obj_name { get; set; }

		public DateTime sync_time { get; set; }
	}
}
