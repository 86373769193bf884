/*
 * Links a user info record, a partner user info record and a security website record through their
 * ids. It supplies insert and update SQL for tblSecurityUser and a reader constructor that calls
 * Hydrate.
 */
using System.Data.SqlClient;
using SQLite;
using System.Runtime.Serialization;
using Common.Misc;

namespace DataModel
{
	[DataContract(Name = "SecurityUser", Namespace = "https://zennorio.com/v1/SecurityUser")]
	public class SecurityUser : BaseEntity, ISecurityUserV1
	{
		#region [ SQL Code ]
		#region Sync

		[Ignore]
		public static string InsertSQL
		{
			get
			{
				// The positional insert needs the table columns in this order: id, four fixed
				// values, then the three link ids.
				return @"
					INSERT INTO tblSecurityUser VALUES (
						@id,getdate(),0,getdate(),0, @userinfo_id, @partneruserinfo_id, @securitywebsite_id
					)";
			}
		}

		[Ignore]
		public static string UpdateSQL
		{
			get
			{
				// The table name has no schema prefix, unlike the pct tables, so it resolves
				// against the connection's default schema.
				return @"
					UPDATE tblSecurityUser
					SET  [is_deleted] = @is_deleted
						,[last_modified] = GetDate()
						,[sync_status] = 0
						,[userinfo_id] = @userinfo_id
						,[partneruserinfo_id] = @partneruserinfo_id
						,[securitywebsite_id] = @securitywebsite_id
					WHERE id = @id";
			}
		}
		#endregion
		#endregion

		[DataMember]
		public string userinfo_id
		{
			get;
			set;
		}

		[DataMember]
		public string partneruserinfo_id
		{
			get;
			set;
		}

		[DataMember]
		public string securitywebsite_id
		{
			get;
			set;
		}

		public SecurityUser() { }

		public SecurityUser(SqlDataReader dr)
		{
			Hydrate(dr);
		}

		public override bool Hydrate(SqlDataReader drow)
		{
			base.Hydrate(drow);
			// All three links are converted with ToGuidString after the base columns are filled.
			userinfo_id = drow["userinfo_id"].ToGuidString();
			partneruserinfo_id = drow["partneruserinfo_id"].ToGuidString();
			securitywebsite_id = drow["securitywebsite_id"].ToGuidString();
			return true;
		}
	}
}
