using System.Runtime.Serialization;

namespace DataModel
{
    /// <summary>
    /// When new user registers, this object is returned. 
    /// </summary>
    [DataContract(Name = "RegisteredUserData", Namespace = "https://zennorio.com/v1/RegisteredUserData")]
    public class RegisteredUserData : IRegisteredUserDataV1
    {
        /// <summary>
        /// A User object that was created for registration.
        /// </summary>
        [DataMember]
        public UserInfo User { get; set; }
        /// <summary>
        /// The users in requested account.
        /// </summary>
        [DataMember]
        public UserInfo[] Users { get; set; }
        /// <summary>
        /// The account access records of the requested account.
        /// </summary>
        [DataMember]
        public AccountAccess[] AccountAccess { get; set; }
        /// <summary>
        /// The account profiles of the requested account.
        /// </summary>
        [DataMember]
        public AccountProfile[] AccountProfiles { get; set; }
    }
}
