using System;
using Android.Content;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Telephony;
using DataModel;
using System.Web.Script.Serialization;
using Android.OS;
using Android.Provider;
using SQLite;
using System.Xml.Serialization;
using GooglePlayServices;
using Agdnav.Protobuf;
namespace ZennoRio
{
    /// <summary>
    /// This class is used for syncing with server.
    /// </summary>
    public partial class SyncMgr
    {
        /// <summary>
        /// Shared by the four login and sync delegates below, so a handler can tell a network
        /// failure apart from any other failure.
        /// </summary>
        public enum LoginSyncStatus{FAILURE, SUCCESS, NETWORK_FAILURE};

        public delegate void StaticSyncFromServDelegate(LoginSyncStatus status);
        public delegate void InitialSyncFromServDelegate(LoginSyncStatus status);
        public delegate void LoginSyncDelegate(LoginSyncStatus status);
        public delegate void SwitchAccountsSyncDelegate(LoginSyncStatus status);
        public delegate void AccountAccessChanged();
        public delegate void AccountAccessRefreshed();
        public delegate void DoneLoadingJobs();
        public delegate void AccountInviteAdded(bool status);
        public delegate void AccountInviteAccepted(bool status);
        public delegate void AccountInviteAcceptDecline(bool status);
        public delegate void LiveViewRefreshed();
        public delegate void InboxRefreshed();
        public delegate void BizViewAdded(bool status);
        public delegate void BizViewRefreshed();
        /// <summary>
        /// The date is nullable, so handlers must accept null.
        /// </summary>
        public delegate void SetUpDateUpdateDel(DateTime? date);
        public delegate void SyncingUserDataStatus(bool status);
        public delegate void SyncingHistoryStatus(bool status);
        public delegate void SyncingScoutingStatus(bool status);
        public delegate void SyncingGrainTrackingStatus(bool status);
        public delegate void BlobDownloaded(BlobFile blob);
        public delegate void AppliedImageDownloaded(AppliedImageData appliedImage);
        public delegate void ScoutingSyncComplete(ScoutingInfo[] scouting);
        public delegate void GrainTrackingSyncComplete(GrainTracking[] item);
        /// <summary>
        /// Untyped results; handlers cast to the expected type.
        /// </summary>
        public delegate void ObjectSyncDelegate(object obj);
        public delegate void ObjectsSyncFromDelegate(object[] obj);
        public delegate void DealerConnectDelegate(bool success, string message);
        public delegate void GetAvailableUsers(UserInfo[] users);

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
