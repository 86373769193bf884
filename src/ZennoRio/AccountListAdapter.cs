/*
 * Builds the rows and grouping labels for a list of linked accounts. Each row view comes from the
 * base adapter and is filled by an AccountListViewDetails that wraps the item found at the child
 * id. Section letters come from the account name, and headers come from the link group.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Android.Content;
using Android.Views;
using Android.Widget;

using ZennoRio.GeneralControls.Base;
using ZennoRio.SetupTab;

using Classes = ZennoRio.Classes;

namespace ZennoRio
{
  public class AccountListAdapter : ListAdapterBase<Classes.LinkedAccount>
  {
    public AccountListAdapter(Context context, List<Classes.LinkedAccount> list, int rowLayout)
      : base(context, rowLayout, list)
    { }

    public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View view, ViewGroup parent)
    {
      //Validate
      view = base.GetChildView(groupPosition, childPosition, isLastChild, view, parent);

      //Get Object Data
      int _index = (int)GetChildId(groupPosition, childPosition);

      //Form View
      new AccountListViewDetails<Classes.LinkedAccount>(view, items[_index]).UpdateRow();
      return view;
    }

    public override string GetSection(Classes.LinkedAccount item)
    {
      if (!string.IsNullOrEmpty(item.AccountName))
      {
        return item.AccountName[0].ToString();
      }

      // Accounts with a null or empty name all share the section " " instead of failing on the [0]
      // index.
      return " ";
    }

    public override string GetHeader(Classes.LinkedAccount item)
    {
      // LinkGroup is 0 only for the current account's own profile, as set by the query in
      // AccountListView, so that row gets the details header. Any other value gets the
      // linked-accounts header.
      if (item.LinkGroup == 0)
      {
        return context.Resources.GetString(Resource.String.lblAccountDetails);
      }

      return context.Resources.GetString(Resource.String.lblLinkedAccounts);
    }
  }
}
