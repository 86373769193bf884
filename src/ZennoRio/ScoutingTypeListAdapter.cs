/*
 * Supplies rows for a list of category types. Each child row is filled by the details class from
 * the item at the index given by the child id, and items are grouped by the first letter of their
 * name.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Widget;
using DataModel;
using Android.Views;
using Activity = Android.App.Activity;
using ZennoRio.GeneralControls.Base;

namespace ZennoRio
{
    class ScoutingTypeListAdapter : ListAdapterBase<CategoryType>
    {
        public ScoutingTypeListAdapter(Context context, List<CategoryType> list, int rowLayout)
            : base(context, rowLayout, list)
        {
        }

        public override Android.Views.View GetChildView(int groupPosition, int childPosition, bool isLastChild, Android.Views.View view, Android.Views.ViewGroup parent)
        {
            view = base.GetChildView(groupPosition, childPosition, isLastChild, view, parent);
            var position = (int)GetChildId(groupPosition, childPosition);
            new ScoutingTypeListViewDetails<CategoryType>(view, items[position]).UpdateRow();
            return view;
        }

        public override string GetSection(CategoryType item)
        {
            // The section keeps the first character's case, while the header is uppercased. For
            // example, "wheat" gives section "w" and header "W", and an empty or null name gives a
            // single space for both.
            return !string.IsNullOrEmpty(item.typeName) ? item.typeName[0].ToString() : " ";
        }

        public override string GetHeader(CategoryType item)
        {
            return !string.IsNullOrEmpty(item.typeName) ? item.typeName[0].ToString().ToUpper() : " ";
        }
    }
}
