/*
 * Maps one row of dbo.tblAppliedImage to an object that is serialized by data contract and also
 * mapped by SQLite. The row is a named latitude/longitude bounding box tied to a job and a layer
 * type. To write, callers bind these properties, plus the base entity's id and account_id, as
 * parameters to InsertSQL or UpdateSQL. To read, Hydrate lets the base fill the shared columns
 * first and then copies this type's columns from the current reader row.
 */
using System.Data.SqlClient;
using SQLite;
using System.Runtime.Serialization;

using Common.Misc;

namespace DataModel
{
	#region AppliedImage_2014-04-23
	[DataContract(Namespace = "https://zennorio.com/v1/AppliedImage", Name = "AppliedImage")]
	public class AppliedImage : BaseEntity, IAppliedImageV1
	{
		[DataMember]
		public string job_id { get; set; }
		[DataMember]
		public string name { get; set; }
		[DataMember]
		public float min_lat { get; set; }
		[DataMember]
		public float max_lat { get; set; }
		[DataMember]
		public float min_lon { get; set; }
		[DataMember]
		public float max_lon { get; set; }
		[DataMember]
		public string layertype_id { get; set; }
		[DataMember]
		public float? area { get; set; }

		#region .ctor
		public AppliedImage()
		{ }

		/// <summary>
		/// The reader must already be positioned on a row, because Hydrate reads only the current
		/// one.
		/// </summary>
		public AppliedImage(SqlDataReader dr)
		{
			Hydrate(dr);
		}
		#endregion

		/// <summary>
		/// Ignore keeps this static SQL text out of the SQLite table mapping.
		/// </summary>
		[Ignore]
		public static string InsertSQL
		{
			get
			{
				// The values bind by position with no column list, so their order must match the
				// table's column order exactly.
				return
				@"
					INSERT INTO dbo.tblAppliedImage VALUES (
						@id, 0, getdate(), 0, getdate(), @account_id, @job_id, @name, @min_lat, @max_lat, @min_lon, @max_lon, @layertype_id, @area
					)";
			}
		}

		[Ignore]
		public static string UpdateSQL
		{
			get
			{
				return
				@"
					UPDATE dbo.tblAppliedImage
					SET  [is_deleted] = @is_deleted
						,[last_modified] = GetDate()
						,[sync_status] = 0
						,[account_id] = @account_id
						,[job_id] = @job_id
						,[name] = @name
						,[min_lat] = @min_lat
						,[max_lat] = @max_lat
						,[min_lon] = @min_lon
						,[max_lon] = @max_lon
						,[layertype_id] = @layertype_id
						,[area] = @area
					WHERE id = @id";
			}
		}

		public override bool Hydrate(SqlDataReader drow)
		{
			base.Hydrate(drow);

			this.job_id = drow["job_id"].ToGuidString();
			this.name = drow["name"].ToString();
			this.min_lat = drow["min_lat"].ToFloat();
			this.max_lat = drow["max_lat"].ToFloat();
			this.min_lon = drow["min_lon"].ToFloat();
			this.max_lon = drow["max_lon"].ToFloat();
			this.layertype_id = drow["layertype_id"].ToString();
			// A NULL area is tested for before conversion, so the nullable property stays null
			// instead of being passed to ToFloat.
			this.area = drow["area"] == System.DBNull.Value ? (float?)null : drow["area"].ToFloat();

			return true;

		}

	}
	#endregion
}
