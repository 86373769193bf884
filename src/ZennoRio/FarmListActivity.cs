/*
 * Lists the current account's farms for the current client and lets the user pick one as the
 * active farm or edit it. Tapping a row starts SelectEditMenuActivity with the row's index as the
 * request code, and OnActivityResult uses that code to find the farm again before acting on the
 * "Button" extra. Each resume calls Refresh; the ThreadRunSync override pulls farms from the sync
 * service and RefreshComplete reloads the list view.
 */
using System;
using SQLite;

using Android.App;
using Android.Content;
using Android.Views;
using Android.OS;
using Android.Util;
using Android.Widget;
using Android.Graphics;
using Android.Locations;
using Android.Runtime;
using System.Linq.Expressions;

using ZennoRio.GeneralControls;
using ZennoRio.Helpers;
using ZennoRio.GeneralControls.Base;
using ZennoRio.SetupTab;

using DataModel;
using DorteTro;

namespace ZennoRio
{
    [Activity(Label = "Farms")]
    public class FarmListActivity : ListActivityBase<Farm>
    {
        private FarmListView listView;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.FarmListActivity);
            listView = FindViewById<FarmListView>(Resource.Id.ActiveList);

            GetSelectedId();

            listView.SetEmptyView(listView.Parent, Resource.String.EmptyList);
            listView.OnClick += listView_OnClick;
            listView.Initialize();
        }

        protected override void OnResume()
        {
            base.OnResume();
            Refresh(null);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            base.OnOptionsItemSelected(item);
            int button = item.ItemId;

            if (button == Resource.Id.menuAdd)
            {
                // New farms need a current client, because FarmListViewDetails takes a new farm's
                // client_id from it.
                if (AccountMgr.Instance.CurrentClient == null)
                {
                    MessageBox mb = new MessageBox(this);
                    mb.Info(Resource.String.FarmNotAllowTitle, Resource.String.FarmNotAllowMsg);
                }
                else
                {
                    listView.Add();
                }
            }

            return true;
        }


        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (resultCode != Result.Ok)
            {
                return;
            }

            // requestCode carries the row index given in listView_OnClick; a null item ends
            // handling.
            Farm item = listView.GetItemFromIndex(requestCode);

            if (item == null)
            {
                return;
            }

            // A missing extra reads as -1, which matches no case, so nothing happens.
            enumSelectEditMenuButtons button = (enumSelectEditMenuButtons)data.GetIntExtra("Button", -1);

            switch (button)
            {
                case enumSelectEditMenuButtons.Select:
                    // After the current farm changes, all overlays are removed, reset and
                    // initialised again in that order, then the list closes.
                    AccountMgr.Instance.SetCurrentFarm(item);
                    Overlays.OverlayMgr.Instance.RemoveAllOverlay();
                    Overlays.OverlayMgr.Instance.Reset();
                    Overlays.OverlayMgr.Instance.Initialize();
                    Finish();
                    break;

                case enumSelectEditMenuButtons.Edit:
                    listView.Edit(item);
                    break;
            }
        }

        public override void RefreshComplete()
        {
            base.RefreshComplete();
            listView.Refresh();
        }

        public override void ThreadRunSync()
        {
            IZennoRioDataCloudService service = SyncServiceConnectionFactory.GetConnection();
            SyncMgr.Instance.SyncFarmsFromServer(true, service);
        }

        private void GetSelectedId()
        {
            if (AccountMgr.Instance.CurrentFarm != null)
            {
                listView.SelectId = AccountMgr.Instance.CurrentFarm.id;
            }
        }

        private void listView_OnClick(object sender, ListViewArgs<Farm> e)
        {
            int index = listView.GetIndexFromItem(e.Item);
            Intent intent = new Intent(this, typeof(SelectEditMenuActivity));
            // The index, not the farm id, is the request code, so the list must keep the same
            // order until the result returns.
            StartActivityForResult(intent, index);
        }
    }
}
