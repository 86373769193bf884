/*
 * Maps a dbo.tblFarm row, a named farm that points at a client, to a data-contract object that
 * SQLite also maps. Callers bind it to InsertSQL or UpdateSQL. Hydrate reads it back after the
 * base fills the shared columns.
 */
using System.Data.SqlClient;
using System.Runtime.Serialization;
using SQLite;

using Common.Misc;

namespace DataModel
{
	#region Farm_2014-01-28
	[DataContract(Namespace="https://zennorio.com/v1/Farm",Name="Farm")]
	public class Farm : BaseEntity, IFarmV1
	{
		#region .ctor
		public Farm()
		{ }

		public Farm(SqlDataReader dr)
		{
			Hydrate(dr);
		}
		#endregion

		#region Properties
		[DataMember]
		public string name { get; set; }
		[DataMember]
		public string client_id { get; set; }
		#endregion

		#region SQL
		[Ignore]
		public static string InsertSQL
		{
			get
			{
				// The values bind by position. Here name and client_id come before the date and
				// flag values, and that must match the table's column order.
				return @"
					INSERT INTO dbo.tblFarm VALUES (
						@id, @account_id, @name, @client_id, getdate(), 0, getdate(), 0
					)";
			}
		}

		[Ignore]
		public static string UpdateSQL
		{
			get
			{
				return @"
					UPDATE dbo.tblFarm
					SET  [is_deleted] = @is_deleted
						,[last_modified] = GetDate()
						,[sync_status] = 0
						,[account_id] = @account_id
						,[name] = @name
						,[client_id] = @client_id
					WHERE id = @id";
			}
		}
		#endregion
		#region OnHydrate
		public override bool Hydrate(SqlDataReader drow)
		{
			base.Hydrate(drow);

			name = drow["name"].ToString();
			// client_id is read as a GUID string, keeping the same string form as the other
			// identifier properties.
			client_id = drow["client_id"].ToGuidString();

			return true;
		}
		#endregion
	}
	#endregion
}
