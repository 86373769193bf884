/*
 * Holds a job that links an implement, field, activity and crop, with scheduling, progress and
 * assignment data. It can be loaded from a DataRow or a SqlDataReader. Both loaders skip database
 * nulls for task_id, partner_id, has_applied_image and season, leaving those properties as they
 * were. job_type and status hold JobType and JobStatus values as ints.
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
	[DataContract(Namespace="https://zennorio.example/v1/Job", Name="Job")]
	public class Job : BaseEntity, IJobV1
	{
		/// <summary>
		/// Stored in job_type as an int: Gps is 0 and Manual is 1, so an unset job_type reads as
		/// Gps.
		/// </summary>
		public enum JobType
		{
			Gps,
			Manual
		}

		/// <summary>
		/// Stored in status as an int: Completed is 0 and Pending is 1, so a new Job with status
		/// left at 0 counts as Completed.
		/// </summary>
		public enum JobStatus
		{
			Completed,
			Pending
		}

		public Job ()
		{
		}
		
		public Job (SqlDataReader dr)
		{
			Hydrate (dr);
		}
		
		[DataMember]
		public string implement_id { get; set; }
		
		[DataMember]
		public string field_id { get; set; }
		
		[DataMember]
		public string activity_id { get; set; }
		
		[DataMember]
		public string crop_id { get; set; }
		
		/// <summary>
		/// Ignore keeps this array out of the SQLite table mapping, while DataMember still sends it
		/// in the data contract.
		/// </summary>
		[Ignore]
		[DataMember]
		public CropInpJobComp[] crop_inputs { get; set; }

		[DataMember]
		public string comments { get; set; }

		[DataMember]
		public DateTime? due_date { get; set; }

		[DataMember]
		public DateTime? last_worked_date { get; set; }

		[DataMember]
		public int job_type { get; set; }

		[DataMember]
		public int status { get; set; }

		[DataMember]
		public double area_worked { get; set; }

		[DataMember]
		public string vehicle_id { get; set; }

		[DataMember]
		public string operator_id { get; set; }

		[DataMember(Order = 2)]
		public string task_id { get; set; }

		[DataMember(Order = 2)]
		public string partner_id{ get; set;}

		[DataMember(Order = 2)]
		public bool has_applied_image{ get; set; }

		[DataMember(Order = 2)]
		public int season{ get; set; }
		
		#region ISyncable implementation
		/// <summary>
		/// sync_status, is_deleted and date_added are parsed without null checks, so a null there
		/// throws FormatException. The optional id columns keep their previous values when null,
		/// and comments, dates and the assignment fields are not read here.
		/// </summary>
		public bool Hydrate (DataRow drow)
		{
			this.id = drow ["id"].ToString ();
			this.account_id = drow ["account_id"].ToString ();
			if(! drow.IsNull("implement_id")) {
				this.implement_id = drow ["implement_id"].ToString ();
			}
			if(! drow.IsNull("field_id")) {
				this.field_id = drow ["field_id"].ToString ();
			}
			if(! drow.IsNull("activity_id")) {
				this.activity_id = drow ["activity_id"].ToString ();
			}
			if(! drow.IsNull("crop_id")) {
				this.crop_id = drow ["crop_id"].ToString ();
			}
			this.sync_status = Int32.Parse (drow ["sync_status"].ToString ());
			this.is_deleted = Boolean.Parse (drow ["is_deleted"].ToString ());
			if (!drow.IsNull ("last_modified"))
				this.last_modified = DateTime.Parse (drow["last_modified"].ToString());
			this.date_added = DateTime.Parse (drow ["date_added"].ToString ());
			if(!drow.IsNull("task_id")){
				this.task_id = drow ["task_id"].ToString ();
			}
			if(!drow.IsNull("partner_id")){
				this.partner_id = drow ["partner_id"].ToString ();
			}
			if(!drow.IsNull("has_applied_image")){
				// The unboxing casts need the column to hold exactly a bool and an int; a stored
				// long, for example, throws InvalidCastException.
				this.has_applied_image = (bool)drow["has_applied_image"];
			}
			if(!drow.IsNull("season")){
				this.season = (int)drow["season"];
			}
			
			return true;
		}
		
		#endregion
		
		#region IEntity implementation
		/// <summary>
		/// Every column read here must exist in the result set. comments and vehicle_id use plain
		/// ToString, so a null becomes an empty string, while the other id columns go through
		/// ToGuidString.
		/// </summary>
		public override bool Hydrate (System.Data.SqlClient.SqlDataReader drow)
		{
			base.Hydrate (drow);
			this.account_id = drow ["account_id"].ToGuidString ();
			this.implement_id = drow ["implement_id"].ToGuidString ();
			this.field_id = drow ["field_id"].ToGuidString ();
			this.activity_id = drow ["activity_id"].ToGuidString ();
			this.crop_id = drow ["crop_id"].ToGuidString ();
			this.comments = drow ["comments"].ToString ();
			this.due_date = drow ["due_date"].ToDateTime ();
			this.last_worked_date = drow ["last_worked_date"].ToDateTime ();
			this.job_type = drow ["job_type"].ToInt ();
			this.status = drow ["status"].ToInt ();
			this.vehicle_id = drow ["vehicle_id"].ToString ();
			this.operator_id = drow ["operator_id"].ToGuidString ();
			this.area_worked = drow ["area_worked"].ToDouble ();
			if(drow ["task_id"] != DBNull.Value)
				this.task_id = drow ["task_id"].ToString ();
			if(drow ["partner_id"] != DBNull.Value)
				this.partner_id = drow ["partner_id"].ToString ();
			if(drow ["has_applied_image"] != DBNull.Value){
				this.has_applied_image = (bool)drow["has_applied_image"];
			}
			if(drow ["season"] != DBNull.Value){
				this.season = (int)drow["season"];
			}
			return true;
		}
		#endregion
	}
}
