/*
 * Represents a unit of measure with a name, an abbreviation, a metric flag, a conversion value and
 * a type id. It supplies insert and update SQL for dbo.tblUnitOfMeasure and a reader constructor
 * that calls Hydrate.
 */
using System;
using System.Data.SqlClient;
using SQLite;
using Common.Misc;
using System.Runtime.Serialization;

namespace DataModel
{

	[DataContract(Name = "UnitOfMeasure", Namespace = "https://zennorio.com/v1/UnitOfMeasure")]
	[Serializable()]
	public class UnitOfMeasure : BaseEntity, IUnitOfMeasureV1
    {
		#region [ SQL Code ]
		#region Sync
		[Ignore]
		public static string InsertSQL
		{
			get
			{
				// Unlike the positional Pct inserts, this insert names its columns, and it takes
				// last_modified from a parameter rather than from getdate().
				return @"
					INSERT INTO dbo.tblUnitOfMeasure (id, date_added, is_deleted, last_modified, sync_status, account_id, name, abbr, is_metric, conversion_value, unit_of_measure_type_id)
						 VALUES (@id, getdate(), 0, @last_modified, 0, @account_id, @name, @abbr, @is_metric, @conversion_value, @unit_of_measure_type_id)";

			}
		}

		[Ignore]
		public static string UpdateSQL
		{
			get
			{
				// The caller supplies last_modified, so the stored value reflects the client's
				// timestamp rather than the server's.
				return @"
					UPDATE dbo.tblUnitOfMeasure
					SET  [is_deleted] = @is_deleted
						,[last_modified] = @last_modified
						,[sync_status] = 0
						,[account_id] = @account_id
						,[name] = @name
						,[abbr] = @abbr
						,[is_metric] = @is_metric
						,[conversion_value] = @conversion_value
						,[unit_of_measure_type_id] = @unit_of_measure_type_id
					WHERE id = @id";
			}
		}
		#endregion
		#endregion

		[DataMember()]
        public string name { get; set; }

		[DataMember()]
		public string abbr { get; set; }

		[DataMember()]
		public bool is_metric { get; set; }

		[DataMember()]
		public decimal conversion_value { get; set; }

		[DataMember()]
		public string unit_of_measure_type_id { get; set; }

		/// <summary>
		/// With Order = 2, this member serializes after the members that carry no Order.
		/// </summary>
		[DataMember(Order = 2)]
		public bool? is_metric_nullable { get; set; }
        
		public UnitOfMeasure() { }

		public UnitOfMeasure(SqlDataReader dr)
		{
			Hydrate(dr);
		}

        public override bool Hydrate(SqlDataReader drow)
        {
            base.Hydrate(drow);
            name = drow["name"].ToString();
			abbr = drow["abbr"].ToString();
			is_metric = drow["is_metric"].ToBool();
			// Both flags come from the same is_metric column: one through ToBool, the other
			// through ToBoolNull into a bool?.
			is_metric_nullable = drow["is_metric"].ToBoolNull();
			conversion_value = drow["conversion_value"].ToDecimal();
			// The type id is copied with ToString rather than ToGuidString, unlike the ids in the
			// other entities.
			unit_of_measure_type_id = drow["unit_of_measure_type_id"].ToString();
			return true;
        }        
    }
}
