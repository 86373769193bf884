/*
 * Holds one working session on a job, recording operator, vehicle, hours and area worked, and
 * loads from a DataRow. job_id carries an SQLite index so sessions can be looked up by their job.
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
	[DataContract(Namespace="https://zennorio.example/v1/JobSession", Name="JobSession")]
	public class JobSession : BaseEntity, IJobSessionV1
	{
		[Indexed]
		[DataMember]
		public string job_id { get; set; }
		[DataMember]
		public string operator_id { get; set; }
		[DataMember]
		public string vehicle_id { get; set; }
		[DataMember]
		public double worked_hours { get; set; }
		[DataMember]
		public double worked_area { get; set; }
		[DataMember]
		public DateTime? end_date { get; set; }
		
		#region ISyncable implementation
		/// <summary>
		/// is_deleted, sync_status, last_modified and date_added are parsed without null checks, so
		/// a null there throws FormatException. A null worked_hours or worked_area leaves the value
		/// at 0 on a new instance. Null operator or vehicle ids leave those properties null.
		/// </summary>
		public  bool Hydrate (DataRow drow)
		{
			this.id = drow ["id"].ToString ();
			this.job_id = drow ["job_id"].ToString ();
			this.account_id = drow ["account_id"].ToString ();
			if(!drow.IsNull("operator_id")){
				this.operator_id = drow["operator_id"].ToString();
			}
			if(! drow.IsNull("vehicle_id")){
				this.vehicle_id = drow["vehicle_id"].ToString();
			}
			this.is_deleted = Boolean.Parse (drow ["is_deleted"].ToString ());
			this.sync_status = Int32.Parse (drow ["sync_status"].ToString ());
			this.last_modified = DateTime.Parse (drow["last_modified"].ToString());
			if (!drow.IsNull("worked_hours")) {
				this.worked_hours = Double.Parse (drow ["worked_hours"].ToString ());
			}
			if(!drow.IsNull("worked_area")){
				this.worked_area = Double.Parse (drow ["worked_area"].ToString ());
			}
			this.date_added = DateTime.Parse (drow ["date_added"].ToString ());
			return true;
		}
		#endregion
	}
}
