/*
 * Holds an account message with type, tag, read and archive flags, recipient user and text, plus
 * an optional attached AccountInvite. It can be built empty or by copying an ArchivableMessage.
 */
using System.Runtime.Serialization;

namespace DataModel
{
	[DataContract(Namespace="https://zennorio.example/v1/Message", Name="Message")]
	public class Message : BaseEntity, IMessageV1
	{
		/// <summary>
		/// message_type stores these as int. AccountMessage is 0, which is also the value of an
		/// unset message_type; 1 is ArchivableMessage.MessageType.AccountPermissionsChanged.
		/// </summary>
		public enum MessageType
		{
			AccountMessage,
			AccountInvite = 2
		}
		
		public Message ()
		{
			
		}
		
		/// <summary>
		/// Copies the shared and message fields from msg one by one. AccountInvite is not set here
		/// and stays null. A null msg throws NullReferenceException on the first access.
		/// </summary>
		public Message (ArchivableMessage msg)
		{
			this.message_type = msg.message_type;
			this.account_id = msg.account_id;
			this.date_added = msg.date_added;
			this.id = msg.id;
			this.is_archived = msg.is_archived;
			this.is_deleted = msg.is_deleted;
			this.is_read = msg.is_read;
			this.last_modified = msg.last_modified;
			this.message_text = msg.message_text;
			this.sync_status = msg.sync_status;
			this.tag_id = msg.tag_id;
			this.user_id = msg.user_id;
		}
		
		[DataMember]
		public int message_type { get; set; }

		[DataMember]
		public string tag_id { get; set; }

		[DataMember]
		public bool is_read { get; set; }

		[DataMember]
		public bool is_archived { get; set; }

		[DataMember]
		public string user_id { get; set; }

		[DataMember]
		public string message_text { get; set; }

		[DataMember]
		public AccountInvite AccountInvite { get; set; }


	}
}
