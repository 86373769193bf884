/*
 * Shows a read-only list of grain tracking tickets for the current account, newest first.
 * Initialize runs one SQL query on the shared SQLite connection that joins each ticket to its
 * lookup tables to get display names. The rows map onto GrainTrackingViewModel and go to a
 * GrainTrackingListAdapter. The add, remove and edit hooks are all overridden to do nothing.
 */
using Android.Content;
using Android.Util;
using System.Collections.Generic;
using System.Linq;
using ZennoRio.Classes;
using SQLite;

namespace ZennoRio
{
    public class GrainTrackingListView : SetupTab.ListViewBase<GrainTrackingViewModel>
    {
        public GrainTrackingListView(Context context) : base(context)
        {
        }

        public GrainTrackingListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public GrainTrackingListView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        public void Initialize()
        {
            List<GrainTrackingViewModel> equipmentList = GetDatabaseInfo();

            SetMyAdapter(new GrainTrackingListAdapter(context, equipmentList, Resource.Layout.list_grain_tracking));
        }

        protected override List<GrainTrackingViewModel> GetDatabaseInfo()
        {
            var result = new List<GrainTrackingViewModel>();

            // The lock serializes this query with other code that locks the same connection
            // object. The current account id is read while the lock is held.
            lock (SqliteDatabaseMgr.Instance.Conn)
            {
                var accountId = AccountMgr.Instance.CurrentAccountId;
                // Every join is a LEFT JOIN, so a ticket whose field, crop, vehicle, building or
                // unit row is missing still appears, with null in that name column. The operator
                // name comes from UserInfo when its first name is non-blank after trimming, and
                // from Operator otherwise. If neither row exists, the SQLite concatenation with
                // null gives null. Deleted tickets and tickets from other accounts are left out.
                var query = @"
                    SELECT g.*
		                ,f.field_name as FieldName
	                    ,c.name as CropName
                        ,CASE WHEN trim(ifnull(ui.first_name,''))='' THEN o.firstName || ' ' || o.lastName ELSE ui.first_name || ' ' || ui.last_name END as OperatorName
                        ,v.description as VehicleName
                        ,b.name as BuildingName
                        ,u.abbr as WeightUomName
                    FROM GrainTracking g
	                    LEFT JOIN Field f ON f.id = g.field_id
                        LEFT JOIN Crop c ON c.id = g.crop_id
                        LEFT JOIN Operator o ON o.id = g.operator_id
                        LEFT JOIN UserInfo ui ON ui.id = g.operator_id
                        LEFT JOIN Vehicle v ON v.id = g.vehicle_id
                        LEFT JOIN Building b ON b.id = g.building_id
                        LEFT JOIN UnitOfMeasure u ON u.id = g.weight_uom_id
                    WHERE g.is_deleted = 0
	                    AND g.account_id = ?
                    ORDER BY g.date_added DESC
                ";
                // The account id binds to the single ? placeholder. The column aliases must match
                // property names on GrainTrackingViewModel for the mapper to fill them.
                List<GrainTrackingViewModel> query2 = SqliteDatabaseMgr.Instance.Conn.Query<GrainTrackingViewModel>(query, accountId);

                if (query2 != null)
                {
                    result = query2.ToList();
                }
            }

            return result;
        }

        public override void Add()
        {
            // Do nothing
        }

        public override void Remove(GrainTrackingViewModel item)
        {
            // Do nothing
        }

        public override void Edit(GrainTrackingViewModel item)
        {
            // Do nothing
        }

        public override void AddComplete(GrainTrackingViewModel ide)
        {
            // Do nothing
        }

        public override void RemoveComplete(GrainTrackingViewModel ide)
        {
            // Do nothing
        }

        public override void EditComplete(GrainTrackingViewModel ide)
        {
            // Do nothing
        }
    }
}
