/*
 * Links a user, an account type and an account profile by their ids, as a locally stored entity
 * that is also exchanged as a data contract.
 */
using SQLite;
using System.Runtime.Serialization;

namespace DataModel
{
	[DataContract(Name="AccountAccess",Namespace="https://zennorio.example/v1/AccountAccess")]
	public class AccountAccess : BaseEntity, IAccountAccessV1
	{
		[DataMember]
		public string accountType_id { get; set; }
		[DataMember]
		public string userInfo_id { get; set; }
		[DataMember]
		public string accountProfile_id { get; set; }
		public AccountAccess() { }
	}

}
