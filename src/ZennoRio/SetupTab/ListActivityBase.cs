/*
 * Base for list activities over T that ends the refresh animation when a sync delivers objects of
 * the matching type, listening to the sync manager only between OnStart and OnStop.
 */
using System;

using Android.App;
using Android.Views;

namespace ZennoRio.SetupTab
{
    public abstract class ListActivityBase<T> : ActivityBase
    {
        #region Activity Override
        protected override void OnStart()
        {
            base.OnStart();
            SyncMgr.Instance.OnObjectsSyncedFromServer += HandleOnObjectsSyncedFromServer;
        }

        protected override void OnStop()
        {
            base.OnStop();
            SyncMgr.Instance.OnObjectsSyncedFromServer -= HandleOnObjectsSyncedFromServer;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Finish();
        }
        #endregion

        #region Implement Fake Virtual
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            this.MenuInflater.Inflate(Resource.Menu.FarmDetailActionBar, menu);
            return true;
        }
        #endregion

        public virtual void RefreshComplete()
        {
            AnimateRefreshEnd();
        }

        public virtual void HandleOnObjectsSyncedFromServer(object[] obj)
        {
            Type typeDownloaded = obj.GetType();
            // GetType returns the runtime array type; a Field list waits for Boundary[] downloads,
            // so with T = Field a Boundary[] batch refreshes and a Field[] batch is ignored.
            Type typeOfThisView = typeof(T[]);

            if (typeOfThisView == typeof(DataModel.Field[]))
                typeOfThisView = typeof(DataModel.Boundary[]);

            if (typeDownloaded != typeOfThisView)
                return;

            // RefreshComplete touches the UI, so it is posted to the UI thread.
            RunOnUiThread(() => {
                RefreshComplete();
            });
        }
    }
}
