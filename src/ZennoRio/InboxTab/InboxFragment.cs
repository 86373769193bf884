/*
 * Builds the inbox tab's message list from the local SQLite database. SetupDisplayInformation
 * reads the rows through GetInbox, turns each one into a list row with a date label, and hands the
 * rows to the lvwInbox list view found on the host activity. The sync manager's refresh handler is
 * attached in OnResume and detached in OnPause. Every database read holds a lock on the shared
 * connection object, the same object other code locks before querying. IsBralenoPartner answers
 * its partner question with a raw SQL count. The CreateIntent pair starts another activity with
 * ClearTop, with or without a selected id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ZennoRio.Helpers;
using ZennoRio.Classes;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Support.V4.Content;
using ZennoRio.GeneralControls;
using DataModel;
using SQLite;
using ZennoRio.SetupTab;

namespace ZennoRio.InboxTab
{
    /// <summary>
    /// Lists the signed-in user's non-deleted messages. The list is rebuilt from the database each
    /// time the fragment resumes and after each inbox pull while it is resumed.
    /// </summary>
    public class InboxFragment : Fragment
    {
        /// <summary>
        /// Root view inflated in OnCreateView. The list itself is looked up through the activity,
        /// so this layout must be attached before SetupDisplayInformation runs.
        /// </summary>
        View view;
        ZennoRioListView lstInbox;
        /// <summary>
        /// Replaced with a new list on every rebuild, so rows from earlier refreshes never pile up.
        /// </summary>
        List<ZennoRioListViewModel> inboxList;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.InboxMainLayout, container, false);
            // Without this, OnCreateOptionsMenu is not called for the fragment and the search item
            // never appears.
            SetHasOptionsMenu(true);
            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Rebuilding here picks up messages that changed while the fragment was paused and had
            // no refresh handler attached.
            SetupDisplayInformation();
            SyncMgr.Instance.OnInboxRefresehed += SyncMgr_OnInboxRefresehed;
        }

        public override void OnPause()
        {
            // Detached before base.OnPause so a sync finishing while the tab is paused does not
            // rebuild the list. Pairing this with the add in OnResume stops handlers stacking up
            // across resumes.
            SyncMgr.Instance.OnInboxRefresehed -= SyncMgr_OnInboxRefresehed;
            base.OnPause();
        }

        // Raised on a sync thread after every inbox pull, so the list also shows messages pulled
        // while the tab is open.
        void SyncMgr_OnInboxRefresehed(InboxRefreshedArgs args)
        {
            Activity.RunOnUiThread(SetupDisplayInformation);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);
            // Group 0, order 1 and an empty title, so only the icon shows. ShowAsAction.Always
            // keeps it in the action bar rather than the overflow menu.
            IMenuItem item = menu.Add(0, Resource.Id.InboxMenu_Search, 1, "");
            item.SetIcon(Resource.Drawable.icon_search_white);
            item.SetShowAsAction(ShowAsAction.Always);
        }

        void lstInbox_Click(object sender, SetupTab.ListViewArgs<ZennoRioListViewModel> e)
        {
            switch (e.GroupPosition)
            {
                default:
                    break;
            }
        }

        /// <summary>
        /// Setups the display information.
        /// </summary>
        public void SetupDisplayInformation()
        {
            List<ArchivableMessage> shownInbox = GetInbox();

            inboxList = new List<ZennoRioListViewModel>();

            foreach (ArchivableMessage msg in shownInbox)
            {
                string strDated = string.Empty;

                // Archived messages get the Inbox_JustNow string resource as their label. The
                // others show date_added as day, abbreviated month and four-digit year, formatted
                // in the current culture.
                if (msg.is_archived)
                {
                    strDated = Resources.GetString(Resource.String.Inbox_JustNow);
                }
                else
                {
                    strDated = msg.date_added.ToString("d MMM yyyy");
                }

                AddItem(msg.id, msg.message_text, strDated);
            }

            // Re-fetched from the activity on every rebuild rather than from view.
            lstInbox = Activity.FindViewById<ZennoRioListView>(Resource.Id.lvwInbox);
            lstInbox.IsExpanded = true;
            lstInbox.SetList(inboxList);

            // This method runs on every resume and every refresh. Removing the handler before
            // adding it keeps one click handler on the list.
            lstInbox.OnClick -= lstInbox_Click;
            lstInbox.OnClick += lstInbox_Click;
        }

        private List<ArchivableMessage> GetInbox()
        {
            List<ArchivableMessage> inboxMessageList = new List<ArchivableMessage>();
            string userid = AccountMgr.Instance.User.id;

            // Locks the shared connection object, as other database users do, so queries do not
            // overlap.
            lock (SqliteDatabaseMgr.Instance.Conn)
            {
                TableQuery<DataModel.ArchivableMessage> query = (from q in SqliteDatabaseMgr.Instance.Conn.Table<ArchivableMessage>()
                                                    where q.is_deleted == false
                                                    && q.user_id == userid
                                                    orderby q.is_archived ascending
                                                    orderby q.date_added descending 
                                                    select q);

                // With no matching rows, the empty list created above is returned, so callers
                // never get null.
                if (query.Count() > 0)
                {
                    inboxMessageList = query.ToList();
                }
            }

            return inboxMessageList;
        }

        /// <summary>
        /// Adds the item.
        /// </summary>
        /// <param name="id">Identifier.</param>
        /// <param name="desc">Desc.</param>
        /// <param name="group">Group.</param>
        private void AddItem(string id, string desc, string group = "")
        {
            // Covers calls made before SetupDisplayInformation has created the list.
            if (inboxList == null)
                inboxList = new List<ZennoRioListViewModel>();

            // Only id, Description and Group carry data. Group holds the date label, and Value and
            // Icon are left blank.
            ZennoRioListViewModel item = new ZennoRioListViewModel()
            {
                id = id,
                Description = desc,
                Value = string.Empty,
                Icon = 0,
                Group = group
            };

            inboxList.Add(item);
        }

        /// <summary>
        /// Creates the intent.
        /// </summary>
        /// <param name="act">Act.</param>
        private void CreateIntent(Type act)
        {
            var historyIntent = new Intent(Activity, act);
            // ClearTop: if the target activity is already in the task, the activities above it are
            // closed and it comes forward instead of a second copy being stacked.
            historyIntent.AddFlags(ActivityFlags.ClearTop);
            Activity.StartActivity(historyIntent);
        }

        /// <summary>
        /// Creates the intent overloads takes extra parameter.
        /// </summary>
        /// <param name="act">Activity.</param>
        /// <param name="SelectedId">Selected identifier.</param>
        private void CreateIntent(Type act, string SelectedId)
        {
            var historyIntent = new Intent(Activity, act);
            historyIntent.AddFlags(ActivityFlags.ClearTop);
            // The id travels under the "SelectedId" extra key, so the receiving activity must read
            // that same key.
            historyIntent.PutExtra("SelectedId", SelectedId);
            Activity.StartActivity(historyIntent);
        }

        /// <summary>
        /// Checks whether the account is of Braleno Partner type.
        /// </summary>
        /// <returns><c>true</c> If it's parnter showing; otherwise, <c>false</c>.</returns>
        private bool IsBralenoPartner()
        {
            string account_id = AccountMgr.Instance.CurrentAccountId;
            // Joins the current account's profile through its partner links, partner details and
            // partner type. It skips rows flagged deleted at each level and keeps only one fixed
            // partner-type name. Any count above zero means true.
            string strSQL = 
                                        @" 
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
                // account_id is bound to the single ? placeholder rather than spliced into the SQL
                // text.
                int count = SqliteDatabaseMgr.Instance.Conn.CreateCommand(strSQL, account_id).ExecuteScalar<int>();

                if (count > 0) return true;
            }
            return false;
        }
    }
}
