/*
 * Holds a log record with process name, message, stack trace and source and type ids. It is built
 * from a SqlDataReader through the Hydrate override, after BaseEntity.Hydrate has run.
 */
using System.Runtime.Serialization;
using System.Data.SqlClient;
using System.Data.Common;

using Common.Misc;
using SQLite;


namespace DataModel
{
	[DataContract(Namespace="https://zennorio.example/v1/Log", Name="Log")]
	public class Log : BaseEntity, ILogV1
	{
		public Log ()
		{
		}
		
		public Log (SqlDataReader dr)
		{
			Hydrate (dr);
		}
		
		[DataMember]
		public string process { get; set; }
		
		[DataMember]
		public string message { get; set; }
		
		[DataMember]
		public string stacktrace { get; set; }
		
		[DataMember]
		public string logsource_id { get; set; }
		
		[DataMember]
		public string logtype_id { get; set; }
		
		/// <summary>
		/// All five columns are read with ToString, so the ids keep the reader's text form instead
		/// of going through ToGuidString, and nulls become empty strings.
		/// </summary>
		public override bool Hydrate (System.Data.SqlClient.SqlDataReader drow)
		{
			base.Hydrate (drow);
			this.process = drow["process"].ToString();
			this.message = drow["message"].ToString();
			this.stacktrace = drow["stacktrace"].ToString();
			this.logsource_id = drow["logsource_id"].ToString();
			this.logtype_id = drow["logtype_id"].ToString();
			return true;
		}
		
	}
}
