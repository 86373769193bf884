/*
 * A crop with a name, a display colour and an optional pounds per bushel, which can also be filled
 * from a DataRow.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using SQLite;

namespace DataModel
{
	[DataContract(Name="Crop",Namespace="https://zennorio.example/v1/Crop")]
	public class Crop : BaseEntity, ICropV1
	{
		[Collation("nocase")]
		[DataMember]
		public string name { get; set; }

		[DataMember(Order=2)]
		public string color_hex { get; set; }
		
		[DataMember(Order=3)]
		public double? pounds_per_bushel { get; set; }

		/// <summary>
		/// This is an overload for DataRow, separate from BaseEntity's reader Hydrate. It parses
		/// the date, flag and sync columns from their string form, so those must be non-null and
		/// parseable; bool.Parse accepts only "True" or "False", in any case.
		/// </summary>
		public bool Hydrate(DataRow drow) {
			id = drow["id"].ToString();
			account_id = drow["account_id"].ToString();
			name = drow["name"].ToString();
			// Only the colour and weight columns are checked for DBNull; a null in either becomes
			// a null property.
			color_hex = drow["color_hex"] == DBNull.Value ? null : drow["color_hex"].ToString();
			pounds_per_bushel = drow["pounds_per_bushel"] == DBNull.Value ? (double?)null : Convert.ToDouble(drow["pounds_per_bushel"]);
			date_added = DateTime.Parse(drow["date_added"].ToString());			
			is_deleted = bool.Parse(drow["is_deleted"].ToString());	
			last_modified = DateTime.Parse(drow["last_modified"].ToString());	
			sync_status = int.Parse(drow["sync_status"].ToString());	

			return true;
		}

		public Crop() { }
	}

}
