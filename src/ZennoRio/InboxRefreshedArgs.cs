using System;
using System.Collections.Generic;

namespace ZennoRio
{
	/// <summary>
	/// The current account's inbox after a reload (SyncMgr.ReloadInbox), by message id.
	/// </summary>
	public class InboxRefreshedArgs : EventArgs
	{
		public Dictionary<string, InboxMsg> Messages { get; set; }
		public Dictionary<string, InboxMsg> ArchivedMessages { get; set; }

		public InboxRefreshedArgs(Dictionary<string, InboxMsg> messages, Dictionary<string, InboxMsg> archived)
		{
			Messages = messages;
			ArchivedMessages = archived;
		}
	}
}
