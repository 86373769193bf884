/*
 * Holds an invitation to join an account: the invitee's name, the ids of invitee and inviter, the
 * account type and profile offered, and an integer status.
 */
using SQLite;
using System.Runtime.Serialization;
using Common.Misc;

namespace DataModel
{
	[DataContract(Name="AccountInvite",Namespace="https://zennorio.example/v1/AccountInvite")]
	public class AccountInvite : BaseEntity, IAccountInviteV1
	{
		/// <summary>
		/// The values are fixed explicitly, so stored integers keep their meaning even if the
		/// members are reordered.
		/// </summary>
		public enum InviteStatus
		{
			Pending = 0,
			Accepted = 1,
			Declined = 2,
			Cancelled = 3
		}
		[DataMember]
		public string first_name { get; set; }
		[DataMember]
		public string last_name { get; set; }
		[DataMember]
		public string invitee_id { get; set; }
		[DataMember]
		public string inviter_id { get; set; }
		[DataMember]
		public string account_type_id { get; set; }
		[DataMember]
		public string account_profile_id { get; set; }
		[DataMember]
		public int account_status { get; set; }

		public AccountInvite () { }
	}
}
