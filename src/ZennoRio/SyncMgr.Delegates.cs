using System;
using Android.Content;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Telephony;
using DataModel;
using Android.OS;
using Android.Provider;
using SQLite;
using System.Xml.Serialization;
namespace ZennoRio
{
    /// <summary>
    /// This class is used for syncing with server.
    /// </summary>
    public partial class SyncMgr
    {
        /// <summary>
        /// Shared by the four login and sync delegates of SyncMgr.ScoutingGrain, so a handler can tell a
        /// network failure apart from any other failure.
        /// </summary>
        public enum LoginSyncStatus{FAILURE, SUCCESS, NETWORK_FAILURE};

        public delegate void DoneLoadingJobs();
        public delegate void InboxRefreshed(InboxRefreshedArgs args);
        /// <summary>
        /// The date is nullable, so handlers must accept null.
        /// </summary>
        public delegate void SetUpDateUpdateDel(DateTime? date);
        public delegate void SyncingHistoryStatus(bool status);
        public delegate void ScoutingSyncComplete(ScoutingInfo[] scouting);

        /// <summary>
        /// The Begin half of the .NET Begin/End async pattern: the same arguments as the
        /// synchronous form, plus the AsyncCallback to run on completion and a caller state object.
        /// </summary>
        public delegate IAsyncResult SyncNamedObjectFromServerAsync(string usrname, string pass, int database, DateTime lastSync, string account_id, AsyncCallback callback, object obj);
        public delegate T[] SyncNamedObjectFromServer<T>(string usrname, string pass, int database, DateTime lastSync, string account_id);
        /// <summary>
        /// The End half: takes the IAsyncResult returned by the Begin call and yields the same
        /// array type as the synchronous form.
        /// </summary>
        public delegate T[] EndAsyncNamedObj<T>(IAsyncResult result);

    }
}
