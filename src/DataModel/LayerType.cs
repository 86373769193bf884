/*
 * Maps a dbo.tblLayerType row, a single description, to a data-contract object that SQLite also
 * maps. Callers bind it to InsertSQL or UpdateSQL. Hydrate reads it back after the base fills the
 * shared columns.
 */
using System.Data.SqlClient;
using System.Runtime.Serialization;
using SQLite;

using Common.Misc;

namespace DataModel
{
	#region LayerType_2013-04-29
	[DataContract(Namespace="https://zennorio.com/v1/LayerType",Name="LayerType")]
	public class LayerType : BaseEntity, ILayerTypeV1
	{

		[DataMember]
		public string description { get; set; }

		#region .ctor
		public LayerType()
		{ }

		public LayerType(SqlDataReader dr)
		{
			Hydrate(dr);
		}
		#endregion

		[Ignore]
		public static string InsertSQL
		{
			get
			{
				// The values bind by position; description is the only field of this type and
				// follows the date and flag values.
				return @"
					INSERT INTO dbo.tblLayerType VALUES (
						@id, getdate(), 0, getdate(), 0, @description
					)";
			}
		}

		[Ignore]
		public static string UpdateSQL
		{
			get
			{
				return @"
					UPDATE dbo.tblLayerType
					SET  [is_deleted] = @is_deleted
						,[last_modified] = GetDate()
						,[sync_status] = 0
						,[description] = @description
					WHERE id = @id";
			}
		}

		public override bool Hydrate(SqlDataReader drow)
		{
			base.Hydrate(drow);

			description = drow["description"].ToString();

			return true;
		}
	}
	#endregion
}
