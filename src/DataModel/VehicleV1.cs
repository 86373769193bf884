/*
 * Maps vehicle records between a SQL Server table, a local SQLite table and data-contract
 * serialization. The static InsertSQL and UpdateSQL strings carry named parameters for a command
 * that is built elsewhere. Hydrate fills an instance from a SqlDataReader row, and it lets the
 * base entity read the shared columns first.
 */
using System;
using System.Data.SqlClient;
using System.Runtime.Serialization;
using SQLite;
using Common.Misc;

namespace DataModel
{
	public interface IVehicleV1
	{
		string description { get; set; }
		string machine_model_id { get; set; }
		string machine_type_id { get; set; }
		double? total_capacity { get; set; }
		string total_capacity_uom_id { get; set; }
		string vehicle_type_id { get; set; }
	}

	/// <summary>
	/// Vehicle
	/// </summary>
	[Serializable]
	[DataContract(Namespace = "https://datasync.example/v1/Vehicle", Name = "Vehicle")]
	public class Vehicle : BaseEntity, IVehicleV1
	{
		/// <summary>
		/// Ignore keeps SQLite from treating this as a column. The insert stamps date_added on the
		/// server, starts the row as not deleted and sets sync_status to 0.
		/// </summary>
		[Ignore]
		public static string InsertSQL
		{
			get
			{
				return @"
					INSERT INTO dbo.tblVehicle (id, account_id, description, date_added, is_deleted, last_modified, sync_status, machine_model_id, machine_type_id, total_capacity, total_capacity_uom_id, vehicle_type_id)
						 VALUES (@id, @account_id, @description, getdate(), 0, @last_modified, 0, @machine_model_id, @machine_type_id, @total_capacity, @total_capacity_uom_id, @vehicle_type_id)";
			}
		}

		/// <summary>
		/// Unlike the insert, the update takes is_deleted from a parameter, leaves date_added
		/// unchanged and resets sync_status to 0 on every save.
		/// </summary>
		[Ignore]
		public static string UpdateSQL
		{
			get
			{
				return @"
					UPDATE dbo.tblVehicle
					SET  [is_deleted] = @is_deleted
						,[last_modified] = @last_modified
						,[sync_status] = 0
						,[account_id] = @account_id
						,[description] = @description
						,[machine_model_id] = @machine_model_id
						,[machine_type_id] = @machine_type_id
						,[total_capacity] = @total_capacity
						,[total_capacity_uom_id] = @total_capacity_uom_id
						,[vehicle_type_id] = @vehicle_type_id
					WHERE id = @id";
			}
		}

		#region Constructors

		/// <summary>
		/// Serialization constructor
		/// </summary>
		public Vehicle()
		{
		}

		public Vehicle(SqlDataReader dr)
		{
			Hydrate(dr);
		}

		#endregion

		#region ColumnMappings

		/// <summary>
		/// Nocase makes SQLite compare and sort descriptions without regard to case. Having no
		/// Order, this member serializes before the ordered members below it.
		/// </summary>
		[DataMember]
		[Collation("nocase")]
		public string description { get; set; }

		[DataMember(Order = 2)]		
		public string machine_model_id { get; set; }

		[DataMember(Order = 2)]		
		public string machine_type_id { get; set; }

		[DataMember(Order = 3)]		
		public double? total_capacity { get; set; }

		[DataMember(Order = 3)]		
		public string total_capacity_uom_id { get; set; }

		[DataMember(Order = 3)]		
		public string vehicle_type_id { get; set; }

		#endregion

		#region Hydration

		public override Boolean Hydrate(SqlDataReader drow)
		{
			base.Hydrate(drow);

			this.description = drow["description"].ToString();
			// Guid columns go through ToGuidString so they share one text format, while
			// vehicle_type_id is kept as the reader's raw text.
			this.machine_model_id = drow["machine_model_id"].ToGuidString();
			this.machine_type_id = drow["machine_type_id"].ToGuidString();
			this.total_capacity = drow["total_capacity"].ToDouble();
			this.total_capacity_uom_id = drow["total_capacity_uom_id"].ToGuidString();
			this.vehicle_type_id = drow["vehicle_type_id"].ToString();
			return true;
		}
		#endregion
	}
}
