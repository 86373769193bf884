/*
 * Result of a partner connect attempt: a success flag, a message and the resulting AccountPartner.
 * It is not a BaseEntity and has no loader.
 */
using System.Runtime.Serialization;
using SQLite;
using System.Data.SqlClient;

using Common.Misc;

namespace DataModel
{
	[DataContract(Namespace="https://zennorio.example/v1/PartnerConnectResp", Name="PartnerConnectResp")]
	public class PartnerConnectResp : IPartnerConnectRespV1
	{
		[DataMember]
		public bool success { get; set; }

		[DataMember]
		public string connect_message { get; set; }

		[DataMember]
		public AccountPartner accountPartner { get; set; }
	}
}
