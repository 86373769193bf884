using System.Runtime.Serialization;

namespace DataModel
{
    /// <summary>
    ///	Returned for a query of the session works of a session.
    /// </summary>
    [DataContract(Name = "SessionWorkQueryStatus", Namespace = "https://zennorio.com/v1/SessionWorkQueryStatus")]
    public class SessionWorkQueryStatus : QueryStatus, ISessionWorkQueryStatusV1
    {
		/// <summary>
		/// Session ID
		/// </summary>
		[DataMember]
		public string SessionId { get; set; }
		/// <summary>
		/// Returned Session Work objects
		/// </summary>
		[DataMember]
		public SessionWork[] SessionWorks { get; set; }

    }
}
