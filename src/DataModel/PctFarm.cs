/*
 * Represents a farm owned by an account and a grower. The class supplies parameterised SQL Server
 * text for inserting and updating rows in pct.tblPctFarm, and a constructor that hydrates a farm
 * from a data reader.
 */
using System.Data.SqlClient;
using SQLite;
using Common.Misc;
using System.Runtime.Serialization;

namespace DataModel
{
	[DataContract(Name = "PctFarm", Namespace = "https://zennorio.com/v1/PctFarm")]
	public class PctFarm : BaseEntity, IPctFarmV1
    {
		#region [ SQL Code ]
		#region Sync
		[Ignore]
		public static string InsertSQL
		{
			get
			{
				// This insert has no column list, so the values must match the table's column
				// order: id, four fixed values, then account, grower and name.
				return @"
					INSERT INTO pct.tblPctFarm VALUES (
						@id,getdate(),0,getdate(),0, @account_id, @grower_id, @name
					)";
			}
		}

		[Ignore]
		public static string UpdateSQL
		{
			get
			{
				// Every update stamps last_modified with the server clock and resets sync_status
				// to 0.
				return @"
					UPDATE pct.tblPctFarm
					SET  [is_deleted] = @is_deleted
						,[last_modified] = GetDate()
						,[sync_status] = 0
						,[account_id] = @account_id
						,[grower_id] = @grower_id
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
		public string name
		{
			get;
			set;
		}

		public PctFarm() { }

		public PctFarm(SqlDataReader dr)
		{
			Hydrate(dr);
		}

		public override bool Hydrate(SqlDataReader drow)
		{
			base.Hydrate(drow);
			// account_id is not declared in this class and is inherited from BaseEntity.
			account_id = drow["account_id"].ToGuidString();
			grower_id = drow["grower_id"].ToGuidString();
			name = drow["name"].ToString();
			return true;
		}
	}
}
