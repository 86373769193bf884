/*
 * A transparent menu activity that asks which kind of job to add and reports the choice back to
 * the activity that started it. Each of the five buttons, Cancel included, finishes with Result.Ok
 * and stores its enumAddJobMenuButtons value as an int under the "Button" extra. The caller
 * therefore has to read that extra to tell Cancel apart from a real choice.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace ZennoRio
{
    [Activity(Label = "Select Job", Theme = "@style/Theme.Transparent")]
    public class AddJobMenuActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.activity_add_job_menu);

            SetupButtons();
        }

        private void SetupButtons()
        {
            var btnManual = FindViewById<Button>(Resource.Id.btnManual);
            btnManual.Click += delegate
            {
                CreateIntent(enumAddJobMenuButtons.ManualRecord);
            };

            var btnGps = FindViewById<Button>(Resource.Id.btnGps);
            btnGps.Click += delegate
            {
                CreateIntent(enumAddJobMenuButtons.GpsRecord);
            };

            var btnScouting = FindViewById<Button>(Resource.Id.btnScouting);
            btnScouting.Click += delegate
            {
                CreateIntent(enumAddJobMenuButtons.ScoutingRecord);
            };

            var btnGrainTracking = FindViewById<Button>(Resource.Id.btnGrainTracking);
            btnGrainTracking.Click += delegate
            {
                CreateIntent(enumAddJobMenuButtons.GrainTrackingRecord);
            };

            var btnCancel = FindViewById<Button>(Resource.Id.btnCancel);
            btnCancel.Click += delegate
            {
                CreateIntent(enumAddJobMenuButtons.Cancel);
            };
        }

        /// <summary>
        /// The enum travels as its int value, so the caller reads it with GetIntExtra and casts it
        /// back. Leaving with the system Back button sets no intent, and the result is not Ok.
        /// </summary>
        private void CreateIntent(enumAddJobMenuButtons button)
        {
            var intent = new Intent();
            intent.PutExtra("Button", (int)button);

            SetResult(Result.Ok, intent);

            Finish();
        }
    }
}
