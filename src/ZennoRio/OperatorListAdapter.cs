/*
 * Adapter for the operator list. It builds each child row through OperatorListViewDetails and
 * groups operators into sections by the first letter of the first name.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Util;
using ZennoRio.GeneralControls.Base;
using SQLite;
using DataModel;

namespace ZennoRio
{
    public class OperatorListAdapter : ListAdapterBase<DataModel.Operator>
    {
        public OperatorListAdapter(Context context, List<DataModel.Operator> list, int rowLayout)
            : base(context, rowLayout, list) { }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View view, ViewGroup parent)
        {
            view = base.GetChildView(groupPosition, childPosition, isLastChild, view, parent);
            // The child id serves as the index into items, so it has to match the operator's
            // position in the list.
            int pos = (int)GetChildId(groupPosition, childPosition);
            OperatorListViewDetails<DataModel.Operator> record = new OperatorListViewDetails<DataModel.Operator>(view, items[pos]);
            record.UpdateRow();

            return view;
        }

        public override string GetSection(DataModel.Operator item)
        {
            /* Taking a shortcut here with the assumption that the lists is already ordered by firstName */
            if(!string.IsNullOrEmpty(item.firstName)) return item.firstName[0].ToString();
                
            // An operator with a null or empty first name goes into a section headed by a single
            // space. A first name starting with "M" falls under "M".
            return " ";
        }
    }
}
