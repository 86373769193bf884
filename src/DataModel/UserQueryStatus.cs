using System.Runtime.Serialization;

namespace DataModel
{
    /// <summary>
    /// Returned for a query of User as to whether the objects exist or not.
    /// </summary>
    [DataContract(Name = "UserQueryStatus", Namespace = "https://zennorio.com/v1/UserQueryStatus")]
    public class UserQueryStatus : IUserQueryStatusV1
    {
        /// <summary>
        /// True if valid, false otherwise
        /// </summary>
        [DataMember]
        public bool Valid { get; set; }
        /// <summary>
        /// True if username provided exists, false otherwise
        /// </summary>
        [DataMember]
        public bool UserNameTaken { get; set; }
    }
}
