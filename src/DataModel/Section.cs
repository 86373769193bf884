/*
 * Represents one section belonging to a meter, linked through meter_id, with a recording flag, a
 * width, and left and right offsets. Hydrate reads all five columns after the base columns and
 * checks none for NULL.
 */
using System.Data.SqlClient;
using System.Runtime.Serialization;
using Common.Misc;
using SQLite;

namespace DataModel
{
	[DataContract(Name = "Section", Namespace = "https://zennorio.com/v1/Section")]
	public class Section : BaseEntity, ISectionV1
    {

		[DataMember]
		public string meter_id { get; set; }

		[DataMember]
		public bool recording_state { get; set; }

		[DataMember]
		public double width { get; set; }

		[DataMember]
		public double left_offset { get; set; }

		[DataMember]
		public double right_offset { get; set; }
        
        public override bool Hydrate(SqlDataReader drow)
        {
            base.Hydrate(drow);
			recording_state = drow["recording_state"].ToBool();
			meter_id = drow["meter_id"].ToGuidString();
			width = drow["width"].ToDouble();
			left_offset = drow["left_offset"].ToDouble();
			right_offset = drow["right_offset"].ToDouble();
			return true;
        }
       
    }
}
