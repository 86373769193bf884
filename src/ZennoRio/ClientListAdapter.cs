/*
 * Supplies client rows for the list. Each child view from the base adapter is filled by
 * ClientListViewDetails using the item at the child id, and sections are the first letter of the
 * client name.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Views;
using Android.Widget;

using ZennoRio.SetupTab;
using ZennoRio.GeneralControls.Base;

using DataModel;

namespace ZennoRio
{
  public class ClientListAdapter : ListAdapterBase<Client>
  {
    public ClientListAdapter(Context context, List<Client> list, int rowLayout)
      : base(context, rowLayout, list) 
    { }

    public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View view, ViewGroup parent)
    {
      //Validate
      view = base.GetChildView(groupPosition, childPosition, isLastChild, view, parent);

      //Get Object Data
      int _index = (int)GetChildId(groupPosition, childPosition);

      //Form View
      new ClientListViewDetails<Client>(view, items[_index]).UpdateRow();
      return view;
    }

    public override string GetSection(Client item)
    {
      if (!string.IsNullOrEmpty(item.name))
      {
        return item.name[0].ToString();
      }

      // Clients with a null or empty name are grouped under the " " section.
      return " ";
    }
  }
}
