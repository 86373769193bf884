/*
 * Holds a named partner category. The reader constructor runs the Hydrate override, which lets
 * BaseEntity.Hydrate load the shared columns and then reads name as text.
 */
using System.Runtime.Serialization;
using SQLite;
using System.Data.SqlClient;

using Common.Misc;
namespace DataModel
{
	[DataContract(Namespace="https://zennorio.example/v1/PartnerCategory", Name="PartnerCategory")]
	public class PartnerCategory : BaseEntity, IPartnerCategoryV1
	{
		public PartnerCategory ()
		{
		}
		public PartnerCategory(SqlDataReader dr){
			this.Hydrate(dr);
		}
		[DataMember]
		public string name { get; set; }
		
		public override bool Hydrate (System.Data.SqlClient.SqlDataReader drow)
		{
			base.Hydrate (drow);
			this.name  = drow ["name"].ToString ();
			return true;
		}
	}
}
