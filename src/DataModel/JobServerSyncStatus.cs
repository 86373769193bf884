using System;
using System.Runtime.Serialization;

namespace DataModel
{
    /// <summary>
    /// Returned when check for jobs to download is made
    /// </summary>
    [DataContract(Name = "JobServerSyncStatus", Namespace = "https://zennorio.com/v1/JobServerSyncStatus")]
    public class JobServerSyncStatus : IJobServerSyncStatusV1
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
        public System.DateTime LastModified { get; set; }
    }
}
