/*
 * Holds a named chemical type whose name SQLite compares case-insensitively. It is built with the
 * parameterless constructor, and Hydrate then fills the base columns and then name from the
 * current SQL Server reader row.
 */
using System.Data.SqlClient;
using System.Runtime.Serialization;
using SQLite;

using Common.Misc;

namespace DataModel
{
	#region ChemicalType_2013-02-12
	[DataContract(Namespace="https://zennorio.com/v1/ChemicalType",Name="ChemicalType")]
	public class ChemicalType : BaseEntity, IChemicalTypeV1, INamedObj
	{
		#region .ctor
		public ChemicalType() { }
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
