using System;
using System.Runtime.Serialization;

namespace DataModel
{
    /// <summary>
    /// Returned when check for jobs to download is made
    /// </summary>
    [DataContract(Name = "JobSessionStatus", Namespace = "https://zennorio.com/v1/JobSessionStatus")]
    public class JobSessionStatus : IJobSessionStatusV1
    {
        /// <summary>
        /// Result status of call.
        /// </summary>
        [DataMember]
        public bool Success { get; set; }
        /// <summary>
        /// The last modified date of the job on the server.  Used by local copy
        /// to determine wheter local copy needs to be updated.
        /// </summary>
        [DataMember]
        public DateTime date { get; set; }
    }
}
