/*
 * Pushes locally stored business views, messages, scouting entries, grain tracking entries and
 * purchased products to the cloud data service. Each Sync...ToServer method sends the user's
 * email, password and SqliteDatabaseMgr.Database with the record, either directly or through
 * Utility.GetResult with an On... callback that reads the InsertStatus from the MyAsyncResult's
 * AsyncState. Both paths hand that status to a Process... method, which finds the local row by the
 * status Id under a lock on sqliteMgr.Conn, sets sync_status to 1, saves it and announces it
 * through SendObjectSyncedToServer. The SyncAllPending... methods collect rows still at
 * sync_status 0, oldest last_modified first, and feed them one by one until StopThreads is set.
 * Business views are handled apart: their outcome is only reported through SendBizViewAdded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZennoRio.AccountManagement;
using DorteTro;
using DataModel;

namespace ZennoRio
{
	public partial class SyncMgr
	{
		/// <summary>
		/// Syncs the biz view to server.
		/// </summary>
		/// <param name="biz">Biz.</param>
		/// <param name="asynchronous">If set to <c>true</c> asynchronous.</param>
		/// <param name="serv">Serv.</param>
		public void SyncBizViewToServer(BizView biz, bool asynchronous, IZennoRioDataCloudService serv = null)
		{
			// A null service falls back to this.service, so callers may target another service
			// instance for a single call.
			if (serv == null)
			{
				serv = this.service;
			}
			try
			{
				if (asynchronous)
				{
					// The delegate reads the credentials and database name when it runs, not when
					// it is created, so they reflect the state at call time of the service
					// request.
					Utility.GetResult<object>(delegate() { return serv.AddBizView(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, biz); }, OnAddBizView, serv);
				}
				else
				{
					InsertStatus insertStat = serv.AddBizView(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, biz);
					// Only the Success flag is passed on; no local row is marked for business
					// views.
					SendBizViewAdded(insertStat.Success);
				}
			}
			catch (Exception ex)
			{
				// Unlike the other Sync methods, a failure here is reported as false and swallowed
				// rather than rethrown.
				SendBizViewAdded(false);
				System.Console.WriteLine("Exception adding BizView to server\n" + ex.ToString());
			}
		}

		private void OnAddBizView(IAsyncResult mar)
		{
			MyAsyncResult myar = mar as MyAsyncResult;
			IZennoRioDataCloudService serv = (IZennoRioDataCloudService)myar.AsyncState2;
			try
			{
				// If AsyncState is not an InsertStatus, insertStat is null, reading Success
				// throws, and the catch reports false.
				InsertStatus insertStat = myar.AsyncState as InsertStatus;

				SendBizViewAdded(insertStat.Success);
			}
			catch (Exception ex)
			{
				System.Console.WriteLine("Exception adding BizView to server\n" + ex.ToString());
				SendBizViewAdded(false);
			}
		}

		/// <summary>
		/// Syncs the message to server.
		/// </summary>
		/// <param name="msg">Message.</param>
		/// <param name="asynchronous">If set to <c>true</c> asynchronous.</param>
		/// <param name="serv">Serv.</param>
		public void SyncMessageToServer(Message msg, bool asynchronous, IZennoRioDataCloudService serv = null)
		{
			if (serv == null)
			{
				serv = this.service;
			}

			try
			{
				if (asynchronous)
				{
					// OnUpdateMessage receives the completed call; the service is also passed so
					// the callback can cast it back from AsyncState2.
					Utility.GetResult<object>(delegate() { return serv.UpdateMessage(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, msg); }, OnUpdateMessage, serv);
				}
				else
				{
					InsertStatus insertStat = serv.UpdateMessage(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, msg);
					this.ProcessMessageSyncToServer(insertStat);
				}
			}
			catch (Exception ex)
			{
				System.Console.WriteLine("Exception in updating message to server\n" + ex.ToString());
				// Rethrowing lets the caller see the failure; inside SyncAllPendingMessagesToCloud
				// it ends the loop, leaving later messages unsent until the next run.
				throw;
			}
		}

		/// <summary>
		/// A status with Success false leaves the local row at sync_status 0, so the next pending
		/// run will send it again.
		/// </summary>
		private void ProcessMessageSyncToServer(InsertStatus insertStat)
		{
			if (insertStat.Success)
			{
				ArchivableMessage msg = null;

				// The existence check, the fetch and the update run under one lock, so other code
				// that locks the same connection cannot change the row between them.
				lock (sqliteMgr.Conn)
				{
					if ((from u in sqliteMgr.Conn.Table<ArchivableMessage>()
					     where u.id == insertStat.Id
					     select u).Any())
					{
						msg = (from u in sqliteMgr.Conn.Table<ArchivableMessage>()
						       where u.id == insertStat.Id
						       select u).First();

						// Setting 1 takes the row out of the sync_status == 0 query in
						// SyncAllPendingMessagesToCloud.
						msg.sync_status = 1;

						sqliteMgr.Conn.Update(msg);
					}
				}

				// The notification is raised outside the lock and only when a local row matched
				// the returned Id.
				if (msg != null)
				{
					SendObjectSyncedToServer(msg);
				}

				// The inbox refresh runs after every successful update, even when no local row
				// matched.
				this.SyncInboxFromServer(true, false);
			}
		}



		/// <summary>
		/// Fires when the async task of updating the message in the cloud completes.
		/// </summary>
		/// <param name="mar">Asynchronous result</param>
		public void OnUpdateMessage(IAsyncResult mar)
		{
			MyAsyncResult myar = mar as MyAsyncResult;

			try
			{
				IZennoRioDataCloudService serv = (IZennoRioDataCloudService)myar.AsyncState2;
				InsertStatus insertStat = myar.AsyncState as InsertStatus;

				this.ProcessMessageSyncToServer(insertStat);
			}
			catch (Exception ex)
			{
				System.Console.WriteLine("Exception in updating message to server\n" + ex.ToString());
				throw;
			}
		}


		/// <summary>
		/// Syncs all pending messages to the cloud.
		/// </summary>
		/// <param name="asynchronous">If set to <c>true</c> asynchronous.</param>
		/// <param name="serv">Serv.</param>
		private void SyncAllPendingMessagesToCloud(bool asynchronous, IZennoRioDataCloudService serv = null)
		{
			string accountId = accountMgr.User.id;
			// retrieve all archive-able messages that have not been synced before
			List<ArchivableMessage> lstMessages = new List<ArchivableMessage>();

			lock (sqliteMgr.Conn)
			{
				// Messages are not filtered by account here, unlike scouting and grain tracking;
				// ordering by last_modified sends the oldest changes first.
				lstMessages = (from u in sqliteMgr.Conn.Table<ArchivableMessage>()
				               where u.sync_status == 0
				               orderby u.last_modified
				               select u).ToList();
			}

			foreach (ArchivableMessage arcMessage in lstMessages)
			{
				// The stop flag is checked before each item, so a request already started is not
				// interrupted.
				if (StopThreads)
				{
					return;
				}
				// Each stored message is converted to a Message before sending; the local row is
				// only changed later by ProcessMessageSyncToServer.
				Message msg = new Message(arcMessage);
				this.SyncMessageToServer(msg, asynchronous, serv);
			}
		}



		/// <summary>
		/// Syncs the scouting to server.
		/// </summary>
		/// <param name="scoutInf">Scout inf.</param>
		/// <param name="asynchronous">If set to <c>true</c> asynchronous.</param>
		/// <param name="serv">Serv.</param>
		public void SyncScoutingToServer(ScoutingInfo scoutInf, bool asynchronous, IZennoRioDataCloudService serv = null)
		{
			if (serv == null)
			{
				serv = this.service;
			}
			try
			{
				// The upload object is a ScoutingInfoDet built from the entry; its imageData is
				// filled only when an image file exists for the entry's id.
				ScoutingInfoDet scoutDet = new ScoutingInfoDet(scoutInf);
				if (Utility.ImageExists(Utility.GetImagePath(scoutInf.id)))
				{
					scoutDet.imageData = Utility.ReadImageFile(Utility.GetImagePath(scoutInf.id));
				}

				if (asynchronous)
				{
					Utility.GetResult<object>(delegate() { return serv.AddScoutingInfo(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, scoutDet); }, OnAddScoutingInfo, serv);
				}
				else
				{
					InsertStatus insertStat = serv.AddScoutingInfo(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, scoutDet);
					// In the synchronous path the status is processed on the calling thread before
					// this method returns.
					this.ProcessScoutingSyncToServer(insertStat);
				}
			}
			catch (Exception ex)
			{
				System.Console.WriteLine("Exception in add scouting entry\n" + ex.ToString());
				// Rethrowing stops SyncAllPendingScoutingToCloud at this entry, so later entries
				// wait for the next run.
				throw;
			}
		}


		/// <summary>
		/// The transaction total update at the end runs for every status, including when Success is
		/// false.
		/// </summary>
		private void ProcessScoutingSyncToServer(InsertStatus insertStat)
		{
			if (insertStat.Success)
			{
				ScoutingInfo scoutingEntry = null;

				lock (sqliteMgr.Conn)
				{
					if ((from u in sqliteMgr.Conn.Table<ScoutingInfo>()
					     where u.id == insertStat.Id
					     select u).Any())
					{
						scoutingEntry = (from u in sqliteMgr.Conn.Table<ScoutingInfo>()
						                 where u.id == insertStat.Id
						                 select u).First();

						scoutingEntry.sync_status = 1;
						// Scouting rows record added_to_server as well as sync_status, which
						// purchased products and messages do not.
						scoutingEntry.added_to_server = true;
						sqliteMgr.Conn.Update(scoutingEntry);

						//update the total transaction log
						subMgr.UpdateTotalTransactions(accountMgr.CurrentAccountId);
					}
				}

				if (scoutingEntry != null)
				{
					SendObjectSyncedToServer(scoutingEntry);
				}
			}

			//update the total transaction log
			subMgr.UpdateTotalTransactions(accountMgr.CurrentAccountId);
		}


		/// <summary>
		/// Called with the MyAsyncResult produced by Utility.GetResult for AddScoutingInfo; errors
		/// are logged and rethrown on the callback's thread.
		/// </summary>
		public void OnAddScoutingInfo(IAsyncResult mar)
		{
			MyAsyncResult myar = mar as MyAsyncResult;

			try
			{
				IZennoRioDataCloudService serv = (IZennoRioDataCloudService)myar.AsyncState2;
				InsertStatus insertStat = myar.AsyncState as InsertStatus;

				this.ProcessScoutingSyncToServer(insertStat);
			}
			catch (Exception ex)
			{
				System.Console.WriteLine("Exception in add scouting entry\n" + ex.ToString());
				throw;
			}
		}


		/// <summary>
		/// Syncs all pending scouting entries to the cloud.
		/// </summary>
		/// <param name="asynchronous">If set to <c>true</c> asynchronous.</param>
		/// <param name="serv">Serv.</param>
		private void SyncAllPendingScoutingToCloud(bool asynchronous, IZennoRioDataCloudService serv = null)
		{
			string accountId = accountMgr.CurrentAccountId;
			List<ScoutingInfo> lstScoutingInf = new List<ScoutingInfo>();

			lock (sqliteMgr.Conn)
			{
				// Entries of other accounts or with an empty type_id or category_id are skipped
				// and stay at sync_status 0, so this method never sends them.
				lstScoutingInf = (from u in sqliteMgr.Conn.Table<ScoutingInfo>()
				                  where u.sync_status == 0 && u.account_id == accountId && u.type_id != "" && u.category_id != ""
				                  orderby u.last_modified
				                  select u).ToList();
			}

			foreach (ScoutingInfo scoutInfo in lstScoutingInf)
			{
				if (StopThreads)
				{
					return;
				}
				this.SyncScoutingToServer(scoutInfo, asynchronous, serv);
			}
		}


		/// <summary>
		/// Syncs the grain tracking to server.
		/// </summary>
		/// <param name="info">Info.</param>
		/// <param name="asynchronous">If set to <c>true</c> asynchronous.</param>
		/// <param name="serv">Serv.</param>
		public void SyncGrainTrackingToServer(GrainTracking info, bool asynchronous, IZennoRioDataCloudService serv = null)
		{
			if (serv == null)
			{
				serv = this.service;
			}
			try
			{
				// The image comes from the applied image path, not the scouting image path, and is
				// stored on info itself, so the caller's object carries the image data afterwards.
				if (Utility.ImageExists(Utility.GetAppliedImagePath(info.id)))
				{
					info.imageData = Utility.ReadImageFile(Utility.GetAppliedImagePath(info.id));
				}

				if (asynchronous)
				{
					Utility.GetResult<object>(
						delegate()
                    {
						// Grain tracking also sends Site.ZennoRio along with the credentials and
						// database name.
						return serv.SaveGrainTracking(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, Site.ZennoRio, info);
					}, OnAddGrainTrackingInfo, serv);
				}
				else
				{
					InsertStatus insertStat = serv.SaveGrainTracking(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, Site.ZennoRio, info);
					// The status goes through the same processing as the asynchronous callback, so
					// both paths update the local row alike.
					this.ProcessGrainTrackingSyncToServer(insertStat);
				}
			}
			catch (Exception ex)
			{
				System.Console.WriteLine("Exception in SyncGrainTrackingToServer\n" + ex.ToString());
				throw;
			}
		}

		/// <summary>
		/// Same flow as scouting: mark the matching row synced and added to the server, notify,
		/// then refresh the transaction total whatever the status.
		/// </summary>
		private void ProcessGrainTrackingSyncToServer(InsertStatus insertStat)
		{
			if (insertStat.Success)
			{
				GrainTracking grainTrackingInfo = null;
				lock (sqliteMgr.Conn)
				{
					if ((from u in sqliteMgr.Conn.Table<GrainTracking>()
					     where u.id == insertStat.Id
					     select u).Any())
					{
						grainTrackingInfo = (from u in sqliteMgr.Conn.Table<GrainTracking>()
						                     where u.id == insertStat.Id
						                     select u).First();

						grainTrackingInfo.sync_status = 1;
						// added_to_server is set together with sync_status so both flags show the
						// row reached the server.
						grainTrackingInfo.added_to_server = true;
						sqliteMgr.Conn.Update(grainTrackingInfo);

						//update the total transaction log
						subMgr.UpdateTotalTransactions(accountMgr.CurrentAccountId);
					}
				}

				if (grainTrackingInfo != null)
				{
					SendObjectSyncedToServer(grainTrackingInfo);
				}
			}

			//update the total transaction log
			subMgr.UpdateTotalTransactions(accountMgr.CurrentAccountId);
		}

		
		/// <summary>
		/// Called when grain tracking info sync has happened asynchronously.
		/// </summary>
		/// <param name="mar">Mar.</param>
		public void OnAddGrainTrackingInfo(IAsyncResult mar)
		{
			MyAsyncResult myar = mar as MyAsyncResult;

			try
			{
				// The service cast from AsyncState2 is not used further; only the InsertStatus
				// drives the processing.
				IZennoRioDataCloudService serv = (IZennoRioDataCloudService)myar.AsyncState2;
				InsertStatus insertStat = myar.AsyncState as InsertStatus;

				this.ProcessGrainTrackingSyncToServer(insertStat);
			}
			catch (Exception ex)
			{
				System.Console.WriteLine("Exception in OnAddGrainTrackingInfo\n" + ex.ToString());
				throw;
			}
		}



		/// <summary>
		/// Syncs all pending grain tracking info to cloud.
		/// </summary>
		/// <param name="asynchronous">If set to <c>true</c> asynchronous.</param>
		/// <param name="serv">Serv.</param>
		private void SyncAllPendingGrainTrackingToCloud(bool asynchronous, IZennoRioDataCloudService serv = null)
		{
			string accountId = accountMgr.CurrentAccountId;

			List<GrainTracking> lstGrainTrackInf = new List<GrainTracking>();

			lock (sqliteMgr.Conn)
			{
				// Only rows of the current account with sync_status 0 are selected, oldest
				// last_modified first; there is no type or category filter here.
				lstGrainTrackInf = (from u in sqliteMgr.Conn.Table<GrainTracking>()
				                    where u.sync_status == 0 && u.account_id == accountId
				                    orderby u.last_modified
				                    select u).ToList();
			}

			foreach (GrainTracking info in lstGrainTrackInf)
			{
				if (StopThreads)
				{
					return;
				}
				// An exception rethrown by SyncGrainTrackingToServer ends this loop, leaving the
				// remaining entries for a later run.
				this.SyncGrainTrackingToServer(info, asynchronous, serv);
			}
		}


		/// <summary>
		/// Syncs the purch prod to server.
		/// </summary>
		/// <param name="purchProd">Purch prod.</param>
		/// <param name="asynchronous">If set to <c>true</c> asynchronous.</param>
		/// <param name="serv">Serv.</param>
		public void SyncPurchProdToServer(PurchasedProduct purchProd, bool asynchronous, IZennoRioDataCloudService serv = null)
		{
			if (serv == null)
			{
				serv = this.service;
			}
			try
			{
				if (asynchronous)
				{
					// The purchased product is sent as it is, with no image data, and
					// OnInsertPurchasedProd handles the returned status.
					Utility.GetResult<object>(delegate() { return serv.InsertPurchasedProduct(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, purchProd); }, OnInsertPurchasedProd, serv);
				}
				else
				{
					InsertStatus insertStat = serv.InsertPurchasedProduct(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, purchProd);
					this.ProcessPurchProdSyncToServer(insertStat);
				}
			}
			catch (Exception ex)
			{
				System.Console.WriteLine("Exception syncing purchased prod\n" + ex.ToString());
				throw;
			}
		}

		/// <summary>
		/// Purchased products are only marked with sync_status 1; no added_to_server flag and no
		/// transaction total update happen here.
		/// </summary>
		private void ProcessPurchProdSyncToServer(InsertStatus insertStat)
		{
			if (insertStat.Success)
			{
				PurchasedProduct purchProd = null;

				lock (sqliteMgr.Conn)
				{
					if ((from u in sqliteMgr.Conn.Table<PurchasedProduct>()
					     where u.id == insertStat.Id
					     select u).Any())
					{
						purchProd = (from u in sqliteMgr.Conn.Table<PurchasedProduct>()
						             where u.id == insertStat.Id
						             select u).First();

						purchProd.sync_status = 1;
						sqliteMgr.Conn.Update(purchProd);
					}
				}

				// The notification fires only when a local row with the returned Id was found and
				// updated.
				if (purchProd != null)
				{
					SendObjectSyncedToServer(purchProd);
				}
			}
		}

		/// <summary>
		/// Call back for successful insert of purchased product to cloud service
		/// </summary>
		/// <param name="mar">Mar.</param>
		public void OnInsertPurchasedProd(IAsyncResult mar)
		{
			MyAsyncResult myar = mar as MyAsyncResult;

			try
			{
				IZennoRioDataCloudService serv = (IZennoRioDataCloudService)myar.AsyncState2;
				InsertStatus insertStat = myar.AsyncState as InsertStatus;

				// An InsertStatus missing from AsyncState makes insertStat null, and reading
				// Success in ProcessPurchProdSyncToServer throws into the catch below.
				this.ProcessPurchProdSyncToServer(insertStat);
			}
			catch (Exception ex)
			{
				System.Console.WriteLine("Exception in syncing purchased product\n" + ex.ToString());
				throw;
			}
		}
	}
}
