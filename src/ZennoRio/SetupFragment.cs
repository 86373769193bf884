/*
 * Shows the setup summary list. On every resume it picks a default client and farm when none is
 * chosen, counts active records for the account, builds seven rows and binds them to the list
 * view. Tapping a row turns its index into the row kind and opens the matching list screen,
 * passing the selected client or farm id where one applies. The current client and farm live on
 * the shared account manager, so a choice made here carries over to other screens. Database access
 * is serialized by locking the shared connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Telecom;
using Android.Views;
using Android.Widget;
using ZennoRio.Classes;
using ZennoRio.GeneralControls;
using ZennoRio.GeneralControls.Base;
using ZennoRio.SetupTab;
using DataModel;

namespace ZennoRio
{
    public class SetupFragment : Android.App.Fragment
    {
        private View view;
        private ZennoRioListView lstSetup;
        private List<ZennoRioListViewModel> setupList;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.Setup_Fragment, container, false);
            // Without this call the platform does not invoke OnCreateOptionsMenu for this
            // fragment.
            SetHasOptionsMenu(true);

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Rebuilding on each resume refreshes counts and names after returning from the list
            // screens this fragment opens.
            SetupDisplayInformation();
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);

            // Adds an edit icon with item id ic_edit, order 1 and an empty title, always shown in
            // the action bar.
            var item = menu.Add(0, Resource.Id.ic_edit, 1, "");
            item.SetIcon(Resource.Drawable.ic_menu_edit);
            item.SetShowAsAction(ShowAsAction.Always);
        }

        private void lstSetup_Click(object sender, ListViewArgs<ZennoRioListViewModel> e)
        {
            // The cast relies on enumSetupList listing the row kinds in the same order
            // SetupDisplayInformation appends rows: index 0 is the account and index 6 is the
            // client. For example, tapping the last row opens ClientListActivity with the current
            // client's id.
            switch ((enumSetupList)e.Index)
            {
                // The account row opens nothing.
                case enumSetupList.Account:
                    break;
                case enumSetupList.Client:
                    CreateIntent(typeof(ClientListActivity), e.Item.id);
                    break;
                case enumSetupList.Farms:
                    CreateIntent(typeof(FarmListActivity), e.Item.id);
                    break;
                case enumSetupList.Fields:
                    CreateIntent(typeof(FieldListActivity));
                    break;
                case enumSetupList.Vehicles:
                    CreateIntent(typeof(VehicleListActivity));
                    break;
                case enumSetupList.Implements:
                    CreateIntent(typeof(ImplementListActivity));
                    break;
                case enumSetupList.CropInputs:
                    CreateIntent(typeof(CropInputListActivity));
                    break;
                default:
                    break;
            }
        }

        public void SetupDisplayInformation()
        {
            var account = AccountMgr.Instance.Account;

            // Runs only when no client is set and an account exists. The first non-deleted client
            // of the account in name order becomes current, through both the property and
            // SetCurrentClient.
            if (AccountMgr.Instance.CurrentClient == null && account != null)
            {
                lock (SqliteDatabaseMgr.Instance.Conn)
                {
                    var clients = SqliteDatabaseMgr.Instance.Conn.Table<Client>()
                          .Where(x => x.account_id == account.account_id && x.is_deleted == false).OrderBy(o => o.name);
                    var firstClient = clients.FirstOrDefault();

                    if (firstClient != null)
                    {
                        AccountMgr.Instance.CurrentClient = firstClient;
                        AccountMgr.Instance.SetCurrentClient(firstClient);
                    }
                }
            }
            // An empty Client placeholder lets the later reads of id and name run when no client
            // exists.
            var client = AccountMgr.Instance.CurrentClient ?? new Client();

            // Runs after the client step, so the farm is looked up under the client just chosen.
            if (AccountMgr.Instance.CurrentFarm == null && account != null)
            {
                lock (SqliteDatabaseMgr.Instance.Conn)
                {
                    var farms = SqliteDatabaseMgr.Instance.Conn.Table<Farm>()
                          .Where(x => x.account_id == account.account_id && x.client_id == client.id && x.is_deleted == false)
                          .OrderBy(o => o.name);
                    var firstFarm = farms.FirstOrDefault();

                    if (firstFarm != null)
                    {
                        AccountMgr.Instance.CurrentFarm = firstFarm;
                        AccountMgr.Instance.SetCurrentFarm(firstFarm);
                    }
                }
            }
            var farm = AccountMgr.Instance.CurrentFarm ?? new Farm();

            var totals = GetTotals();
            IsGoldmanPartner();
            // Cleared so AddItem starts a new list instead of appending to the rows from the
            // previous resume.
            setupList = null;

            // Adds ten spaces of left padding before the text; with a signed-in user, the email in
            // lowercase is appended.
            var accountText = "".PadLeft(10) + Resources.GetString(Resource.String.My_Account);
            if (AccountMgr.Instance.User != null)
            {
                accountText = "".PadLeft(10) + Resources.GetString(Resource.String.My_Account) + " " + AccountMgr.Instance.User.usr_email.ToLower();
            }

            // Defaults to the current time in a 12-hour clock with AM/PM; this is replaced below
            // by the stored setup update time when account settings exist.
            var updateTime = "".PadLeft(10) + Resources.GetString(Resource.String.LastUpdated) +
                       " " + DateTime.Now.ToString("yyyy/MM/dd hh:mm tt") + " " +
                       Resources.GetString(Resource.String.Farm) + " " + farm.name + ""; ;

            if (AccountMgr.Instance.CurrentAccountSettings != null)
            {
                var lastUpdates = AccountMgr.Instance.CurrentAccountSettings.SetupUpdateTime;


                updateTime = "".PadLeft(10) + Resources.GetString(Resource.String.LastUpdated) +
                             " " + AccountMgr.Instance.CurrentAccountSettings.SetupUpdateTime.ToString("yyyy/MM/dd hh:mm tt") + " " +
                             Resources.GetString(Resource.String.Farm) + " " + farm.name + ""; ;
            }

            if (client == null)
                client = new Client();

            if (farm == null)
                farm = new Farm();

            // Appends seven rows in a fixed order that matches enumSetupList. The account and
            // client rows use the account text as their group, and the others use the update text.
            AddItem(account != null ? account.account_id : string.Empty, Resource.String.My_Account, account != null ? account.account_name : "", accountText);
            // For example, three farms with a current farm named North give "3 (North)"; a count
            // of 0 shows the no-farms string instead.
            AddItem(farm.id, Resource.String.Farms, totals.FarmCount == 0 ? Resources.GetString(Resource.String.No_Farms) : string.Format("{0} ({1})", totals.FarmCount, farm.name), updateTime);
            AddItem(string.Empty, Resource.String.Fields, totals.FieldCount == 0 ? Resources.GetString(Resource.String.No_Fields) : totals.FieldCount.ToString(), updateTime);
            AddItem(string.Empty, Resource.String.Vehicles, totals.VehicleCount == 0 ? Resources.GetString(Resource.String.No_Vehicles) : totals.VehicleCount.ToString(), updateTime);
            AddItem(string.Empty, Resource.String.Implements, totals.ImplementCount == 0 ? Resources.GetString(Resource.String.No_Implements) : totals.ImplementCount.ToString(), updateTime);
            AddItem(string.Empty, Resource.String.Inputs, totals.CropInputCount == 0 ? Resources.GetString(Resource.String.No_Inputs) : totals.CropInputCount.ToString(), updateTime);
            AddItem(client.id, Resource.String.Client, client.name, accountText);

            // The list is looked up in the host activity under the dashboard id.
            lstSetup = Activity.FindViewById<ZennoRioListView>(Resource.Id.lstDashboard);
            lstSetup.IsExpanded = true;
            lstSetup.SetList(setupList);
            // Removing before adding keeps exactly one subscription, even though this runs on
            // every resume.
            lstSetup.OnClick -= new EventHandler<ListViewArgs<ZennoRioListViewModel>>(lstSetup_Click);
            lstSetup.OnClick += new EventHandler<ListViewArgs<ZennoRioListViewModel>>(lstSetup_Click);
        }

        /// <summary>
        /// Creates the list on the first row; every row gets the same white circle icon and a
        /// localized description.
        /// </summary>
        private void AddItem(string id, int desc, string value, string group = "")
        {
            if (setupList == null)
                setupList = new List<ZennoRioListViewModel>();

            var item = new ZennoRioListViewModel
            {
                id = id,
                Description = Resources.GetString(desc),
                Value = value,
                Icon = Resource.Drawable.white_circle,
                Group = group
            };

            setupList.Add(item);
        }

        private void CreateIntent(Type act)
        {
            var intent = new Intent(Activity, act);
            // With ClearTop, if the target activity is already in the task, the activities above
            // it are closed and it comes to the front instead of a second copy being stacked.
            intent.AddFlags(ActivityFlags.ClearTop);
            Activity.StartActivity(intent);
        }
        private void CreateIntent(Type act, string SelectedId)
        {
            var intent = new Intent(Activity, act);
            intent.AddFlags(ActivityFlags.ClearTop);
            // The target activity reads the chosen id under the SelectedId key.
            intent.PutExtra("SelectedId", SelectedId);
            Activity.StartActivity(intent);
        }

        /// <summary>
        /// The property names match the column aliases of the count query, so Query can map its
        /// single result row.
        /// </summary>
        private class DatabaseCount
        {
            public int FarmCount { get; set; }
            public int FieldCount { get; set; }
            public int VehicleCount { get; set; }
            public int ImplementCount { get; set; }
            public int CropInputCount { get; set; }
            public int UserCount { get; set; }
        }

        DatabaseCount GetTotals()
        {
            // These zero values stand if the query returns no row.
            var totals = new DatabaseCount()
            {
                FarmCount = 0,
                FieldCount = 0,
                VehicleCount = 0,
                ImplementCount = 0,
                CropInputCount = 0
            };

            var accountId = AccountMgr.Instance.CurrentAccountId;
            var client = AccountMgr.Instance.CurrentClient;
            var farm = AccountMgr.Instance.CurrentFarm;

            // A new random id matches no row, so the farm or field count comes out 0 when no
            // client or farm is selected.
            if (client == null)
                client = new Client { id = System.Guid.NewGuid().ToString() };

            if (farm == null)
                farm = new Farm { id = System.Guid.NewGuid().ToString() };

            var sql = @"SELECT 
					 (SELECT Count(*) FROM Farm WHERE is_deleted = 0 AND account_id = ? AND client_id = ?) as FarmCount
					,(SELECT Count(*) FROM Field WHERE is_deleted = 0 AND account_id = ? AND farm_id = ?) as FieldCount
					,(SELECT Count(*) FROM Vehicle WHERE is_deleted = 0 AND account_id = ?) as VehicleCount
					,(SELECT Count(*) FROM Implement WHERE is_deleted = 0 AND account_id = ?) as ImplementCount
					,(SELECT Count(*) FROM CropInput WHERE is_deleted = 0 AND account_id = ?) as CropInputCount
					,(SELECT Count(*) FROM AccountProfile WHERE is_deleted = 0) as UserCount";

            lock (SqliteDatabaseMgr.Instance.Conn)
            {
                // The seven placeholders are bound in order: account and client for farms, account
                // and farm for fields, then the account for vehicles, implements and inputs. The
                // user count has no parameter and covers all non-deleted profiles.
                var tempList = SqliteDatabaseMgr.Instance.Conn.Query<DatabaseCount>(sql, accountId, client.id, accountId, farm.id, accountId, accountId, accountId);
                if (tempList.Count() > 0)
                    totals = tempList.ToList()[0];
            }


            return totals;
        }

        /// <summary>
        /// Counts active links from the account's profile through partner details to partner types
        /// with the fixed type name, and returns true when there is at least one. Every join also
        /// requires is_deleted = 0.
        /// </summary>
        bool IsGoldmanPartner()
        {
            var accountId = AccountMgr.Instance.CurrentAccountId;

            var sql = @" 
                SELECT count(*) as total
                FROM AccountProfile ap
	                INNER JOIN AccountPartner apc ON apc.account_profile_id = ap.account_id AND apc.is_deleted = 0
	                INNER JOIN PartnerDetails pd ON pd.id = apc.partner_detail_id AND pd.is_deleted = 0
	                INNER JOIN PartnerType pt ON pt.id = pd.partner_type_id AND pt.is_deleted = 0
                WHERE ap.account_id = ?
                AND ap.is_deleted = 0
                AND pt.name = 'John Deere'";

            lock (SqliteDatabaseMgr.Instance.Conn)
            {
                var result = SqliteDatabaseMgr.Instance.Conn.CreateCommand(sql, accountId).ExecuteScalar<int>();
                if (result > 0)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// This order must stay in step with the AddItem calls in SetupDisplayInformation, because
        /// clicks are cast from the row index.
        /// </summary>
        private enum enumSetupList
        {
            Account,
            Farms,
            Fields,
            Vehicles,
            Implements,
            CropInputs,
            Client
        }
    }
}
