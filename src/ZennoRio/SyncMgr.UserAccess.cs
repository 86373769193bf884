/*
 * Pulls user, account-access, purchased-product and category-type data from a cloud service and
 * mirrors it into the local SQLite database, updating rows whose id already exists and inserting
 * the rest. Each Sync method uses the service passed in, or the class's own service when none is
 * given. It then either calls the service inline and parses the reply, or hands the call to
 * Utility.GetResult with a matching callback that takes the reply from MyAsyncResult.AsyncState
 * and parses it. Every database read and write here runs inside lock (sqliteMgr.Conn), which keeps
 * concurrent sync work from interleaving on the shared connection. Results reach other code
 * through the OnGetAvailableUsers and OnAccountAccessRefreshed events.
 */
using System;
using SQLite;
using System.Linq;
using Android.Util;
using Android.OS;
using Android.Content;
using Android.Telephony;
using DorteTro;
using DataModel;
using System.Security.Cryptography;

namespace ZennoRio
{
	public partial class SyncMgr
	{
		/// <summary>
		/// Saves each category type, adds unseen ids to the shared id-to-name map, and tracks the
		/// newest last_modified value. It then stores that time plus one second as the CategoryType
		/// sync watermark, both in the DataSyncObj table and in lastSyncTimeDict.
		/// </summary>
		private void ParseScoutingTypesFromServer (CategoryType[] catTypes)
		{
			string accountId = accountMgr.CurrentAccountId;
			// Starts ten years back so that any real last_modified is later. For items modified at
			// 10:00:00 and 10:05:00, the loop ends at 10:05:00 and the stored watermark becomes
			// 10:05:01.
			var lastSyncTime = DateTime.UtcNow.AddYears (-10);
			foreach (CategoryType catType in catTypes) {
				// Rows are flagged with sync status 1 before they are written, so the stored copy
				// records that it came from the server.
				catType.sync_status = 1;
				lock (sqliteMgr.Conn) {
					if (sqliteMgr.Conn.Table<CategoryType> ().Where (u => u.id == catType.id).Any ()) {
						// An id is only added the first time it is seen. An existing map entry
						// keeps its earlier name even if typeName has changed.
						lock (Utility.ScoutingTypeIdToName) {
							if (!Utility.ScoutingTypeIdToName.ContainsKey (catType.id))
								Utility.ScoutingTypeIdToName.Add (catType.id, catType.typeName);
						}
						sqliteMgr.Conn.Update (catType);
					} else {
						lock (Utility.ScoutingTypeIdToName) {
							if (!Utility.ScoutingTypeIdToName.ContainsKey (catType.id))
								Utility.ScoutingTypeIdToName.Add (catType.id, catType.typeName);
						}
						sqliteMgr.Conn.Insert (catType);
					}
				}

				if (lastSyncTime < catType.last_modified)
					lastSyncTime = catType.last_modified;
			}

			// An empty array leaves the watermark untouched and notifies no one.
			if (catTypes.Count() > 0) {
				lock (sqliteMgr.Conn) {
					if (sqliteMgr.Conn.Table<DataSyncObj> ().Where (u => u.account_id == accountId && u.obj_name == "CategoryType").Any ()) {
						DataSyncObj dataSyncObj = sqliteMgr.Conn.Table<DataSyncObj> ().Where (u => u.account_id == accountId && u.obj_name == "CategoryType").First ();
						// The extra second places the watermark after the newest item received.
						dataSyncObj.sync_time = lastSyncTime.AddSeconds (1);
						lock (lastSyncTimeDict)
							lastSyncTimeDict ["CategoryType"] = dataSyncObj.sync_time;
						sqliteMgr.Conn.Update (dataSyncObj);
					} else {
						DataSyncObj dataSyncObj = new DataSyncObj ();
						dataSyncObj.id = Guid.NewGuid ().ToString ();
						dataSyncObj.account_id = accountMgr.CurrentAccountId;
						dataSyncObj.sync_time = lastSyncTime.AddSeconds (1);
						lock (lastSyncTimeDict)
							lastSyncTimeDict ["CategoryType"] = dataSyncObj.sync_time;
						dataSyncObj.obj_name = "CategoryType";
						sqliteMgr.Conn.Insert (dataSyncObj);
					}
				}

				// Listeners are told only after all rows and the watermark have been written.
				SendObjectSyncedFromServer (catTypes);
			}
		}

		public void SyncUpdatedUserDataFromServer (bool asynchronous, DorteTro.IZennoRioDataCloudService serv = null)
		{
			// First() throws if the home account has no AccountProfile row, so that row must exist
			// before this method is called.
			lock (sqliteMgr.Conn) {
				string accountIdTemp = accountMgr.CurrentHomeAccountId;
				AccountProfile dbInfo = sqliteMgr.Conn.Table<DataModel.AccountProfile> ().Where (u => u.account_id == accountIdTemp).First ();
			}
			
			if (serv == null)
				serv = this.service;

			try {
				// Only failures that happen while starting the request reach the catch below.
				// Errors in the reply are handled in OnGetUpdatedUserData.
				if (asynchronous) {
					// see OnGetUpdatedUserData for asynchronous use of this call
					Utility.GetResult (() => serv.GetUpdatedUserData
						(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database,
							accountMgr.User.id, accountMgr.User.last_modified),
						OnGetUpdatedUserData, serv);
				} else {
					RegisteredUserData m = serv.GetUpdatedUserData
						(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database,
							accountMgr.User.id, accountMgr.User.last_modified);

					ParseUserData (m);
				}
			} catch (Exception amdEx) {
				Console.WriteLine ("Exception getting account access from server\n" + amdEx.ToString ());
				// The error is logged and then rethrown, so callers still see the failure.
				throw;
			}
		}

		private void OnGetUpdatedUserData (IAsyncResult mar)
		{
			MyAsyncResult asyncResult = mar as MyAsyncResult;
			try {
				DorteTro.IZennoRioDataCloudService service = (DorteTro.IZennoRioDataCloudService) asyncResult.AsyncState2;
				DataModel.RegisteredUserData m = asyncResult.AsyncState as DataModel.RegisteredUserData;
				ParseUserData (m);
			} catch (Exception amdEx) {
				Console.WriteLine ("Exception getting account access from server\n" + amdEx.ToString ());
				throw;
			}
		}

		/// <summary>
		/// Upserts the signed-in user, the other users, their account accesses and the account
		/// profiles, in that order, all under one lock. A null reply is ignored. Null collections
		/// inside the reply would throw at their foreach.
		/// </summary>
		private void ParseUserData (RegisteredUserData userData)
		{
			if (userData == null)
				return;
			lock (sqliteMgr.Conn) {
				string userId = userData.User.id;
				// Emails are stored upper-cased, so lookups elsewhere must use the same case. A
				// null email throws here.
				userData.User.usr_email = userData.User.usr_email.ToUpper ();
				if (sqliteMgr.Conn.Table<UserInfo> ().Where (u => u.id == userId).Any ())  {
					// grab our old password from the local table since we are not syncing this down from the server.
					var userInfoTable = sqliteMgr.Conn.Table<UserInfo> ().Where (u => u.id == userId).First ();
					// The server copy overwrites everything except a non-empty local password. An
					// empty local password lets the server value stand.
					if (!string.IsNullOrEmpty (userInfoTable.password))
						userData.User.password = userInfoTable.password;
					sqliteMgr.Conn.Update (userData.User);
				} else 
					sqliteMgr.Conn.Insert (userData.User);

				foreach (UserInfo user in userData.Users) {
					string usrId = user.id;
					user.usr_email = user.usr_email.ToUpper ();
					if (sqliteMgr.Conn.Table<UserInfo> ().Where (u => u.id == usrId).Any ())   {
						// grab our old password from the local table since we are not syncing this down from the server.
						var userInfoTable = sqliteMgr.Conn.Table<UserInfo> ().Where (u => u.id == usrId).First ();
						if (!string.IsNullOrEmpty (userInfoTable.password))
							user.password = userInfoTable.password;						
						sqliteMgr.Conn.Update (user);
					} else 
						sqliteMgr.Conn.Insert (user);
				}

				// Access and profile rows are replaced whole when their id exists. Nothing local
				// is merged into them.
				foreach (AccountAccess access in userData.AccountAccess) {
					string accessId = access.id;
					if (sqliteMgr.Conn.Table<AccountAccess> ().Where (u => u.id == accessId).Any ())
						sqliteMgr.Conn.Update (access);
					else
						sqliteMgr.Conn.Insert (access);
				}

				foreach (AccountProfile prof in userData.AccountProfiles) {
					string profId = prof.id;
					if (sqliteMgr.Conn.Table<AccountProfile> ().Where (u => u.id == profId).Any ())
						sqliteMgr.Conn.Update (prof);
					else
						sqliteMgr.Conn.Insert (prof);
				}
			}
		}

		public delegate void GetAvailableUsers (UserInfo[] users);

		public event GetAvailableUsers OnGetAvailableUsers;

		/// <summary>
		/// Does nothing when there are no subscribers.
		/// </summary>
		private void SendAvailableUsers (UserInfo[] users)
		{
			if (OnGetAvailableUsers != null)
				OnGetAvailableUsers (users);
		}

		/// <summary>
		/// Search results always go out through OnGetAvailableUsers rather than as a return value.
		/// If the request fails, subscribers receive an empty array instead of an exception.
		/// </summary>
		public void SyncAvailableUsersByNameFromServer (string first, string last, string accountProf_id, bool asynchronous, DorteTro.IZennoRioDataCloudService serv = null)
		{
			if (serv == null)
				serv = this.service;
			try {
				if (asynchronous) {
					// see OnGetUsers for async event handler
					Utility.GetResult (() => serv.GetUsersToInviteByName
						(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database,
							first, last, accountProf_id), OnGetUsers, serv);
				} else {
					UserInfo[] users = serv.GetUsersToInviteByName
						(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database,
							first, last, accountProf_id);

					SendAvailableUsers (users);
				}
			} catch (Exception e) {
				SendAvailableUsers (new UserInfo[0]);
			}
		}

		public void OnGetUsers (IAsyncResult mar)
		{
			MyAsyncResult asyncResult = mar as MyAsyncResult;
			DorteTro.IZennoRioDataCloudService service = (DorteTro.IZennoRioDataCloudService) asyncResult.AsyncState2;
			try {
				// The as-cast yields null when AsyncState is not a UserInfo array, so subscribers
				// can receive null here as well as an empty array.
				UserInfo[] info = asyncResult.AsyncState as UserInfo[];
				SendAvailableUsers (info);
			} catch (System.Exception e) {
				SendAvailableUsers (new UserInfo[0]);
			}
		}

		public delegate void AccountAccessRefreshed ();

		public event AccountAccessRefreshed OnAccountAccessRefreshed;

		private void SendAccountAccessRefreshed ()
		{
			if (OnAccountAccessRefreshed != null)
				OnAccountAccessRefreshed ();
		}

		// sync from server the account accesses added by this user. set the last-modified date ten years back - to encompass a lot of entries
		public void SyncAccountAccessFromServer (bool asynchronous, DorteTro.IZennoRioDataCloudService serv = null)
		{
			AccountProfile prof = null;
			lock (sqliteMgr.Conn) {
				string accountIdTemp = accountMgr.CurrentHomeAccountId;
				// First() throws when the home account has no profile. The profile's id selects
				// which accesses the server returns.
				prof = sqliteMgr.Conn.Table<AccountProfile> ().Where (u => u.account_id == accountIdTemp).First ();
			}
			
			if (serv == null)
				serv = this.service;
			try {
				// The cutoff is computed from local time, ten years before now, for both the
				// asynchronous and the inline request.
				if (asynchronous) {
					// see OnGetAccountAccess for asynchronous use of this call
					Utility.GetResult (() => serv.GetAccountAccessByProfile
						(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database,
							DateTime.Now.AddYears (-10), prof.id),
						OnGetAccountAccess, serv);
				} else {
					AccountManagementData[] amds = serv.GetAccountAccessByProfile
						(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database,
							DateTime.Now.AddYears (-10), prof.id);

					ParseAccountAccess (amds);
				}
			} catch (Exception amdEx) {
				Console.WriteLine ("Exception getting account access from server\n" + amdEx.ToString ());
				throw;
			}
		}

		private void OnGetAccountAccess (IAsyncResult mar)
		{
			MyAsyncResult asyncResult = mar as MyAsyncResult;
			try {
				DorteTro.IZennoRioDataCloudService service = (DorteTro.IZennoRioDataCloudService) asyncResult.AsyncState2;
				AccountManagementData[] amds = asyncResult.AsyncState as AccountManagementData[];
				ParseAccountAccess (amds);
			} catch (Exception amdEx) {
				Console.WriteLine ("Exception getting account access from server\n" + amdEx.ToString ());
				throw;
			}
		}

		/// <summary>
		/// Saves the access entries granted to other users, then raises OnAccountAccessRefreshed,
		/// even when the array is empty. The lock is taken once per entry, so other work can use
		/// the connection between entries.
		/// </summary>
		private void ParseAccountAccess (AccountManagementData[] amds)
		{
			foreach (AccountManagementData amd in amds) {
				string userId = amd.User.id;

				lock (sqliteMgr.Conn) {
					// Entries for the signed-in user are skipped entirely.
					if (userId != accountMgr.User.id) {
						// insert the UserInfo if it doesn't exist
						if (!sqliteMgr.Conn.Table<UserInfo> ().Where (u => u.id == userId).Any ()) 
							sqliteMgr.Conn.Insert (amd.User);

						string accountAccessId = amd.AccountAccess.id;
						if (sqliteMgr.Conn.Table<AccountAccess> ().Where (u => u.id == accountAccessId).Any ()) 
							sqliteMgr.Conn.Update (amd.AccountAccess);
						else
							sqliteMgr.Conn.Insert (amd.AccountAccess);
					}
				}
			}
			
			SendAccountAccessRefreshed ();
		}

		/// <summary>
		/// Fetches purchased products twice, first for the home account and then for the current
		/// account. If the two ids are the same, the same list is requested and saved twice.
		/// </summary>
		public void SyncPurchasedProductsFromServer (bool asynchronous, DorteTro.IZennoRioDataCloudService serv = null)
		{
			if (serv == null)
				serv = this.service;
			try {
				if (asynchronous) {
					// In asynchronous mode each request starts only when the email and password
					// are not empty and the account id is set. The two requests run independently,
					// so their results can arrive in either order.
					if (accountMgr.User.usr_email != "" && accountMgr.User.password != ""
						&& !string.IsNullOrEmpty (accountMgr.CurrentHomeAccountId)) {
						// see OnGetPurchasedProducts for asynchronous use of this call
						Utility.GetResult (() => serv.GetPurchasedProducts
							(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database,
								accountMgr.CurrentHomeAccountId), OnGetPurchasedProducts, serv);
					}

					if (accountMgr.User.usr_email != "" && accountMgr.User.password != ""
						&& !string.IsNullOrEmpty (accountMgr.CurrentAccountId)) {
						// see OnGetPurchasedProducts for asynchronous use of this call
						Utility.GetResult (() => serv.GetPurchasedProducts
							(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database,
								accountMgr.CurrentAccountId), OnGetPurchasedProducts, serv);
					}
				} else {
					// In inline mode the requests run one after another without those checks. A
					// failure in the first request stops the second from running.
					PurchasedProduct[] prods = serv.GetPurchasedProducts
						(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database,
							accountMgr.CurrentHomeAccountId);

					ParsePurchasedProducts (prods);

					prods = serv.GetPurchasedProducts
						(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database,
							accountMgr.CurrentAccountId);

					ParsePurchasedProducts (prods);
				}
			} catch (Exception gpEx) {
				Console.WriteLine ("Exception getting purchased products from server\n" + gpEx.ToString ());
				throw;
			}
		}

		private void OnGetPurchasedProducts (IAsyncResult mar)
		{
			MyAsyncResult asyncResult = mar as MyAsyncResult;
			try {
				DorteTro.IZennoRioDataCloudService service = (DorteTro.IZennoRioDataCloudService) asyncResult.AsyncState2;
				PurchasedProduct[] prods = asyncResult.AsyncState as PurchasedProduct[];
				// Each asynchronous reply is parsed separately as it arrives.
				ParsePurchasedProducts (prods);
			} catch (Exception gpEx) {
				Console.WriteLine ("Exception getting purchased products from server\n" + gpEx.ToString ());
				throw;
			}
		}
	}
}
