/*
 * Fills one manual job row with the activity icon and name, the crop with its worked area, the
 * status icon and name, and the due date. The job comes from the adapter. When none is given, a
 * new empty JobViewModel is used, so UpdateRow still has an object to read.
 */
using System;
using Android.Widget;
using Android.Util;
using Android.Content;
using Android.Graphics.Drawables;
using ZennoRio.Classes;
using ZennoRio.SetupTab;
using Android.Views;
using Android.Runtime;
using ZennoRio.Internationalization;

namespace ZennoRio
{
    public class ManualJobListViewDetails<T> : ListViewDetailsBase<T>
    {
        ImageView imgActivity { get; set; }
        TextView lblActivity { get; set; }
        TextView lblCrop { get; set; }
        ImageView imgStatus { get; set; }
        TextView lblStatus { get; set; }
        TextView lblDate { get; set; }

        public ManualJobListViewDetails(View view, T item = default(T)) : base(view, item)
        {
            if (item == null)
            {
                var baseEntity = new JobViewModel();
                Item = (T)(object)baseEntity;
            }

            imgActivity = view.FindViewById<ImageView>(Resource.Id.imgActivity);
            lblActivity = view.FindViewById<TextView>(Resource.Id.lblActivity);
            lblCrop = view.FindViewById<TextView>(Resource.Id.lblCrop);
            imgStatus = view.FindViewById<ImageView>(Resource.Id.imgStatus);
            lblStatus = view.FindViewById<TextView>(Resource.Id.lblStatus);
            lblDate = view.FindViewById<TextView>(Resource.Id.lblDate);
        }
        
        public override void UpdateRow()
        {
            base.UpdateRow();
            JobViewModel recModel = ((JobViewModel)(object)Item);
            string areaText, units;
			// Area.ToDisplayUnits turns area_worked into a number text and a unit label. The crop
			// line joins them as "crop - area units".
			Area.ToDisplayUnits(recModel.area_worked, out areaText, out units);
			// displayTime starts as the current time only so that it is assigned. The date label
			// is left empty when there is no due date, so that value is never shown.
			DateTime displayTime = DateTime.Now;
			if(recModel.due_date.HasValue) displayTime = Time.ToDisplayTime(recModel.due_date.Value);
			imgActivity.SetImageResource(Utility.GetActivityIcon(recModel.ActivityName));
            lblActivity.Text = recModel.ActivityName;
            lblCrop.Text = string.Format("{0} - {1} {2}", recModel.CropName, areaText, units);
			imgStatus.SetImageResource(Utility.GetJobStatusIcon(recModel.status));
            lblStatus.Text = recModel.StatusName;
            // Due dates show as the day number, the full month name and the year.
            lblDate.Text = recModel.due_date.HasValue ? displayTime.ToString("d MMMM yyyy") : "";
        }
    }
}
