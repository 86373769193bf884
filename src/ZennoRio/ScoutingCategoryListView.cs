/*
 * Lists the scouting categories that are not deleted, sorted by name, optionally headed by a "View
 * All Records" entry. Initialize stores the ShowAll flag before calling GetDatabaseInfo, because
 * GetDatabaseInfo reads it; it then hands the list to a ScoutingCategoryListAdapter. The add,
 * remove and edit hooks are empty, so this list does not write to the database.
 */
using System;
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
    public class ScoutingCategoryListView : ListViewBase<DataModel.Category>
    {
        /// <summary>
        /// Set only by Initialize, and false until then.
        /// </summary>
        bool ShowAll;

        public ScoutingCategoryListView(Context context) : base(context) { }
        public ScoutingCategoryListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ScoutingCategoryListView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        public void Initialize(bool ShowAll)
        {
            this.ShowAll = ShowAll;
            List<DataModel.Category> list = GetDatabaseInfo();

            // always inflate the edit/list layout, Doing different behavior previously creates alot of weird quirks with listview animation and giving invaid ref to child
            SetMyAdapter(new ScoutingCategoryListAdapter(context, list, Resource.Layout.scouting_category_record_row)); 
        }
        
        protected override List<DataModel.Category> GetDatabaseInfo()
        {
            List<DataModel.Category> list = new List<DataModel.Category>();

            lock (SqliteDatabaseMgr.Instance.Conn)
            {
                // The query filters only on is_deleted, so categories of every account are read.
                var qry = SqliteDatabaseMgr.Instance.Conn.Table<DataModel.Category>().Where(z => z.is_deleted == false);
                var qryOrdered=  qry.OrderBy(y => y.name);//2019-6-25 - wire another ordering so that we don't end up with scrambled records when we refresh.
                if (qryOrdered.Count() > 0)
                {
                    list = qryOrdered.ToList();
                }
            }

            // The "ALL" entry is added after sorting and only in memory. It is always first and is
            // never saved.
            if (ShowAll)
            {
                DataModel.Category blank = new DataModel.Category
                {
                    id = "ALL",
                    name = "View All Records",
                    is_deleted = false
                };
                list.Insert(0, blank);
            }

            return list;
        }
        public override void Add() { }
        public override void Remove(DataModel.Category item) { }
        public override void Edit(DataModel.Category item) { }
        public override void AddComplete(DataModel.Category ide) { }
        public override void RemoveComplete(DataModel.Category ide) { }
        public override void EditComplete(DataModel.Category ide) { }
    }
}
