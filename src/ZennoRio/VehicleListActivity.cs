/*
 * Shows the account's vehicles in a VehicleListView. OnCreate inflates the layout, gives the list
 * an empty-state message and initializes it, and OnResume asks the base class to refresh.
 * RefreshComplete and ThreadRunSync override base-class hooks: the first redraws the list, and the
 * second pulls vehicles from the server through SyncMgr over a sync-service connection.
 */
using Android.App;
using Android.OS;
using Android.Views;
using ZennoRio.SetupTab;

namespace ZennoRio
{
    /// <summary>
    /// Lists the account's vehicles. Tapping a row edits it.
    /// </summary>
    [Activity(Label = "Vehicles")]
    public class VehicleListActivity : ListActivityBase<DataModel.Vehicle>
    {
        VehicleListView listView;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.VehicleListActivity);

            listView = FindViewById<VehicleListView>(Resource.Id.VehicleList);
            listView.SetEmptyView(listView.Parent, Resource.String.press__button_to_add_new_items);
            listView.Initialize();
        }

        protected override void OnResume()
        {
            base.OnResume();
            Refresh(null);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The base class sees every item first, but its answer is ignored: true is returned
            // whatever was picked, and only menuAdd starts an add.
            base.OnOptionsItemSelected(item);
            if (item.ItemId == Resource.Id.menuAdd)
            {
                listView.Add();
            }
            return true;
        }

        public override void RefreshComplete()
        {
            base.RefreshComplete();
            listView.Refresh();
        }

        public override void ThreadRunSync()
        {
            var service = SyncServiceConnectionFactory.GetConnection();
            SyncMgr.Instance.SyncVehiclesFromServer(true, service);
        }
    }
}
