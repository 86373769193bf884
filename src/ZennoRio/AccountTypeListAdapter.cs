/*
 * Binds account types to rows of an expandable list. The base adapter builds each child row, and
 * an AccountTypeListViewDetails wrapper around that row's view then fills it from the matching
 * item. Rows are grouped into sections by the first character of the name, and every header is a
 * single space.
 */
using Android.Content;
using Android.Views;
using System.Collections.Generic;
using DataModel;

namespace ZennoRio
{
    public class AccountTypeListAdapter : GeneralControls.Base.ListAdapterBase<AccountType>
    {
        public AccountTypeListAdapter(Context context, List<AccountType> list, int rowLayout) : base(context, rowLayout, list)
        {
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View view, ViewGroup parent)
        {
            view = base.GetChildView(groupPosition, childPosition, isLastChild, view, parent);
            // The child id from the base class is used directly as an index into items, so it has
            // to equal the item's position in the list.
            int selctedPos = (int)GetChildId(groupPosition, childPosition);
            AccountType ide = items[selctedPos];

            new AccountTypeListViewDetails<AccountType>(view, ide).UpdateRow();

            return view;
        }

        public override string GetSection(AccountType item)
        {
            // A null or empty name falls into the single-space section; otherwise a name such as
            // "Barley" goes under "B".
            if (!string.IsNullOrEmpty(item.name))
            {
                return item.name[0].ToString();
            }
            return " ";
        }

        public override string GetHeader(AccountType item)
        {
            return " ";
        }
    }
}
