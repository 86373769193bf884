/*
 * Pushes locally stored vehicles, farms, clients, implements and crop inputs to a cloud service
 * and marks each uploaded row as synced in the local SQLite database. For each entity type,
 * SyncXToServer calls the service's AddX with the current user's email, password and database
 * name. It then either handles the returned InsertStatus at once or passes it through
 * Utility.GetResult to the OnAddX callback. ProcessXSyncToServer then updates the row matching the
 * status Id and calls SendObjectSyncedToServer. The SyncAllPendingX methods feed SyncXToServer
 * with the current account's unsynced rows, and all database access locks the shared
 * sqliteMgr.Conn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataModel;
using SQLite;
using DorteTro;

namespace ZennoRio
{
    public partial class SyncMgr
	{
        #region Vehicle

		/// <summary>
		/// Uploads one vehicle; when serv is omitted the class-level service is used, and
		/// SyncAllPendingVehiclesToCloud passes its own serv through so a whole batch goes to the
		/// same service.
		/// </summary>
		public void SyncVehicleToServer(Vehicle veh, bool asynchronous, IZennoRioDataCloudService serv = null)
		{
			if(serv == null)
				serv = service;
			
			try
			{
				// In asynchronous mode the AddVehicle result reaches OnAddVehicle, which does the
				// marking; serv is also handed to GetResult and comes back as AsyncState2.
				if(asynchronous)
				{
					Utility.GetResult(
						() => {
							return serv.AddVehicle(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, veh);
						},
						new Action<IAsyncResult>(OnAddVehicle), serv);
				}
				else
				{
					// In synchronous mode the call blocks until the service answers, and the local
					// row is marked before this method returns.
					InsertStatus stat = serv.AddVehicle(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, veh);
					ProcessVehicleSyncToServer(stat);
				}
			}
			catch(Exception ex)
			{
				// Failures are logged to the console and rethrown, so a batch loop calling this
				// method stops at the first failing record.
				Console.WriteLine("Exception in add vehicle\n" + ex.ToString());
				throw;
			}
		}

		/// <summary>
		/// Marks the local row synced only on Success; a failed insert leaves sync_status
		/// unchanged, so a later pending pass selects the row again if it is still 0.
		/// </summary>
		private void ProcessVehicleSyncToServer(InsertStatus insertStat)
		{
			if(insertStat.Success)
			{
				Vehicle veh = null;
				lock(sqliteMgr.Conn)
				{
					// The row is re-read by insertStat.Id instead of using the instance that was
					// sent, and Any guards First, which would throw when no row has that id.
					if(sqliteMgr.Conn.Table<Vehicle>().Any(u => u.id == insertStat.Id))
					{
						veh = sqliteMgr.Conn.Table<Vehicle>().First(u => u.id == insertStat.Id);
						veh.sync_status = (int)SyncStatus.Synced;
						sqliteMgr.Conn.Update(veh);
					}
				}
				// SendObjectSyncedToServer runs after the lock is released and only when a local
				// row was found and updated.
				if(veh != null)
					SendObjectSyncedToServer(veh);
			}
		}

		/// <summary>
		/// Callback for the asynchronous path: the InsertStatus arrives in AsyncState and is
		/// processed exactly as in the synchronous branch.
		/// </summary>
		public void OnAddVehicle(IAsyncResult mar)
		{
			// If mar is not a MyAsyncResult, result is null and the property access below throws
			// inside the try, so it is logged and rethrown.
			MyAsyncResult result = mar as MyAsyncResult;

			try
			{
				IZennoRioDataCloudService serv = result.AsyncState2 as IZennoRioDataCloudService;
				InsertStatus stat = result.AsyncState as InsertStatus;
				ProcessVehicleSyncToServer(stat);
			}
			catch(Exception ex)
			{
				Console.WriteLine("Exception in add vehicle\n" + ex.ToString());
				throw;
			}
		}

		/// <summary>
		/// Uploads every vehicle of the current account whose sync_status is 0, oldest
		/// last_modified first.
		/// </summary>
		private void SyncAllPendingVehiclesToCloud(bool asynchronous, IZennoRioDataCloudService serv = null)
		{
			string accountId = accountMgr.CurrentAccountId;
			List<Vehicle> vehicles = new List<Vehicle>();
			lock(sqliteMgr.Conn)
			{
				// ToList materialises the query while the lock is held, so the lock is released
				// before any network call is made.
				vehicles = sqliteMgr.Conn.Table<Vehicle>().Where(u => u.sync_status == 0 && u.account_id == accountId).OrderBy(t=>t.last_modified).ToList();
			}
			foreach(Vehicle vehicle in vehicles)
			{
				// StopThreads is checked before each record; returning early leaves the remaining
				// rows at 0 for a later run.
				if(StopThreads)
					return;
				SyncVehicleToServer(vehicle, asynchronous, serv);
			}
		}
        #endregion
        #region Farms
		/// <summary>
		/// Same pattern as the vehicle upload, using AddFarm and OnAddFarm.
		/// </summary>
		public void SyncFarmToServer(Farm farm, bool asynchronous, IZennoRioDataCloudService serv = null)
		{
			if(serv == null)
				serv = service;
			try
			{
				if(asynchronous)
				{
					Utility.GetResult(
						() => {
							return serv.AddFarm(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, farm);
						},
						new Action<IAsyncResult>(OnAddFarm), serv);
				}
				else
				{
					InsertStatus stat = serv.AddFarm(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, farm);
					ProcessFarmSyncToServer(stat);
				}
			}
			catch(Exception ex)
			{
				Console.WriteLine("Exception in add farm\n" + ex.ToString());
				throw;
			}
		}

		/// <summary>
		/// On success, sets the matching local farm row to Synced under the connection lock and
		/// then reports it with SendObjectSyncedToServer.
		/// </summary>
		private void ProcessFarmSyncToServer(InsertStatus insertStat)
		{
			if(insertStat.Success)
			{
				Farm f = null;
				lock(sqliteMgr.Conn)
				{
					if(sqliteMgr.Conn.Table<Farm>().Any(u => u.id == insertStat.Id))
					{
						f = sqliteMgr.Conn.Table<Farm>().First(u => u.id == insertStat.Id);
						f.sync_status = (int)SyncStatus.Synced;
						sqliteMgr.Conn.Update(f);
					}
				}
				if(f != null)
					SendObjectSyncedToServer(f);
			}
		}

		/// <summary>
		/// Asynchronous completion for AddFarm; the status is taken from AsyncState.
		/// </summary>
		public void OnAddFarm(IAsyncResult mar)
		{
			MyAsyncResult result = mar as MyAsyncResult;
			try
			{
				IZennoRioDataCloudService serv = result.AsyncState2 as IZennoRioDataCloudService;
				InsertStatus stat = result.AsyncState as InsertStatus;
				ProcessFarmSyncToServer(stat);
			}
			catch(Exception ex)
			{
				Console.WriteLine("Exception in add farm\n" + ex.ToString());
				throw;
			}
		}

		/// <summary>
		/// Selects the current account's farms with sync_status 0 in last_modified order and
		/// uploads them one by one until StopThreads is set.
		/// </summary>
		private void SyncAllPendingFarmsToCloud(bool asynchronous, IZennoRioDataCloudService serv = null)
		{
			string accountId = accountMgr.CurrentAccountId;
			List<Farm> farms = new List<Farm>();
			lock(sqliteMgr.Conn)
			{
				farms = sqliteMgr.Conn.Table<Farm>().Where(u => u.sync_status == 0 && u.account_id == accountId).OrderBy(t=>t.last_modified).ToList();
			}
			foreach(Farm farm in farms)
			{
				if(StopThreads)
					return;
				SyncFarmToServer(farm, asynchronous, serv);
			}
		}
        #endregion

        #region Client
		/// <summary>
		/// Same pattern as the vehicle upload, using AddClient and OnAddClient.
		/// </summary>
		public void SyncClientToServer(Client client, bool asynchronous, IZennoRioDataCloudService serv = null)
		{
			if(serv == null)
				serv = service;
			try
			{
				if(asynchronous)
				{
					Utility.GetResult(
						() => {
							return serv.AddClient(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, client);
						},
						new Action<IAsyncResult>(OnAddClient), serv);
				}
				else
				{
					InsertStatus stat = serv.AddClient(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, client);
					ProcessClientSyncToServer(stat);
				}
			}
			catch(Exception ex)
			{
				Console.WriteLine("Exception in add client\n" + ex.ToString());
				throw;
			}
		}

		/// <summary>
		/// A status without Success, or an Id with no local client row, leaves the database
		/// untouched and sends nothing.
		/// </summary>
		private void ProcessClientSyncToServer(InsertStatus insertStat)
		{
			if(insertStat.Success)
			{
				Client c = null;
				lock(sqliteMgr.Conn)
				{
					if(sqliteMgr.Conn.Table<Client>().Any(u => u.id == insertStat.Id))
					{
						c = sqliteMgr.Conn.Table<Client>().First(u => u.id == insertStat.Id);
						c.sync_status = (int)SyncStatus.Synced;
						sqliteMgr.Conn.Update(c);
					}
				}
				if(c != null)
					SendObjectSyncedToServer(c);
			}
		}

		/// <summary>
		/// Asynchronous completion for AddClient; it hands the status from AsyncState to
		/// ProcessClientSyncToServer.
		/// </summary>
		public void OnAddClient(IAsyncResult mar)
		{
			MyAsyncResult result = mar as MyAsyncResult;
			try
			{
				IZennoRioDataCloudService serv = result.AsyncState2 as IZennoRioDataCloudService;
				InsertStatus stat = result.AsyncState as InsertStatus;
				ProcessClientSyncToServer(stat);
			}
			catch(Exception ex)
			{
				Console.WriteLine("Exception in add client\n" + ex.ToString());
				throw;
			}
		}

		/// <summary>
		/// Pending clients are filtered by the account id read once at the start, so records are
		/// only selected for the account that was current when the pass began.
		/// </summary>
		private void SyncAllPendingClientsToCloud(bool asynchronous, IZennoRioDataCloudService serv = null)
		{
			string accountId = accountMgr.CurrentAccountId;
			List<Client> clients = new List<Client>();
			lock(sqliteMgr.Conn)
			{
				clients = sqliteMgr.Conn.Table<Client>().Where(u => u.sync_status == 0 && u.account_id == accountId).OrderBy(t=>t.last_modified).ToList();
			}
			foreach(Client client in clients)
			{
				if(StopThreads)
					return;
				SyncClientToServer(client, asynchronous, serv);
			}
		}
        #endregion

        #region Implement
		/// <summary>
		/// Same pattern as the vehicle upload, using AddImplement and OnAddImplement.
		/// </summary>
		public void SyncImplementToServer(Implement imp, bool asynchronous, IZennoRioDataCloudService serv = null)
		{

			if(serv == null)
				serv = service;

			try
			{
				if(asynchronous)
				{
					Utility.GetResult(
						() => {
							return serv.AddImplement(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, imp);
						},
						new Action<IAsyncResult>(OnAddImplement), serv);
				}
				else
				{
					InsertStatus stat = serv.AddImplement(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, imp);
					ProcessImplementSyncToServer(stat);
				}
			}
			catch(Exception ex)
			{
				Console.WriteLine("Exception in add implement\n" + ex.ToString());
				throw;
			}
		}

		/// <summary>
		/// The update and its existence check happen under one lock on sqliteMgr.Conn, so other
		/// code that locks the connection cannot change the row between them.
		/// </summary>
		private void ProcessImplementSyncToServer(InsertStatus insertStat)
		{
			if(insertStat.Success)
			{
				Implement imp = null;
				lock(sqliteMgr.Conn)
				{
					if(sqliteMgr.Conn.Table<Implement>().Any(u => u.id == insertStat.Id))
					{
						imp = sqliteMgr.Conn.Table<Implement>().First(u => u.id == insertStat.Id);
						imp.sync_status = (int)SyncStatus.Synced;
						sqliteMgr.Conn.Update(imp);
					}
				}
				if(imp != null)
					SendObjectSyncedToServer(imp);
			}
		}

		/// <summary>
		/// Asynchronous completion for AddImplement; it processes the status from AsyncState.
		/// </summary>
		public void OnAddImplement(IAsyncResult mar)
		{
			MyAsyncResult result = mar as MyAsyncResult;

			try
			{
				IZennoRioDataCloudService serv = result.AsyncState2 as IZennoRioDataCloudService;
				InsertStatus stat = result.AsyncState as InsertStatus;
				ProcessImplementSyncToServer(stat);
			}
			catch(Exception ex)
			{
				Console.WriteLine("Exception in add implement\n" + ex.ToString());
				throw;
			}
		}

		/// <summary>
		/// Selects the current account's implements with sync_status 0, oldest first, and stops
		/// early when StopThreads is set.
		/// </summary>
		private void SyncAllPendingImplementsToCloud(bool asynchronous, IZennoRioDataCloudService serv = null)
		{
			string accountId = accountMgr.CurrentAccountId;
			List<Implement> implements = new List<Implement>();
			lock(sqliteMgr.Conn)
			{
				implements = sqliteMgr.Conn.Table<Implement>().Where(u => u.sync_status == 0 && u.account_id == accountId).OrderBy(t=>t.last_modified).ToList();
			}
			foreach(Implement im in implements)
			{
				if(StopThreads)
					return;
				SyncImplementToServer(im, asynchronous, serv);
			}
		}
		#endregion

        #region CropInput
		/// <summary>
		/// Sends one crop input through AddCropInput, synchronously or through Utility.GetResult,
		/// in the same way as the other entity types.
		/// </summary>
		public void SyncCropInputToServer(CropInput cropInput, bool asynchronous, IZennoRioDataCloudService serv = null)
		{
			if(serv == null)
				serv = service;

			try
			{
				if(asynchronous)
				{
					// Here OnAddCropInput receives the status, and serv is handed on as
					// AsyncState2.
					Utility.GetResult(
						() => {
							return serv.AddCropInput(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, cropInput);
						},
						new Action<IAsyncResult>(OnAddCropInput), serv);
				}
				else
				{
					InsertStatus stat = serv.AddCropInput(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, cropInput);
					ProcessCropInputSyncToServer(stat);
				}
			}
			catch(Exception ex)
			{
				Console.WriteLine("Exception in add crop input\n" + ex.ToString());
				throw;
			}
		}
		#endregion
	}
}
