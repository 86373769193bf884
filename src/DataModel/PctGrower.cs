/*
 * Represents a grower belonging to an account, identified only by a name. It supplies insert and
 * update SQL for pct.tblPctGrower and a reader constructor that delegates to Hydrate.
 */
using System.Data.SqlClient;
using SQLite;
using Common.Misc;
using System.Runtime.Serialization;

namespace DataModel
{
	[DataContract(Name = "PctGrower", Namespace = "https://zennorio.com/v1/PctGrower")]
	public class PctGrower : BaseEntity, IPctGrowerV1
    {
		#region [ SQL Code ]
		#region Sync
		[Ignore]
		public static string InsertSQL
		{
			get
			{
				// The positional insert needs the table columns in this order: id, the four fixed
				// values, account_id, then name.
				return @"
					INSERT INTO pct.tblPctGrower VALUES (
						@id,getdate(),0,getdate(),0, @account_id, @name
					)";
			}
		}

		[Ignore]
		public static string UpdateSQL
		{
			get
			{
				// An update rewrites is_deleted, account_id and name by id, and resets sync_status
				// to 0.
				return @"
					UPDATE pct.tblPctGrower
					SET  [is_deleted] = @is_deleted
						,[last_modified] = GetDate()
						,[sync_status] = 0
						,[account_id] = @account_id
						,[name] = @name
					WHERE id = @id";
			}
		}
		#endregion
		#endregion

		[DataMember]
		public string name
		{
			get;
			set;
		}

		public PctGrower() { }

		public PctGrower(SqlDataReader dr)
		{
			Hydrate(dr);
		}

		public override bool Hydrate(SqlDataReader drow)
		{
			base.Hydrate(drow);
			account_id = drow["account_id"].ToGuidString();
			name = drow["name"].ToString();
			return true;
		}
	}
}
