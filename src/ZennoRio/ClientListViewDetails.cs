/*
 * Connects a client record to its input dialog and row views. The view constructor creates a new
 * client with a fresh id when none is given, then finds the edit box and row label. UpdateItem
 * copies input back into the client and UpdateRow displays it. ValidateItem rejects empty or
 * duplicate names. ItemToIntent and ItemFromIntent carry a client between activities as extras.
 * The members cast between T and Client, so T has to be Client.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.Content;
using Android.Views;
using Android.Widget;

using ZennoRio.Helpers;

using ZennoRio.SetupTab;

using DataModel;

namespace ZennoRio
{
  public class ClientListViewDetails<T> : ListViewDetailsBase<T>
  {
    #region Properties
    /// <summary>
    /// Edit Box for Client Name
    /// </summary>
    public EditText txtClientName { get; set; }

    /// <summary>
    /// List View Layout Client Name
    /// </summary>
    public TextView lblClientName { get; set; }
    #endregion

    /// <summary>
    /// This constructor leaves the item and both views unset. Only the view constructor fills them.
    /// </summary>
    public ClientListViewDetails() { }

    public ClientListViewDetails(View view, T item = default(T))
      : base(view, item)
    {
      //Create new object if needed.
      if (item == null)
      {
        // A new client gets UTC timestamps and an empty name, so UpdateRow and SetSelection have a
        // non-null name to work with.
        Client _item = new Client
        {
          id = Guid.NewGuid().ToString(),
          account_id = AccountMgr.Instance.CurrentAccountId,
          date_added = DateTime.UtcNow,
          last_modified = DateTime.UtcNow,
          name = ""
        };

        Item = (T)(object)_item;
      }

      txtClientName = (EditText)view.FindViewById(Resource.Id.txtClientName);
      lblClientName = (TextView)view.FindViewById(Resource.Id.listClientName);
    }

    /// <summary>
    /// Update Client based on the current input
    /// </summary>
    /// <param name="type"></param>
    public override void UpdateItem(enumInputDialogType type)
    {
      base.UpdateItem(type);

      Client _item = (Client)(object)Item;
      _item.name = txtClientName.Text;
      _item.last_modified = DateTime.UtcNow;
      // sync_status is set to 0 on every save, deletes included. A delete only sets is_deleted,
      // and ClientListView's query skips those rows.
      _item.sync_status = 0;

      if (type == enumInputDialogType.Delete)
      {
        _item.is_deleted = true;
      }
    }

    /// <summary>
    /// Update Client based on the selected row
    /// </summary>
    public override void UpdateRow()
    {
      base.UpdateRow();

      Client _item = (Client)(object)Item;

      // A row layout has lblClientName and the input layout does not. In the input layout the edit
      // box is filled instead, with the cursor placed at the end of the name.
      if (lblClientName != null)
      {
        lblClientName.Text = _item.name;
      }
      else
      {
        txtClientName.Text = _item.name;
        txtClientName.SetSelection(_item.name.Length, _item.name.Length);
      }
    }

    /// <summary>
    /// Validate Client name when saving
    /// </summary>
    /// <returns></returns>
    public override bool ValidateItem(Context context, T item)
    {
      // Validation reads the edit box and the held Item, not the item parameter.
      Client _new = (Client)(object)Item;
      MessageBox _pop = new MessageBox(context);

      if (String.IsNullOrEmpty(txtClientName.Text))
      {
        _pop.Info(Resource.String.titleIncompleteInput, Resource.String.msgClientNameMissing);
        return false;
      }

      lock (SqliteDatabaseMgr.Instance.Conn)
      {
        string accountId = AccountMgr.Instance.CurrentAccountId;
        // Excluding the client's own id lets an edit keep an unchanged name. For example, saving
        // "A" as "A" finds no other row, while a second client named "A" in the same account is
        // rejected.
        var objTable = SqliteDatabaseMgr.Instance.Conn.Table<Client>().Where(z => z.is_deleted == false && z.id != _new.id && z.account_id == accountId && z.name == txtClientName.Text);

        if (objTable != null && objTable.Count() > 0)
        {
          _pop.Info(Resource.String.titleDuplicateClientName, Resource.String.msgDuplicateClientName);
          return false; //dude already existing in the database
        }
      }

      return true;
    }

    /// <summary>
    /// Convert Item to Intent Object
    /// </summary>
    /// <param name="item">Object to convert</param>
    /// <param name="intent">Salved conversion value</param>
    public override void ItemToIntent(T item, ref Intent intent)
    {
      Client _item = (Client)(object)item;
      intent.PutExtra("id", _item.id);
      intent.PutExtra("account_id", _item.account_id);
      // Dates are written as text in this fixed format, and ItemFromIntent parses them back with
      // DateTime.Parse.
      intent.PutExtra("date_added", _item.date_added.ToString("yyyy-MM-dd HH:mm:ss"));
      intent.PutExtra("last_modified", _item.last_modified.ToString("yyyy-MM-dd HH:mm:ss"));
      intent.PutExtra("sync_status", _item.sync_status);
      intent.PutExtra("is_deleted", _item.is_deleted);
      intent.PutExtra("name", _item.name);
    }

    /// <summary>
    /// Convert Intent tp Object
    /// </summary>
    /// <param name="intent">Object to convert</param>
    /// <returns>Converted object</returns>
    public override T ItemFromIntent(Intent intent)
    {
      Client _item = new Client
      {
        id = intent.GetStringExtra("id"),
        account_id = intent.GetStringExtra("account_id"),
        date_added = DateTime.Parse(intent.GetStringExtra("date_added")),
        last_modified = DateTime.Parse(intent.GetStringExtra("last_modified")),
        sync_status = intent.GetIntExtra("sync_status", 0),
        is_deleted = intent.GetBooleanExtra("is_deleted", false),
        name = intent.GetStringExtra("name")
      };
      return (T)(object)_item;
    }
  }
}
