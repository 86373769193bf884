/*
 * Pulls reference records (machine models, clients, implement types and models, fertilizers,
 * chemicals, farms and implements) from the cloud service and upserts them into the local SQLite
 * connection, marked as synced. Each call passes the user's credentials and the per-object last
 * sync time, then either handles the result on the calling thread or hands it to Utility.GetResult
 * with a callback that does the same parsing. After a non-empty batch, the parse step saves the
 * newest last_modified plus one second in a DataSyncObj row for that account and object name and
 * in lastSyncTimeDict, so the next request resumes from there. All database access is done under a
 * lock on sqliteMgr.Conn.
 */
using System;
using DataModel;
using Android.Util;
using System.ServiceModel;
using DorteTro;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Support.V4.Content;
using SQLite;

namespace ZennoRio
{
	//contains methods useful for syncing the device with the server
	//(punched a hole through the software layers)
	//purposes: 1) break dependency chain from clients to services
	//	        2) provide simple interface for calling various sync methods
	public partial class SyncMgr
	{
		/// <summary>
		/// A null serv falls back to the service field; the object name passed on is the key under
		/// which this type's sync time is stored, so it must stay the same across calls.
		/// </summary>
		void SyncMachineModelsFromServer(bool asynchronous, IZennoRioDataCloudService serv = null)
		{
			if(serv == null)
				serv = service;
			SyncNamedObjectsFromServer<MachineModel>(serv.GetMachineModelsByDate, "MachineModel", asynchronous);
		}

		public void SyncClientsFromServer(bool asynchronous, IZennoRioDataCloudService serv = null)
		{
			if(serv == null)
				serv = service;
			SyncNamedObjectsFromServer<Client>(serv.GetClientsByDate, "Client", asynchronous);
		}
		void SyncImplementTypesFromServer(bool asynchronous, IZennoRioDataCloudService serv = null)
		{
			if(serv == null)
				serv = service;
			SyncNamedObjectsFromServer<ImplementType>(serv.GetImplementTypesByDate, "ImplementType", asynchronous);
		}
		void SyncImplementModelsFromServer(bool asynchronous, IZennoRioDataCloudService serv = null)
		{
			if(serv == null)
				serv = service;
			SyncNamedObjectsFromServer<ImplementModel>(serv.GetImplementModelsByDate, "ImplementModel", asynchronous);
		}
		void SyncFertilizersFromServer(bool asynchronous, IZennoRioDataCloudService serv = null)
		{
			if(serv == null)
				serv = service;
			SyncNamedObjectsFromServer<Fertilizer>(serv.GetFertilizersByDate, "Fertilizer", asynchronous);
		}
		void SyncChemicalsFromServer(bool asynchronous, IZennoRioDataCloudService serv = null)
		{
			if(serv == null)
			serv = service;
			SyncNamedObjectsFromServer<Chemical>(serv.GetChemicalsByDate, "Chemical", asynchronous);
		}

		/// <summary>
		/// syncMethod is the service fetch bound to one service instance, and objName selects both
		/// the stored sync time and the DataSyncObj row that is updated afterwards.
		/// </summary>
		public void SyncNamedObjectsFromServer<T>(SyncNamedObjectFromServer<T> syncMethod, String objName, bool asynchronous) where T : BaseEntity, new()
		{
			// With no current account there is nothing to scope the request or the sync row to, so
			// nothing is fetched.
			if(accountMgr.CurrentAccountId == "") return;

			try
			{
				if(asynchronous)
				{
					// The last sync time is read inside the lambda, when the fetch runs; objName
					// goes along as state so OnGetNamedObj can recover it from AsyncState2 and
					// update the right sync row.
					Utility.GetResult(() => { return syncMethod(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, GetLastSyncTime(objName), accountMgr.CurrentAccountId); }, OnGetNamedObj<T>, objName);
				}
				else
				{
					T[] objsFromServer = syncMethod(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, GetLastSyncTime(objName), accountMgr.CurrentAccountId);
					ParseNamedObjectFromServer<T>(objsFromServer, objName);
				}
			}
			catch(Exception e)
			{
				// Logged and rethrown, so the caller still sees the failure after the console
				// trace.
				Console.WriteLine("Exception getting vehicles from server\n" + e);
				throw;
			}
		}

		public void OnGetNamedObj<T>(IAsyncResult mar) where T : BaseEntity, new()
		{
			// AsyncState carries the fetched array and AsyncState2 the object name supplied to
			// Utility.GetResult.
			var ar = mar as MyAsyncResult;
			try
			{
				T[] objsFromServer = ar.AsyncState as T[];
				ParseNamedObjectFromServer<T>(objsFromServer, ar.AsyncState2.ToString());
			}
			catch(Exception e)
			{
				Console.WriteLine("Exception getting vehicles from server\n" + e);
				throw;
			}
		}

		public void ParseNamedObjectFromServer<T>(T[] objs, String objName) where T : BaseEntity, new()
		{
			// The seed lies ten years back, so the first record's last_modified normally replaces
			// it; if every record were older, the saved sync time would be that seed plus one
			// second.
			DateTime maxTime = DateTime.UtcNow.AddYears(-10);
			string accountId = accountMgr.CurrentAccountId;
			foreach(var vehObj in objs)
			{
				// Records are stored with the Synced status, so the local copy matches the
				// server's.
				vehObj.sync_status = (int)SyncStatus.Synced;
				// The existence check and the write share one lock, so another thread using the
				// same connection cannot insert the same id between them.
				lock(sqliteMgr.Conn) { 
					//check if exists on client
					if(sqliteMgr.Conn.Table<T>().Where(u => u.id == vehObj.id).Any())
					{
						sqliteMgr.Conn.Update(vehObj);
					}
					else
					{
						sqliteMgr.Conn.Insert(vehObj);
					}
				}
				// Tracks the newest modification time in the batch; it becomes the lower bound for
				// the next fetch.
				if(maxTime < vehObj.last_modified) maxTime = vehObj.last_modified;
			}
			//save last modified time...for future queries
			if(objs.Count() == 0) { SendObjectSyncedFromServer(objs); return; }

			// The sync row lookup and the write happen under one lock, so two batches of the same
			// type cannot both find no row and insert duplicates.
			lock(sqliteMgr.Conn) {
				// There is one DataSyncObj row per account and object name, and it holds the point
				// from which the next fetch resumes.
				if(sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == objName).Any())
				{
					DataSyncObj syncObj = sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == objName).First();
					// One second past the newest record: if the latest record was modified at
					// 10:00:00, the next fetch starts at 10:00:01.
					syncObj.sync_time = maxTime.AddSeconds(1d);
					// The in-memory cache is updated together with the table, so GetLastSyncTime
					// and the database agree.
					lock(lastSyncTimeDict) { lastSyncTimeDict[objName] = syncObj.sync_time; }
					sqliteMgr.Conn.Update(syncObj);
				}
				//need to save new stuff
				else
				{
					// This is the first sync of this object type for the account, so a new row is
					// created with a fresh GUID as its id.
					DataSyncObj paramObj = new DataSyncObj();
					paramObj.id = Guid.NewGuid().ToString();
					paramObj.account_id = accountMgr.CurrentAccountId;
					paramObj.sync_time = maxTime.AddSeconds(1d);
					lock(lastSyncTimeDict) { lastSyncTimeDict[objName] = paramObj.sync_time; }
					paramObj.obj_name = objName;
					sqliteMgr.Conn.Insert(paramObj);
				}
			}


			// Listeners are told only after the records and the new sync time are saved.
			SendObjectSyncedFromServer(objs);
		}
		//caller is responsible for providing a proper framework through which the service can communicate with the server
		public void SyncFarmsFromServer(bool asynchronous, IZennoRioDataCloudService serv = null)
		{
			if(serv == null)
				serv = service;

			// The service default is applied before this check, but nothing is fetched without a
			// current account.
			if(accountMgr.CurrentAccountId == "") return;

			try
			{
				if(asynchronous)
				{
					// The service instance is passed as state, and OnGetFarms reads it back from
					// AsyncState2.
					Utility.GetResult(() => { return serv.GetFarmsByDate(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, GetLastSyncTime("Farm"), accountMgr.CurrentAccountId); }, OnGetFarms, serv);
				}
				else
				{
					Farm[] farmsFromServer = serv.GetFarmsByDate(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, GetLastSyncTime("Farm"), accountMgr.CurrentAccountId);
					ParseFarmsFromServer(farmsFromServer);
				}
			}
			catch(Exception e)
			{
				Console.WriteLine("Exception getting farms from server\n" + e);
				throw;
			}
		}

		public void OnGetFarms(IAsyncResult mar)
		{
			var ar = mar as MyAsyncResult;
			try
			{
				var serv = (IZennoRioDataCloudService)ar.AsyncState2;
				Farm[] farmsFromServer = ar.AsyncState as Farm[];
				ParseFarmsFromServer(farmsFromServer);
			}
			catch(Exception e)
			{
				Console.WriteLine("Exception getting farms from server\n" + e);
				throw;
			}
		}

		/// <summary>
		/// This follows the same upsert and sync-time steps as ParseNamedObjectFromServer, with the
		/// key fixed to "Farm"; an empty batch still sends the notification.
		/// </summary>
		public void ParseFarmsFromServer(Farm[] farms)
		{
			DateTime maxTime = DateTime.UtcNow.AddYears(-10);
			string accountId = accountMgr.CurrentAccountId;
			foreach(var farm in farms)
			{
				farm.sync_status = (int)SyncStatus.Synced;
				lock(sqliteMgr.Conn) { 
				//check if exists on client
				if(sqliteMgr.Conn.Table<Farm>().Where(u => u.id == farm.id).Any())
				{
					sqliteMgr.Conn.Update(farm);
				}
				else
				{
					sqliteMgr.Conn.Insert(farm);
				}
				}
				if(maxTime < farm.last_modified) maxTime = farm.last_modified;
			}
			//save last modified time...for future queries
			if(farms.Count() == 0) { SendObjectSyncedFromServer(farms); return; }

			lock(sqliteMgr.Conn) {
				if(sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == "Farm").Any())
				{
					DataSyncObj farmSyncObj = sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == "Farm").First();
					farmSyncObj.sync_time = maxTime.AddSeconds(1d);
					lock(lastSyncTimeDict) { lastSyncTimeDict["Farm"] = farmSyncObj.sync_time; }
					sqliteMgr.Conn.Update(farmSyncObj);
				}
				else
				{
					DataSyncObj paramObj = new DataSyncObj();
					paramObj.id = Guid.NewGuid().ToString();
					paramObj.account_id = accountMgr.CurrentAccountId;
					paramObj.sync_time = maxTime.AddSeconds(1d);
					lock(lastSyncTimeDict) { lastSyncTimeDict["Farm"] = paramObj.sync_time; }
					paramObj.obj_name = "Farm";
					sqliteMgr.Conn.Insert(paramObj);
				}
			}
			
			SendObjectSyncedFromServer(farms);
		}

		/// <summary>
		/// Casts the result to Client[] and hands it to ParseClientsFromServer.
		/// </summary>
		public void OnGetClients(IAsyncResult mar)
		{
			var ar = mar as MyAsyncResult;
			try
			{
				var serv = (IZennoRioDataCloudService)ar.AsyncState2;
				Client[] clientsFromServer = ar.AsyncState as Client[];
				ParseClientsFromServer(clientsFromServer);
			}
			catch(Exception e)
			{
				Console.WriteLine("Exception getting clients from server\n" + e);
				throw;
			}
		}

		/// <summary>
		/// This follows the same upsert and sync-time steps under the "Client" key, but an empty
		/// batch leaves the sync row untouched and sends no notification.
		/// </summary>
		public void ParseClientsFromServer(Client[] clients)
		{
			DateTime maxTime = DateTime.UtcNow.AddYears(-10);
			string accountId = accountMgr.CurrentAccountId;
			foreach(var client in clients)
			{
				client.sync_status = (int)SyncStatus.Synced;
				lock(sqliteMgr.Conn) { 
				//check if exists on client
				if(sqliteMgr.Conn.Table<Client>().Where(u => u.id == client.id).Any())
				{
					sqliteMgr.Conn.Update(client);
				}
				else
				{
					sqliteMgr.Conn.Insert(client);
				}
				}
				if(maxTime < client.last_modified) maxTime = client.last_modified;
			}
			//save last modified time...for future queries
			if(clients.Count() > 0)
			{
				// This lock covers only the sync row; the client records above were written under
				// separate locks, one record at a time.
				lock(sqliteMgr.Conn) {
					if(sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == "Client").Any())
					{
						DataSyncObj clientSyncObj = sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == "Client").First();
						clientSyncObj.sync_time = maxTime.AddSeconds(1d);
						lock(lastSyncTimeDict) { lastSyncTimeDict["Client"] = clientSyncObj.sync_time; }
						sqliteMgr.Conn.Update(clientSyncObj);
					}
					else
					{
						DataSyncObj paramObj = new DataSyncObj();
						paramObj.id = Guid.NewGuid().ToString();
						paramObj.account_id = accountMgr.CurrentAccountId;
						paramObj.sync_time = maxTime.AddSeconds(1d);
						lock(lastSyncTimeDict) { lastSyncTimeDict["Client"] = paramObj.sync_time; }
						paramObj.obj_name = "Client";
						sqliteMgr.Conn.Insert(paramObj);
					}
				}
				if(clients.Length > 0)
					SendObjectSyncedFromServer(clients);
			}
		}

		/// <summary>
		/// Unlike the farm version, the account check comes before the default service is chosen;
		/// the outcome is the same.
		/// </summary>
		public void SyncImplementsFromServer(bool asynchronous, IZennoRioDataCloudService serv = null)
		{
			if(accountMgr.CurrentAccountId == "") return;
			if(serv == null)
				serv = service;

			try
			{
				if(asynchronous)
				{
					// Results go to OnGetImplements, which reads the array from AsyncState and
					// passes it to ParseImplementsFromServer, the parse step for the "Implement"
					// key.
					Utility.GetResult(() => { return serv.GetImplementsByDate(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, GetLastSyncTime("Implement"), accountMgr.CurrentAccountId); }, OnGetImplements, serv);
				}
				else
				{
					Implement[] implementsFromServer = serv.GetImplementsByDate(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, GetLastSyncTime("Implement"), accountMgr.CurrentAccountId);
					ParseImplementsFromServer(implementsFromServer);
				}
			}
			catch(Exception e)
			{
				Console.WriteLine("Exception getting implements from server\n" + e);
				throw;
			}
		}

		/// <summary>
		/// This handles the asynchronous path for implements; any exception from parsing is logged
		/// and then rethrown.
		/// </summary>
		void OnGetImplements(IAsyncResult mar)
		{
			var ar = mar as MyAsyncResult;
			try
			{
				var serv = (IZennoRioDataCloudService)ar.AsyncState2;
				Implement[] implementsFromServer = ar.AsyncState as Implement[];
				ParseImplementsFromServer(implementsFromServer);
			}
			catch(Exception e)
			{
				Console.WriteLine("Exception getting implements from server\n" + e);
				throw;
			}
		}
	}
}
