/*
 * Maps a tblContactTypes row, a description with a sort order, to a data-contract object that
 * SQLite also maps. Callers bind it to InsertSQL or UpdateSQL. Hydrate reads it back after the
 * base fills the shared columns.
 */
using System.Data.SqlClient;
using System.Runtime.Serialization;
using SQLite;

using Common.Misc;

namespace DataModel
{
	#region ContactTypes_20130924
	[DataContract(Namespace = "https://zennorio.com/v1/ContactTypes", Name = "ContactTypes")]
	public class ContactTypes : BaseEntity, IContactTypesV1
	{
		[DataMember]
		public string description { get; set; }

		[DataMember]
		public int sort_order { get; set; }

		#region .ctor
		public ContactTypes()
		{ }

		public ContactTypes(SqlDataReader dr)
		{
			Hydrate(dr);
		}
		#endregion

		[Ignore]
		public static string InsertSQL
		{
			get
			{
				// The table name has no schema prefix and the row has no account_id. The values
				// bind by position, so their order must follow the table's column order.
				return @"
					INSERT INTO tblContactTypes VALUES (
						@id,getdate(),0,getdate(),0, @description, @sort_order
					)";
			}
		}

		[Ignore]
		public static string UpdateSQL
		{
			get
			{
				return @"
					UPDATE tblContactTypes
					SET  [is_deleted] = @is_deleted
						,[last_modified] = GetDate()
						,[sync_status] = 0
						,[description] = @description
						,[sort_order] = @sort_order
					WHERE id = @id";
			}
		}

		public override bool Hydrate(SqlDataReader drow)
		{
			base.Hydrate(drow);

			description = drow["description"].ToString();
			// sort_order comes back through ToInt, so it is an int whatever numeric column type
			// the reader returns.
			sort_order = drow["sort_order"].ToInt();

			return true;
		}
	}
	#endregion
}
