/*
 * Moves data between the local SQLite store and the cloud service: it pushes unsynced purchased
 * products, deleted jobs and account permission changes, and pulls setup and static data. Most
 * methods take an optional service that falls back to the shared service field. In asynchronous
 * mode a call goes through Utility.GetResult with a callback (OnJobDeleted, OnPermissionsModified,
 * OnGetVehicles), which unpacks the result from MyAsyncResult and runs the same processing method
 * as the synchronous path. Every read or write on sqliteMgr.Conn happens under a lock on that
 * connection. SyncUserDataFromServer guards itself with the SyncingUserData flag, checks
 * reachability before each step, pulls object types in a fixed order and, when it succeeds, stamps
 * the account settings' SetupUpdateTime.
 */
using System;
using DorteTro;
using SQLite;
using System.Collections.Generic;
using DataModel;
using System.Linq;
using System.Xml.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Xml.Linq;
using Environment = System.Environment;
using Uri = System.Uri;
using Android.Webkit;

namespace ZennoRio
{
	public partial class SyncMgr
	{
		#region Send and Sync Data to and from Server

		#region Backup Data for Transferring Information to Cloud/Database.

		/// <summary>
		/// Pushes local purchased products that still have sync_status 0 for the current home
		/// account, which is not CurrentAccountId, oldest last_modified first. The list is copied
		/// out under the connection lock, so the lock is not held during the network calls. When
		/// StopThreads is set the loop returns early, and the remaining products are not sent in
		/// this pass.
		/// </summary>
		private void SyncAllPurchProdsToCloud(bool asynchronous, IZennoRioDataCloudService serv = null){
			var homeAcctId = accountMgr.CurrentHomeAccountId;
			List<PurchasedProduct> prodList = new List<PurchasedProduct> ();
			lock (sqliteMgr.Conn) {
				prodList = sqliteMgr.Conn.Table<PurchasedProduct> ().Where (u => u.sync_status == 0 && u.account_id == homeAcctId).OrderBy (t => t.last_modified).ToList ();
			}
			foreach (var prod in prodList) {
				if (StopThreads) {
					return;
				}
				SyncPurchProdToServer (prod, asynchronous, serv);
			}
		}

		#endregion

		#region Deleted Jobs

		/// <summary>
		/// Sends each local job that is flagged is_deleted and still unsynced for the current
		/// account. On the synchronous path the local row is removed right after the reply. On the
		/// asynchronous path OnJobDeleted removes it. An exception is logged and rethrown, which
		/// stops the loop and leaves the later jobs unsent.
		/// </summary>
		public void SyncAllDeletedJobs(bool asynchronous, IZennoRioDataCloudService serv = null){
			var accountId = accountMgr.CurrentAccountId;
			List<Job> deletedJobs = new List<Job> ();
			lock (sqliteMgr.Conn) {
				deletedJobs = sqliteMgr.Conn.Table<Job> ().Where (u => u.sync_status == 0 && u.is_deleted == true && u.account_id == accountId).OrderBy (t => t.last_modified).ToList ();
			}
			if (serv == null)
				serv = service;
			foreach (var job in deletedJobs) {
				try {
					if (asynchronous) {
						Utility.GetResult (() => serv.DeleteJob (accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, job), OnJobDeleted, serv);
					} else {
						var status = serv.DeleteJob (accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, job);
						ProcessDeletedJob (status);
					}
				} catch (Exception ex) {
					Console.WriteLine ("Exception deleting jobs\n" + ex.ToString ());
					throw;
				}
			}
		}

		/// <summary>
		/// Deletes the local job whose id the server returned in InsertStatus.Id, and only when
		/// Success is set. First() throws if no local row has that id.
		/// </summary>
		private void ProcessDeletedJob(InsertStatus insertStat){
			if (insertStat.Success) {
				var jobId = insertStat.Id;
				lock (sqliteMgr.Conn) {
					sqliteMgr.Conn.Delete(sqliteMgr.Conn.Table<Job>().Where(u => u.id == jobId).First());
				}
			}
		}

		public void OnJobDeleted(IAsyncResult mar)
		{
			MyAsyncResult ar = mar as MyAsyncResult;
			try {
				// The DeleteJob result arrives in AsyncState as an InsertStatus and goes through
				// the same processing as the synchronous path.
				InsertStatus insertStat = ar.AsyncState as InsertStatus;
				ProcessDeletedJob (insertStat);
			} catch (Exception ex) {
				Console.WriteLine ("Exception in job deleting\n" + ex.ToString ());
				throw;
			}
		}

		#endregion

		/// <summary>
		/// Raised after the server accepts a permission change and the local AccountAccess row has
		/// been updated.
		/// </summary>
		public delegate void AccountAccessChanged();
		public event AccountAccessChanged OnAccountAccessChanged;
		private void SendAccountAccessChanged()
		{
			// The null check means that raising the event with no subscribers does nothing.
			if (OnAccountAccessChanged != null) {
				OnAccountAccessChanged ();
			}
		}
		/// <summary>
		/// Sends the AccountAccess held by the helper to the server. The asynchronous path wraps
		/// serv and the helper in AccountHelperService, so the callback can reach the same
		/// AccountAccess object.
		/// </summary>
		public void SyncAccountPermissionsToServer(AccountAccessHelp accountAccessHelp, bool asynchronous, IZennoRioDataCloudService serv = null)
		{
			if (serv == null)
				serv = service;
			try {
				if (asynchronous) {
					Utility.GetResult(() => serv.ModifyAccountAccessPermissions(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, accountAccessHelp._accountAccess), OnPermissionsModified, new AccountHelperService(serv, accountAccessHelp));
				}
				else {
					var insertStat = serv.ModifyAccountAccessPermissions (accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, accountAccessHelp._accountAccess);
					ProcessModifiedAccountPermissions (insertStat, accountAccessHelp._accountAccess);
				}
			} catch (Exception ex) {
				Console.WriteLine ("Exception in modifying account permissions\n" + ex.ToString ());
				throw;
			}
		}

		/// <summary>
		/// AsyncState holds the server's InsertStatus and AsyncState2 holds the
		/// AccountHelperService. Exceptions raised while processing are swallowed here, unlike on
		/// the synchronous path, where they are logged and rethrown.
		/// </summary>
		public void OnPermissionsModified(IAsyncResult mar)
		{
			MyAsyncResult ar = mar as MyAsyncResult;
			var myAsync = (AccountHelperService)ar.AsyncState2;
			try {
				InsertStatus insertStat = ar.AsyncState as InsertStatus;
				ProcessModifiedAccountPermissions(insertStat, myAsync._accessHelp._accountAccess);
			}
			catch(Exception){
			}
		}

		/// <summary>
		/// The local row is updated only when the server reports Success. Listeners are notified
		/// after the connection lock is released.
		/// </summary>
		private void ProcessModifiedAccountPermissions(InsertStatus status, AccountAccess accountAccess)
		{
			if (status.Success) {
				lock(sqliteMgr.Conn)
				{
					sqliteMgr.Conn.Update(accountAccess);
				}
				SendAccountAccessChanged ();
			}
		}

		public delegate void SyncingUserDataStatus(bool status);
		public event SyncingUserDataStatus OnPullingUserData;
		/// <summary>
		/// Reads and writes of the flag are serialized on syncUserObj. The setter raises
		/// OnPullingUserData with the new value while it still holds that lock, so handlers run
		/// inside it.
		/// </summary>
		public bool SyncingUserData
		{
			get { lock(syncUserObj)
				{ return IsSyncUserData;}
			}
			set { 
				lock (syncUserObj) {
					IsSyncUserData = value;
					if (OnPullingUserData != null) {
						OnPullingUserData.Invoke (IsSyncUserData);
					}
				}
			}
		}

		#region Get setup (Land Clients, Farms, etc...) from server.
		public void StartSetupSync(){
			// Runs SyncSetup on a managed thread tracked through _setupLoadThread and the
			// setupLoad key.
			this.StartManagedThread(ref this._setupLoadThread, SyncSetup, this.setupLoad);
		}

		/// <summary>
		/// Syncs the setup.
		/// </summary>
		private void SyncSetup(){
			// Creates a dedicated setup connection on first use and replaces it whenever the
			// factory reports it in a bad state.
			if (setupServ == null) {
				setupServ = SyncServiceConnectionFactory.GetConnection ();
			}
			try {
				if (SyncServiceConnectionFactory.ConnectionInBadState (setupServ)) {
					setupServ = SyncServiceConnectionFactory.GetConnection ();
				}
				// Always runs synchronously on this thread. Any failure, including a network loss,
				// is swallowed.
				SyncUserDataFromServer (false, setupServ);
			} catch (Exception) {
				// The setup didn't sync
			}
			// Removes this thread's entry from runningThreadList whether or not the sync
			// succeeded.
			lock (runningThreadList) {
				if (runningThreadList.ContainsKey (this.setupLoad)) {
					runningThreadList.Remove (this.setupLoad);
				}
			}
		}

		/// <summary>
		/// Syncs the user data from server.
		/// </summary>
		/// <returns><c>true</c>, if user data from server was synced, <c>false</c> otherwise.</returns>
		/// <param name="asynchronous">Is this called asynchronously?</param>
		public bool SyncUserDataFromServer(bool asynchronous, IZennoRioDataCloudService serv = null)
		{
			// Nothing in this method sets sync to false, so a run that reaches the end returns
			// true.
			bool sync = true;
			// Returns false immediately if a pull is already in progress, so overlapping full
			// pulls are refused.
			if (SyncingUserData) {
				return false;
			}
			SyncingUserData = true;
			try {
				if(serv == null)
					serv = service;
				if (Reachability.IsHostReachable ()) {
					bool isDeleted = false;
				 	// Looks up the signed-in user locally. If that row is marked deleted, the
				 	// user-data, account-status and account-access steps are skipped, but the
				 	// remaining steps still run.
				 	lock (sqliteMgr.Conn) {
						var id = accountMgr.User.id;
						UserInfo user = null;
						if (sqliteMgr.Conn.Table<UserInfo> ().Where (u => u.id == id).Any ()) {
							user = sqliteMgr.Conn.Table<UserInfo> ().Where (u => u.id == id).First ();
						}
						if (user != null) {
							if (user.is_deleted) {
								isDeleted = true;
							}
						}
					}
					if (!isDeleted) {
						SyncUpdatedUserDataFromServer (asynchronous, serv);
						// Account status processing is skipped while a job is running.
						if (!jobMgr.bRunningJob) {
							accountMgr.ProcessUserAccountStatus ();
						}
						SyncAccountAccessFromServer (asynchronous, serv);
					}
				} else {
					throw new NetworkUnavailableException ();
				}
				// Send ping, so that the next retrieval is fast.
				serv.GetCountries(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, DateTime.UtcNow.AddYears(-10));
				// Each step is preceded by a reachability check. If the host becomes unreachable
				// midway, NetworkUnavailableException jumps to the handler below, and the steps
				// already completed keep what they saved.
				if (Reachability.IsHostReachable ()) {
					SyncVehiclesFromServer (asynchronous, serv);
				} else {
					throw new NetworkUnavailableException ();
				}
				// land clients.
				if (Reachability.IsHostReachable ()) {
					SyncClientsFromServer (asynchronous, serv);
				} else {
					throw new NetworkUnavailableException ();
				}
				// farms.
				if (Reachability.IsHostReachable ()) {
					SyncFarmsFromServer (asynchronous, serv);
				} else {
					throw new NetworkUnavailableException ();
				}
				// Machine Types
				if (Reachability.IsHostReachable ()) {
					SyncMachineTypesFromServer (asynchronous, serv);
				} else {
					throw new NetworkUnavailableException ();
				}
				// Machine Models
				if (Reachability.IsHostReachable ()) {
					SyncMachineModelsFromServer (asynchronous, serv);
				} else {
					throw new NetworkUnavailableException ();
				}
				// Implement Types
				if (Reachability.IsHostReachable ()) {
					SyncImplementTypesFromServer (asynchronous, serv);
				} else {
					throw new NetworkUnavailableException ();
				}
				// Implement Models
				if (Reachability.IsHostReachable ()) {
					SyncImplementModelsFromServer (asynchronous, serv);
				} else {
					throw new NetworkUnavailableException ();
				}
				// Chemicals
				if (Reachability.IsHostReachable ()) {
					SyncChemicalsFromServer (asynchronous, serv);
				} else {
					throw new NetworkUnavailableException ();
				}
				// Fertilizers
				if (Reachability.IsHostReachable ()) {
					SyncFertilizersFromServer (asynchronous, serv);
				} else {
					throw new NetworkUnavailableException ();
				}
				// Implements
				if (Reachability.IsHostReachable ()) {
					SyncImplementsFromServer (asynchronous, serv);
				} else {
					throw new NetworkUnavailableException ();
				}
				// Operators
				if (Reachability.IsHostReachable ()) {
					SyncOperatorsFromServer (asynchronous, serv);
				} else {
					throw new NetworkUnavailableException ();
				}
				if (Reachability.IsHostReachable ()) {
					SyncCropInputsFromServer (asynchronous, serv);
				} else {
					throw new NetworkUnavailableException ();
				}
				// Boundaries
				if (Reachability.IsHostReachable ()) {
					SyncBoundariesFromServer (asynchronous, serv);
				} else {
					throw new NetworkUnavailableException ();
				}
				// Field Scouting
				if (Reachability.IsHostReachable ()) {
					// Scouting takes neither the service nor the asynchronous flag.
					SyncScoutingFromServer ();
				} else {
					throw new NetworkUnavailableException ();
				}
				// Grain Storage
				if (Reachability.IsHostReachable ()) {
					SyncBuildingsFromServer (asynchronous, serv);
				} else {
					throw new NetworkUnavailableException ();
				}
				// Unit of measures
				if (Reachability.IsHostReachable ()) {
					SyncUnitOfMeasureFromServer (asynchronous, serv);
				} else {
					throw new NetworkUnavailableException ();
				}
				//Sync Account invites from the server.
				if (Reachability.IsHostReachable ()) {
					SyncAccountInviteFromServer (asynchronous, serv);
				} else {
					throw new NetworkUnavailableException ();
				}
				// NOTE: GrainTrackings/Loads have to be synced after grain bins, etc.
				if (Reachability.IsHostReachable ()) {
					// Grain tracking is also called without the service or the asynchronous flag.
					SyncGrainTrackingFromServer ();
				} else {
					throw new NetworkUnavailableException ();
				}
				// Sync Purchased Products.
				if (Reachability.IsHostReachable ()) {
					SyncPurchasedProductsFromServer (asynchronous, serv);
				} else {
					throw new NetworkUnavailableException ();
				}
				//Sync Account Partners from Server.
				if (Reachability.IsHostReachable ()) {
					SyncAccountPartnersFromServer (asynchronous, serv);
				} else {
					throw new NetworkUnavailableException ();
				}

			}
			catch (NetworkUnavailableException) {
				// A network loss clears the flag and reports false instead of throwing. Any other
				// exception clears the flag and propagates.
				SyncingUserData = false;
				return false;
			}
			catch (Exception ex) {
				SyncingUserData = false;
				throw ex;
			}
			// At this point we are done syncing data, so let the device set the setup update time
			// to server.
			if (accountMgr.CurrentAccountSettings != null) {
				// SetupUpdateTime is set to local time, not UTC. OnSetupRefreshed is raised under
				// SetupUpdateTimeObj, and only then are the settings persisted under the
				// connection lock.
				lock (AccountSettings.SetupUpdateTimeObj) {
					accountMgr.CurrentAccountSettings.SetupUpdateTime = DateTime.Now;
					if (this.OnSetupRefreshed != null) {
						this.OnSetupRefreshed.Invoke (accountMgr.CurrentAccountSettings.SetupUpdateTime);
					}
				}
				lock (sqliteMgr.Conn) {
					sqliteMgr.Conn.Update (accountMgr.CurrentAccountSettings);
				}
			}

			// The flag is cleared only after the settings are saved, so a new pull cannot start
			// before the timestamp is stored.
			SyncingUserData = false;
			return sync;
		}

		/// <summary>
		/// Syncs everything marked as static data
		/// </summary>
		/// <returns><c>true</c>, if static data from server was synced, <c>false</c> otherwise.</returns>
		/// <param name="asynchronous">Is this called asynchronously?</param>
		public bool SyncStaticDataFromServer(bool asynchronous)
		{
			// A flag to indicate the sync succeeded.
			var sync = true;

			// Pulls the static lookup tables in a fixed order, with the same reachability check
			// before every step, using the shared service.
			try {
				// Static Data
				if (Reachability.IsHostReachable ()) {
					SyncActivitiesFromServer (asynchronous);
				} else {
					throw new NetworkUnavailableException ();
				}
				// crops.
				if (Reachability.IsHostReachable ()) {
					SyncCropFromServer (asynchronous);
				} else {
					throw new NetworkUnavailableException ();
				}
				// Scouting cats.
				if (Reachability.IsHostReachable ()) {
					SyncScoutingCatsFromServer (asynchronous);
				} else {
					throw new NetworkUnavailableException ();
				}
				// Scouting types.
				if (Reachability.IsHostReachable ()) {
					SyncScoutingTypesFromServer (asynchronous);
				} else {
					throw new NetworkUnavailableException ();
				}
				// Available Products.
				if (Reachability.IsHostReachable ()) {
					SyncAvailableProductsFromServer (asynchronous);
				} else {
					throw new NetworkUnavailableException ();
				}
				// Account Types.
				if (Reachability.IsHostReachable ()) {
					SyncAccountTypesFromServer (asynchronous);
				} else {
					throw new NetworkUnavailableException ();
				}
				//Countries
				if (Reachability.IsHostReachable ()) {
					SyncCountriesFromServer (asynchronous);
				} else {
					throw new NetworkUnavailableException ();
				}
				//Sync all the partner static data.
				if (Reachability.IsHostReachable ()) {
					SyncUserTypesFromServer (asynchronous);
				} else {
					throw new NetworkUnavailableException ();
				}
				if (Reachability.IsHostReachable ()) {
					SyncBusinessCategoriesFromServer (asynchronous);
				} else {
					throw new NetworkUnavailableException ();
				}
				if (Reachability.IsHostReachable ()) {
					SyncPartnerCategoriesFromServer (asynchronous);
				} else {
					throw new NetworkUnavailableException ();
				}
				if (Reachability.IsHostReachable ()) {
					SyncPartnerTypesFromServer (asynchronous);
				} else {
					throw new NetworkUnavailableException ();
				}
				if (Reachability.IsHostReachable ()) {
					SyncHandShakeTypesFromServer (asynchronous);
				} else {
					throw new NetworkUnavailableException ();
				}
				if (Reachability.IsHostReachable ()) {
					SyncParterDetailsFromServer (asynchronous);
				} else {
					throw new NetworkUnavailableException ();
				}
			}
			catch(NetworkUnavailableException ex)
			{
				// A network loss propagates to the caller, unlike in SyncUserDataFromServer. Any
				// other failure makes the method return false.
				throw ex;
			}
			catch (Exception) {
				sync = false;
			}

			return sync;
		}

		public void SyncVehiclesFromServer(bool asynchronous, IZennoRioDataCloudService serv = null)
		{
			if (serv == null)
				serv = service;
			// Does nothing when there is no current account, that is, when the id is empty.
			// Otherwise it asks for vehicles changed since GetLastSyncTime("Vehicle").
			if (accountMgr.CurrentAccountId == "")
				return;
			try {
				if (asynchronous) {
					Utility.GetResult(() => serv.GetVehiclesByDate(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, GetLastSyncTime("Vehicle"), accountMgr.CurrentAccountId), OnGetVehicles, serv);
				}
				else {
					var vehics = serv.GetVehiclesByDate(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, GetLastSyncTime("Vehicle"), accountMgr.CurrentAccountId);
					ParseVehiclesFromServer (vehics);
				}
			} catch (Exception ex) {
				Console.WriteLine ("Exception getting vehicles from server\n" + ex.ToString ());
				throw;
			}
		}

		public void OnGetVehicles(IAsyncResult mar)
		{
			MyAsyncResult ar = mar as MyAsyncResult;
			try {
				// The vehicle array comes back in AsyncState and is parsed exactly as on the
				// synchronous path.
				Vehicle[] dataObjects = ar.AsyncState as Vehicle[];
				ParseVehiclesFromServer (dataObjects);
			} catch (Exception ex) {
				Console.WriteLine ("Exception getting vehicles from server\n" + ex.ToString ());
				throw;
			}
		}

		public void ParseVehiclesFromServer(Vehicle[] vehicles)
		{
			// lastSync starts ten years back and ends as the largest last_modified among the
			// received vehicles.
			var lastSync = DateTime.UtcNow.AddYears(-10);
			var accountId = accountMgr.CurrentAccountId;

			foreach (var vehic in vehicles) {
				// Marking each vehicle with sync_status 1 records it as matching the server before
				// it is upserted by id.
				vehic.sync_status = 1;
				lock (sqliteMgr.Conn) {
					if (sqliteMgr.Conn.Table<Vehicle> ().Where (u => u.id == vehic.id).Any ()) {
						sqliteMgr.Conn.Update (vehic);
					} else {
						sqliteMgr.Conn.Insert (vehic);
					}
				}
				if (lastSync < vehic.last_modified) {
					lastSync = vehic.last_modified;
				}
			}

			// An empty reply leaves the stored sync time unchanged, but listeners are still
			// notified.
			if (vehicles.Count () == 0) {
				// notify listeners anyway because we didn't receive a sync timestamp in case of no results.
				SendObjectSyncedFromServer (vehicles);
			} else {
				lock (sqliteMgr.Conn) {
					// Updates the existing DataSyncObj row for this account and "Vehicle", or
					// inserts one with a new GUID. Either way the in-memory lastSyncTimeDict gets
					// the same value. Example: vehicles last modified at 10:00:00.250 and
					// 10:05:00.900 give a stored sync_time of 10:05:01.900.
					if (sqliteMgr.Conn.Table<DataSyncObj> ().Where (u => u.account_id == accountId && u.obj_name == "Vehicle").Any ()) {
						var sync = sqliteMgr.Conn.Table<DataSyncObj> ().Where (u => u.account_id == accountId && u.obj_name == "Vehicle").First ();
						sync.sync_time = lastSync.AddSeconds (1.0);      // increment by a full second because liteDb compares down to the millisecond and we lose time when storing to db
						lock (lastSyncTimeDict) {
							lastSyncTimeDict ["Vehicle"] = sync.sync_time;
						}
						sqliteMgr.Conn.Update (sync);
					} else {
						DataSyncObj sync = new DataSyncObj ();
						sync.id = Guid.NewGuid ().ToString ();
						sync.account_id = accountMgr.CurrentAccountId;
						sync.sync_time = lastSync.AddSeconds (1.0);      // increment by a full second because liteDb compares down to the millisecond and we lose time when storing to db
						lock (lastSyncTimeDict) {
							lastSyncTimeDict ["Vehicle"] = sync.sync_time;
						}
						sync.obj_name = "Vehicle";
						sqliteMgr.Conn.Insert (sync);
					}
				}
				SendObjectSyncedFromServer (vehicles);
			}
		}

		private void SyncMachineTypesFromServer(bool asynchronous, IZennoRioDataCloudService serv = null)
		{
			if(serv==null)
				serv = service;
			// Delegates to the generic helper, passing the service's GetMachineTypesByDate and the
			// object name "MachineType". The method group binds to serv at this point, so the
			// fallback to the shared service must come first.
			SyncNamedObjectsFromServer<MachineType>(serv.GetMachineTypesByDate, 
				"MachineType", asynchronous);
		}
		#endregion

		#endregion
	}
}
