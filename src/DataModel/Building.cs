/*
 * Maps a dbo.tblBuilding row, a named point with a radius under a farm, to a data-contract object
 * that SQLite also maps. Both SQL statements take last_modified from the caller's @last_modified
 * parameter rather than from server time, and both reset sync_status to 0. Hydrate fills the base
 * columns first, then this type's own columns.
 */
using System;
using System.Data.SqlClient;
using System.Runtime.Serialization;
using SQLite;

using Common.Misc;

namespace DataModel
{
	#region Building_20120601
	[Serializable]
	[DataContract(Namespace="https://zennorio.com/v1/Building",Name="Building")]
	public class Building : BaseEntity, IBuildingV1
	{

		#region Properties
		[DataMember]
		public string farm_id { get; set; }

		[DataMember]
		public string building_type_id { get; set; }

		[DataMember]
		public string name { get; set; }

		[DataMember]
		public double latitude { get; set; }

		[DataMember]
		public double longitude { get; set; }

		/// <summary>
		/// Members that carry an Order value serialize after those without one, with lower Order
		/// values first.
		/// </summary>
		[DataMember(Order=2)]
		public string partner_id { get; set; }

		[DataMember(Order=2)]
		public double radius { get; set; }

		/// <summary>
		/// Ignore keeps the thumbnail out of the SQLite table while data-contract serialization
		/// still carries it. Neither SQL statement nor Hydrate reads or writes it.
		/// </summary>
		[Ignore][DataMember(Order=3)]
		public byte[] imageThumb { get; set; }

		[DataMember(Order=3)]
		public string comments { get; set; }

		#endregion

		#region .ctor
		public Building()
		{ }

		/// <summary>
		/// The reader must already be positioned on a row; Hydrate reads only the current one.
		/// </summary>
		public Building(SqlDataReader dr)
		{
			Hydrate(dr);
		} 
		#endregion

		#region SQL
		[Ignore]
		public static string InsertSQL
		{
			get
			{
				// This statement names its columns, so the value order follows this list rather
				// than the table layout.
				return @"
					INSERT INTO dbo.tblBuilding (id, date_added, is_deleted, last_modified, sync_status, account_id, farm_id, building_type_id, name, latitude, longitude, partner_id, radius, comments)
						 VALUES (@id, getdate(), 0, @last_modified, 0, @account_id, @farm_id, @building_type_id, @name, @latitude, @longitude, @partner_id, @radius, @comments)";
			}
		}

		[Ignore]
		public static string UpdateSQL
		{
			get
			{
				return @"
					UPDATE dbo.tblBuilding
					SET  [is_deleted] = @is_deleted
						,[last_modified] = @last_modified
						,[sync_status] = 0
						,[account_id] = @account_id
						,[farm_id] = @farm_id
						,[building_type_id] = @building_type_id
						,[name] = @name
						,[latitude] = @latitude
						,[longitude] = @longitude
						,[partner_id] = @partner_id
						,[radius] = @radius
						,[comments] = @comments
					WHERE id = @id";
			}
		}
		#endregion

		public override bool Hydrate(SqlDataReader drow)
		{
			base.Hydrate(drow);

			farm_id = drow["farm_id"].ToGuidString();
			building_type_id = drow["building_type_id"].ToString();
			name = drow["name"].ToString();
			latitude = drow["latitude"].ToDouble();
			longitude = drow["longitude"].ToDouble();
			partner_id = drow["partner_id"].ToGuidString();
			radius = drow["radius"].ToDouble();
			comments = drow["comments"].ToString();

			return true;
		}
	} 
	#endregion
}
