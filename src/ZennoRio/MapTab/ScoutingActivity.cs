/*
 * Edits one ScoutingInfo pin on the row framework of RecordActivityBase. OnCreate builds the rows
 * and the photo view, loads the record by id or creates one at the given position, then fills the
 * rows. Save and Delete both go through Store, which stamps the record for sync, writes it under
 * the connection lock and redraws the scouting overlay. Save writes the photo after the record, to
 * a path derived from the record id.
 */
using System;
using Android.App;
using Android.OS;
using ZennoRio.Overlays;

namespace ZennoRio.MapTab
{
    /// <summary>
    /// Scouting record: a new pin at the "Lat" / "Lon" extras of the scouting map, or the record of
    /// the "Id" extra (the pin's info window). Save writes the ScoutingInfo with sync_status 0 and its
    /// photo to the scouting image path, then reloads the scouting pins.
    /// </summary>
    [Activity(Label = "Scouting")]
    public class ScoutingActivity : RecordActivityBase
    {
        /// <summary>
        /// Never null after OnCreate.
        /// </summary>
        private DataModel.ScoutingInfo info;

        protected override int DeleteMessage { get { return Resource.String.are_you_sure_you_would_like_to_delete_this_scouting_record; } }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.ScoutingActivity);

            int list = Resource.Id.lstScouting;
            AddRow(list, enumScoutingButtons.Field, Resource.String.Field, nameof(FieldListView));
            AddRow(list, enumScoutingButtons.Category, Resource.String.category, nameof(ScoutingCategoryListView));
            AddRow(list, enumScoutingButtons.Type, Resource.String.Type, nameof(ScoutingTypeListView));
            AddRow(list, enumScoutingButtons.Severity, Resource.String.severity, nameof(ScoutingSeverityListView));
            AddRow(list, enumScoutingButtons.Comments, Resource.String.comment);
            // The photo request codes come from enumScoutingButtons, alongside the row buttons, so
            // they must not equal any row button.
            SetPhotoView(Resource.Id.imgScouting, enumScoutingButtons.PhotoMenu, enumScoutingButtons.PhotoCamera, enumScoutingButtons.PhotoGallery);

            string id = Intent.GetStringExtra("Id");
            if (!string.IsNullOrEmpty(id))
            {
                lock (SqliteDatabaseMgr.Instance.Conn)
                {
                    info = SqliteDatabaseMgr.Instance.Conn.Table<DataModel.ScoutingInfo>().Where(x => x.id == id).FirstOrDefault();
                }
            }

            Editing = info != null;
            if (info == null)
            {
                // Without Lat and Lon extras, a new pin is placed at 0, 0.
                info = new DataModel.ScoutingInfo
                {
                    id = Guid.NewGuid().ToString(),
                    account_id = AccountMgr.Instance.CurrentAccountId,
                    date_added = DateTime.UtcNow,
                    latitude = Intent.GetDoubleExtra("Lat", 0),
                    longitude = Intent.GetDoubleExtra("Lon", 0)
                };
            }
            else
                LoadPhoto(Utility.GetImagePath(info.id));

            SetId(enumScoutingButtons.Field, info.field_id);
            SetId(enumScoutingButtons.Category, info.category_id);
            SetId(enumScoutingButtons.Type, info.type_id);
            // Severity is stored as a number, and its text is the id in ScoutingSeverityListView;
            // for example, 0 shows the "none" row.
            SetId(enumScoutingButtons.Severity, info.severity.ToString());
            SetValue(enumScoutingButtons.Comments, info.comment);
        }

        protected override void OnButton(int button)
        {
            // Comments is the only row without a pick list, so it is the only button that reaches
            // OnButton.
            if (button == (int)enumScoutingButtons.Comments)
                Prompt(button, info.comment, value => info.comment = value);
        }

        protected override void Save()
        {
            // The scouting sync sends only records with a category and a type.
            if (!Required(enumScoutingButtons.Category, enumScoutingButtons.Type))
                return;

            info.field_id = IdOf(enumScoutingButtons.Field);
            info.category_id = IdOf(enumScoutingButtons.Category);
            info.type_id = IdOf(enumScoutingButtons.Type);
            // The severity id is parsed back to its number, undoing the ToString in OnCreate.
            info.severity = int.Parse(IdOf(enumScoutingButtons.Severity));
            // The record is stored and the pins are redrawn before the photo file is written.
            Store();
            SavePhoto(Utility.GetImagePath(info.id));

            Done();
        }

        protected override void Delete()
        {
            // Deleting only sets a flag. Store then stamps the record for sync and redraws the
            // pins like a save.
            info.is_deleted = true;
            Store();
        }

        private void Store()
        {
            info.last_modified = DateTime.UtcNow;
            info.sync_status = 0;
            lock (SqliteDatabaseMgr.Instance.Conn)
            {
                SqliteDatabaseMgr.Instance.Conn.InsertOrReplace(info);
            }

            // Each Store resets the scouting overlay, shows this record's overlay, then draws the
            // map, in that order.
            OverlayMgr.Instance.ResetScouting();
            OverlayMgr.Instance.ShowOverlay(info.id);
            OverlayMgr.Instance.Draw();
        }
    }
}
