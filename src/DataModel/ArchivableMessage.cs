/*
 * Stores a message in a form that can be archived, built by copying a Message field by field.
 */
namespace DataModel
{
	public class ArchivableMessage : BaseEntity
	{
		public enum MessageType
		{
			AccountMessage = 0,
			AccountPermissionsChanged = 1
		}
		public ArchivableMessage() { }
		/// <summary>
		/// Every shared field is copied, including id, so the copy keeps the message's key.
		/// added_to_server is not copied and stays false.
		/// </summary>
		public ArchivableMessage(Message msg)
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

		public int message_type {get;set;}
		public string tag_id {get;set;}
		public bool is_read {get;set;}
		public bool is_archived {get;set;}
		public string user_id {get;set;}
		public string message_text {get;set;}
	}
}
