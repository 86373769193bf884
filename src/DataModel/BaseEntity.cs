/*
 * Supplies the id, timestamps, deletion and sync columns that most entities here share, plus
 * reader hydration that subclasses extend by calling it first.
 */
using System;
using SQLite;
using System.Data.SqlClient;
using Common.Misc;
using System.Runtime.Serialization;

namespace DataModel
{
	[DataContract(Name="BaseEntity",Namespace="https://zennorio.example/v1/BaseEntity")]
	public class BaseEntity : IBaseEntityV1, IExtensibleDataObject
	{
		public virtual bool Hydrate(SqlDataReader drow) {
			id = drow["id"].ToString();
			is_deleted = drow["is_deleted"].ToBool();
			last_modified = drow["last_modified"].ToDateTime();
			date_added = drow["date_added"].ToDateTime();
			// This is not read from the row, so every hydrated entity starts with sync status 0.
			sync_status = 0;
			// For a table without an account_id column the reader's indexer throws; the catch logs
			// the miss and leaves account_id as it was.
			try
			{
				account_id = drow["account_id"].ToString();
			}
			catch
			{
				Console.WriteLine("no Account_id in this table");
			}

			return true;
		}

		[DataMember]
		public DateTime date_added { get; set; }
		[DataMember]
		public DateTime last_modified { get; set; }
		[DataMember]
		public bool is_deleted { get; set; }
		[PrimaryKey,DataMember]
		public string id { get; set; }
		[Indexed]
		[DataMember]
		public string account_id { get; set; }
		[DataMember]
		public int sync_status { get; set; }
		[DataMember]
		public bool added_to_server { get; set; }

		private ExtensionDataObject _extensionData;
        /// <summary>
        /// Holds members that the DataContractSerializer did not recognise, so they survive a round
        /// trip; Ignore keeps the property out of the table.
        /// </summary>
        [Ignore]
		public ExtensionDataObject ExtensionData {
			get { return this._extensionData; }
			set { this._extensionData = value; }
		}

		public BaseEntity() {}

		/// <summary>The sync_status values under the names SyncMgr gives them.</summary>
		public class SyncType : DataModel.SyncStatus {}
		/// <summary>
		/// The base is qualified with the namespace because, inside BaseEntity, a bare SyncStatus
		/// would name this nested class itself.
		/// </summary>
		public class SyncStatus : DataModel.SyncStatus {}
	}

}
