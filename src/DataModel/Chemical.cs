/*
 * Holds a named chemical record whose name SQLite compares case-insensitively. It is created
 * through the parameterless constructor, and Hydrate then fills the base columns and then name
 * from the current SQL Server reader row.
 */
using System.Data.SqlClient;
using System.Runtime.Serialization;
using SQLite;

using Common.Misc;

namespace DataModel
{
	#region Chemical_2013-02-12
	[DataContract(Namespace="https://zennorio.com/v1/Chemical",Name="Chemical")]
	public class Chemical : BaseEntity, IChemicalV1, INamedObj
	{
		#region .ctor
		public Chemical() { }
		#endregion
		#region Properties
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
