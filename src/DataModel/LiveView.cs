/*
 * Data contract that gathers an operator's names, the activity and field names, a job id, a
 * latitude/longitude position, worked area, speed, a user id and two flags into one record. It has
 * no loader or constructor, so values come only from assignment or deserialization.
 */
using System.Runtime.Serialization;
using System.Data.SqlClient;
using System.Data.Common;

using Common.Misc;
using SQLite;


namespace DataModel
{
	[DataContract(Namespace="https://zennorio.example/v1/LiveView", Name="LiveView")]
	public class LiveView : BaseEntity, ILiveViewV1
	{		
		[DataMember]
		public string operator_id { get; set; }

		[DataMember]
		public string activity_name { get; set; }

		[DataMember]
		public string op_first_name { get; set; }
		
		[DataMember]
		public string op_last_name { get; set; }
		
		[DataMember]
		public string field_name { get; set; }
		
		[DataMember]
		public string job_id { get; set; }
		
		[DataMember]
		public double latitude { get; set; }
		
		[DataMember]
		public double longitude { get; set; }
		
		[DataMember]
		public double worked_area{ get; set; }
		
		[DataMember]
		public double speed { get; set; }

		[DataMember]
		public bool jobIsLive { get; set; }

		[DataMember]
		public bool is_visible { get; set; }

		[DataMember]
		public string user_id { get; set; }

	}
}
