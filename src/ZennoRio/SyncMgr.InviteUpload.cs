/*
 * Pushes locally stored crop inputs, field boundaries and account invites from the SQLite store to
 * the cloud service, and marks each confirmed row as synced by setting its sync_status to 1. Each
 * upload either calls the service directly or goes through Utility.GetResult with an On...
 * callback, and both routes end in the same Process or Parse method, which updates the row under a
 * lock on sqliteMgr.Conn. A boundary upload records which positions it sent in
 * sentBoundaryPositions, so that confirmation marks exactly those. Invite outcomes are reported
 * through events carrying a bool status instead of return values.
 */
using DataModel;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace ZennoRio {
    public partial class SyncMgr {
        #region CropInput to Server
        /// <summary>
        /// Only a successful insert whose id still matches a local row changes anything; a failed
        /// insert or a row deleted in the meantime leaves the store untouched and sends no
        /// notification.
        /// </summary>
        private void ProcessCropInputSyncToServer(InsertStatus insertStat) {
            if(insertStat.Success) {
                CropInput input = null;
                // The Any check runs before First, so a row that has vanished is skipped instead
                // of making First throw.
                lock (sqliteMgr.Conn) { 
                    if(sqliteMgr.Conn.Table<CropInput>().Where(u => u.id == insertStat.Id).Any()) {
                        input = sqliteMgr.Conn.Table<CropInput>().Where(u => u.id == insertStat.Id).First();
                        input.sync_status = 1;
                        sqliteMgr.Conn.Update(input);                        
                    }
                }
                // The notification runs after the lock is released, so its handlers do not hold
                // the connection lock.
                if(input != null)
                    SendObjectSyncedToServer(input);
            }
        }
        /// <summary>
        /// Completion callback for an asynchronous crop input upload; AsyncState carries the
        /// server's InsertStatus, and any exception is logged and then rethrown to whoever invoked
        /// the callback.
        /// </summary>
        public void OnAddCropInput(IAsyncResult mar) {
            MyAsyncResult marx = mar as MyAsyncResult;
            try {
                var service = (DorteTro.IZennoRioDataCloudService)marx.AsyncState2;
                // If AsyncState is not an InsertStatus, the cast gives null and the Success check
                // in ProcessCropInputSyncToServer throws, which ends in the catch below.
                InsertStatus insertStat = marx.AsyncState as InsertStatus;
                ProcessCropInputSyncToServer(insertStat);
            } catch(Exception wex) {
                Console.WriteLine("Exception in add crop input\n" + wex.ToString());
                throw;
            }
        }
        /// <summary>
        /// Takes a snapshot of the current account's unsynced crop inputs, oldest last_modified
        /// first, under the lock, then uploads them one by one outside it, so each upload's own
        /// processing can take the lock.
        /// </summary>
        private void SyncAllPendingCropInputsToCloud(bool asynchronous, DorteTro.IZennoRioDataCloudService serv = null) {
            string accountId = accountMgr.CurrentAccountId;

            List<CropInput> list = new List<CropInput>();
            lock (sqliteMgr.Conn) { 
                list = sqliteMgr.Conn.Table<CropInput>().Where(u => u.sync_status == 0 && u.account_id == accountId).OrderBy(t => t.last_modified).ToList();
            }
            foreach(CropInput i in list) {
                // StopThreads is checked before each item; uploads already started are not undone.
                if(StopThreads) return;
                SyncCropInputToServer(i, asynchronous, serv);
            }
        }
        #endregion
        #region Field to Server
        // Positions sent in the latest boundary upload of each field, keyed by field id.
        private readonly Dictionary<string, List<FieldPosition>> sentBoundaryPositions = new Dictionary<string, List<FieldPosition>>();
        /// <summary>
        /// Builds a Boundary from the field and its unsynced positions in series_id order; a null
        /// serv falls back to the shared service instance.
        /// </summary>
        public void SyncBoundaryToServer(Field fld, bool asynchronous, DorteTro.IZennoRioDataCloudService serv = null) {
            if(serv == null) serv = service;
            try {
                Boundary bound = new Boundary();
                bound.field = fld;

                List<FieldPosition> list = new List<FieldPosition>();
                lock (sqliteMgr.Conn) { 
                    list = sqliteMgr.Conn.Table<FieldPosition>().Where(u => u.field_id == fld.id && u.sync_status == 0).OrderBy(pos => pos.series_id).ToList();
                    // Overwrites any earlier entry for the field, so confirmation marks only the
                    // positions of the most recent upload, e.g. three positions sent, then a
                    // fourth added and sent again, means the second confirmation marks all four
                    // and the first finds no entry.
                    sentBoundaryPositions[fld.id] = list;
                }
                bound.fieldPositions = list.ToArray();

                if(asynchronous) {
                    // The asynchronous path returns at once; OnAddBoundary processes the result
                    // later and receives serv as AsyncState2.
                    Utility.GetResult(() => serv.AddBoundary(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, bound), OnAddBoundary, serv);
                } else {
                    InsertStatus insertStat = serv.AddBoundary(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, bound);
                    ProcessBoundarySyncToServer(insertStat);
                }
            } catch(Exception wex) {
                // The error is logged and rethrown, so a caller looping over fields stops at the
                // first failure.
                Console.WriteLine("Exception in add field\n" + wex.ToString());
                throw;
            }
        }
        /// <summary>
        /// When the server confirms a field that still exists locally, marks the field and its
        /// recorded positions as synced, then notifies outside the lock; a failed insert leaves
        /// everything pending.
        /// </summary>
        private void ProcessBoundarySyncToServer(InsertStatus insertStat) {
            if(insertStat.Success) {
                Field fld = null;
                lock (sqliteMgr.Conn) { 
                    if(sqliteMgr.Conn.Table<Field>().Where(u => u.id == insertStat.Id).Any()) {
                        // The transaction ties the field and its positions together: if any Update
                        // throws, none of the sync_status changes persist.
                        sqliteMgr.Conn.RunInTransaction(() => {
                        fld = sqliteMgr.Conn.Table<Field>().Where(u => u.id == insertStat.Id).First();
                        fld.sync_status = 1;
                        sqliteMgr.Conn.Update(fld);
                        List<FieldPosition> list = null;
                        lock (sqliteMgr.Conn) { 
                            // The inner lock re-enters the monitor this thread already holds, so
                            // it never blocks. Only the positions that were sent are marked.
                            if(!sentBoundaryPositions.TryGetValue(fld.id, out list)) list = new List<FieldPosition>();
                            sentBoundaryPositions.Remove(fld.id);
                        }
                        // These are the objects read at upload time, so each Update writes their
                        // stored values as they were then, with sync_status set to 1.
                        foreach(FieldPosition pos in list) {
                            pos.sync_status = 1;
                            sqliteMgr.Conn.Update(pos);
                        }
                        });
                    }
                }
                // fld stays null when the field row was not found, so no notification goes out.
                if(fld != null)
                    SendObjectSyncedToServer(fld);
            }
        }
        /// <summary>
        /// Completion callback for an asynchronous boundary upload; like OnAddCropInput it logs and
        /// rethrows.
        /// </summary>
        public void OnAddBoundary(IAsyncResult mar) {
            MyAsyncResult marx = mar as MyAsyncResult;
            try {
                var service = (DorteTro.IZennoRioDataCloudService)marx.AsyncState2;
                InsertStatus insertStat = marx.AsyncState as InsertStatus;
                ProcessBoundarySyncToServer(insertStat);
            } catch(Exception wex) {
                Console.WriteLine("Exception in add field\n" + wex.ToString());
                throw;
            }
        }
        /// <summary>
        /// Uploads the current account's fields with sync_status 0, oldest last_modified first,
        /// stopping between fields when StopThreads is set.
        /// </summary>
        private void SyncAllPendingBoundariesToCloud(bool asynchronous, DorteTro.IZennoRioDataCloudService serv = null) {
            string accountId = accountMgr.CurrentAccountId;

            List<Field> list = new List<Field>();
            lock (sqliteMgr.Conn) { 
                list = sqliteMgr.Conn.Table<Field>().Where(u => u.sync_status == 0 && u.account_id == accountId).OrderBy(t => t.last_modified).ToList();
            }
            foreach(Field fld in list) {
                if(StopThreads) return;
                SyncBoundaryToServer(fld, asynchronous, serv);
            }
        }
        /// <summary>
        /// Unlike SyncAllPendingBoundariesToCloud, the query has no account filter, so unsynced
        /// fields of every account are uploaded.
        /// </summary>
        public void SyncAllBoundariesToCloud(bool asynchronous, DorteTro.IZennoRioDataCloudService serv = null) {
            string accountId = accountMgr.CurrentAccountId;
            List<Field> list = new List<Field>();
            lock (sqliteMgr.Conn) {
                list = sqliteMgr.Conn.Table<Field>().Where(u => u.sync_status == 0).OrderBy(t => t.last_modified).ToList();
            }
            foreach(Field fld in list) {
                if(StopThreads) return;
                SyncBoundaryToServer(fld, asynchronous, serv);
            }
        }
        #endregion

        #region AccountInvite to Server

        /// <summary>
        /// Handlers receive true once the server accepts an invite and false on any failure.
        /// </summary>
        public delegate void AccountInviteAdded(bool status);
        public event AccountInviteAdded OnAccountInviteAdded = null;
        void SendAccountInviteAdded(bool status) {
            if(OnAccountInviteAdded != null)
                OnAccountInviteAdded(status);
        }
        /// <summary>
        /// Errors during the call are logged and turned into OnAccountInviteAdded(false) instead of
        /// being rethrown, unlike the boundary and crop input paths.
        /// </summary>
        public void SyncAccountInviteToServer(AccountInvite actInvite, bool asynchronous, DorteTro.IZennoRioDataCloudService serv = null) {
            if(serv == null) serv = service;
            try {
                if(asynchronous) {
                    Utility.GetResult(() => serv.AddAccountInvite(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, actInvite), OnInviteAdded, serv);
                } else {
                    InsertStatus insertStat = serv.AddAccountInvite(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, actInvite);
                    ParseAccountInviteToServer(insertStat);
                }
            } catch(Exception wex) {
                Console.WriteLine("Exception adding Account Invite to server\n" + wex.ToString());
                SendAccountInviteAdded(false);
            }
        }
        /// <summary>
        /// Completion callback for an asynchronous invite upload; AsyncState carries the
        /// InsertStatus, and a failure raises the event with false.
        /// </summary>
        public void OnInviteAdded(IAsyncResult mar) {
            MyAsyncResult marx = mar as MyAsyncResult;
            var service = (DorteTro.IZennoRioDataCloudService)marx.AsyncState2;
            try {
                InsertStatus insertStat = marx.AsyncState as InsertStatus;
                ParseAccountInviteToServer(insertStat);
            } catch(Exception wex) {
                Console.WriteLine("Exception adding Account Invite to server\n" + wex.ToString());
                SendAccountInviteAdded(false);
            }
        }
        /// <summary>
        /// A successful insert reports true even when no local invite has that id; the event fires
        /// while the connection lock is held, so its handlers run inside the lock.
        /// </summary>
        private void ParseAccountInviteToServer(InsertStatus insertStat) {
            if(insertStat.Success) {
                lock (sqliteMgr.Conn) {
                    if(sqliteMgr.Conn.Table<AccountInvite>().Where(u => u.id == insertStat.Id).Any()) {
                        var invite = sqliteMgr.Conn.Table<AccountInvite>().Where(u => u.id == insertStat.Id).First();
                        invite.sync_status = 1;
                        sqliteMgr.Conn.Update(invite);
                    }
                    SendAccountInviteAdded(true);
                }
            } else {
                SendAccountInviteAdded(false);
            }
        }
        #endregion
        /// <summary>
        /// Raised with false only when SyncAcceptedAccountInviteToServer fails while calling the
        /// server.
        /// </summary>
        public delegate void AccountInviteAccepted(bool status);
        public event AccountInviteAccepted OnAccountInviteAccepted = null;
        void SendAccountInviteAccepted(bool status) {
            if(OnAccountInviteAccepted != null)
                OnAccountInviteAccepted(status);
        }
        #region AccepInviteAccountInvite to Server

        /// <summary>
        /// A failure while calling the server raises OnAccountInviteAccepted with false; a failure in
        /// the completion callback is swallowed, and success raises no event.
        /// </summary>
        public void SyncAcceptedAccountInviteToServer(AccountInvite ai, bool asynchronous, DorteTro.IZennoRioDataCloudService serv = null) {
            try {
                if(serv == null) serv = service;
                if(asynchronous) {
                    Utility.GetResult(() => serv.AcceptAccountInvite(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, ai), OnInviteAccepted, serv);
                } else {
                    RegisteredUserData data = serv.AcceptAccountInvite(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, ai);
                    // A null response from the server is ignored by ProcessInviteAccepted.
                    ProcessInviteAccepted(data);
                }
            } catch(Exception) {
                SendAccountInviteAccepted(false);
            }
        }
        /// <summary>
        /// Completion callback for an asynchronous accept; a result that is not RegisteredUserData
        /// casts to null and nothing is applied.
        /// </summary>
        public void OnInviteAccepted(IAsyncResult mar) {
            MyAsyncResult marx = mar as MyAsyncResult;
            var service = (DorteTro.IZennoRioDataCloudService)marx.AsyncState2;
            try {
                RegisteredUserData data = marx.AsyncState as RegisteredUserData;
                ProcessInviteAccepted(data);
            } catch(Exception) {
            }
        }
        /// <summary>
        /// Passes the returned user data to accountMgr.ProcessUserData; null is ignored.
        /// </summary>
        private void ProcessInviteAccepted(RegisteredUserData userData) {
            if(userData != null)
                accountMgr.ProcessUserData(userData);
        }
        #endregion
        public delegate void AccountInviteAcceptDecline(bool status);
        public event AccountInviteAcceptDecline OnAccountInviteAcceptDecline = null;
        void SendAccountAcceptDecline(bool status) {
            if(OnAccountInviteAcceptDecline != null)
                OnAccountInviteAcceptDecline(status);
        }
        #region AccepInviteAccountInvite to Server

        /// <summary>
        /// Sends the invite together with a message to the server; a failure during the call raises
        /// OnAccountInviteAcceptDecline with false, while the outcome of a completed call is
        /// handled by ProcessInviteAcceptDeclined.
        /// </summary>
        public void SyncAcceptDeclineAccountInvite(AccountInvite ai, Message msg, bool asynchronous, DorteTro.IZennoRioDataCloudService serv = null) {
            try {
                if(serv == null) serv = service;
                if(asynchronous) {
                    Utility.GetResult(() => serv.AcceptDeclineAccountInvite(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, ai, msg), OnInviteAcceptDecline, serv);
                } else {
                    UpdatedInviteData data = serv.AcceptDeclineAccountInvite(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, ai, msg);
                    ProcessInviteAcceptDeclined(data);
                }
            } catch(Exception) {
                SendAccountAcceptDecline(false);
            }
        }
        /// <summary>
        /// Completion callback for an asynchronous accept or decline; AsyncState carries the
        /// UpdatedInviteData.
        /// </summary>
        public void OnInviteAcceptDecline(IAsyncResult mar) {
            MyAsyncResult marx = mar as MyAsyncResult;
            var service = (DorteTro.IZennoRioDataCloudService)marx.AsyncState2;
            try {
                UpdatedInviteData data = marx.AsyncState as UpdatedInviteData;
                ProcessInviteAcceptDeclined(data);
            } catch(Exception) {
                SendAccountAcceptDecline(false);
            }
        }
        /// <summary>
        /// On success, stores the returned message as synced, updates the local invite if it
        /// exists, applies the user data for accepted invites, and then raises true; an
        /// unsuccessful response raises no event, and any exception, including a null argument,
        /// raises false.
        /// </summary>
        private void ProcessInviteAcceptDeclined(UpdatedInviteData updatedInviteData) {
            try {
                if(updatedInviteData.Success) {
                    lock (sqliteMgr.Conn) { 
                        // The message is wrapped in an ArchivableMessage, and that object is what
                        // gets written with sync_status 1.
                        ArchivableMessage arch = new ArchivableMessage(updatedInviteData.Msg);
                        arch.sync_status = 1;
                        sqliteMgr.Conn.Update(arch);
                        string actInviteId = updatedInviteData.ActInvite.id;
                        // The server's copy of the invite replaces the local row only when a row
                        // with that id already exists.
                        if(sqliteMgr.Conn.Table<AccountInvite>().Where(u => u.id == actInviteId).Any()) {
                            updatedInviteData.ActInvite.sync_status = 1;
                            sqliteMgr.Conn.Update(updatedInviteData.ActInvite);
                        }
                    }
                    // The user data is applied outside the connection lock, and only when the
                    // invite's status is Accepted.
                    if(updatedInviteData.ActInvite.account_status == (int)AccountInvite.InviteStatus.Accepted) {
                        if(updatedInviteData.RegUserData != null)
                            accountMgr.ProcessUserData(updatedInviteData.RegUserData);
                    }
                    SendAccountAcceptDecline(true);

                }
            } catch(Exception) {
                SendAccountAcceptDecline(false);
            }
        }
        #endregion
        /// <summary>
        /// Handlers receive the bool passed to SendBizViewAdded.
        /// </summary>
        public delegate void BizViewAdded(bool status);
        public event BizViewAdded OnBizViewAdded = null;
        void SendBizViewAdded(bool status) {
            if(OnBizViewAdded != null)
                OnBizViewAdded(status);
        }
    }
}
