/*
 * Maps a dbo.tblGrainTracking row to a data-contract object that SQLite also maps. A row records
 * one grain movement: location, field, building, crop, weight with its unit and estimation method,
 * operator, vehicle, ticket, contract type, payment flag and moisture. InsertSQL and UpdateSQL
 * both take last_modified from the caller's @last_modified parameter and set sync_status to 0.
 * Hydrate fills the base columns first and then converts each column of this type with a
 * Common.Misc extension method.
 */
using System;
using System.Data.SqlClient;
using System.Runtime.Serialization;
using SQLite;

using Common.Misc;

namespace DataModel
{
	#region GrainTracking_20120601
	[Serializable]
	[DataContract(Namespace = "https://zennorio.com/v1/GrainTracking", Name = "GrainTracking")]
	public class GrainTracking : BaseEntity, IGrainTrackingV1
	{
		#region Properties
		[DataMember]
		public string field_id { get; set; }

		[DataMember]
		public string building_id { get; set; }

		[DataMember]
		public double latitude { get; set; }

		[DataMember]
		public double longitude { get; set; }

		[DataMember]
		public string crop_id { get; set; }

		[DataMember]
		public double weight { get; set; }

		[DataMember]
		public string weight_uom_id { get; set; }

		/// <summary>
		/// The nullable type lets the property hold no estimation method, and it is bound as a
		/// parameter in both statements.
		/// </summary>
		[DataMember]
		public int? weight_estimation_enum_id { get; set; }

		[DataMember]
		public string operator_id { get; set; }

		[DataMember]
		public string vehicle_id { get; set; }

		[DataMember]
		public string ticket_number { get; set; }

		[DataMember]
		public string contract_type_id { get; set; }

		[DataMember]
		public bool payment_received { get; set; }

		[DataMember]
		public string comments { get; set; }

		/// <summary>
		/// The nullable type lets the property hold no moisture reading.
		/// </summary>
		[DataMember]
		public double? moisture { get; set; }

		/// <summary>
		/// imageData is carried only by serialization and the SQLite mapping. Neither SQL statement
		/// nor Hydrate includes it.
		/// </summary>
		[DataMember]
		public byte[] imageData { get; set; }
		#endregion

		#region .ctor
		public GrainTracking()
		{ }

		/// <summary>
		/// The reader must already be positioned on a row, because Hydrate reads only the current
		/// one.
		/// </summary>
		public GrainTracking(SqlDataReader dr)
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
				// This statement names its columns, so the values follow this list rather than the
				// table layout. date_added comes from server time, while last_modified comes from
				// the caller.
				return @"
					INSERT INTO dbo.tblGrainTracking (id, date_added, is_deleted, last_modified, sync_status, account_id, field_id, building_id, latitude, longitude, crop_id, weight, weight_uom_id, weight_estimation_enum_id, operator_id, vehicle_id, ticket_number, contract_type_id, payment_received, comments, moisture)
						 VALUES (@id, getdate(), 0, @last_modified, 0, @account_id, @field_id, @building_id, @latitude, @longitude, @crop_id, @weight, @weight_uom_id, @weight_estimation_enum_id, @operator_id, @vehicle_id, @ticket_number, @contract_type_id, @payment_received, @comments, @moisture)";
			}
		}

		[Ignore]
		public static string UpdateSQL
		{
			get
			{
				return @"
					UPDATE dbo.tblGrainTracking
					SET  [is_deleted] = @is_deleted
						,[last_modified] = @last_modified
						,[sync_status] = 0
						,[account_id] = @account_id
						,[field_id] = @field_id
						,[building_id] = @building_id
						,[latitude] = @latitude
						,[longitude] = @longitude
						,[crop_id] = @crop_id
						,[weight] = @weight
						,[weight_uom_id] = @weight_uom_id
						,[weight_estimation_enum_id] = @weight_estimation_enum_id
						,[operator_id] = @operator_id
						,[vehicle_id] = @vehicle_id
						,[ticket_number] = @ticket_number
						,[contract_type_id] = @contract_type_id
						,[payment_received] = @payment_received
						,[comments] = @comments
						,[moisture] = @moisture
					WHERE id = @id";
			}
		}
		#endregion

		public override bool Hydrate(SqlDataReader drow)
		{
			base.Hydrate(drow);

			field_id = drow["field_id"].ToGuidString();
			building_id = drow["building_id"].ToGuidString();
			latitude = drow["latitude"].ToDouble();
			longitude = drow["longitude"].ToDouble();
			crop_id = drow["crop_id"].ToGuidString();
			weight = drow["weight"].ToDouble();
			weight_uom_id = drow["weight_uom_id"].ToGuidString();
			// The estimation id is read through ToInt and stored in the nullable property.
			weight_estimation_enum_id = drow["weight_estimation_enum_id"].ToInt();
			operator_id = drow["operator_id"].ToGuidString();
			vehicle_id = drow["vehicle_id"].ToGuidString();
			ticket_number = drow["ticket_number"].ToString();
			// contract_type_id uses plain ToString, while the other identifier columns here use
			// ToGuidString.
			contract_type_id = drow["contract_type_id"].ToString();
			// payment_received is converted with ToBool, matching the bool property that both
			// statements bind.
			payment_received = drow["payment_received"].ToBool();
			comments = drow["comments"].ToString();
			moisture = drow["moisture"].ToDouble();

			return true;
		}
	} 
	#endregion
}
