/*
 * A crop input with a description, an application rate and an integer type, and an enum naming 0
 * as by weight and 1 as by volume.
 */
using System;
using System.Data;
using SQLite;
using System.Runtime.Serialization;

namespace DataModel
{
	[DataContract(Name="CropInput",Namespace="https://zennorio.example/v1/CropInput")]
	public class CropInput : BaseEntity, ICropInputV1
	{
		public enum InputType
		{
			ByWeight = 0,
			ByVolume = 1
		}
		[Collation("nocase")]
		[DataMember]
		public string description { get; set; }
		[DataMember]
		public double rate { get; set; }
		[DataMember]
		public int type { get; set; }
		public bool Hydrate(DataRow drow) {
			id = drow["id"].ToString();
			account_id = drow["account_id"].ToString();
			description = drow["description"].ToString();
			// A null rate or type column is skipped, so the property keeps its prior value, which
			// is 0 on a new instance.
			if (!drow.IsNull("rate"))
				rate = double.Parse(drow["rate"].ToString());
			if (!drow.IsNull("type"))
				type = int.Parse(drow["type"].ToString());

			// Unlike rate and type, these columns are not null-checked, so their string forms must
			// parse.
			date_added = DateTime.Parse(drow["date_added"].ToString());			
			is_deleted = bool.Parse(drow["is_deleted"].ToString());	
			last_modified = DateTime.Parse(drow["last_modified"].ToString());	
			sync_status = int.Parse(drow["sync_status"].ToString());	

			return true;
		}

		public CropInput() { }
	}

}
