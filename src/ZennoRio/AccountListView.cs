/*
 * Loads the accounts linked to the current account from the local SQLite database and shows them
 * through an AccountListAdapter. Initialize must be called after construction to fill the list.
 * The add, edit and remove overrides and their completion callbacks do nothing, so the list only
 * displays data.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

using DataModel;

using ZennoRio.SetupTab;
using Classes = ZennoRio.Classes;

namespace ZennoRio
{
  public class AccountListView : ListViewBase<Classes.LinkedAccount>
  {
    public AccountListView(Context context)
      : base(context) 
    {
      Load();
    }

    public AccountListView(Context context, IAttributeSet attrs)
      : base(context, attrs) 
    {
      Load();
    }

    public AccountListView(Context context, IAttributeSet attrs, int defStyle)
      : base(context, attrs, defStyle) 
    {
      Load();
    }

    private void Load()
    {
    }

    /// <summary>
    /// Create an instance of the Account View
    /// </summary>
    public void Initialize() 
    {
      List<Classes.LinkedAccount> _list = GetDatabaseInfo();
      // The adapter gets the list loaded just before this, together with the row layout used for
      // every account row.
      SetMyAdapter(new AccountListAdapter(context, _list, Resource.Layout.AccountRowView));    
    }

    /// <summary>
    /// Get Linked Account information from local database
    /// </summary>
    /// <returns>List of LinkedAccounts</returns>
    protected override List<Classes.LinkedAccount> GetDatabaseInfo()
    {
      List<Classes.LinkedAccount> _objlist = new List<Classes.LinkedAccount>();

      // Locking the shared connection keeps any other code that takes the same lock from using it
      // during this query.
      lock (SqliteDatabaseMgr.Instance.Conn)
      {
        // The current account id is bound to both ? placeholders in order. The first marks the
        // caller's own profile, and the second picks the starting profile. Example: a row whose
        // ap2.account_id equals the current id gets LinkGroup 0 and sorts first, and every other
        // linked profile gets 1.
        string accountId = AccountMgr.Instance.CurrentAccountId;

        //Complex query to get the related accounts we're linked to
        string query = @"
                    SELECT a.*
	                      ,ap2.account_id
	                      ,ap2.account_name as AccountName
	                      ,case when ap2.account_id = ? then 0
	                       else 1
	                       end as LinkGroup
	                      ,t.name as TypeName
                    FROM AccountProfile ap
	                    LEFT JOIN AccountAccess a ON a.accountProfile_id = ap.id AND a.is_deleted = 0
	                    LEFT JOIN AccountProfile ap2 ON ap2.userOwner_id = a.userinfo_id AND ap2.is_deleted = 0
	                    LEFT JOIN AccountType t ON t.id = a.accountType_id AND t.is_deleted = 0
                    WHERE ap.account_id = ?
                    ORDER BY LinkGroup
                ";

        // The two parameters are positional, so their order has to follow the placeholders in the
        // query text.
        List<Classes.LinkedAccount> _table = SqliteDatabaseMgr.Instance.Conn.Query<Classes.LinkedAccount>(query, accountId, accountId);

        // With no rows, the freshly created empty list is returned, so callers get an empty list
        // rather than null.
        if (_table.Count() > 0)
        {
          _objlist = _table.ToList();
        }
      }

      return _objlist;
    }

    public override void Add()
    {
    }

    public override void Remove(Classes.LinkedAccount item)
    {
    }

    public override void Edit(Classes.LinkedAccount item)
    {
    }

    public override void AddComplete(Classes.LinkedAccount ide)
    {
    }

    public override void RemoveComplete(Classes.LinkedAccount ide)
    {
    }

    public override void EditComplete(Classes.LinkedAccount ide)
    {
    }
  }
}
