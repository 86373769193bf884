using System.Runtime.Serialization;

namespace DataModel
{
    /// <summary>
    /// When invite status is updated, this object is returned. 
    /// </summary>
    [DataContract(Name = "UpdatedInviteData", Namespace = "https://zennorio.com/v1/UpdatedInviteData")]
    public class UpdatedInviteData : IUpdatedInviteDataV1
    {
        /// <summary>
        /// Indicate whether the call succeeded or not.
        /// </summary>
        [DataMember]
        public bool Success { get; set; }
        /// <summary>
        /// When a new user registers, will be the created user and his/her account access information.
        /// </summary>
        [DataMember]
        public RegisteredUserData RegUserData { get; set; }
        /// <summary>
        /// A message about the status of invite update.
        /// </summary>
        [DataMember]
        public Message Msg { get; set; }
        /// <summary>
        /// When invite is accepted, this object will be returned.
        /// </summary>
        [DataMember]
        public AccountInvite ActInvite { get; set; }
    }
}
