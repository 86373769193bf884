using System;
using System.Collections.Generic;
using System.Linq;

using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

using DataModel;

using ZennoRio.SetupTab;

namespace ZennoRio
{
  /// <summary>
  /// Editable list of the current account's clients. Each add, edit or remove is written to SQLite,
  /// then pushed to the sync service.
  /// </summary>
  public class ClientListView : ListViewBase<Client>
  {
    public ClientListView(Context context)
      : base(context) 
    {
      Load();
    }

    public ClientListView(Context context, IAttributeSet attrs)
      : base(context, attrs) 
    {
      Load();
    }

    public ClientListView(Context context, IAttributeSet attrs, int defStyle)
      : base(context, attrs, defStyle) 
    {
      Load();
    }

    private void Load()
    {
      InputLayout = Resource.Layout.ClientListInput;
      // Every constructor calls Load, so InputLayout and listviewDetails are set before Initialize
      // or any edit.
      listviewDetails = new ClientListViewDetails<Client>();   //****IMPORTANT****
    }

    /// <summary>
    /// Create an instance of the Client View
    /// </summary>
    public void Initialize() 
    {
      List<Client> _list = GetDatabaseInfo();
      SetMyAdapter(new ClientListAdapter(context, _list, Resource.Layout.ClientRowView));    
    }

    /// <summary>
    /// Get Client information from the local database.
    /// </summary>
    /// <returns>List of Clients</returns>
    protected override List<Client> GetDatabaseInfo()
    {
      // The base result is returned unchanged when the account has no live clients.
      List<Client> _objlist = base.GetDatabaseInfo();
      
      lock (SqliteDatabaseMgr.Instance.Conn)
      {
        string accountId = AccountMgr.Instance.CurrentAccountId;
        var objTable = SqliteDatabaseMgr.Instance.Conn.Table<Client>().Where(z => z.is_deleted == false && z.account_id == accountId).OrderBy(x => x.name);

        if (objTable.Count() > 0)
        {
          _objlist = objTable.ToList();
        }       
      }

      return _objlist;
    }

    /// <summary>
    /// Call back function for when we have added an item to this list successfully
    /// </summary>
    /// <param name="ide"></param>
    public override void AddComplete(Client ide)
    {
      base.AddComplete(ide);

      Client _item = ide as Client;
      if (_item == null) return;

      //Save to Database
      lock (SqliteDatabaseMgr.Instance.Conn)
      {
        // Saved locally before the count check and the sync, so the row exists even if the sync
        // fails.
        SqliteDatabaseMgr.Instance.Conn.Insert(_item);
      }

      // When the list holds exactly one item after the base call, this new client becomes the
      // current client.
      if (adapter.items.Count == 1)
      {
        AccountMgr.Instance.SetCurrentClient(_item);
        SelectId = _item.id;
      }

      Sync(_item);
    }

    /// <summary>
    /// Callback function for when we've removed an item fromt he list successfullt
    /// </summary>
    /// <param name="ide">Item removed</param>
    public override void RemoveComplete(Client ide)
    {
      // Removed clients were already soft-deleted in UpdateItem, so removal shares the Update path
      // with edits.
      base.RemoveComplete(ide);
      EditRemoveComplete(ide);
    }

    /// <summary>
    /// Callback function for when we've edited an item in the list successfully
    /// </summary>
    /// <param name="ide"></param>
    public override void EditComplete(Client ide)
    {
      base.EditComplete(ide);
      EditRemoveComplete(ide);
    }

    /// <summary>
    /// Handles the complet edit/remove item.  Saves to the database.
    /// </summary>
    /// <param name="ide"></param>
    private void EditRemoveComplete(Client ide)
    {
      Client _item = ide as Client;
      if (_item == null) return;

      ////Save to Database
      lock (SqliteDatabaseMgr.Instance.Conn)
      {
        SqliteDatabaseMgr.Instance.Conn.Update(_item);
      }

      Sync(_item);
    }

    /// <summary>
    /// Sync a single item back to the server, we do this after we've made a modification.
    /// </summary>
    /// <param name="item">Client Item</param>
    private void Sync(Client item)
    {

      // Any failure, including no connection, is only written to the console. The local change
      // stands and the caller is not told.
      try
      {

        var connection = SyncServiceConnectionFactory.GetConnection();
        {
          SyncMgr.Instance.SyncClientToServer(item, true, connection);
        }
      }
      catch (Exception ex)
      {
        Console.WriteLine(ex.Message);
      }
    }
  }
}
