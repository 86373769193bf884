/*
 * Fills one grain tracking list row from a GrainTrackingViewModel. The constructor finds the four
 * labels in the row view, and UpdateRow writes the field and ticket number, the operator, the
 * vehicle and the date added into them. A null item is replaced by an empty view model, and T has
 * to be GrainTrackingViewModel or the casts fail.
 */
using Android.Views;
using Android.Widget;
using ZennoRio.Classes;
using ZennoRio.Internationalization;

namespace ZennoRio
{
    public class GrainTrackingListViewDetails<T> : SetupTab.ListViewDetailsBase<T>
    {
        private TextView lblTicketNumber { get; set; }
        private TextView lblOperator { get; set; }
        private TextView lblVehicle { get; set; }
        private TextView lblDate { get; set; }

        public GrainTrackingListViewDetails(View view, T item = default(T)) : base(view, item)
        {
            if (item == null)
            {
                var eq = new GrainTrackingViewModel();
                Item = (T)(object)eq;
            }

            lblTicketNumber = (TextView)view.FindViewById(Resource.Id.lblTicketNumber);
            lblOperator = (TextView)view.FindViewById(Resource.Id.lblOperator);
            lblVehicle = (TextView)view.FindViewById(Resource.Id.lblVehicle);
            lblDate = (TextView)view.FindViewById(Resource.Id.lblDate);
        }

        /// <summary>
        /// Read the database and populate the ListView Row with the information
        /// </summary>
        public override void UpdateRow()
        {
            base.UpdateRow();
            var model = (GrainTrackingViewModel)(object)Item;
            var dt = Time.ToDisplayTime(model.date_added);
            // string.Format prints null as empty, so a ticket with no field name shows as " -
            // 1234".
            lblTicketNumber.Text = string.Format("{0} - {1}", model.FieldName, model.ticket_number);
            lblOperator.Text = model.OperatorName;
            lblVehicle.Text = model.VehicleName;
            lblDate.Text = dt.ToString("d MMMM yyyy");
        }
    }
}
