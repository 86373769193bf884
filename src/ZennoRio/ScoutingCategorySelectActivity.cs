using Android.App;
using Android.Content;
using Android.OS;

namespace ZennoRio
{
    /// <summary>
    /// Picks a scouting category and returns its name in the "Name" extra. The bool extra
    /// "ShowAll" puts a "View All Records" row first.
    /// </summary>
    [Activity(Label = "Scouting")]
    public class ScoutingCategorySelectActivity : ActivityBase
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.ScoutingCategorySelectActivity);

            var listView = FindViewById<ScoutingCategoryListView>(Resource.Id.ScoutingCategoryList);
            listView.SetEmptyView(listView.Parent);
            listView.OnClick += (sender, e) =>
            {
                var intent = new Intent();
                intent.PutExtra("Name", e.Item.name);
                SetResult(Result.Ok, intent);
                Finish();
            };
            listView.Initialize(Intent.GetBooleanExtra("ShowAll", false));
        }
    }
}
