/*
 * Draws one entry of a field's job history as a type icon, a status icon and up to four text
 * lines. The row's Type picks the icon set. For the job types, the second line is extended with
 * the worked area in the user's display units.
 */
using System;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

using ZennoRio.Classes;
using ZennoRio.SetupTab;
using DataModel;

namespace ZennoRio
{
	#region FieldJobsListViewDetails
	public class FieldJobsListViewDetails<T> : ListViewDetailsBase<T>
	{
		ImageView imgIcon1 { get; set; }
		TextView lblTitle1 { get; set; }
		TextView lblTitle2 { get; set; }
		ImageView imgIcon2 { get; set; }
		TextView lblTitle3 { get; set; }
		TextView lblTitle4 { get; set; }

		public 
		FieldJobsListViewDetails(View view, T item = default (T)) : base (view, item)
		{
			if (item == null) {
				var j = new JobViewModel ();
				Item = (T)(object)j;
			}
			imgIcon1 = view.FindViewById<ImageView> (Resource.Id.imgIcon1);
			lblTitle1 = view.FindViewById<TextView> (Resource.Id.tvTitle1);
			lblTitle2 = view.FindViewById<TextView> (Resource.Id.tvTitle2);

			imgIcon2 = view.FindViewById<ImageView> (Resource.Id.imgIcon2);
			lblTitle3 = view.FindViewById<TextView> (Resource.Id.tvTitle3);
			lblTitle4 = view.FindViewById<TextView> (Resource.Id.tvTitle4);
		}

		public override void UpdateRow()
		{
			base.UpdateRow ();
			var job = (FieldJobsViewModel)(object)Item;

			string displayArea;
			string displayAreaUnits;
			string title2 = job.Title2;
			// Area is converted to display units before the switch so that both job cases can
			// append it. Scouting rows ignore the result.
			Internationalization.Area.ToDisplayUnits (job.Area, out displayArea, out displayAreaUnits);

			// Types 0 and 1 use the job status icon and append the area, so a Title2 of "Wheat"
			// with a converted area of 12.5 and units "ha" becomes "Wheat - 12.5 ha". Type 2 uses
			// the scouting status icon and keeps Title2 as it is. Any other value leaves both
			// icons unchanged.
			switch (job.Type) {
			case 0://actual
				imgIcon1.SetImageResource (Resource.Drawable.iconType_job);
				imgIcon2.SetImageResource (Utility.GetJobStatusIcon (job.Status));
				title2 = string.Format ("{0} - {1} {2}", job.Title2, displayArea, displayAreaUnits);
				break;
			case 2://scouting
				imgIcon1.SetImageResource (Resource.Drawable.iconType_scout);
				imgIcon2.SetImageResource (Utility.GetScoutingStatusIcon (job.Status));
				break;
			case 1://prescription
				imgIcon1.SetImageResource (Resource.Drawable.iconType_prescription);
				imgIcon2.SetImageResource (Utility.GetJobStatusIcon (job.Status));
				title2 = string.Format ("{0} - {1} {2}", job.Title2, displayArea, displayAreaUnits);
				break;
			}
			lblTitle1.Text = job.Title1;
			lblTitle2.Text = title2;
			lblTitle3.Text = job.Title3;
			lblTitle4.Text = job.Title4;
		}
	}
	#endregion
}
