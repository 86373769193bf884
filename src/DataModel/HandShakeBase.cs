/*
 * Carries the partner and account-profile ids shared by handshake records; HandShakeDealerConnect
 * extends it with user details.
 */
using System.Runtime.Serialization;

namespace DataModel
{
	[DataContract(Namespace="https://zennorio.example/v1/HandShakeBase", Name="HandShakeBase")]
	public class HandShakeBase : BaseEntity, IHandShakeBaseV1
	{
		[DataMember]
		public string
			partner_id { get; set; }

		[DataMember]
		public string
			account_profile_id { get; set; }
	}
}
