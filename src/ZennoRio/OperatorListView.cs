/*
 * Shows the current account's operators and saves changes made to them. GetDatabaseInfo merges two
 * sources: the Operator table and users who joined the account through an invite. It then sorts by
 * first and last name and drops repeated ids. AddComplete inserts a new operator, while
 * EditComplete and RemoveComplete both update the stored row. A removal is therefore kept as the
 * is_deleted flag that OperatorListViewDetails sets and the read query filters out. Each database
 * call here holds a lock on the shared connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Util;
using ZennoRio.Classes;
using ZennoRio.SetupTab;
using SQLite;
using DataModel;

namespace ZennoRio
{
    public class OperatorListView : ListViewBase<DataModel.Operator>
    {
        public OperatorListView(Context context) : base(context) { }
        public OperatorListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public OperatorListView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        public void Initialize()
        {
            List<DataModel.Operator> list = GetDatabaseInfo();
            SetMyAdapter(new OperatorListAdapter(context, list, Resource.Layout.operator_record_row));
        }
        
        protected override List<DataModel.Operator> GetDatabaseInfo()
        {
            List<DataModel.Operator> list = new List<DataModel.Operator>();

            // The lock covers both queries and the merge, so other code that locks the same
            // connection waits until the whole list is built.
            lock (SqliteDatabaseMgr.Instance.Conn)
            {
                string accountId = AccountMgr.Instance.CurrentAccountId;
                
                var qry = SqliteDatabaseMgr.Instance.Conn.Table<DataModel.Operator>().Where(z => ((z.is_deleted == false) && (z.account_id == accountId)));
                 
                if (qry.Count() > 0)
                {
                    list.AddRange(qry.ToList());
                }
                
                // Invited users are read as Operator objects. Only the id and the two name columns
                // are selected, so other Operator fields keep their defaults. Only invites with
                // account_status 1 for this account are kept, and only where neither the invite
                // nor the user is deleted.
                string q = @"
                    SELECT 
                         u.id
	                    ,u.first_name as firstName
	                    ,u.last_name as lastName
                    FROM AccountInvite v
	                    JOIN UserInfo u ON u.id = v.invitee_id
                    WHERE v.is_deleted = 0
                        AND v.account_status = 1
                        AND u.is_deleted = 0
	                    AND (v.account_id = ?)
                    ORDER BY firstName,lastName
                ";

                List<DataModel.Operator> remote = SqliteDatabaseMgr.Instance.Conn.Query<DataModel.Operator>(q, accountId);
                if (remote.Count() > 0)
                {
                    list.AddRange(remote.ToList());
                }
                
                // Sorting comes before the merge by id, so when an id appears twice, the copy that
                // sorts first by name is the one kept. With equal names, the stable OrderBy keeps
                // the Operator table copy first.
                if(list.Count>0) {
                    list=list.OrderBy(y => y.firstName).ThenBy(y => y.lastName).ToList();
                }

                Dictionary<string, DataModel.Operator> templist=new Dictionary<string, DataModel.Operator>();//eliminate potential duplicates
                for (int pos = 0; pos < list.Count(); ++pos)
                {
                    DataModel.Operator op= list[pos];
                    if(!templist.ContainsKey(op.id)) templist.Add(op.id, op);
                }
                list=templist.Values.ToList();
            }
            return list;
        }

        /// <summary>
        /// A new operator is inserted and then passed to Sync. A null item is ignored.
        /// </summary>
        public override void AddComplete(DataModel.Operator ide)
        {
            base.AddComplete(ide);

            DataModel.Operator obj = (DataModel.Operator)ide;
            if (obj != null)
            {
                lock (SqliteDatabaseMgr.Instance.Conn)
                {
                    SqliteDatabaseMgr.Instance.Conn.Insert(obj);
                }
                Sync(obj);
            }
        }
        public override void RemoveComplete(DataModel.Operator ide)
        {
            base.RemoveComplete(ide);

            EditRemoveComplete(ide);
        }
        public override void EditComplete(DataModel.Operator ide)
        {
            base.EditComplete(ide);

            EditRemoveComplete(ide);
        }

        /// <summary>
        /// Edit and remove both end here with an update, because a removal only changes is_deleted
        /// on the stored row.
        /// </summary>
        private void EditRemoveComplete(DataModel.Operator ide)
        {
            DataModel.Operator obj = (DataModel.Operator)ide;
            if (obj != null)
            {
                lock (SqliteDatabaseMgr.Instance.Conn)
                {
                    SqliteDatabaseMgr.Instance.Conn.Update(obj);
                }
                Sync(obj);
            }
        }

        private void Sync(DataModel.Operator item)
        {
            try
            {
                var service_client = SyncServiceConnectionFactory.GetConnection();
            }
            catch(Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }
    }
}
