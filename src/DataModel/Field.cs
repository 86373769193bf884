/*
 * Holds a farm field's name, area and owning farm, and can be loaded from a DataRow or from a
 * SqlDataReader. The DataRow loader reads every column itself, including the shared entity ones.
 * The reader loader leaves those shared columns to BaseEntity.Hydrate and then reads its own.
 */
using System.Runtime.Serialization;
using System.Data.SqlClient;
using System.Data;
using System.Data.Common;

using Common.Misc;
using SQLite;

namespace DataModel
{
	[DataContract(Namespace="https://zennorio.example/v1/Field", Name="Field")]
	public class Field : BaseEntity, IFieldV1
	{
		public Field ()
		{
		}

		public Field (SqlDataReader dr)
		{
			Hydrate (dr);
		}

		[Collation ("nocase")]
		[DataMember]
		public string field_name { get; set; }

		[DataMember]
		public double field_area { get; set; }

		[DataMember(Order = 2)]
		public string farm_id { get; set; }

		#region ISyncable implementation

		/// <summary>
		/// Reads the shared entity columns directly instead of calling the base loader. sync_status
		/// is forced to 0 whatever the row holds.
		/// </summary>
		public bool Hydrate (System.Data.DataRow drow)
		{
			id = drow ["id"].ToGuidString ();
			field_name = drow ["field_name"].ToString ();
			field_area = drow ["field_area"].ToDouble ();
			farm_id = drow ["farm_id"].ToGuidString ();
			is_deleted = drow ["is_deleted"].ToBool ();
			last_modified = drow ["last_modified"].ToDateTime ();
			date_added = drow ["date_added"].ToDateTime ();
			sync_status = 0;
			account_id = drow ["account_id"].ToGuidString ();
			return true;
		}

		#endregion

		#region IEntity implementation

		public override bool Hydrate (System.Data.SqlClient.SqlDataReader drow)
		{
			base.Hydrate (drow);
			this.field_name = drow ["field_name"].ToString ();
			this.field_area = drow ["field_area"].ToDouble ();
			this.account_id = drow ["account_id"].ToGuidString ();
			// A failed farm_id read is swallowed, so farm_id keeps its earlier value (null on a
			// new instance) and the method still returns true.
			try {
				this.farm_id = drow ["farm_id"].ToGuidString ();								
			} catch {
				//ignore
			}
			return true;
		}
		#endregion
	}
}
