using Android.App;
using Android.Content;
using Android.OS;

namespace ZennoRio
{
    /// <summary>
    /// Picks one of the current farm's fields and returns its id in the "Id" extra.
    /// </summary>
    [Activity(Label = "Select Field")]
    public class FieldSelectActivity : ActivityBase
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.FieldListActivity);

            var listView = FindViewById<FieldListView>(Resource.Id.FieldList);
            listView.SetEmptyView(listView.Parent);
            listView.OnClick += (sender, e) =>
            {
                var intent = new Intent();
                intent.PutExtra("Id", e.Item.id);
                SetResult(Result.Ok, intent);
                Finish();
            };
            listView.Initialize();
        }
    }
}
