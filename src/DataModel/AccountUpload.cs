/*
 * Holds one uploaded account item as a serializable data contract: its received date, file name,
 * subject, body, sender address, a processing status code and the file bytes.
 */
using System;
using System.Data.SqlClient;
using System.Runtime.Serialization;
using DataModel;

namespace DataModel
{
	[DataContract(Namespace = "https://zennorio.com/v1/AccountUpload", Name = "AccountUpload")]
	public class AccountUpload : BaseEntity, IAccountUploadV1
	{
		public AccountUpload ()
		{

		}

		[DataMember]
		public DateTime received_date {get;set;}

		[DataMember]
		public String file_name {get;set;}
		[DataMember]
		public String subject {get;set;}
		[DataMember]
		public String body {get;set;}
		[DataMember]
		public String from_email {get;set;}
		[DataMember]
		public int processed_status {get;set;}

		/// <summary>
		/// The file content itself, serialized inline with the other fields.
		/// </summary>
		[DataMember]
		public Byte[] data_file {get;set;}
	}
}
