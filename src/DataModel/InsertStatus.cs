using System;
using System.Runtime.Serialization;

namespace DataModel
{
    /// <summary>
    ///	Returned when a call of insert a business object is passed to the master service.
    ///	If the operation was successful the Insert status is true.  
    ///	Otherwise it would be false.
    /// </summary>
    [DataContract(Name = "InsertStatus", Namespace = "https://zennorio.com/v1/InsertStatus")]
    public class InsertStatus : IInsertStatusV1
    {
        /// <summary>
        /// True/False based on success
        /// </summary>
        [DataMember]
        public bool Success { get; set; }
		/// <summary>
		/// Id of the object being inseted 
		/// </summary>
		[DataMember]
		public string Id { get; set; }
		/// <summary>
		/// Last Modified date of the object
		/// </summary>
		[DataMember]
		public DateTime last_modified { get; set; }

    }
}
