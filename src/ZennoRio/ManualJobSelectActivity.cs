using Android.App;
using Android.Content;
using Android.OS;
using ZennoRio.MapTab.ManualJob;

namespace ZennoRio
{
    /// <summary>
    /// Lists the account's manual jobs. A row opens ManualJobActivity for that job, whose id is
    /// passed in the "Id" extra.
    /// </summary>
    [Activity(Label = "Manual Jobs")]
    public class ManualJobSelectActivity : ActivityBase
    {
        private ManualJobListView listView;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.ManualJobSelectActivity);

            listView = FindViewById<ManualJobListView>(Resource.Id.ManualJobList);
            listView.SetEmptyView(listView.Parent);
            listView.OnClick += (sender, e) =>
            {
                var intent = new Intent(this, typeof(ManualJobActivity));
                intent.PutExtra("Id", e.Item.id);
                StartActivity(intent);
            };
            listView.Initialize();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Picks up jobs edited or deleted in ManualJobActivity.
            listView.Refresh();
        }
    }
}
