/*
 * Names an account and records the id of the user who owns it, as a stored entity and data
 * contract.
 */
using SQLite;
using System.Runtime.Serialization;

namespace DataModel
{
	[DataContract(Name="AccountProfile",Namespace="https://zennorio.example/v1/AccountProfile")]
	public class AccountProfile : BaseEntity, IAccountProfileV1
	{
		[DataMember]
		public string userOwner_id { get; set; }
		[DataMember]
		public string account_name { get; set; }
		public AccountProfile () { }
	}

}
