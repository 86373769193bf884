/*
 * Binds a linked account to the name and type labels of a row view. The constructor looks up both
 * labels once. UpdateRow casts the generic item to LinkedAccount, so T has to be that type.
 * UpdateItem does nothing.
 */
using Android.Views;
using Android.Widget;

using ZennoRio.SetupTab;

using Classes = ZennoRio.Classes;

namespace ZennoRio
{
  public class AccountListViewDetails<T> : ListViewDetailsBase<T>
  {
    private TextView lblAccountName { get; set; }
    private TextView lblAccountType { get; set; }

    public AccountListViewDetails(View view, T item = default(T))
      : base(view, item)
    {
      lblAccountName = (TextView)view.FindViewById(Resource.Id.lblAccountName);
      lblAccountType = (TextView)view.FindViewById(Resource.Id.lblAccountType);
    }

    /// <summary>
    /// Update Account based on the current input
    /// </summary>
    /// <param name="type"></param>
    public override void UpdateItem(enumInputDialogType type)
    {
    }

    /// <summary>
    /// Update Account based on the selected row
    /// </summary>
    public override void UpdateRow()
    {
      base.UpdateRow();

      Classes.LinkedAccount _item = (Classes.LinkedAccount)(object)Item;

      // Only the name label is checked. If the layout has no name label, the row text is left as
      // it was.
      if (lblAccountName != null)
      {
        lblAccountName.Text = _item.AccountName;
        lblAccountType.Text = _item.TypeName;
      }      
    }
  }
}
