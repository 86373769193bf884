/*
 * Holds a named handshake type record. The reader constructor runs the Hydrate override, so
 * BaseEntity.Hydrate loads the shared columns before name is read as text.
 */
using System.Runtime.Serialization;
using SQLite;
using System.Data.SqlClient;

using Common.Misc;

namespace DataModel
{
	[DataContract(Namespace="https://zennorio.example/v1/HandShakeType", Name="HandShakeType")]
	public class HandShakeType : BaseEntity, IHandShakeTypeV1
	{
		public HandShakeType ()
		{
		}

		#region IEntity implementation
		public HandShakeType (SqlDataReader dr)
		{
			this.Hydrate (dr);
		}

		[DataMember]
		public string name { get; set; }

		public override bool Hydrate (System.Data.SqlClient.SqlDataReader drow)
		{
			base.Hydrate (drow);
			this.name  = drow ["name"].ToString ();
			return true;
		}
		#endregion


	}
}
