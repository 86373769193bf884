using System.Runtime.Serialization;

namespace DataModel
{
    /// <summary>
    ///	Returned for a query of the asset snapshots of a session work.
    /// </summary>
    [DataContract(Name = "AssetSnapQueryStatus", Namespace = "https://zennorio.com/v1/AssetSnapQueryStatus")]
    public class AssetSnapQueryStatus : QueryStatus, IAssetSnapQueryStatusV1
    {
		/// <summary>
		/// Session Work Id
		/// </summary>
		[DataMember]
		public string SessionWorkId { get; set; }
		/// <summary>
		/// Asset Snapshots entities
		/// </summary>
		[DataMember]
		public AssetSnapshot[] Snapshots { get; set; }

    }
}
