/*
 * Links an account profile to a partner, with a status and sign-in credentials. It is filled from
 * a SQL Server reader and written back through two SQL templates whose parameter names match its
 * properties.
 */
using System;
using SQLite;
using System.Data.SqlClient;
using Common.Misc;

using System.Runtime.Serialization;

namespace DataModel
{
	[DataContract(Name="AccountPartner",Namespace="https://zennorio.example/v1/AccountPartner")]
	public class AccountPartner : BaseEntity, IAccountPartnerV1
	{
		public AccountPartner () { }

		public AccountPartner (SqlDataReader dr) {
			this.Hydrate(dr);
		}

		public override bool Hydrate(SqlDataReader drow) 
		{
			// The base fills id, flags, timestamps and account_id first; this override then adds
			// the partner columns.
			base.Hydrate(drow);
			this.account_profile_id = drow["account_profile_id"].ToGuidString();
			this.partner_detail_id = drow["partner_detail_id"].ToGuidString();
			this.partner_status = drow["partner_status"].ToInt();
			// A null username or password column leaves the property unchanged, which is null on a
			// reader-built instance.
			if (drow["username"] != System.DBNull.Value) {
				this.username = drow["username"].ToString();
			} 
			if (drow["password"] != System.DBNull.Value) {
				this.password = drow["password"].ToString();
			} 
			return true;
		}

		[DataMember]
		public string account_profile_id { get; set; }
		[DataMember]
		public string partner_detail_id { get; set; }
		[DataMember]
		public int partner_status { get; set; }
		
		[DataMember]
		public string username { get; set; }
		[DataMember]
		public string password { get; set; }
		
		[Ignore]
		public static string InsertSQL 
		{
			get 
			{
				// No column list is given, so the values must follow the table's column order
				// exactly, with this entity's columns after the five leading base values.
				return @"
					INSERT INTO tblAccountPartnerComp VALUES (
						@id,getdate(),0,getdate(),0, @account_profile_id, @partner_detail_id, @partner_status, @username, @password
					)";
			}
		}

		[Ignore]
		public static string UpdateSQL 
		{
			get 
			{
				// An update always resets sync_status to 0 and restamps last_modified with server
				// time, while date_added keeps its inserted value.
				return @"
					UPDATE tblAccountPartnerComp
					SET  [is_deleted] = @is_deleted
						,[last_modified] = GetDate()
						,[sync_status] = 0
						,[account_profile_id] = @account_profile_id
						,[partner_detail_id] = @partner_detail_id
						,[partner_status] = @partner_status
						,[username] = @username
						,[password] = @password
					WHERE id = @id";
			}
		}
	}
}
