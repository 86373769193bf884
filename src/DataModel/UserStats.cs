using System;
using Common.Misc;
using System.Runtime.Serialization ;

using SQLite;

namespace DataModel
{
    /// <summary>
    /// UserState object class
    /// </summary>
    [DataContract(Name="UserStats", Namespace="https://zennorio.com/v1/UserStats")] 
    public class UserStats : IUserStatsV1
    {
        /// <summary>
        /// Id of the user.
        /// </summary>
		[DataMember] public string usr_id {get;set;}
		/// <summary>
		/// These are plain strings, and nothing here checks or trims them. last_login is a
		/// non-nullable DateTime, so an unset value serializes as DateTime.MinValue.
		/// </summary>
		[DataMember] public string app_name {get;set;}
        /// <summary>
        /// Application version
        /// </summary>
		[DataMember] public string app_version { get; set; }
        /// <summary>
        /// device make
        /// </summary>
		[DataMember] public string make { get; set; }
        /// <summary>
        /// device model
        /// </summary>
		[DataMember] public string model { get; set; }
        /// <summary>
        /// device os version
        /// </summary>
		[DataMember] public string system_version { get; set; }
        /// <summary>
        /// Timestamp of when the event was last triggered.
        /// </summary>
		[DataMember] public DateTime last_login { get; set; }
    }
}
