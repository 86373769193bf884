/*
 * Builds the history tab from two lists: history entries and a one-row subscription list, both
 * filled from string resources when the view is created. Tapping a history entry opens its screen.
 * The scouting entry starts a category picker for a result, and the name it returns decides which
 * scouting overlays are shown before the map tab is selected and zoomed to them. Row positions map
 * to screens through the enum, so the order of the rows and the enum values must agree.
 */
using System;
using System.Collections.Generic;
using ZennoRio.Classes;
using ZennoRio.GeneralControls;
using ZennoRio.SetupTab;
using ZennoRio.Overlays;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Java.Lang;

namespace ZennoRio
{
    public class HistoryFragment : Fragment
    {
        private View view;

        // ListViews
        private ZennoRioListView lstHistory;
        private ZennoRioListView lstSubscription;
        
        // Data Sources
        private List<ZennoRioListViewModel> historyList;
        private List<ZennoRioListViewModel> subscriptionList;
        
        /// <summary>
        /// Clicks cast the row index to this enum, so the values must match the row order built in
        /// SetupDisplayInformation. Scouting also serves as the activity request code.
        /// </summary>
        private enum enumHistoryList
        {
            ManualJob = 0,
            Scouting = 1,
            GrainTracking = 2,
            GpsJob = 3
        }
    
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.HistoryFragment, container, false);
            // Must run after inflation, because it finds both list views through view.
            SetupDisplayInformation();

            return view;
        }
                
        public override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            
            // A cancelled or failed picker changes nothing.
            if (resultCode != Result.Ok) return;
            
            // The Scouting request code comes from CreateScoutingIntent.
            switch ((enumHistoryList)requestCode)
            {
                case enumHistoryList.Scouting:
                    // The picker returns its choice in the "Name" extra, and ShowScouting treats
                    // one particular value as show-all.
                    var type = data.GetStringExtra("Name");
                    ShowScouting(type);
                    break;
            }
        }

        #region Events

        private void lstHistory_Click(object sender, ListViewArgs<ZennoRioListViewModel> e)
        {
            // The row index picks the screen: 0 opens manual jobs, 1 scouting and 2 grain
            // tracking. Any other index does nothing.
            switch((enumHistoryList)e.Index)
            {
                case enumHistoryList.ManualJob:
                    // go to Manual Job History
                    this.CreateIntent(typeof(ManualJobSelectActivity));
                    break;
                case enumHistoryList.Scouting:
                    // go to Scouting
                    this.CreateScoutingIntent();
                    break;
                case enumHistoryList.GrainTracking:
                    this.CreateIntent(typeof(GrainTrackingSelectActivity));
                    break;
            }
        }

        /// <summary>
        /// Subscription rows have no action on tap.
        /// </summary>
        private void lstSubscription_Click(object sender, ListViewArgs<ZennoRioListViewModel> e)
        {
        }
        #endregion
        #region Private Members

        private void SetupDisplayInformation()
        {
            // setup history list
            historyList = new List<ZennoRioListViewModel>();        
            historyList.Add(new ZennoRioListViewModel(Resources.GetString(Resource.String.maunal_jobs), string.Empty, Resource.Drawable.TabHistory));    
            historyList.Add(new ZennoRioListViewModel (Resources.GetString(Resource.String.scouting_results), string.Empty, Resource.Drawable.TabHistory));
            historyList.Add(new ZennoRioListViewModel(Resources.GetString(Resource.String.grain_tracking), string.Empty, Resource.Drawable.TabHistory));
            
            this.lstHistory = view.FindViewById<ZennoRioListView>(Resource.Id.listview_history);
            this.lstHistory.IsExpanded = true;
            this.lstHistory.SetList(historyList);
            // Unsubscribing first means repeated setup on the same list never attaches the handler
            // twice.
            this.lstHistory.OnClick -= this.lstHistory_Click;
            this.lstHistory.OnClick += this.lstHistory_Click;
            		    
            // setup subscription list
            subscriptionList = new List<ZennoRioListViewModel>();        
            // The count shown in this row comes from GetSubscriptionTotal, which returns zero.
            subscriptionList.Add (new ZennoRioListViewModel(Resources.GetString(Resource.String.number_of_SD_cards_can_import_from), GetSubscriptionTotal().ToString(), Resource.Drawable.TabHistory));
        
            this.lstSubscription = view.FindViewById<ZennoRioListView>(Resource.Id.listview_subscription);
            this.lstSubscription.IsExpanded = true;
            this.lstSubscription.SetList(subscriptionList);
            this.lstSubscription.OnClick -= this.lstSubscription_Click;
            this.lstSubscription.OnClick += this.lstSubscription_Click;
        }
            
        private void CreateIntent(System.Type act)
        {
            var intent = new Intent(this.Activity, act);
            // SingleTop reuses the target activity when it is already on top instead of stacking
            // another copy.
            intent.AddFlags(ActivityFlags.SingleTop);
            this.Activity.StartActivity(intent);
        }
        
        private void CreateScoutingIntent()
        {
            // The request code is the Scouting value, 1. OnActivityResult casts it back to route
            // the result to ShowScouting.
            var intent = new Intent(this.Activity, typeof(ScoutingCategorySelectActivity));
            intent.AddFlags(ActivityFlags.SingleTop);
			intent.PutExtra("ShowAll", true);
            // Started from the fragment so the result reaches this OnActivityResult.
            this.StartActivityForResult(intent, (int)enumHistoryList.Scouting);
        }

        private int GetSubscriptionTotal()
        {
            int total = 0;
            return total;
        }
        
        private void ShowScouting(string name)
        {
            // "View All Records" shows every scouting overlay. Any other name first hides all
            // scouting overlays and then shows only those matching the name, so earlier selections
            // do not linger.
            if (name == "View All Records")
            {
                OverlayMgr.Instance.ShowAllOverlays(enumOverlayType.Scouting);
            }
            else
            {
                OverlayMgr.Instance.HideAllOverlays(enumOverlayType.Scouting);
                OverlayMgr.Instance.ShowAllOverlays(enumOverlayType.Scouting, name);
            }

            ((MainActivity)this.Activity).SelectTab(enumMainTabs.Map);
            // The hosting activity must be MainActivity for the tab switch above. Zooming then
            // fits the map to the scouting overlays.
            OverlayMgr.Instance.ZoomToBounds(enumOverlayType.Scouting);
        }
        
        #endregion
    }
}
