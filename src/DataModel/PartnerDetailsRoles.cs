/*
 * Pairs one PartnerDetails with its Role array for transport. The constructor stores both
 * references as given, so later changes to the caller's array show through. The serialized member
 * keeps the name ParterDetails.
 */
using System.Runtime.Serialization;
using System.Data.SqlClient;
using System.Data.Common;

using Common.Misc;

using SQLite;

namespace DataModel
{
	[DataContract(Namespace="https://zennorio.example/v1/PartnerDetailsRoles", Name="PartnerDetailsRoles")]
	public class PartnerDetailsRoles :IPartnerDetailsRolesV1
	{
		public PartnerDetailsRoles ()
		{
		}

		public PartnerDetailsRoles (PartnerDetails _partnerDetails, Role[] _roles)
		{
			ParterDetails = _partnerDetails;
			Roles = _roles;
		}

		[DataMember]
		public PartnerDetails ParterDetails { get; set; }

		[DataMember]
		public Role[] Roles { get; set; }
	}
}
