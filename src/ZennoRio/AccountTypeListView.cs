/*
 * Shows a read-only list of account types. Initialize loads the rows from the shared SQLite
 * connection and passes them to an AccountTypeListAdapter with the account type row layout. The
 * add, remove and edit hooks of the base list view are all overridden to do nothing, so the list
 * can only display data.
 */
using Android.Content;
using Android.Util;
using System.Collections.Generic;
using System.Linq;
using DataModel;
using SQLite;

namespace ZennoRio
{
    public class AccountTypeListView : SetupTab.ListViewBase<AccountType>
    {
        public AccountTypeListView(Context context) : base(context)
        {
        }

        public AccountTypeListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public AccountTypeListView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        /// <summary>
        /// None of the constructors load data or set an adapter, so this has to be called before
        /// the list shows anything.
        /// </summary>
        public void Initialize()
        {
            List<AccountType> permissionList = GetDatabaseInfo();

            SetMyAdapter(new AccountTypeListAdapter(context, permissionList, Resource.Layout.list_account_type));
        }

        protected override List<AccountType> GetDatabaseInfo()
        {
            var result = new List<AccountType>();

            // Locking on the shared connection object serializes this read with any other code
            // that locks the same object.
            lock (SqliteDatabaseMgr.Instance.Conn)
            {
                // Only rows that are not deleted and have type 1 or 2 are kept, sorted by name, so
                // any other type value never appears in the list.
                TableQuery<AccountType> query = SqliteDatabaseMgr.Instance.Conn.Table<AccountType>().Where(z => z.is_deleted == false && (z.type == 1 || z.type == 2)).OrderBy(y => y.name);

                // When nothing matches, the empty list created above is returned, not null.
                if (query.Count() > 0)
                {
                    result = query.ToList();
                }
            }

            return result;
        }

        public override void Add()
        {
            // Do nothing
        }

        public override void Remove(AccountType item)
        {
            // Do nothing
        }

        public override void Edit(AccountType item)
        {
            // Do nothing
        }

        public override void AddComplete(AccountType ide)
        {
            // Do nothing
        }

        public override void RemoveComplete(AccountType ide)
        {
            // Do nothing
        }

        public override void EditComplete(AccountType ide)
        {
            // Do nothing
        }
    }
}
