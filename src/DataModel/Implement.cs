/*
 * Holds an implement with a name, a width and optional type and model ids, filled from a DataRow
 * whose required columns are text-parsed.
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
	[DataContract(Namespace="https://zennorio.example/v1/Implement", Name="Implement")]
	public class Implement : BaseEntity, IImplementV1, INamedObj
	{
		[Collation ("nocase")]
		[DataMember]
		public string name { get; set; }

		[DataMember]
		public float width { get; set; }

		[DataMember(Order = 2)]
		public string implement_type_id { get; set; }

		[DataMember(Order = 2)]
		public string implement_model_id { get; set; }

		#region IEntity implementation

		/// <summary>
		/// is_deleted, both dates, width and sync_status are parsed without null checks, so a null
		/// in any of them throws FormatException.
		/// </summary>
		public bool Hydrate (System.Data.DataRow drow)
		{
			this.id = drow ["id"].ToString ();
			this.account_id = drow ["account_id"].ToString ();
			this.is_deleted = Boolean.Parse (drow ["is_deleted"].ToString ());
			this.last_modified = DateTime.Parse (drow ["last_modified"].ToString ());
			this.name = drow ["name"].ToString ();
			this.width = Single.Parse (drow ["width"].ToString ());
			this.date_added = DateTime.Parse (drow ["date_added"].ToString ());
			this.sync_status = int.Parse (drow ["sync_status"].ToString ());
			// Null model or type ids become an empty string rather than null, so a missing link
			// reads as "".
			if (drow ["implement_model_id"] != DBNull.Value) {
				this.implement_model_id = drow ["implement_model_id"].ToGuidString ();
			} else {
				this.implement_model_id = "";
			}
			if (drow ["implement_type_id"] != DBNull.Value) {
				this.implement_type_id = drow ["implement_type_id"].ToGuidString ();
			} else {
				this.implement_type_id = "";
			}
			
			return true;
		}

		#endregion
	}
}
