/*
 * Builds a display summary of a job from the local SQLite tables, and pulls inbox messages from
 * the cloud service into the local database before rebuilding the account's in-memory inbox.
 * SyncInboxFromCloud hands a GetMessages request to Utility.GetResult with OnReceivedMessages as
 * its callback. That callback inserts or updates messages and account invites under the connection
 * lock and advances the stored "Message" sync time. It then calls ReloadInbox, unless
 * Utility.DeletingMessages is set, in which case incoming messages are queued in
 * pendingUpdatesDict instead of written. SyncingInbox keeps a second sync from starting while one
 * is outstanding.
 */
using ZennoRio;
using Android.Content;
using Android.Widget;
using DataModel;
using JobStatus = DataModel.Job.JobStatus;
using System;
using System.Collections.Generic;
using System.Linq;
using DorteTro;
using SQLite;
using System.Threading;

namespace ZennoRio
{
    /// <summary>
    /// Repsonsible for all data exchange
    /// </summary>
    public partial class SyncMgr
    {
        /// <summary>
        /// Fills a HistoryDetails from the job and the activity, field, crop and session rows it
        /// points to, reading everything under the connection lock and mapping the rest afterwards.
        /// </summary>
        public HistoryDetails ReloadWorkHistoryElement(Job job)
        {
            HistoryDetails _details = new HistoryDetails();

            Activity activity = null;
            Field field = null;
            Crop crop = null;
            double area = 0;

            // The shared connection is locked for the whole set of queries so they do not
            // interleave with other threads using it.
            lock (sqliteMgr.Conn)
            {
                var _job = job;

                _details._id = _job.id;
                var _dateAdded = _job.date_added;
                IEnumerable<Activity> activityList = null;
                // Count() and ElementAt(0) each run the query, and the first matching row is
                // taken; with no match activity stays null.
                activityList = sqliteMgr.Conn.Table<Activity>().Where(u => u.id == _job.activity_id);
                if (activityList.Count() > 0)
                {
                    activity = activityList.ElementAt(0);
                }
                IEnumerable<Field> fieldList = null;
                fieldList = sqliteMgr.Conn.Table<Field>().Where(u => u.id == _job.field_id);
                if (fieldList.Count() > 0)
                {
                    field = fieldList.ElementAt(0);
                }
                IEnumerable<Crop> cropList = null;
                cropList = sqliteMgr.Conn.Table<Crop>().Where(u => u.id == _job.crop_id);
                if (cropList.Count() > 0)
                {
                    crop = cropList.ElementAt(0);
                }
                IEnumerable<JobSession> jobSessionList = null;
                jobSessionList = sqliteMgr.Conn.Table<JobSession>().Where(u => u.job_id == _job.id);
                // Sessions are visited oldest first by last_modified, so _dateAdded ends as the
                // newest session's time, or stays job.date_added when there are none. Example:
                // sessions of 1.5 and 2.0 area modified at 09:00 and 11:00 give area 3.5 and date
                // 11:00.
                foreach (JobSession session in jobSessionList.OrderBy(o => o.last_modified))
                {
                    area += session.worked_area;
                    _dateAdded = session.last_modified;
                }
                // DateTime.ToLocalTime treats an Unspecified kind as UTC, so the stored time is
                // shown in the device's zone.
                _details._dateAdded = _dateAdded.ToLocalTime();
            }

            _details._fieldID = job.field_id;
            if (activity != null)
            {
                _details._activity = activity.name;
            }
            else
            {
                // Placeholder labels are used when the referenced row was not found.
                _details._activity = "Unknown Activity";
            }
            if (field != null)
            {
                _details._field = field.field_name;
            }
            else
            {
                _details._field = "Unknown Field";
            }
            if (crop != null)
            {
                _details._crop = crop.name;
            }
            else
            {
                _details._crop = "Unknown Crop";
            }
            _details._area = area;
            // Manual jobs report their own area_worked in place of the session sum; GPS jobs keep
            // the sum.
            if (job != null && job.job_type == (int)Job.JobType.Manual)
            {
                _details._area = job.area_worked;
            }
            _details.sync_status = job.sync_status;

            // Any job_type other than Manual is reported as Gps.
            if (job.job_type == (int)Job.JobType.Manual)
                _details._jobType = Job.JobType.Manual;
            else
                _details._jobType = Job.JobType.Gps;
            // Any status other than Completed is reported as Pending.
            if (job.status == (int)Job.JobStatus.Completed)
                _details._jobStatus = JobStatus.Completed;
            else
                _details._jobStatus = JobStatus.Pending;
            _details.dueDate = job.due_date;

            return _details;
        }

        /**************************************************Messaging Sync****************************************/
        #region Messaging Sync
        public event InboxRefreshed OnInboxRefresehed;

        /// <summary>
        /// Serialises the background threads started by ReloadInbox so two reloads cannot clear and
        /// refill the shared inbox dictionaries at once.
        /// </summary>
        private readonly object inboxReloadLock = new object();

        public void SyncInboxFromCloud()
        {
            try
            {
                // Returns at once if a sync is still outstanding or there is no current account id
                // (null or empty).
                if (SyncingInbox == true)
                    return;
                if (accountMgr.CurrentAccountId == null || accountMgr.CurrentAccountId == "")
                    return;

                
                // The flag is cleared by OnReceivedMessages once the reply is handled, or by the
                // catch below if the request could not be started.
                SyncingInbox = true;
                Utility.GetResult(() => {
                    // Sends the user's credentials, the database name, the last "Message" sync
                    // time and the user id; OnReceivedMessages later reads the result and service
                    // back from the IAsyncResult it receives.
                    return service.GetMessages(accountMgr.User.usr_email, accountMgr.User.password, SqliteDatabaseMgr.Database, GetLastSyncTime("Message"), accountMgr.User.id);
                }, OnReceivedMessages, service);
            }
            catch (Exception exc)
            {
                // On failure the inbox is still rebuilt from local data and the flag reset so a
                // later sync can run.
                ReloadInbox();
                SyncingInbox = false;
            }
        }

        public void OnReceivedMessages(IAsyncResult mar)
        {
            // AsyncState carries the returned message array and AsyncState2 the service instance.
            MyAsyncResult myasyncResult = mar as MyAsyncResult;
            IZennoRioDataCloudService service = (IZennoRioDataCloudService)myasyncResult.AsyncState2;
            try
            {
                DataModel.Message[] array_msg = myasyncResult.AsyncState as DataModel.Message[];

                DateTime recent_time;
                DateTime utcNow = DateTime.UtcNow;
                // Starts ten years in the past as a floor and is raised to the newest
                // last_modified among the received messages.
                recent_time = utcNow.AddYears(-10);


                string accountId = accountMgr.CurrentAccountId;
                lock (sqliteMgr.Conn)
                {
                    foreach (DataModel.Message msg in array_msg)
                    {
                        if (recent_time < msg.last_modified)
                        {
                            recent_time = msg.last_modified;
                        }
                        {
                            // Pending ArchivableMessage updates keyed by last_modified;
                            // SortedList.Add throws if that key is already present, and the outer
                            // catch then ends handling of this batch.
                            SortedList<DateTime, object> messageUpdateList = pendingUpdatesDict["ArchivableMessage"];

                            // A message with an unknown id is stored as Synced, or queued while
                            // messages are being deleted.
                            if (sqliteMgr.Conn.Table<ArchivableMessage>().Where(u => u.id == msg.id).Any() == false)
                            {
                                ArchivableMessage message = new ArchivableMessage(msg);
                                message.sync_status = (int)ArchivableMessage.SyncStatus.Synced;
                                if (Utility.DeletingMessages == true)
                                {
                                    lock (pendingUpdatesDict)
                                    {
                                        bool mayInsert = true; //prevents wrongfully arcived messages from being unarchived
                                        // A queued entry with the same text and tag_id blocks the
                                        // new one from being queued.
                                        foreach (KeyValuePair<DateTime, object> kp in messageUpdateList)
                                        {
                                            ArchivableMessage m = kp.Value as ArchivableMessage;
                                            if (m.message_text == message.message_text && m.tag_id == message.tag_id)
                                            {
                                                mayInsert = false;
                                                break;
                                            }
                                        }
                                        if (mayInsert == true)
                                            messageUpdateList.Add(message.last_modified, message);
                                    }
                                }
                                else
                                    sqliteMgr.Conn.Insert(message);
                            }
                            else
                            {
                                var _message = sqliteMgr.Conn.Table<ArchivableMessage>().Where(u => u.id == msg.id).First();
                                // An existing row is replaced only if it has no local changes
                                // (still Synced) and the server copy is newer.
                                if (_message.sync_status == (int)ArchivableMessage.SyncStatus.Synced && msg.last_modified > _message.last_modified)
                                {
                                    _message = new ArchivableMessage(msg);
                                    _message.sync_status = (int)ArchivableMessage.SyncStatus.Synced;
                                    if (Utility.DeletingMessages == true)
                                    {
                                        lock (pendingUpdatesDict)
                                        {
                                            bool mayInsert = true;//prevents wrongfully arcived messages from being unarchived
                                            foreach (KeyValuePair<DateTime, object> kp in messageUpdateList)
                                            {
                                                ArchivableMessage m = kp.Value as ArchivableMessage;
                                                if (m.message_text == _message.message_text && m.tag_id == _message.tag_id)
                                                {
                                                    mayInsert = false;
                                                    break;
                                                }
                                            }
                                            if (mayInsert == true)
                                                messageUpdateList.Add(_message.last_modified, _message);
                                        }
                                    }
                                    else
                                        sqliteMgr.Conn.Update(_message);
                                }
                            }
                        }

                        // Invite messages carry an AccountInvite that is inserted or updated by
                        // the same newer-and-Synced rule, whether or not deletion is in progress.
                        if (msg.message_type == (int)DataModel.Message.MessageType.AccountInvite)
                        {
                            var invite = msg.AccountInvite;
                            invite.sync_status = (int)AccountInvite.SyncStatus.Synced;
                            if (sqliteMgr.Conn.Table<AccountInvite>().Where(u => u.id == invite.id).Any() == false)
                            {
                                sqliteMgr.Conn.Insert(invite);
                            }
                            else
                            {
                                var _invite = sqliteMgr.Conn.Table<AccountInvite>().Where(u => u.id == invite.id).First();
                                if (_invite.sync_status == (int)AccountInvite.SyncStatus.Synced && invite.last_modified > _invite.last_modified)
                                {
                                    sqliteMgr.Conn.Update(invite);
                                }
                            }
                        }
                    }
                }
                // The sync time moves only when messages arrived; it is set one second past the
                // newest last_modified, e.g. 10:15:00 becomes 10:15:01, so the next request starts
                // just after it.
                if (array_msg.Count() > 0)
                {
                    lock (sqliteMgr.Conn)
                    {
                        // The existing "Message" row for this account is updated, otherwise a new
                        // row with a fresh Guid is inserted; lastSyncTimeDict is kept in step
                        // under its own lock.
                        if (sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == "Message").Any() == true)
                        {
                            var data_sync_obj = sqliteMgr.Conn.Table<DataSyncObj>().Where(u => u.account_id == accountId && u.obj_name == "Message").First();
                            data_sync_obj.sync_time = recent_time.AddSeconds(1);
                            lock (lastSyncTimeDict)
                            {
                                lastSyncTimeDict[data_sync_obj.obj_name] = data_sync_obj.sync_time;
                            }
                            sqliteMgr.Conn.Update(data_sync_obj);
                        }
                        else
                        {
                            var data_sync_obj = new DataSyncObj();
                            data_sync_obj.id = Guid.NewGuid().ToString();
                            data_sync_obj.account_id = accountMgr.CurrentAccountId;
                            data_sync_obj.sync_time = recent_time.AddSeconds(1);
                            lock (lastSyncTimeDict)
                            {
                                lastSyncTimeDict["Message"] = data_sync_obj.sync_time;
                            }
                            data_sync_obj.obj_name = "Message";
                            sqliteMgr.Conn.Insert(data_sync_obj);
                        }
                    }
                }
                // Records when the inbox was last refreshed, in local time, and persists the
                // settings row.
                if (accountMgr.CurrentAccountSettings != null)
                {
                    lock (AccountSettings.InboxUpdateTimeObj)
                    {
                        accountMgr.CurrentAccountSettings.InboxUpdateTime = DateTime.Now;
                    }
                    lock (sqliteMgr.Conn)
                        sqliteMgr.Conn.Update(accountMgr.CurrentAccountSettings);
                }
            }
            catch (Exception exc)
            {

            }
            // Reached whether or not processing threw, so the flag is always released. While
            // deletion is in progress the reload is skipped and queued updates stay in
            // pendingUpdatesDict.
            SyncingInbox = false;
            if (Utility.DeletingMessages == true)
                return;
            ReloadInbox();
        }

        public void ReloadInbox()
        {
            // Builds the active and archived sets in local dictionaries first, so the connection
            // lock is not held while the shared collections change.
            Dictionary<string, InboxMsg> _tempDictMessages = new Dictionary<string, InboxMsg>();
            Dictionary<string, InboxMsg> _tempDictArchivedMessages = new Dictionary<string, InboxMsg>();
            AccountInvite invite = null;
            string usr_email = accountMgr.User.usr_email;

            List<ArchivableMessage> list_msgArch = new List<ArchivableMessage>();

            lock (sqliteMgr.Conn)
            {
                // Only rows not deleted and belonging to the current user's email are read, newest
                // date_added first; ToList materialises them so the loop can run further queries
                // on the same connection.
                foreach (var msgArch in sqliteMgr.Conn.Table<ArchivableMessage>().Where(u => u.is_deleted == false && u.user_id == usr_email).OrderByDescending(s => s.date_added).ToList())
                {
                    // Reset each pass so an invite from an earlier message does not carry over to
                    // the next one.
                    invite = null;
                    if (msgArch.is_archived == false)
                    {
                        if (msgArch.message_type == (int)DataModel.Message.MessageType.AccountInvite)
                        {
                            // For invite messages tag_id holds the invite id; the result is null
                            // if the invite is missing or deleted.
                            invite = sqliteMgr.Conn.Table<AccountInvite>().Where(u => u.is_deleted == false && u.id == msgArch.tag_id).FirstOrDefault();
                        }
                        _tempDictMessages.Add(msgArch.id, new InboxMsg(invite, msgArch));
                    }
                    else
                    {
                        if (msgArch.message_type == (int)DataModel.Message.MessageType.AccountInvite)
                        {
                            invite = sqliteMgr.Conn.Table<AccountInvite>().Where(u => u.is_deleted == false && u.id == msgArch.tag_id).FirstOrDefault();
                        }
                        _tempDictArchivedMessages.Add(msgArch.id, new InboxMsg(invite, msgArch));
                    }
                }
            }

            (new Thread(() =>
            {
            // Runs on a new thread, so ReloadInbox returns before the shared dictionaries are
            // replaced.
            lock (inboxReloadLock)
            {
            accountMgr.CurrentAccountInboxMessages.Clear();
            foreach (var tempMessage in _tempDictMessages.ToList())
            {
                // Keys already present are skipped rather than added twice, which would make
                // Dictionary.Add throw.
                if (accountMgr.CurrentAccountInboxMessages.ContainsKey(tempMessage.Key))
                    continue;
                accountMgr.CurrentAccountInboxMessages.Add(tempMessage.Key, tempMessage.Value);
            }

            accountMgr.CurrentAccountInboxArchivedMessages.Clear();
            foreach (var tempMessage in _tempDictArchivedMessages.ToList())
            {
                if (accountMgr.CurrentAccountInboxArchivedMessages.ContainsKey(tempMessage.Key))
                    continue;
                accountMgr.CurrentAccountInboxArchivedMessages.Add(tempMessage.Key, tempMessage.Value);
            }

            // The event is raised on this background thread with the live dictionaries, not
            // copies, after both have been refilled.
            if (OnInboxRefresehed != null)
                OnInboxRefresehed(new InboxRefreshedArgs(accountMgr.CurrentAccountInboxMessages, accountMgr.CurrentAccountInboxArchivedMessages));
            }
            })).Start();
        }
        #endregion
    }
}
