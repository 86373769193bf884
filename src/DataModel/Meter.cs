/*
 * Describes a meter tied to a job and a snapshot, with a name, a type code, a rate flag, four
 * typed value slots and an array of sections. Hydrate fills the inherited columns through
 * base.Hydrate, then reads the ids with ToGuidString and the scalar columns.
 */
using Common.Misc;
using SQLite;
using System;
using System.Data.SqlClient;
using System.Runtime.Serialization;

namespace DataModel
{
	[DataContract(Name = "Meter", Namespace = "https://zennorio.com/v1/Meter")]
    public class Meter : BaseEntity, IMeterV1
    {
		[DataMember]
		public string job_id { get; set; }

		[DataMember]
		public string snapshot_id { get; set; }

		[DataMember]
		public string name { get; set; }

		[DataMember]
		public int type { get; set; }

		[DataMember]
		public bool has_rates { get; set; }

		[DataMember]
		public double double_val { get; set; }

		[DataMember]
		public int int_val { get; set; }

		[DataMember]
		public string string_val { get; set; }

		[DataMember]
		public bool bool_val { get; set; }

		/// <summary>
		/// Hydrate never fills Sections, so a loaded meter has none until a caller assigns them.
		/// </summary>
		[DataMember]
        public Section[] Sections { get; set; }

        public override bool Hydrate(SqlDataReader drow)
        {
            base.Hydrate(drow);
			snapshot_id = drow["snapshot_id"].ToGuidString();
			job_id = drow["job_id"].ToGuidString();
			name = drow["name"].ToString();
			type = drow["type"].ToInt();
			has_rates = drow["has_rates"].ToBool();
			// The value columns may be NULL; a NULL column leaves its property untouched, which on
			// a new object is 0, false or null.
			if(drow["double_val"] != DBNull.Value) { double_val = drow["double_val"].ToDouble(); }
			if(drow["int_val"] != DBNull.Value) { int_val = drow["int_val"].ToInt(); }
			if(drow["bool_val"] != DBNull.Value) { bool_val = drow["bool_val"].ToBool(); }
			if(drow["string_val"] != DBNull.Value) { string_val = drow["string_val"].ToString(); }
			return true;
        }       
    }
}
