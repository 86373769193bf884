using System;

namespace ZennoRio.AccountManagement
{
	/// <summary>
	/// The limits of an account's subscription, as AccountMgr.GetSubscriptionDetails computes them
	/// from the stored purchases. Transactions is the number of records the subscription lets the
	/// account put on the server; 0 when the purchased product sets no such limit.
	/// </summary>
	public class SubscriptionDetails
	{
		public string Name { get; set; }
		public DateTime RenewalDate { get; set; }
		public int FieldCount { get; set; }
		public int StorageCapacity { get; set; }
		public int Transactions { get; set; }
	}

	public enum AccountStatus
	{
		UserDeleted,
		AccountAccessDeleted
	}
}
