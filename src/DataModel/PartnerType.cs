/*
 * Holds a partner type's name and its partner category. The reader constructor runs the Hydrate
 * override, which loads shared columns through BaseEntity.Hydrate, then the category id through
 * ToGuidString and the name as text.
 */
using System.Runtime.Serialization;
using SQLite;
using System.Data.SqlClient;

using Common.Misc;

namespace DataModel
{
	[DataContract(Namespace="https://zennorio.example/v1/PartnerType", Name="PartnerType")]
	public class PartnerType : BaseEntity, IPartnerTypeV1
	{
		public PartnerType ()
		{
		}
		public PartnerType (SqlDataReader dr)
		{
			this.Hydrate (dr);
		}

		[DataMember]
		public string partner_category_id { get; set; }

		[DataMember]
		public string name { get; set; }
		
		#region IEntity implementation

		public override bool Hydrate (System.Data.SqlClient.SqlDataReader drow)
		{
			base.Hydrate (drow);
			this.partner_category_id = drow ["partner_category_id"].ToGuidString ();
			this.name = drow ["name"].ToString ();
			return true;
		}

		#endregion
	}
}
