/*
 * Fits crop input records into the shared list adapter. The base class builds each child row view,
 * and a CropInputListViewDetails bound to the matching record then fills it. Records are grouped
 * into sections by the first character of their description.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using System;
using Android.Widget;
using Android.Util;
using ZennoRio.GeneralControls.Base;
using ZennoRio;
using ZennoRio.Internationalization;
using ZennoRio.SetupTab;

namespace ZennoRio
{
    internal class CropInputListAdapter : ListAdapterBase<DataModel.CropInput>
    {
    #region Constructor

        public CropInputListAdapter(Context context, List<DataModel.CropInput> list, int rowLayout)
            : base(context, rowLayout, list)
        {
        }

    #endregion

    #region Public Functions

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View view, ViewGroup parent)
        {
            view = base.GetChildView(groupPosition, childPosition, isLastChild, view, parent);

            // Uses the base class's child id directly as an index into items, so that id must be a
            // position within that list.
            int pos = (int)this.GetChildId(groupPosition, childPosition);
            var details = new CropInputListViewDetails<DataModel.CropInput>(view, items[pos]);
            details.UpdateRow();
            return view;
        }

        public override String GetSection(DataModel.CropInput item)
        {
            // A description such as "Urea" gives section "U". Null or empty descriptions all fall
            // into one section named by a single space.
            if (!String.IsNullOrEmpty(item.description))
                return item.description[0].ToString();
            else
                return " ";
        }

    #endregion
    }
}
