using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Util;
using ZennoRio.Classes;
using ZennoRio.SetupTab;
using SQLite;

namespace ZennoRio
{
    /// <summary>
    /// Manually entered jobs for the current account, latest due date first; add, remove and edit
    /// are no-ops.
    /// </summary>
    public class ManualJobListView : ListViewBase<JobViewModel>
    {
        public ManualJobListView(Context context) : base(context) { }
        public ManualJobListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ManualJobListView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        public void Initialize()
        {
            List<JobViewModel> list = GetDatabaseInfo();
            SetMyAdapter(new ManualJobListAdapter(context, list, Resource.Layout.manual_job_record_row));
        }
        
        protected override List<JobViewModel> GetDatabaseInfo()
        {
            List<JobViewModel> list = new List<JobViewModel>();

            // The shared connection is locked for the whole read, as every other database call in
            // these lists does.
            lock(SqliteDatabaseMgr.Instance.Conn)
            {
                string accountId = AccountMgr.Instance.CurrentAccountId;
		
                // Keeps only jobs that are not deleted, have job_type 1 and belong to this
                // account. Left joins keep jobs with no session, field, crop or input; those names
                // come back null. Each job comes back once; with several live sessions or crop
                // input links, the names come from one of them. SQLite sorts NULL below any value,
                // so jobs with no due date come last.
                string qry = @"
                    SELECT j.*
		                ,f.field_name as FieldName
	                    ,a.name as ActivityName
	                    ,c.name as CropName
		                ,v.description as VehicleName
		                ,i.name as ImplementName
		                ,o.firstName || ' ' || o.lastName as OperatorName
		                ,ci.description as CropInputName
                    FROM Job j
	                    LEFT JOIN JobSession js ON js.job_id = j.id AND js.is_deleted = 0
	                    LEFT JOIN Vehicle v ON v.id = js.vehicle_id
	                    LEFT JOIN Operator o ON o.id = js.operator_id
	                    LEFT JOIN Field f ON f.id = j.field_id
                        LEFT JOIN Activity a ON a.id = j.activity_id
                        LEFT JOIN Crop c ON c.id = crop_id
	                    LEFT JOIN Implement i ON i.id = j.implement_id
                        LEFT JOIN CropInpJobComp cc ON cc.job_id = j.id AND cc.is_deleted = 0
	                    LEFT JOIN CropInput ci ON ci.id = cc.crop_input_id
                    WHERE j.is_deleted = 0
	                    AND j.job_type = 1
	                    AND j.account_id = ?
                    GROUP BY j.id
                    ORDER BY j.due_date DESC
                ";

                List<JobViewModel> dblist = SqliteDatabaseMgr.Instance.Conn.Query<JobViewModel>(qry, accountId);
                // If the query returns null, the empty list created above is returned.
                if (dblist != null)
                {
                    list = dblist.ToList();
                }

            }

            return list;
        }
        public override void Add() { }
        public override void Remove(JobViewModel item) { }
        public override void Edit(JobViewModel item) { }
        public override void AddComplete(JobViewModel ide) { }
        public override void RemoveComplete(JobViewModel ide) { }
        public override void EditComplete(JobViewModel ide) { }
    }
}
