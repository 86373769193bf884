using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.Graphics;
using Android.Locations;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace ZennoRio.Helpers
{
    /// <summary>
    /// Activity broadcast.
    /// </summary>
    public class ActivityBroadcast : BroadcastReceiver 
    {
        Activity activity;
        
        /// <summary>
        /// override for OnBroadcastReceive
        /// </summary>
        public EventHandler<OnActivityBroadcastArg> OnBroadcastReceive;

        /// <summary>
        /// Leaves activity unset. CloseActivity uses activity, which only the other constructor
        /// assigns.
        /// </summary>
        public ActivityBroadcast() { }

        public ActivityBroadcast(Activity activity) 
        {
            this.activity = activity;
        }

        /// <summary>
        /// Ons the receive.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="intent">Intent.</param>
        public override void OnReceive(Context context, Intent intent)
        {
            // Subscribers are notified first, for every action, before the built-in handling
            // below.
            if (OnBroadcastReceive != null)
            {
              OnBroadcastReceive(this, new OnActivityBroadcastArg(context, intent));
            }
          

            switch (intent.Action) 
            {
                case LocationManager.ProvidersChangedAction:    // Manual or auto changed GPS
                    GpsMgr.Instance.OnProviderChanged(context, intent);
                    break;

                // CLOSE_ALL finishes every activity that owns a receiver, except the one named by
                // the "Exclude" extra.
                case "CLOSE_ALL":
                    CloseActivity(intent);
                    break;
            }
        }

        /// <summary>
        /// Closes the activity.
        /// </summary>
        /// <param name="intent">Intent.</param>
        private void CloseActivity(Intent intent)
        {
            string excludeActivity = intent.GetStringExtra("Exclude");
            string closingActivity = activity.GetType().ToString();
            // The extra must hold the namespace-qualified type name, as GetType().ToString()
            // returns it. A missing or empty extra closes every activity.
            if ((!string.IsNullOrEmpty(excludeActivity)) && (excludeActivity == closingActivity))
            {
                // The excluded main activity stays open but switches to the Map tab.
                if (closingActivity == "ZennoRio.MainActivity")
                {
                    /** 
                     * This is quite an ugly way of doing this, but I really want to have a method of closing the app, and opening up on a different fragment if necessary
                    **/
                    MainActivity act = activity as MainActivity;

                    if (act != null)
                        act.SelectTab(enumMainTabs.Map);
                }
                return;
            }
            activity.Finish();
        }
    }

    /// <summary>
    /// On activity broadcast arg.
    /// </summary>
    public class OnActivityBroadcastArg : EventArgs
    {
        public Context context;
        public Intent intent;

        public OnActivityBroadcastArg() : base() { }

        public OnActivityBroadcastArg(Context context, Intent intent) : base()
        {
            this.context = context;
            this.intent = intent;
        }
    }
}
