/*
 * Runs the crop input list screen. It loads a blank settings layout and sets up the
 * CropInputListView inside it, then reloads that list through the base class each time the screen
 * resumes. The add menu item goes to the list view's Add, and the sync override pulls crop inputs
 * from the server over a new service connection.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ZennoRio;
using ZennoRio.SetupTab;

namespace ZennoRio
{
    [Activity(Label = "Crop Inputs")]
    public class CropInputListActivity : ListActivityBase<DataModel.CropInput>
    {
        CropInputListView listView;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.SettingsPageLayout_Blank);

            listView = FindViewById<CropInputListView>(Resource.Id.listView);
            // Shows the empty-list message in the list's parent container when the list has no
            // rows.
            listView.SetEmptyView(listView.Parent, Resource.String.EmptyCropInputListMsg);
            // Needs the view found above, because Initialize queries the database and attaches the
            // adapter to this instance.
            listView.Initialize();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Refreshes on every return to the foreground, not only on first creation.
            Refresh(null);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            base.OnOptionsItemSelected(item);
            var id = item.ItemId;
            if (id == Resource.Id.menuAdd)
            {
                listView.Add();
            }
            // Returns true for every menu item, after the base handler has run, whether or not the
            // item was the add command.
            return true;
        }

        public override void RefreshComplete()
        {
            base.RefreshComplete();
            // Redraws the list view once the base class reports that its refresh is done.
            listView.Refresh();
        }

        public override void ThreadRunSync()
        {
            // Gets a new service connection on each sync call.
            var service = SyncServiceConnectionFactory.GetConnection();
            SyncMgr.Instance.SyncCropInputsFromServer(true, service);
        }
    }
}
