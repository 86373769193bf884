using Android.App;
using Android.Content;
using Android.OS;
using ZennoRio.MapTab;
using ZennoRio.MapTab.ManualJob;

namespace ZennoRio
{
    /// <summary>
    /// Lists the jobs and scouting records of the field given in the "FieldId" extra. A row opens
    /// its record, passing the record id in the "Id" extra.
    /// </summary>
    [Activity(Label = "Field Jobs")]
    public class FieldJobsSelectActivity : ActivityBase
    {
        private FieldJobsListView listView;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.FieldJobsSelectActivity);

            listView = FindViewById<FieldJobsListView>(Resource.Id.FieldJobsList);
            listView.FieldId = Intent.GetStringExtra("FieldId");
            listView.SetEmptyView(listView.Parent);
            listView.OnClick += (sender, e) =>
            {
                // Type 2 is a scouting record; the other rows are manual jobs.
                var intent = new Intent(this, e.Item.Type == 2 ? typeof(ScoutingActivity) : typeof(ManualJobActivity));
                intent.PutExtra("Id", e.Item.id);
                StartActivity(intent);
            };
            listView.Initialize();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Picks up records edited or deleted in the screen opened from a row.
            listView.Refresh();
        }
    }
}
