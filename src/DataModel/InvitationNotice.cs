/*
 * Flat view of an account invitation, holding the account name, the invite id and the inviter's
 * and invitee's names and emails, all filled from one SqlDataReader row. It does not derive from
 * BaseEntity, so it carries none of the shared entity fields.
 */
using System;
using System.Runtime.Serialization;
using System.Data.SqlClient;
using System.Data.Common;
using SQLite;
using Common.Misc;

namespace DataModel

{
	[DataContract(Namespace="https://zennorio.example/v1/InvitationNotice", Name="InvitationNotice")]
	public class InvitationNotice : IInvitationNoticeV1
	{
		public InvitationNotice ()
		{
		}
		
		public InvitationNotice(SqlDataReader drow)
		{
			Hydrate(drow);
		}
		[DataMember]
		public String AccountName{ get; set; }
		[DataMember]
		public String InviteID{ get; set; }
		[DataMember]
		public String InviterFirst{ get; set; }
		[DataMember]
		public String InviterLast{ get; set; }
		[DataMember]
		public String InviterEmail{ get; set; }
		[DataMember]
		public String InviteeFirst{ get; set; }
		[DataMember]
		public String InviteeLast{ get; set; }
		[DataMember]
		public String InviteeEmail{ get; set; }
		
		/// <summary>
		/// Every named column must be in the result set, or the reader's indexer throws
		/// IndexOutOfRangeException. A database null becomes an empty string through
		/// DBNull.ToString.
		/// </summary>
		public bool Hydrate (SqlDataReader drow)
		{
			AccountName = drow["account_name"].ToString ();
			InviteID    = drow["InviteID"].ToString ();
			InviterFirst = drow["InviterFirst"].ToString ();
			InviterLast = drow["InviterLast"].ToString ();
			InviterEmail = drow["InviterEmail"].ToString ();
			InviteeFirst = drow["InviteeFirst"].ToString ();
			InviteeLast = drow["InviteeLast"].ToString ();
			InviteeEmail = drow["InviteeEmail"].ToString ();

			return true;
		}

	}
}
