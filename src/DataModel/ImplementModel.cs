using System.Data.SqlClient;
using System.Runtime.Serialization;
using SQLite;

using Common.Misc;

namespace DataModel
{
	#region ImplementModel_2014-03-25
	[DataContract(Namespace="https://zennorio.com/v1/ImplementModel",Name="ImplementModel")]
	public class ImplementModel : BaseEntity, IImplementModelV1, INamedObj
	{
		#region .ctor
		public ImplementModel() { }
		#endregion
		#region Properties
		/// <summary>
		/// SQLite ignores ASCII case when comparing and sorting name, so "Disc" and "disc" match as
		/// one value.
		/// </summary>
		[Collation("nocase")]
		[DataMember]
		public string name { get; set; }
		#endregion
		#region Hydrate
		public override bool Hydrate(SqlDataReader drow)
		{
			base.Hydrate(drow);

			name = drow["name"].ToString();

			return true;
		}
		#endregion
	}
	#endregion
}
