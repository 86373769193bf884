/*
 * Maps the list class name passed by the record screens to its list view, and to a way of turning
 * a row id into display text. OnCreate builds the one view named by the List extra and preselects
 * the row of the Id extra. A tap returns that row's id together with the text NameOf gives it.
 * NameOf is static, so other screens can name a stored id the same way: the three fixed lists read
 * a string resource by index, and every other list runs its SQL on the shared connection.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using ZennoRio.SetupTab;

namespace ZennoRio.MapTab
{
    /// <summary>
    /// Pick list of the record screens: shows the list view named by the "List" extra (its class
    /// name), with the row of the "Id" extra selected, and answers the tapped row's "Id" and "Name".
    /// </summary>
    [Activity(Label = "Select")]
    public class ListSelectActivity : ActivityBase
    {
        // SQL giving the name of a row of each list from its id.
        private static readonly Dictionary<string, string> NameSql = new Dictionary<string, string>
        {
            { nameof(FieldListView), "SELECT field_name FROM Field WHERE id = ?" },
            { nameof(CropListView), "SELECT name FROM Crop WHERE id = ?" },
            { nameof(ActivityListView), "SELECT name FROM Activity WHERE id = ?" },
            { nameof(VehicleListView), "SELECT description FROM Vehicle WHERE id = ?" },
            { nameof(ImplementListView), "SELECT name FROM Implement WHERE id = ?" },
            { nameof(OperatorListView), "SELECT firstName || ' ' || lastName FROM Operator WHERE id = ?1 UNION ALL SELECT first_name || ' ' || last_name FROM UserInfo WHERE id = ?1" },
            { nameof(CropInputListView), "SELECT description FROM CropInput WHERE id = ?" },
            { nameof(BuildingListView), "SELECT name FROM Building WHERE id = ?" },
            { nameof(UnitOfMeasureListView), "SELECT name FROM UnitOfMeasure WHERE id = ?" },
            { nameof(ScoutingCategoryListView), "SELECT name FROM Category WHERE id = ?" },
            { nameof(ScoutingTypeListView), "SELECT typeName FROM CategoryType WHERE id = ?" },
        };

        // The fixed lists: the id is the index of the name.
        private static readonly Dictionary<string, int[]> FixedNames = new Dictionary<string, int[]>
        {
            { nameof(JobStatusListView), new[] { Resource.String.Job_Status_Not_Completed, Resource.String.Job_Status_Completed } },
            { nameof(EstimatedWeightListView), new[] { Resource.String.margin_1, Resource.String.margin_2, Resource.String.margin_3, Resource.String.margin_4 } },
            { nameof(ScoutingSeverityListView), new[] { Resource.String.Severity_None, Resource.String.Severity_Low, Resource.String.Severity_High } },
        };

        /// <summary>
        /// The List extra, kept for the click handler's call to NameOf.
        /// </summary>
        private string list;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.ListSelectActivity);

            // Every list this switch can show has an entry in exactly one of NameSql or
            // FixedNames, which NameOf depends on. A name that matches no case adds no view.
            list = Intent.GetStringExtra("List");
            string id = Intent.GetStringExtra("Id");
            switch (list)
            {
                case nameof(FieldListView): { var v = new FieldListView(this); Show(v, id); v.Initialize(); break; }
                // Crop takes the OnlyJobCrops flag, which GrainTrackingActivity sets for its crop
                // row.
                case nameof(CropListView): { var v = new CropListView(this); Show(v, id); v.Initialize(Intent.GetBooleanExtra("OnlyJobCrops", false)); break; }
                case nameof(ActivityListView): { var v = new ActivityListView(this); Show(v, id); v.Initialize(); break; }
                case nameof(VehicleListView): { var v = new VehicleListView(this); Show(v, id); v.Initialize(); break; }
                case nameof(ImplementListView): { var v = new ImplementListView(this); Show(v, id); v.Initialize(); break; }
                case nameof(OperatorListView): { var v = new OperatorListView(this); Show(v, id); v.Initialize(); break; }
                case nameof(CropInputListView): { var v = new CropInputListView(this); Show(v, id); v.Initialize(); break; }
                case nameof(JobStatusListView): { var v = new JobStatusListView(this); Show(v, id); v.Initialize(); break; }
                case nameof(BuildingListView): { var v = new BuildingListView(this); Show(v, id); v.Initialize(); break; }
                case nameof(EstimatedWeightListView): { var v = new EstimatedWeightListView(this); Show(v, id); v.Initialize(); break; }
                // Units are filtered by the account's metric_units setting.
                case nameof(UnitOfMeasureListView): { var v = new UnitOfMeasureListView(this); Show(v, id); v.Initialize(AccountMgr.Instance.CurrentAccountSettings.metric_units, null); break; }
                case nameof(ScoutingCategoryListView): { var v = new ScoutingCategoryListView(this); Show(v, id); v.Initialize(false); break; }
                case nameof(ScoutingTypeListView): { var v = new ScoutingTypeListView(this); Show(v, id); v.Initialize(); break; }
                case nameof(ScoutingSeverityListView): { var v = new ScoutingSeverityListView(this); Show(v, id); v.Initialize(); break; }
            }
        }

        /// <summary>
        /// Name of the row id of a list, empty for no id.
        /// </summary>
        public static string NameOf(Context context, string list, string id)
        {
            // An id that is null or empty returns empty text without touching the database.
            if (string.IsNullOrEmpty(id))
                return string.Empty;

            // Fixed lists parse the id as an index. For example, EstimatedWeightListView with id
            // "2" gives the margin_3 string.
            if (FixedNames.ContainsKey(list))
                return context.Resources.GetString(FixedNames[list][int.Parse(id)]);

            lock (SqliteDatabaseMgr.Instance.Conn)
            {
                // The id binds to the query parameter. The Operator query uses ?1 twice, so the
                // one argument serves both sides of the UNION ALL, covering operators and users
                // alike.
                return SqliteDatabaseMgr.Instance.Conn.ExecuteScalar<string>(NameSql[list], id);
            }
        }

        // SelectId must be set before the list's Initialize builds the adapter.
        private void Show<T>(ListViewBase<T> view, string id) where T : DataModel.BaseEntity
        {
            view.SelectId = id;
            // The view must be added before SetEmptyView, because the empty view is placed on
            // view.Parent, which is the container only after this line.
            FindViewById<FrameLayout>(Resource.Id.fragment_container).AddView(view);
            view.SetEmptyView(view.Parent);
            view.OnClick += (sender, e) =>
            {
                var intent = new Intent();
                intent.PutExtra("Id", e.Item.id);
                // The name comes from NameOf rather than from the row, so it is the same text
                // NameOf gives any caller for this id.
                intent.PutExtra("Name", NameOf(this, list, e.Item.id));
                // Only a tapped row sets a result; leaving with Back returns without Id or Name.
                SetResult(Result.Ok, intent);
                Finish();
            };
        }
    }
}
