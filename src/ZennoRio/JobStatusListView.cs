/*
 * Supplies a fixed, read-only list of two job statuses to a list view. Initialize builds the
 * entries through GetDatabaseInfo and hands them to a JobStatusListAdapter with the job status row
 * layout. Nothing is read from the database, and every add, remove and edit hook is empty, so the
 * list cannot be changed.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Util;
using ZennoRio.Classes;
using ZennoRio.SetupTab;

namespace ZennoRio
{
    public class JobStatusListView : ListViewBase<JobStatusModel>
    {
        public JobStatusListView(Context context) : base(context) { }
        public JobStatusListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public JobStatusListView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        /// <summary>
        /// The constructors only pass through to the base class, so this list has no entries until
        /// Initialize runs.
        /// </summary>
        public void Initialize()
        {
            List<JobStatusModel> list = GetDatabaseInfo();
            SetMyAdapter(new JobStatusListAdapter(context, list, Resource.Layout.job_status_record_row));
        }
        
        protected override List<JobStatusModel> GetDatabaseInfo()
        {
            // The ids are the strings "0" and "1". Names come from string resources, so the labels
            // follow the device language.
            return new List<JobStatusModel> {
                new JobStatusModel("0", Resources.GetString(Resource.String.Job_Status_Not_Completed)),
                new JobStatusModel("1", Resources.GetString(Resource.String.Job_Status_Completed)),
            };
        }
        public override void Add() { }
        public override void Remove(JobStatusModel item) { }
        public override void Edit(JobStatusModel item) { }
        public override void AddComplete(JobStatusModel ide) { }
        public override void RemoveComplete(JobStatusModel ide) { }
        public override void EditComplete(JobStatusModel ide) { }
    }
}
