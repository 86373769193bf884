/*
 * Builds the mixed history of one field, made of work jobs and scouting reports, from the local
 * SQLite store and binds it to a FieldJobsListAdapter. FieldId must be set before Initialize. A
 * single UNION query maps both tables onto the same FieldJobsViewModel columns for the current
 * account, newest first.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

using ZennoRio.Classes;
using ZennoRio.SetupTab;
using DataModel;

namespace ZennoRio
{
	#region FieldJobs ListView
	public class FieldJobsListView : ListViewBase<FieldJobsViewModel>
	{
		public string FieldId { get; set; }
		public 
		FieldJobsListView (Context context) : base (context)
		{
		}

		public 
		FieldJobsListView (Context context, Android.Util.IAttributeSet attrs) : base (context, attrs)
		{
		}

		public 
		FieldJobsListView (Context context, Android.Util.IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
		{
		}

		public void Initialize()
		{
			// Without a field id, a new GUID is used so the query still has a value to bind. A
			// freshly generated id will normally match no job or scouting rows, so the list starts
			// empty.
			if (string.IsNullOrEmpty (FieldId))
				FieldId = Guid.NewGuid ().ToString ();
			var info = GetDatabaseInfo ();
			SetMyAdapter(new FieldJobsListAdapter (context, info, Resource.Layout.ListViewFieldJobsDetails));
		}

		protected override List<FieldJobsViewModel> GetDatabaseInfo ()
		{
			var info = new List<FieldJobsViewModel> ();
				lock (SqliteDatabaseMgr.Instance.Conn) {
					string AccountId = AccountMgr.Instance.CurrentAccountId;
					// Job rows are limited to job_type 1, which the CASE turns into Type 0.
					// Scouting rows get Type 2, the Title1 'Scouting', a Title2 made of category
					// and type joined by ' - ', severity as Status and an Area of 0. The LEFT
					// JOINs keep rows whose activity, crop or category is missing, leaving those
					// titles null. Both halves are sorted together by Date, descending.
					var query = @"
                    SELECT 
		                 j.id as Id
		                ,CASE job_type 
			                WHEN 1 THEN 0 
			                ELSE 1
		                END as [Type]
	                    ,a.name as Title1
	                    ,c.name as Title2
		                ,j.[status] as [Status]
		                ,j.area_worked as Area
		                ,j.last_worked_date as [Date]
                    FROM Job j
                        LEFT JOIN Activity a ON a.id = j.activity_id
                        LEFT JOIN Crop c ON c.id = crop_id
                    WHERE j.is_deleted = 0
	                    AND j.account_id = ?
                        AND j.field_id = ?
                        AND job_type = 1
                    UNION
                    SELECT 
	                    s.id as Id
	                    ,2 as [Type]
	                    ,'Scouting' as Title1
	                    ,c.name || ' - ' || t.typeName as Title2
	                    ,s.severity as [Status]
	                    ,0 as Area
	                    ,s.last_modified as [Date]
                    FROM ScoutingInfo s
	                    LEFT JOIN Category c ON c.id = s.category_id
	                    LEFT JOIN CategoryType t ON t.id = s.[type_id]
                    WHERE s.is_deleted = 0
	                      AND s.account_id = ?
                          AND s.field_id = ?
                    ORDER BY [Date] DESC
                ";

					// The four placeholders are bound in order: account and field for the job
					// half, then account and field again for the scouting half.
					var query2 = SqliteDatabaseMgr.Instance.Conn.Query<FieldJobsViewModel> (query, AccountId, FieldId, AccountId, FieldId);
					if (query2 != null) {
						info = query2.ToList ();
					}
				}
			return info;
		}

		public override void Add ()
		{
		}

		public override void Remove (FieldJobsViewModel item)
		{
		}

		public override void Edit (FieldJobsViewModel item)
		{
		}


		public override void AddComplete (FieldJobsViewModel ide)
		{
		}

		public override void RemoveComplete (FieldJobsViewModel ide)
		{
		}

		public override void EditComplete (FieldJobsViewModel ide)
		{
		}
	}
	#endregion
}
