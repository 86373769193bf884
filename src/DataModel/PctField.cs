/*
 * Represents a field under an account, a grower and a farm. The class provides positional insert
 * SQL and keyed update SQL for pct.tblPctField, plus a reader constructor that calls Hydrate.
 */
using System.Data.SqlClient;
using SQLite;
using Common.Misc;
using System.Runtime.Serialization;

namespace DataModel
{
	[DataContract(Name = "PctField", Namespace = "https://zennorio.com/v1/PctField")]
	public class PctField : BaseEntity, IPctFieldV1
    {
		#region [ SQL Code ]
		#region Sync
		[Ignore]
		public static string InsertSQL
		{
			get
			{
				// The values are positional: the table's columns must run id, four fixed values,
				// then account_id, grower_id, farm_id and name.
				return @"
					INSERT INTO pct.tblPctField VALUES (
						@id,getdate(),0,getdate(),0, @account_id, @grower_id, @farm_id, @name
					)";
			}
		}

		[Ignore]
		public static string UpdateSQL
		{
			get
			{
				// Writes every column for the row matching @id, forcing sync_status to 0 and
				// last_modified to the server time.
				return @"
					UPDATE pct.tblPctField
					SET  [is_deleted] = @is_deleted
						,[last_modified] = GetDate()
						,[sync_status] = 0
						,[account_id] = @account_id
						,[grower_id] = @grower_id
						,[farm_id] = @farm_id
						,[name] = @name
					WHERE id = @id";
			}
		}
		#endregion
		#endregion

		[DataMember]
		public string grower_id
		{
			get;
			set;
		}

		[DataMember]
		public string farm_id
		{
			get;
			set;
		}

		[DataMember]
		public string name
		{
			get;
			set;
		}

		public PctField() { }

		public PctField(SqlDataReader dr)
		{
			Hydrate(dr);
		}

		public override bool Hydrate(SqlDataReader drow)
		{
			base.Hydrate(drow);
			// Each foreign key is normalised through ToGuidString, and only name is read as plain
			// text.
			account_id = drow["account_id"].ToGuidString();
			grower_id = drow["grower_id"].ToGuidString();
			farm_id = drow["farm_id"].ToGuidString();
			name = drow["name"].ToString();
			return true;
		}
	}
}
