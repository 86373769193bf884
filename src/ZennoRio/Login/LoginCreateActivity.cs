/*
 * Offers the create-account and sign-in choices after making sure static reference data is in the
 * local database. InitialSync does nothing when the Country table already has rows. Otherwise it
 * needs the host to be reachable. If it is not, a retry or cancel box appears: retry calls
 * InitialSync again and cancel finishes the activity. When the host is reachable, it shows a sync
 * dialog, runs the sync manager's static load on a background task, and dismisses the dialog when
 * that task ends.
 */
using System;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using SQLite;
using ZennoRio.Helpers;

using DataModel;

namespace ZennoRio.Login
{
    /// <summary>
    /// Create account, sign-in login page
    /// </summary>
    [Activity(Theme="@style/Theme.LoginCreate")]			
    public class LoginCreateActivity : ActivityBase
    {
        /// <summary>
        /// Created by InitialSync just before a load starts and dismissed by AsyncInitComplete.
        /// Null until the first load.
        /// </summary>
        SyncDialogProgressBar pgbSync;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            UnregisterBroadcast();

            SetContentView(Resource.Layout.LoginCreateLayout);

            Button btnCreate = FindViewById<Button>(Resource.Id.btnCreateAccount);
            btnCreate.Click += new EventHandler(btnCreate_Click);
            Button btnSignIn = FindViewById<Button>(Resource.Id.btnSignIn);
            btnSignIn.Click += new EventHandler(btnSignIn_Click);

            InitialSync();
        }

        void btnCreate_Click(object sender, EventArgs e)
        {
            StartActivity(typeof(CreateAccountActivity));
        }

        void btnSignIn_Click(object sender, EventArgs e)
        {
            StartActivity(typeof(LoginActivity));
        }

        private delegate void OnComplete();

        /// <summary>
        /// Used as the task's continuation, which works because Task implements IAsyncResult. It
        /// runs whether the load finished or threw, so the dialog is closed in both cases.
        /// </summary>
        private void AsyncInitComplete(IAsyncResult result)
        {
            RunOnUiThread(() =>
                {
                    pgbSync.Dismiss();
                });
        }

        /// <summary>
        /// Only Cancel and Retry act; any other button leaves the screen as it is.
        /// </summary>
        private void MessageBoxComplete(object sender, OnMessageButtonClickArg arg)
        {
            switch (arg.button)
            {
                case enumMessageButtons.Cancel:
                    Finish();
                    break;

                case enumMessageButtons.Retry:
                    InitialSync();
                    break;

                default:
                    break;
            }

        }

        public void InitialSync()
        {
            lock (SqliteDatabaseMgr.Instance.Conn)
            {
                // Country rows show that static data is already loaded, so a repeat call, such as
                // OnCreate running again, returns here without a network check.
                if (SqliteDatabaseMgr.Instance.Conn.Table<Country>().Count() > 0) return; 
            }

            if (!Reachability.IsHostReachable())
            {
                MessageBox msgBox = new MessageBox(this);
                msgBox.OnMessageButtonClick += MessageBoxComplete;
                msgBox.RetryCancel(Resource.String.LoginCreate_SyncRequiredDesc, Resource.String.LoginCreate_SyncRetry);

                return; 
            }

            pgbSync = new SyncDialogProgressBar(this);
            pgbSync.Show();
            // A fresh empty UserInfo replaces any previous user before the static load begins.
            AccountMgr.Instance.User = new UserInfo();
            // The private OnComplete delegate only wraps AsynchStaticLoad so Task.Run can start
            // it.
            OnComplete onComplete = new OnComplete(SyncMgr.Instance.AsynchStaticLoad);
            // AsynchStaticLoad runs on a thread-pool thread, and AsyncInitComplete runs after it
            // on a background thread too. That is why the dismiss is posted back with
            // RunOnUiThread.
            System.Threading.Tasks.Task.Run(() => onComplete()).ContinueWith(AsyncInitComplete);
            
        }
    }
}
