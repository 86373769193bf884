using System;
using System.Linq;

using DataModel;

namespace ZennoRio.AccountManagement
{
	/// <summary>
	/// Keeps the current account within its subscription: counts the account's transactions (jobs,
	/// scouting entries and grain tickets on the server) and tells when the limit is reached. The
	/// subscription itself is AccountMgr's.
	/// </summary>
	public sealed class SubscriptionMgr
	{
		static readonly Lazy<SubscriptionMgr> lazy = new Lazy<SubscriptionMgr>(() => new SubscriptionMgr());

		public static SubscriptionMgr Instance { get { return lazy.Value; } }

		private string countedAccountId;
		private int totalTransactions;

		private SubscriptionMgr() { }

		public SubscriptionDetails SubscriptionDetails
		{
			get { return AccountMgr.Instance.SubscriptionDetails; }
			set { AccountMgr.Instance.SubscriptionDetails = value; }
		}

		public SubscriptionDetails GetSubscriptionDetails(string accountId)
		{
			return AccountMgr.Instance.GetSubscriptionDetails(accountId);
		}

		/// <summary>
		/// True when the current account has as many transactions as its subscription allows. New
		/// jobs are then not uploaded (SyncMgr.JobUploader). A subscription with no transaction count (a
		/// purchased product whose specs name none) sets no limit.
		/// </summary>
		public bool ReachedTransactionLimit
		{
			get
			{
				string accountId = AccountMgr.Instance.CurrentAccountId;
				if (countedAccountId != accountId)
					UpdateTotalTransactions(accountId);

				SubscriptionDetails details = SubscriptionDetails ?? GetSubscriptionDetails(accountId);
				return details.Transactions > 0 && totalTransactions >= details.Transactions;
			}
		}

		/// <summary>
		/// Counts again the account's records that are on the server, within the subscription's
		/// year when it has a renewal date.
		/// </summary>
		public void UpdateTotalTransactions(string accountId)
		{
			if (string.IsNullOrEmpty(accountId))
				return;

			SubscriptionDetails details = GetSubscriptionDetails(accountId);
			DateTime from = details.RenewalDate == default(DateTime) ? DateTime.MinValue : details.RenewalDate.AddYears(-1);
			var conn = SqliteDatabaseMgr.Instance.Conn;
			lock (conn)
			{
				totalTransactions = conn.Table<Job>().Count(u => u.account_id == accountId && u.added_to_server == true && u.date_added >= from)
					+ conn.Table<ScoutingInfo>().Count(u => u.account_id == accountId && u.added_to_server == true && u.date_added >= from)
					+ conn.Table<GrainTracking>().Count(u => u.account_id == accountId && u.added_to_server == true && u.date_added >= from);
				countedAccountId = accountId;
			}
		}
	}
}
