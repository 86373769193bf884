/*
 * Keeps one user's preferences and session state in a local table. Only the members marked
 * DataMember are written by contract serialization; the other public properties are left out of it
 * but remain table columns.
 */
using System;
using SQLite;
using System.Runtime.Serialization;

namespace DataModel
{
	[DataContract(Name="AccountSettings",Namespace="https://zennorio.example/v1/AccountSettings")]
	public class AccountSettings : IAccountSettingsV1
	{
		[DataMember]
		public DateTime date_added { get; set; }
		[DataMember]
		public DateTime last_modified { get; set; }
		[DataMember]
		public bool is_deleted { get; set; }
		[DataMember]
		public int sync_status { get; set; }

		[DataMember]
        public bool display_pins { get; set; }
		[DataMember]
		public bool world_view_privacy_status { get; set; }
		[DataMember]
		public bool metric_units { get; set; }
		[DataMember]
		public bool screen_power { get; set; }
		[DataMember]
		public bool screen_tips { get; set; }
		[DataMember]
		public int map_type { get; set; }

		// One row per user signed in on this device, keyed by the user's email.
		[PrimaryKey]
		public string user_id { get; set; }
		public string Username { get; set; }
		public string Password { get; set; }
		public bool IsDefaultLogIn { get; set; }
		public string CurrentAppVersion { get; set; }
		public string SelectedClientId { get; set; }
		public string SelectedFarmId { get; set; }
		// The defaults of a new grain tracking entry, each "id~name".
		public string DefaultCrop { get; set; }
		public string DefaultField { get; set; }
		public string DefaultOperator { get; set; }
		public string DefaultVehicle { get; set; }
		// Times of the last refresh of each tab; each is written under its lock.
		public DateTime SetupUpdateTime { get; set; }
		public DateTime InboxUpdateTime { get; set; }
		public DateTime HistoryUpdateTime { get; set; }
		public DateTime ScoutingUpdateTime { get; set; }
		public DateTime GrainTrackingUpdateTime { get; set; }
		/// <summary>
		/// These are static, so each tab's lock is shared by every instance in the process rather
		/// than held per row.
		/// </summary>
		public static readonly object SetupUpdateTimeObj = new object();
		public static readonly object InboxUpdateTimeObj = new object();
		public static readonly object HistoryUpdateTimeObj = new object();
		public static readonly object ScoutingUpdateTimeObj = new object();
		public static readonly object GrainTrackingUpdateTimeObj = new object();
		public string faceBookAccessToken { get; set; }
		/// <summary>
		/// Nullable, so a missing expiration is stored as null rather than as a minimum date.
		/// </summary>
		public DateTime? faceBookExpirationDate { get; set; }
		public bool post_facebook { get; set; }
		public bool world_view_public { get; set; }

		public AccountSettings() { }

		/// <summary>
		/// Settings built from credentials are marked as the default log-in; every other field
		/// keeps its type's default until it is set.
		/// </summary>
		public AccountSettings(string userid, string username, string password)
		{
			this.user_id = userid;
			this.Username = username;
			this.Password = password;
			this.IsDefaultLogIn = true;
		}
	}
}
