/*
 * Link entity tying a role_id to a partner_detail_id, with no loader of its own.
 */
using System.Runtime.Serialization;

namespace DataModel
{
	[DataContract(Namespace="https://zennorio.example/v1/PartnerRole", Name="PartnerRole")]
	public class PartnerRole : BaseEntity, IPartnerRoleV1
	{
		[DataMember]
		public string role_id { get; set; }
		
		[DataMember]
		public string partner_detail_id { get; set; }

	}
}
