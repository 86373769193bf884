/*
 * Supplies three fixed scouting severity levels to a list view instead of reading the database.
 * Initialize builds them through GetDatabaseInfo and passes them to a ScoutingSeverityListAdapter.
 * The add, remove and edit hooks are empty, so the list cannot be changed.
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
	public class ScoutingSeverityListView : ListViewBase<ScoutingSeverityModel>
	{
		public ScoutingSeverityListView(Context context) : base(context) { }
		public ScoutingSeverityListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ScoutingSeverityListView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

		public void Initialize()
		{
			List<ScoutingSeverityModel> list = GetDatabaseInfo();
			SetMyAdapter(new ScoutingSeverityListAdapter(context, list, Resource.Layout.scouting_severity_record_row));
		}

        protected override List<ScoutingSeverityModel> GetDatabaseInfo()
        {
            // The ids "0", "1" and "2" must stay numeric strings, because the row details parse
            // them as integers to pick the severity icon. Names come from string resources and
            // follow the device language.
            return new List<ScoutingSeverityModel> {
                new ScoutingSeverityModel("0", Resources.GetString(Resource.String.Severity_None)),
                new ScoutingSeverityModel("1", Resources.GetString(Resource.String.Severity_Low)),
                new ScoutingSeverityModel("2", Resources.GetString(Resource.String.Severity_High))
            };
        }
		public override void Add() { }
		public override void Remove(ScoutingSeverityModel item) { }
		public override void Edit(ScoutingSeverityModel item) { }
		public override void AddComplete(ScoutingSeverityModel ide) { }
		public override void RemoveComplete(ScoutingSeverityModel ide) { }
		public override void EditComplete(ScoutingSeverityModel ide) { }
	}
}
