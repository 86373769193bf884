using System.Runtime.Serialization;

namespace DataModel
{
    /// <summary>
    /// When  new user, etc. management data is provided. Only one of them is expected to be returned at a time.
    /// </summary>
    [DataContract(Name = "AccountManagementData", Namespace = "https://zennorio.com/v1/AccountManagementData")]
    public class AccountManagementData : IAccountManagementDataV1
    {
        /// <summary>
        /// When a new user registers, will be the created user.
        /// </summary>
        [DataMember]
        public UserInfo User { get; set; }
        /// <summary>
        /// When user's access is changed, will be the corresponding record.
        /// </summary>
        [DataMember]
        public AccountAccess AccountAccess { get; set; }
    }
}
