using System.Data.SqlClient;
using System.Runtime.Serialization;
using SQLite;

using Common.Misc;

namespace DataModel
{
	#region ImplementType_2013-05-16
	[DataContract(Namespace="https://zennorio.com/v1/ImplementType",Name="ImplementType")]
	public class ImplementType : BaseEntity, IImplementTypeV1, INamedObj
	{
		#region .ctor
		public ImplementType() { }
		#endregion
		#region Properties
		/// <summary>
		/// The nocase collation lets SQLite compare and sort name without regard to ASCII letter
		/// case.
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
