using System;
using System.Linq;

using Android.Content;
using Android.Content.PM;

using ZennoRio.AccountManagement;

namespace ZennoRio
{
	public static partial class Utility
	{
		/// <summary>
		/// Loads what the app keeps in memory for the signed-in account: the scouting names from
		/// the local tables, then the job history, inbox and scouting caches.
		/// </summary>
		public static void LoadLocalData()
		{
			var conn = SqliteDatabaseMgr.Instance.Conn;
			lock (conn)
			{
				lock (ScoutingCatIdToName)
				{
					foreach (DataModel.Category cat in conn.Table<DataModel.Category>().ToList())
						ScoutingCatIdToName[cat.id] = cat.name;
				}
				lock (ScoutingTypeIdToName)
				{
					foreach (DataModel.CategoryType type in conn.Table<DataModel.CategoryType>().ToList())
						ScoutingTypeIdToName[type.id] = type.typeName;
				}
			}

			SyncMgr.Instance.LoadLocalData();
		}

		/// <summary>
		/// Returns the id of the signed-in user's operator in the current account, creating the
		/// operator (sync_status 0, so it is sent to the server) when the account has none.
		/// </summary>
		public static string CreateDefaultOperator()
		{
			AccountMgr mgr = AccountMgr.Instance;
			string accountId = mgr.CurrentAccountId;
			string first = mgr.User.first_name ?? "";
			string last = mgr.User.last_name ?? "";
			var conn = SqliteDatabaseMgr.Instance.Conn;

			lock (conn)
			{
				DataModel.Operator op = conn.Table<DataModel.Operator>().Where(o => o.account_id == accountId && o.is_deleted == false
					&& o.firstName == first && o.lastName == last).FirstOrDefault();
				if (op == null)
				{
					op = new DataModel.Operator
					{
						id = Guid.NewGuid().ToString(),
						account_id = accountId,
						firstName = first,
						lastName = last,
						date_added = DateTime.UtcNow,
						last_modified = DateTime.UtcNow,
						sync_status = 0
					};
					conn.Insert(op);
				}
				return op.id;
			}
		}

		/// <summary>
		/// After the product lists changed: the current account's subscription is taken again from
		/// its stored purchases, and its transactions are counted against it.
		/// </summary>
		public static void SetAvailableProducts()
		{
			string accountId = AccountMgr.Instance.CurrentAccountId;
			if (string.IsNullOrEmpty(accountId))
				return;

			AccountMgr.Instance.SetSubscriptionDetails();
			SubscriptionMgr.Instance.UpdateTotalTransactions(accountId);
		}

		public static void GotoHome(Android.App.Activity activity)
		{
			Intent intent = new Intent(activity, typeof(MainActivity));
			intent.AddFlags(ActivityFlags.ClearTop);
			activity.StartActivity(intent);
		}

		public static void SetOrientation(Android.App.Activity activity)
		{
			activity.RequestedOrientation = ScreenOrientation.Portrait;
		}

		#region Icons

		public static int GetActivityIcon(string activityName)
		{
			string name = (activityName ?? "").ToLower();
			if (name.Contains("harvest"))
				return Resource.Drawable.ic_activity_harvest;
			if (name.Contains("plant") || name.Contains("seed"))
				return Resource.Drawable.ic_activity_planting;
			if (name.Contains("spread"))
				return Resource.Drawable.ic_activity_speading;
			if (name.Contains("spray"))
				return Resource.Drawable.ic_activity_sprayning;
			if (name.Contains("till"))
				return Resource.Drawable.ic_activity_tillage;
			return Resource.Drawable.ic_activity_other;
		}

		/// <summary>Job.status holds a DataModel.Job.JobStatus.</summary>
		public static int GetJobStatusIcon(int status)
		{
			return status == (int)DataModel.Job.JobStatus.Completed ? Resource.Drawable.ic_complete : Resource.Drawable.ic_pending;
		}

		/// <summary>By severity: 0 none, 1 low, 2 high (ScoutingSeverityListView).</summary>
		public static int GetScoutingStatusIcon(int severity)
		{
			switch (severity)
			{
				case (int)Severity.Low:
					return Resource.Drawable.ic_scouting_orange;
				case (int)Severity.High:
					return Resource.Drawable.ic_scouting_red;
				default:
					return Resource.Drawable.ic_scouting_green;
			}
		}

		public static int GetScoutingCategoryIcon(string category)
		{
			switch (category)
			{
				case "Weed":
					return Resource.Drawable.ic_scouting_weed;
				case "Insect":
					return Resource.Drawable.ic_scouting_insect;
				case "Disease":
					return Resource.Drawable.ic_scouting_disease;
				case "Pest":
					return Resource.Drawable.ic_scouting_pest;
				default:
					return Resource.Drawable.ic_scouting_other;
			}
		}

		#endregion
	}
}
