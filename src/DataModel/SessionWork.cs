/*
 * Holds a session work's session_id and series_id, both SQLite-indexed so local queries filtering
 * on either column can use an index.
 */
using System.Runtime.Serialization;
using SQLite;

namespace DataModel
{
    [DataContract(Name = "SessionWork", Namespace = "https://zennorio.com/v1/SessionWork")]
    public class SessionWork : BaseEntity, ISessionWorkV1
    {
        [Indexed]
        [DataMember]
        public string session_id { get; set; }
        [Indexed]
        [DataMember]
        public int series_id { get; set; }

    }
}
