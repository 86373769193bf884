using System.Runtime.Serialization;

namespace DataModel
{
    /// <summary>
    /// Query Status object for WCF calls
    /// </summary>
    [DataContract(Name = "QueryStatus", Namespace = "https://zennorio.com/v1/QueryStatus")]
    public class QueryStatus : IQueryStatusV1
    {
        /// <summary>
        /// True/False based on success
        /// </summary>
        [DataMember]
        public bool Success { get; set; }
        /// <summary>
        /// Count of rows
        /// </summary>
        [DataMember]
        public int Count { get; set; }
        /// <summary>
        /// Last Known Series Id
        /// </summary>
        [DataMember]
        public int last_series_id { get; set; }

    }
}
