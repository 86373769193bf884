/*
 * Adapter for the manual job list. It fills each child row through ManualJobListViewDetails and
 * groups jobs into sections by the month they were last worked.
 */
using System.Collections.Generic;
using ZennoRio.Classes;
using Android.Content;
using Android.Views;
using Android.Util;
using ZennoRio.GeneralControls.Base;
using ZennoRio.Internationalization;

namespace ZennoRio
{
	public class ManualJobListAdapter : ListAdapterBase<JobViewModel>
    {
        public ManualJobListAdapter(Context context, List<JobViewModel> list, int rowLayout)
            : base(context, rowLayout, list) { }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View view, ViewGroup parent)
        {
            view = base.GetChildView(groupPosition, childPosition, isLastChild, view, parent);
            // The child id is used as the index into items, so it has to match the position of the
            // job for that group and child.
            int pos = (int)GetChildId(groupPosition, childPosition);
            ManualJobListViewDetails<JobViewModel> record = new ManualJobListViewDetails<JobViewModel>(view, items[pos]);
            record.UpdateRow();

            return view;
        }

        public override string GetSection(JobViewModel item)
        {
            // Jobs never worked share one "Not Worked" section. Other jobs get the year and
            // abbreviated month name in the current culture, so jobs worked in the same month
            // share a heading.
            if (!item.last_worked_date.HasValue) return "Not Worked";

            return item.last_worked_date.Value.ToString("yyyy MMM");
        }
    }
}
