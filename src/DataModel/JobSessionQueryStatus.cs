using System.Runtime.Serialization;

namespace DataModel
{
    /// <summary>
    ///	Returned for a query of the sessions of a job.
    /// </summary>
    [DataContract(Name = "JobSessionQueryStatus", Namespace = "https://zennorio.com/v1/JobSessionQueryStatus")]
    public class JobSessionQueryStatus : QueryStatus, IJobSessionQueryStatusV1
    {
		/// <summary>
		/// Job Id
		/// </summary>
		[DataMember]
		public string JobId { get; set; }
		/// <summary>
		/// Job Sessions returned after the query
		/// </summary>
		[DataMember]
		public JobSession[] jobSessions { get; set; }

    }
}
