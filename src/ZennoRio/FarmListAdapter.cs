/*
 * Adapter that fills each farm row of the expandable list and groups farms into sections by the
 * first character of their name. Row views come from the base adapter and are then bound to a Farm
 * through FarmListViewDetails.
 */
using System.Collections.Generic;

using Android.Views;
using Android.Content;

using ZennoRio.GeneralControls.Base;
using DataModel;

namespace ZennoRio
{
    public class FarmListAdapter : ListAdapterBase<Farm>
    {
        public FarmListAdapter(Context context, List<Farm> list, int rowLayout) : base(context, rowLayout, list)
        {
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View view,
            ViewGroup parent)
        {
            view = base.GetChildView(groupPosition, childPosition, isLastChild, view, parent);

            // The child id is used as a flat index into items, so it must follow the order of the
            // list passed in.
            int index = (int)GetChildId(groupPosition, childPosition);
            Farm item = items[index];
            FarmListViewDetails<Farm> details = new FarmListViewDetails<Farm>(view, item);
            details.UpdateRow();

            return view;
        }

        public override string GetSection(Farm item)
        {
            // Example: "Oak Hill" falls under "O"; a null or empty name goes to a single-space
            // section. The check is case-sensitive, so "oak" lands under "o".
            if (!string.IsNullOrEmpty(item.name))
            {
                return item.name[0].ToString();
            }

            return " ";
        }
    }
}
