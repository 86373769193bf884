/*
 * Drives one grain ticket through the RecordActivityBase rows. OnCreate declares the rows and the
 * photo view, then fills them either from a stored ticket or from the default extras for a new
 * one. OnButton edits the two free-text rows directly on the ticket. Save copies the picked ids
 * back into the ticket and writes it and the account settings under one lock on the shared
 * connection. It then saves the photo and calls Done. The ticket field is the object both paths
 * read and write, so OnCreate must run before OnButton or Save.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;

namespace ZennoRio.MapTab
{
    /// <summary>
    /// Grain tracking ticket: the ticket of the "Id" extra (the history list), or a new one at the
    /// position the map passes ("Lat", "Lng"), starting from the account's default field, crop,
    /// operator and vehicle ("field_id" / "field_name" ... extras). Save writes the GrainTracking row
    /// with sync_status 0, its photo to the applied image path, and keeps the four choices as the new
    /// defaults ("id~name").
    /// </summary>
    [Activity(Label = "Grain Tracking")]
    public class GrainTrackingActivity : RecordActivityBase
    {
        /// <summary>
        /// Null only until OnCreate has run; after that it holds either the stored row or a new
        /// one.
        /// </summary>
        private DataModel.GrainTracking ticket;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.GrainTrackingActivity);

            // Rows with a list class name open that list to pick from. Weight and TicketNumber
            // have no list name and are the two rows OnButton prompts for.
            int list = Resource.Id.lstGrainTracking;
            AddRow(list, enumGrainTrackingButtons.Field, Resource.String.Field, nameof(FieldListView));
            AddRow(list, enumGrainTrackingButtons.Crop, Resource.String.crop, nameof(CropListView));
            AddRow(list, enumGrainTrackingButtons.Building, Resource.String.building, nameof(BuildingListView));
            AddRow(list, enumGrainTrackingButtons.Weight, Resource.String.weight);
            AddRow(list, enumGrainTrackingButtons.UnitsOfMeasure, Resource.String.units, nameof(UnitOfMeasureListView));
            AddRow(list, enumGrainTrackingButtons.EstimatedWeight, Resource.String.estimate, nameof(EstimatedWeightListView));
            AddRow(list, enumGrainTrackingButtons.Operator, Resource.String.Operator, nameof(OperatorListView));
            AddRow(list, enumGrainTrackingButtons.Vehicle, Resource.String.vehicle, nameof(VehicleListView));
            AddRow(list, enumGrainTrackingButtons.TicketNumber, Resource.String.ticket_number);
            SetPhotoView(Resource.Id.imgTicket, enumGrainTrackingButtons.PhotoMenu, enumGrainTrackingButtons.PhotoCamera, enumGrainTrackingButtons.PhotoGallery);

            // An id that matches no row leaves ticket null, so the screen falls through to a new
            // ticket with defaults.
            string id = Intent.GetStringExtra("Id");
            if (!string.IsNullOrEmpty(id))
            {
                // Locked like every other use of the shared connection in these screens.
                lock (SqliteDatabaseMgr.Instance.Conn)
                {
                    ticket = SqliteDatabaseMgr.Instance.Conn.Table<DataModel.GrainTracking>().Where(x => x.id == id).FirstOrDefault();
                }
            }

            if (ticket != null)
            {
                SetId(enumGrainTrackingButtons.Field, ticket.field_id);
                SetId(enumGrainTrackingButtons.Crop, ticket.crop_id);
                SetId(enumGrainTrackingButtons.Building, ticket.building_id);
                SetValue(enumGrainTrackingButtons.Weight, ticket.weight.ToString());
                SetId(enumGrainTrackingButtons.UnitsOfMeasure, ticket.weight_uom_id);
                // The estimate is a fixed-list index, so it is shown as its string id. A null
                // value gives an empty string and therefore no selection.
                SetId(enumGrainTrackingButtons.EstimatedWeight, ticket.weight_estimation_enum_id.ToString());
                SetId(enumGrainTrackingButtons.Operator, ticket.operator_id);
                SetId(enumGrainTrackingButtons.Vehicle, ticket.vehicle_id);
                SetValue(enumGrainTrackingButtons.TicketNumber, ticket.ticket_number);
                LoadPhoto(Utility.GetAppliedImagePath(ticket.id));
                // A stored ticket keeps its own choices, so the defaults below are not applied.
                return;
            }

            // A missing Lat or Lng extra gives 0 for that coordinate.
            ticket = new DataModel.GrainTracking
            {
                id = Guid.NewGuid().ToString(),
                account_id = AccountMgr.Instance.CurrentAccountId,
                date_added = DateTime.UtcNow,
                latitude = Intent.GetDoubleExtra("Lat", 0),
                longitude = Intent.GetDoubleExtra("Lng", 0)
            };

            SetDefault(enumGrainTrackingButtons.Field, "field");
            SetDefault(enumGrainTrackingButtons.Crop, "crop");
            SetDefault(enumGrainTrackingButtons.Operator, "operator");
            SetDefault(enumGrainTrackingButtons.Vehicle, "vehicle");
        }

        /// <summary>
        /// For example, "field" reads the field_id and field_name extras.
        /// </summary>
        private void SetDefault(enumGrainTrackingButtons button, string name)
        {
            SetId(button, Intent.GetStringExtra(name + "_id"), Intent.GetStringExtra(name + "_name"));
        }

        // Only the crops of this season's jobs are offered.
        protected override void PutPickExtras(int button, Intent intent)
        {
            if (button == (int)enumGrainTrackingButtons.Crop)
                intent.PutExtra("OnlyJobCrops", true);
        }

        protected override void OnButton(int button)
        {
            switch ((enumGrainTrackingButtons)button)
            {
                case enumGrainTrackingButtons.Weight:
                    Prompt(button, ticket.weight.ToString(), value =>
                    {
                        // Text that does not parse stores 0, because TryParse sets its out value
                        // to 0 on failure.
                        double weight;
                        double.TryParse(value, out weight);
                        ticket.weight = weight;
                    });
                    break;
                case enumGrainTrackingButtons.TicketNumber:
                    Prompt(button, ticket.ticket_number, value => ticket.ticket_number = value);
                    break;
            }
        }

        private string Setting(enumGrainTrackingButtons button)
        {
            // For example, id "f1" shown as "North" gives "f1~North". No id gives null, which
            // clears that default.
            return IdOf(button) == null ? null : IdOf(button) + "~" + ValueOf(button);
        }

        protected override void Save()
        {
            // Field is the one required row; without it the method returns before the ticket or
            // the settings change.
            if (!Required(enumGrainTrackingButtons.Field))
                return;

            string estimate = IdOf(enumGrainTrackingButtons.EstimatedWeight);
            ticket.field_id = IdOf(enumGrainTrackingButtons.Field);
            ticket.crop_id = IdOf(enumGrainTrackingButtons.Crop);
            ticket.building_id = IdOf(enumGrainTrackingButtons.Building);
            ticket.weight_uom_id = IdOf(enumGrainTrackingButtons.UnitsOfMeasure);
            // The estimate id is the fixed-list index as text, so "2" is stored as 2, and no pick
            // is stored as null.
            ticket.weight_estimation_enum_id = estimate == null ? (int?)null : int.Parse(estimate);
            ticket.operator_id = IdOf(enumGrainTrackingButtons.Operator);
            ticket.vehicle_id = IdOf(enumGrainTrackingButtons.Vehicle);
            ticket.last_modified = DateTime.UtcNow;
            ticket.sync_status = 0;

            var settings = AccountMgr.Instance.CurrentAccountSettings;
            settings.DefaultField = Setting(enumGrainTrackingButtons.Field);
            settings.DefaultCrop = Setting(enumGrainTrackingButtons.Crop);
            settings.DefaultOperator = Setting(enumGrainTrackingButtons.Operator);
            settings.DefaultVehicle = Setting(enumGrainTrackingButtons.Vehicle);

            // The ticket and the updated defaults are written one after the other under the same
            // lock.
            lock (SqliteDatabaseMgr.Instance.Conn)
            {
                SqliteDatabaseMgr.Instance.Conn.InsertOrReplace(ticket);
                SqliteDatabaseMgr.Instance.Conn.Update(settings);
            }
            // Saved under the ticket id, the same path OnCreate loads the photo from when the
            // ticket is reopened.
            SavePhoto(Utility.GetAppliedImagePath(ticket.id));

            Done();
        }
    }
}
