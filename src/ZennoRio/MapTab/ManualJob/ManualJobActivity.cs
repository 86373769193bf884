/*
 * Edits one manual job. Load either reads the Job and its first non-deleted JobSession and
 * CropInpJobComp or creates a new job and session, then fills the rows that RecordActivityBase
 * built. Save copies the picked ids back onto those records and writes all three under the shared
 * connection lock. The base class routes taps on plain rows to OnButton and picker answers it does
 * not handle to OnResult. Load must run after every AddRow, because SetId looks up each button's
 * pick list.
 */
using System;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.OS;
using ZennoRio.Internationalization;

namespace ZennoRio.MapTab.ManualJob
{
    /// <summary>
    /// Manual job record: a new job, or the job of the "Id" extra. Save writes the Job (job_type
    /// Manual), its JobSession (vehicle, operator) and CropInpJobComp with sync_status 0 for the job
    /// sync; Delete marks the job deleted for it.
    /// </summary>
    [Activity(Label = "Manual Job")]
    public class ManualJobActivity : RecordActivityBase
    {
        /// <summary>
        /// The record being edited. After Load it is never null and its due_date always has a
        /// value, which ShowDate, the Date button and Save read through due_date.Value.
        /// </summary>
        private DataModel.Job job;
        /// <summary>
        /// Holds the vehicle and operator picks. Save copies them onto the job as well.
        /// </summary>
        private DataModel.JobSession session;
        /// <summary>
        /// Stays null for a job without a crop input until Save sees a Crop_Input pick.
        /// </summary>
        private DataModel.CropInpJobComp input;

        /// <summary>
        /// A non-zero message also lets the base class add the Delete menu item when Editing is
        /// set.
        /// </summary>
        protected override int DeleteMessage { get { return Resource.String.are_you_sure_you_would_like_to_delete_this_job; } }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.ManualJobActivity);

            // Rows are grouped by list view: Field to Area in lstJob, Vehicle to Operator in
            // lstVehicle, the rest in lstMisc. Date, Area and Comments get no pick list, so their
            // taps go to OnButton.
            AddRow(Resource.Id.lstJob, enumManualJobButtons.Field, Resource.String.Field, nameof(FieldListView));
            AddRow(Resource.Id.lstJob, enumManualJobButtons.Crop, Resource.String.crop, nameof(CropListView));
            AddRow(Resource.Id.lstJob, enumManualJobButtons.Activity, Resource.String.activity, nameof(ActivityListView));
            AddRow(Resource.Id.lstJob, enumManualJobButtons.Date, Resource.String.date);
            AddRow(Resource.Id.lstJob, enumManualJobButtons.Area, Resource.String.area);
            AddRow(Resource.Id.lstVehicle, enumManualJobButtons.Vehicle, Resource.String.vehicle, nameof(VehicleListView));
            AddRow(Resource.Id.lstVehicle, enumManualJobButtons.Implement, Resource.String.implement, nameof(ImplementListView));
            AddRow(Resource.Id.lstVehicle, enumManualJobButtons.Operator, Resource.String.Operator, nameof(OperatorListView));
            AddRow(Resource.Id.lstMisc, enumManualJobButtons.Crop_Input, Resource.String.crop_input, nameof(CropInputListView));
            AddRow(Resource.Id.lstMisc, enumManualJobButtons.Comments, Resource.String.comment);
            AddRow(Resource.Id.lstMisc, enumManualJobButtons.Job_Status, Resource.String.job_status, nameof(JobStatusListView));

            // A missing or empty extra makes Load create a new job.
            Load(Intent.GetStringExtra("Id"));
        }

        private void Load(string id)
        {
            if (!string.IsNullOrEmpty(id))
            {
                // The shared SQLite connection is locked so these three reads do not interleave
                // with other code that locks it.
                lock (SqliteDatabaseMgr.Instance.Conn)
                {
                    var conn = SqliteDatabaseMgr.Instance.Conn;
                    job = conn.Table<DataModel.Job>().Where(x => x.id == id).FirstOrDefault();
                    // Only the first non-deleted session and crop input of the job are edited
                    // here; any others are left as they are.
                    session = conn.Table<DataModel.JobSession>().Where(x => x.job_id == id && x.is_deleted == false).FirstOrDefault();
                    input = conn.Table<DataModel.CropInpJobComp>().Where(x => x.job_id == id && x.is_deleted == false).FirstOrDefault();
                }
            }

            // Editing decides whether the menu offers Delete, so it is true only when the id
            // matched a stored job.
            Editing = job != null;
            if (job == null)
            {
                // A new job is pending, due now and worked by the current operator.
                job = new DataModel.Job
                {
                    id = Guid.NewGuid().ToString(),
                    account_id = AccountMgr.Instance.CurrentAccountId,
                    date_added = DateTime.UtcNow,
                    job_type = (int)DataModel.Job.JobType.Manual,
                    status = (int)DataModel.Job.JobStatus.Pending,
                    due_date = DateTime.UtcNow,
                    operator_id = AccountMgr.Instance.CurrentOperatorId
                };
            }
            // A job without a live session gets a new one that starts with the job's vehicle and
            // operator.
            if (session == null)
                session = new DataModel.JobSession { id = Guid.NewGuid().ToString(), job_id = job.id, account_id = job.account_id, date_added = DateTime.UtcNow, vehicle_id = job.vehicle_id, operator_id = job.operator_id };
            // A stored job without a due date falls back to its date added, so due_date.Value is
            // safe to read later.
            if (job.due_date == null)
                job.due_date = job.date_added;

            SetId(enumManualJobButtons.Field, job.field_id);
            SetId(enumManualJobButtons.Crop, job.crop_id);
            SetId(enumManualJobButtons.Activity, job.activity_id);
            SetId(enumManualJobButtons.Vehicle, session.vehicle_id);
            SetId(enumManualJobButtons.Implement, job.implement_id);
            SetId(enumManualJobButtons.Operator, session.operator_id);
            // Without a crop input, the row gets a null id and shows whatever NameOf returns for
            // it.
            SetId(enumManualJobButtons.Crop_Input, input == null ? null : input.crop_input_id);
            // JobStatusListView: "1" Completed, "0" Not Completed.
            SetId(enumManualJobButtons.Job_Status, job.status == (int)DataModel.Job.JobStatus.Completed ? "1" : "0");
            SetValue(enumManualJobButtons.Comments, job.comments);
            ShowDate();
            ShowArea();
        }

        protected override void OnButton(int button)
        {
            switch ((enumManualJobButtons)button)
            {
                // The picker gets the due date in display time as text. Its answer comes back
                // through OnResult, with the button as request code.
                case enumManualJobButtons.Date:
                    var intent = new Intent(this, typeof(DateTimeSelectActivity));
                    intent.PutExtra("DateTime", Time.ToDisplayTime(job.due_date.Value).ToString("yyyy-MM-dd HH:mm"));
                    intent.PutExtra("Type", 0);
                    StartActivityForResult(intent, button);
                    break;
                case enumManualJobButtons.Area:
                    string text, units;
                    // The prompt starts from the area in display units. Prompt's OK first puts the
                    // bare text in the row, then ShowArea in the callback replaces it with the
                    // converted value and its units.
                    Area.ToDisplayUnits(job.area_worked, out text, out units);
                    Prompt(button, text, value =>
                    {
                        job.area_worked = Area.FromDisplayUnits(value);
                        ShowArea();
                    });
                    break;
                case enumManualJobButtons.Comments:
                    // The comment is kept exactly as typed. Prompt has already shown it in the
                    // row.
                    Prompt(button, job.comments, value => job.comments = value);
                    break;
            }
        }

        protected override void OnResult(int requestCode, Intent data)
        {
            // Pick-list and photo answers are handled by the base class, so only the Date picker's
            // answer is used here.
            if (requestCode != (int)enumManualJobButtons.Date)
                return;

            // DateTimeSelectActivity answers local time.
            job.due_date = Time.ToServerTime(DateTime.Parse(data.GetStringExtra("DateTime"), CultureInfo.InvariantCulture));
            ShowDate();
        }

        private void ShowDate()
        {
            // Shows the day only. The time chosen in the picker stays in due_date but is not
            // shown.
            SetValue(enumManualJobButtons.Date, Time.ToDisplayTime(job.due_date.Value).ToString("d MMMM yyyy"));
        }

        private void ShowArea()
        {
            string text, units;
            Area.ToDisplayUnits(job.area_worked, out text, out units);
            SetValue(enumManualJobButtons.Area, text + " " + units);
        }

        protected override void Save()
        {
            // Field and Activity must be picked. If either is empty, Required shows a message and
            // nothing is written.
            if (!Required(enumManualJobButtons.Field, enumManualJobButtons.Activity))
                return;

            var now = DateTime.UtcNow;
            job.field_id = IdOf(enumManualJobButtons.Field);
            job.crop_id = IdOf(enumManualJobButtons.Crop);
            job.activity_id = IdOf(enumManualJobButtons.Activity);
            job.implement_id = IdOf(enumManualJobButtons.Implement);
            // The vehicle and operator go to both the job and its session so the two rows agree.
            job.vehicle_id = session.vehicle_id = IdOf(enumManualJobButtons.Vehicle);
            job.operator_id = session.operator_id = IdOf(enumManualJobButtons.Operator);
            // A Job_Status pick of "1" saves Completed. Any other value, including no pick, saves
            // Pending.
            job.status = (int)(IdOf(enumManualJobButtons.Job_Status) == "1" ? DataModel.Job.JobStatus.Completed : DataModel.Job.JobStatus.Pending);
            // The season is the calendar year of due_date as stored, not as displayed.
            job.season = job.due_date.Value.Year;
            session.worked_area = job.area_worked;
            // The session ends at the job's due date and carries the job's whole worked area.
            session.end_date = job.due_date;
            job.last_modified = session.last_modified = now;
            // As the job sync does for a downloaded session: the job was last worked on its newest session's date.
            if (job.last_worked_date == null || job.last_worked_date < session.date_added)
                job.last_worked_date = session.date_added;
            job.sync_status = session.sync_status = 0;

            string inputId = IdOf(enumManualJobButtons.Crop_Input);
            // A crop input row is created only when one is picked and none exists. An existing row
            // is still rewritten below when the pick is cleared, and its crop_input_id then
            // becomes null.
            if (input == null && inputId != null)
                input = new DataModel.CropInpJobComp { id = Guid.NewGuid().ToString(), job_id = job.id, account_id = job.account_id, date_added = now };

            lock (SqliteDatabaseMgr.Instance.Conn)
            {
                var conn = SqliteDatabaseMgr.Instance.Conn;
                // InsertOrReplace writes new and edited records alike by primary key, so new and
                // loaded jobs share this path.
                conn.InsertOrReplace(job);
                conn.InsertOrReplace(session);
                if (input != null)
                {
                    input.crop_input_id = inputId;
                    input.last_modified = now;
                    input.sync_status = 0;
                    conn.InsertOrReplace(input);
                }
            }

            // Reached only after the writes, so the caller gets Result.Ok only for a stored job.
            Done();
        }

        protected override void Delete()
        {
            // Only the Job row is flagged deleted and given sync_status 0. The base class calls
            // Done after this returns.
            job.is_deleted = true;
            job.last_modified = DateTime.UtcNow;
            job.sync_status = 0;
            lock (SqliteDatabaseMgr.Instance.Conn)
            {
                // Update rather than InsertOrReplace: Delete is offered only while Editing, so the
                // job is already stored.
                SqliteDatabaseMgr.Instance.Conn.Update(job);
            }
        }
    }
}
