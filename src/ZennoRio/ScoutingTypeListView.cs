/*
 * List view of category types that loads its rows from the local SQLite database and passes them
 * to the adapter with the one-row layout. Initialize must be called to fill it, since the
 * constructors only pass their arguments to the base.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using ZennoRio.GeneralControls.Base;
using ZennoRio.SetupTab;
using DataModel;
using System.Linq;

namespace ZennoRio
{
    public class ScoutingTypeListView : ListViewBase<CategoryType>
    {
        public ScoutingTypeListView(Context context)
            : base(context)
        {
        }

        public ScoutingTypeListView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public ScoutingTypeListView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
        }

        public void Initialize()
        {
            var temp = GetDatabaseInfo();
            SetMyAdapter(new ScoutingTypeListAdapter(context, temp, Resource.Layout.ScoutingListView_OneRowLayout));
        }

        protected override List<CategoryType> GetDatabaseInfo()
        {
            var data = new List<CategoryType>();
            // Locks the shared connection object, as the other screens do, so queries on it do not
            // overlap.
            lock (SqliteDatabaseMgr.Instance.Conn)
            {
                // Keeps only rows not flagged deleted, sorted by name; when none match, the empty
                // list created above is returned.
                var tempList = SqliteDatabaseMgr.Instance.Conn.Table<CategoryType>().Where(z => z.is_deleted == false).OrderBy(y => y.typeName);
                if (tempList.Count() > 0)
                    data = tempList.ToList();

            }
            return data;

        }

        public override void Add()
        {

        }

        public override void Remove(CategoryType item)
        {

        }

        public override void Edit(CategoryType item)
        {

        }

        public override void AddComplete(CategoryType ide)
        {

        }

        public override void RemoveComplete(CategoryType ide)
        {

        }

        public override void EditComplete(CategoryType ide)
        {

        }
    }
}
