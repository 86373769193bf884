/*
 * Maps one database row into an applied-image record, adding a bounding box, name, job and account
 * identifiers, layer type and area on top of the shared base fields. Hydrate first runs the base
 * hydration, then reads this type's own columns. The record is also exposed as a data contract so
 * it can be serialized.
 */
using System;
using System.Data.SqlClient;
using System.Runtime.Serialization;
using Common.Misc;
using DataModel;
using SQLite;

namespace DataModel
{
	[DataContract(Namespace = "https://zennorio.com/v1/AppliedImageData", Name = "AppliedImageData")]
	public class AppliedImageData : BaseEntity, IAppliedImageDataV1
	{
		public AppliedImageData()
		{
		}

		public override bool Hydrate(SqlDataReader drow)
		{
			// Base fields are filled first so that the columns below can be layered on top of
			// them.
			base.Hydrate(drow); 
			name = drow["name"].ToString();
			job_id = Extentions.ToGuidString(drow["job_id"]);
			account_id = Extentions.ToGuidString(drow["account_id"]);
			min_lat = Extentions.ToDouble(drow["min_lat"]);
			max_lat = Extentions.ToDouble(drow["max_lat"]);
			min_lon = Extentions.ToDouble(drow["min_lon"]);
			max_lon = Extentions.ToDouble(drow["max_lon"]);
			// Layer type and area are only assigned when the column is not null; otherwise they
			// keep their current values, which are null and 0 on a new instance.
			if (drow["layertype_id"] != DBNull.Value)
				layertype_id = drow["layertype_id"].ToString();
			if (drow["area"] != DBNull.Value)
				area = Extentions.ToDouble(drow["area"]);
			return true;
		}

		#region ModelProperties

		[DataMember]
		public double min_lat { get; set; }
		[DataMember]
		public double max_lat { get; set; }
		[DataMember]
		public double min_lon { get; set; }
		[DataMember]
		public double max_lon { get; set; }
		/// <summary>
		/// The byte payload is not read by Hydrate, so it stays null unless set elsewhere.
		/// </summary>
		[DataMember]
		public byte[] appliedData {get;set;}

		[DataMember]
		public string name { get; set; }
		[DataMember]
		public string job_id { get; set; }


		/// <summary>
		/// With DataContractSerializer, members that carry an explicit Order come after those
		/// without one, so these two serialize last.
		/// </summary>
		[DataMember(Order = 2)]
		public string layertype_id { get; set; }
		[DataMember(Order = 2)]
		public double area { get; set; }
		#endregion
	}
}
