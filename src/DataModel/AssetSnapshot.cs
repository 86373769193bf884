/*
 * Records one position sample of a work session, with altitude, heading and an application-on
 * flag, indexed by session and series for lookup.
 */
using SQLite;
using System.Runtime.Serialization;

namespace DataModel
{
	[DataContract(Name="AssetSnapshot",Namespace="https://zennorio.example/v1/AssetSnapshot")]
	public class AssetSnapshot : BaseEntity, IAssetSnapshotV1
	{
		[Indexed]
		[DataMember]
		public string sessionWork_id { get; set; }
		[DataMember]
		public double lat { get; set; }
		[DataMember]
		public double lon { get; set; }
		[DataMember]
		public double alt { get; set; }
		[DataMember]
		public bool applyOn { get; set; }
		[Indexed]
		[DataMember]
		public int series_id { get; set; }
		/// <summary>
		/// Because it has an Order, Heading is serialized after every member that has none.
		/// </summary>
		[DataMember(Order=2)]
		public double Heading { get; set; }
		public AssetSnapshot() { }
	}

}
