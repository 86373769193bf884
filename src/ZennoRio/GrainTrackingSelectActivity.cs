using Android.App;
using Android.Content;
using Android.OS;
using ZennoRio.MapTab;

namespace ZennoRio
{
    /// <summary>
    /// Lists the account's grain tickets. A row opens GrainTrackingActivity for that ticket, whose
    /// id is passed in the "Id" extra.
    /// </summary>
    [Activity(Label = "Grain Tracking")]
    public class GrainTrackingSelectActivity : ActivityBase
    {
        private GrainTrackingListView listView;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.GrainTrackingSelectActivity);

            listView = FindViewById<GrainTrackingListView>(Resource.Id.GrainTrackingList);
            listView.SetEmptyView(listView.Parent);
            listView.OnClick += (sender, e) =>
            {
                var intent = new Intent(this, typeof(GrainTrackingActivity));
                intent.PutExtra("Id", e.Item.id);
                StartActivity(intent);
            };
            listView.Initialize();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Picks up tickets edited or deleted in GrainTrackingActivity.
            listView.Refresh();
        }
    }
}
