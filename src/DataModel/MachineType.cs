/*
 * A named machine-type entity read from a SQL Server row: Hydrate fills the inherited base columns
 * first, then copies the name column as text.
 */
using System.Data.SqlClient;
using SQLite;
using System.Runtime.Serialization;
using Common.Misc;

namespace DataModel
{
	[DataContract(Name = "MachineType", Namespace = "https://zennorio.com/v1/MachineType")]
    public class MachineType : BaseEntity, IMachineTypeV1, INamedObj
    {

		[DataMember]
		[Collation("nocase")]
		public string name { get; set; }

		public override bool Hydrate(SqlDataReader drow)
		{
			base.Hydrate(drow);
			name = drow["name"].ToString();
			return true;
		}
    }
}
