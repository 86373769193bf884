using System;
using SQLite;
using System.Runtime.Serialization;

namespace DataModel
{
	/// <summary>
	/// Does not derive from BaseEntity, so it has no id or account_id and carries its own date,
	/// deletion and sync fields.
	/// </summary>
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
		public bool map_type { get; set; }

		public AccountSettings() { }
	}
}
