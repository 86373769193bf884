/*
 * A transparent menu activity that asks whether a scouting image should come from the camera or
 * the gallery. Each of the three buttons, Cancel included, finishes with Result.Ok and stores its
 * enumScoutingImageMenuButtons value as an int under the "Button" extra. The caller tells Cancel
 * apart only by that value.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace ZennoRio
{
    [Activity(Label = "View", Theme = "@style/Theme.Transparent")]
    public class ScoutingImageMenuActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.activity_scouting_image_menu);

            SetupButtons();
        }

        private void SetupButtons()
        {
            var btnLiveView = FindViewById<Button>(Resource.Id.btnLiveView);
            btnLiveView.Click += delegate
            {
                CreateIntent(enumScoutingImageMenuButtons.Camera);
            };

            var btnGallery = FindViewById<Button>(Resource.Id.btnGallery);
            btnGallery.Click += delegate
            {
                CreateIntent(enumScoutingImageMenuButtons.Gallery);
            };

            var btnCancel = FindViewById<Button>(Resource.Id.btnCancel);
            btnCancel.Click += delegate
            {
                CreateIntent(enumScoutingImageMenuButtons.Cancel);
            };
        }

        /// <summary>
        /// The caller has to read "Button" with GetIntExtra and cast the int back to the enum.
        /// </summary>
        private void CreateIntent(enumScoutingImageMenuButtons button)
        {
            var intent = new Intent();
            intent.PutExtra("Button", (int)button);

            SetResult(Result.Ok, intent);

            Finish();
        }
    }
}
