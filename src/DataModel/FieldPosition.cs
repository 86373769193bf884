/*
 * Stores one point with lat, lon and alt, tied to a field and grouped by series_id. The DataRow
 * loader text-parses every column, while the SqlDataReader loader builds on BaseEntity.Hydrate and
 * then reads the position columns.
 */
using System;
using System.Runtime.Serialization;
using System.Data.SqlClient;
using System.Data;
using System.Data.Common;

using Common.Misc;
using SQLite;

namespace DataModel
{
	[DataContract(Namespace="https://zennorio.example/v1/FieldPosition", Name="FieldPosition")]
	public class FieldPosition : BaseEntity, IFieldPositionV1
	{		
		public FieldPosition ()
		{
		}
		
		public FieldPosition (SqlDataReader dr)
		{
			Hydrate (dr);
		}
		
		[DataMember]
		public string field_id { get; set; }
		
		[DataMember]
		public double lat { get; set; }
		
		[DataMember]
		public double lon { get; set; }
		
		[DataMember]
		public double alt { get; set; }
		
		[DataMember]
		public int series_id { get; set; }
		
		#region ISyncable implementation
		/// <summary>
		/// Each numeric, date and bool column goes through ToString and then Parse with the current
		/// culture. A null column becomes an empty string, so Parse throws FormatException. id and
		/// account_id are copied as plain text.
		/// </summary>
		public bool Hydrate (System.Data.DataRow drow)
		{
			this.id = drow ["id"].ToString ();
			this.account_id = drow ["account_id"].ToString ();
			this.field_id = drow ["field_id"].ToString ();
			this.lat = Double.Parse (drow ["lat"].ToString ());
			this.lon = Double.Parse (drow ["lon"].ToString ());
			this.alt = Double.Parse (drow ["alt"].ToString ());
			this.series_id = int.Parse (drow ["series_id"].ToString ());
			this.sync_status = Int32.Parse (drow ["sync_status"].ToString ());
			this.date_added = DateTime.Parse (drow ["date_added"].ToString ());
			this.is_deleted = Boolean.Parse (drow ["is_deleted"].ToString ());
			this.last_modified = DateTime.Parse (drow ["last_modified"].ToString ());
			return true;
		}
		#endregion
		
		#region IEntity implementation
		/// <summary>
		/// Unlike the DataRow path, sync_status, the dates and is_deleted are not read here; they
		/// are left to base.Hydrate.
		/// </summary>
		public override bool Hydrate (System.Data.SqlClient.SqlDataReader drow)
		{
			base.Hydrate (drow);
			this.account_id = drow ["account_id"].ToGuidString ();
			this.field_id = drow ["field_id"].ToGuidString ();
			this.lat = drow ["lat"].ToDouble ();
			this.lon = drow ["lon"].ToDouble ();
			this.alt = drow ["alt"].ToDouble ();
			this.series_id = drow ["series_id"].ToInt ();
			return true;
		}
		#endregion
	}
}
