/*
 * A transparent picker activity that shows a date picker, a time picker or both, and returns the
 * chosen value as a string. The pickers start from the incoming "DateTime" string, or from the
 * current local time when that extra is null or empty. The "Type" extra selects the mode: 0 or
 * missing shows only the date, 1 only the time, and any other value shows both.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace ZennoRio
{
    [Activity(Label = "Select Date/Time", Theme = "@style/Theme.Transparent")]
    public class DateTimeSelectActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.activity_dt_select);

            SetupButtons();
        }

        private void SetupButtons()
        {
            var dapDate = FindViewById<DatePicker>(Resource.Id.dapDate);
            var tipTime = FindViewById<TimePicker>(Resource.Id.tipTime);
            DateTime dt;

            var value = Intent.GetStringExtra("DateTime");
            if (!string.IsNullOrEmpty(value))
            {
                // DateTime.Parse uses the current culture and throws on text it cannot read.
                dt = DateTime.Parse(value);
            }
            else
            {
                dt = DateTime.Now;
            }

            var selectionType = Intent.GetIntExtra("Type", 0);
            switch (selectionType)
            {
                case 0: // Date only.
                    tipTime.Visibility = ViewStates.Gone;
                    break;
                case 1: // Time only
                    dapDate.Visibility = ViewStates.Gone;
                    break;
            }

            // Android months are zero-based, so month 3 is passed as 2.
            dapDate.Init(dt.Year, dt.Month - 1, dt.Day, null);
            tipTime.CurrentHour = (Java.Lang.Integer)dt.Hour;
            tipTime.CurrentMinute = (Java.Lang.Integer)dt.Minute;

            var btnOk = FindViewById<Button>(Resource.Id.btnOk);
            btnOk.Click += delegate
            {
                // The result has the form yyyy-MM-dd followed by hour:minute without zero padding,
                // so 9 hours 7 minutes becomes "9:7". Both parts are sent even when one of the
                // pickers is hidden.
                CreateIntent($"{dapDate.DateTime.ToString("yyyy-MM-dd")} {tipTime.CurrentHour.ToString()}:{tipTime.CurrentMinute.ToString()}");
            };
        }

        private void CreateIntent(string dateTime)
        {
            var intent = new Intent();
            intent.PutExtra("DateTime", dateTime);

            SetResult(Result.Ok, intent);

            Finish();
        }
    }
}
