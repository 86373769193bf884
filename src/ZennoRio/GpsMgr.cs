/*
 * Tracks the device location through one shared instance. Initialize gets the system location
 * service, seeds the state with the last known coarse position, subscribes a coarse and a fine
 * listener, and starts a background status loop. Location and status callbacks update a single
 * OnLocationChangeArg. SetLocationStatus then recomputes accuracy, status text and icon and raises
 * OnLocationChange. The loop re-checks the icon once a second, so it moves from valid to weak to
 * invalid without new fixes, and StopGps ends the loop and drops the subscriptions. Initialize
 * must run before the callbacks, which all dereference the argument it creates.
 */
using System;
using Android.Content;
using Android.Locations;
using Android.OS;
using Android.Provider;
using Android.Content.PM;
using Android.Net;
using System.Threading;
using ZennoRio.Helpers;
using ZennoRio.GPS;

namespace ZennoRio
{
    public sealed class GpsMgr
    {
        /// <summary>
        /// Lazy&lt;T&gt; in its default mode builds the single instance on the first read of
        /// Instance, even with concurrent callers, and the private constructor blocks any other
        /// instance.
        /// </summary>
        private static readonly Lazy<GpsMgr> lazy = new Lazy<GpsMgr>(() => { return new GpsMgr(); });
        public static GpsMgr Instance { get { return lazy.Value; } }
        private GpsMgr() { }

        /// <summary>
        /// Smallest movement in meters and smallest interval in milliseconds, passed with every
        /// RequestLocationUpdates call for both listeners.
        /// </summary>
        const long MIN_DISTANCE_CHANGE_FOR_UPDATES = 2; // 2 meters
        const long MIN_TIME_BW_UPDATES = 1500; // 1.5 seconds
        const int TWO_MINUTES = 1000 * 60 * 2;

        /// <summary>
        /// Two listeners are kept so each can be subscribed to the provider chosen by its own
        /// criteria and removed on its own in StopGps.
        /// </summary>
        MainLocationListener listenerFine;
        MainLocationListener listenerCoarse;

        /// <summary>
        /// Gets the current location.
        /// </summary>
        /// <value>The current location.</value>
        public Android.Locations.Location CurrentLocation
        {
            // Null until Initialize has run; after that it is the latest fix, which can still be
            // null if no last known location was available.
            get { return CurrentOnLocationChangeArg == null ? null : CurrentOnLocationChangeArg.Location; }
        }
        /// <summary>
        /// Raised from SetLocationStatus with the shared argument object. That can happen on the
        /// status thread, so handlers may run off the UI thread.
        /// </summary>
        public EventHandler<OnLocationChangeArg> OnLocationChange;

        /// <summary>
        /// Gets or sets a value indicating whether the threads should be killed.
        /// </summary>
        /// <value><c>true</c> if kill threads; otherwise, <c>false</c>.</value>
        public bool KillThreads { get; set; }

        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        /// <value>The context.</value>
        Context Context { get; set; }

        /// <summary>
        /// Gets or sets the location manager.
        /// </summary>
        /// <value>The location manager.</value>
        LocationManager LocationManager { get; set; }

        /// <summary>
        /// Gets or sets the current on location change argument.
        /// </summary>
        /// <value>The current on location change argument.</value>
        OnLocationChangeArg CurrentOnLocationChangeArg { get; set; }

        /// <summary>
        /// Gets or sets the criteria fine.
        /// </summary>
        /// <value>The criteria fine.</value>
        Criteria CriteriaFine { get; set; }

        /// <summary>
        /// Gets or sets the criteria coarse.
        /// </summary>
        /// <value>The criteria coarse.</value>
        Criteria CriteriaCoarse { get; set; }

        public void OnProviderChanged(Context context, Intent intent)
        {
            // Picks the best enabled providers again whenever providers change, so a provider
            // enabled after startup can be subscribed.
            UpdateLocationListeners();
        }
        public void OnLocationChanged(Android.Locations.Location location)
        {
            // Null fixes are ignored; otherwise the current fix moves into PreviousLocation, the
            // update is counted and LastUpdated is stamped with local time, which SetIcon uses to
            // judge freshness.
            if (location == null)
                return;

            CurrentOnLocationChangeArg.PreviousLocation = CurrentOnLocationChangeArg.Location;
            CurrentOnLocationChangeArg.Location = location;
            CurrentOnLocationChangeArg.UpdateCount++;
            CurrentOnLocationChangeArg.LastUpdated = DateTime.Now;
            SetLocationStatus();
        }

        public void OnProviderDisabled(string provider)
        {
        }

        public void OnProviderEnabled(string provider)
        {
        }

        public void OnStatusChanged(string provider, Availability status, Bundle extras)
        {
            // Only availability is recorded, but the status text and icon are still recomputed and
            // the event raised although the fix is unchanged.
            CurrentOnLocationChangeArg.Availability = status;
            SetLocationStatus();
        }

        /// <summary>
        /// Initialize the specified context.
        /// </summary>
        /// <param name="context">Context.</param>
        public void Initialize(Context context)
        {
            // Makes repeated setup a no-op; StopGps clears LocationManager, so a later call runs
            // the whole setup again.
            if (LocationManager != null)
                return;

            Context = context;
            // Stays true if setup fails before StartThread, so no status loop runs; StartThread
            // sets it back to false.
            KillThreads = true;

            // LastUpdated starts a day in the past, so SetIcon reports invalid until a real fix
            // arrives, even if a last known location is loaded below.
            CurrentOnLocationChangeArg = new OnLocationChangeArg()
            {
                LastUpdated = DateTime.Now.AddDays(-1),
                UpdateCount = 0,
                Accuracy = 0,
            };

            // The fine criteria ask for speed and allow cost, while the coarse criteria only set
            // coarse accuracy and high power; the two can resolve to different providers or to the
            // same one.
            CriteriaFine = new Criteria
            {
                Accuracy = Accuracy.Fine,
                AltitudeRequired = false,
                BearingRequired = false,
                SpeedRequired = true,
                CostAllowed = true,
                PowerRequirement = Power.Low
            };

            CriteriaCoarse = new Criteria()
            {
                Accuracy = Accuracy.Coarse,
                PowerRequirement = Power.High,
            };

            try
            {
                ActivityBroadcast receiver = new ActivityBroadcast();

                IntentFilter intentFilter = new IntentFilter();
                // Subscribes to the platform broadcast sent when location providers are enabled or
                // disabled.
                intentFilter.AddAction("android.location.PROVIDERS_CHANGED");
                intentFilter.AddCategory("android.intent.category.DEFAULT");
                if (receiver != null)
                    Android.App.Application.Context.RegisterReceiver(receiver, intentFilter);

                LocationManager = Context.GetSystemService(Context.LocationService) as LocationManager;

                //better safe than sorry
                if (LocationManager == null)
                    return;

                // Seeds Location from the coarse provider's cached fix without changing
                // UpdateCount or LastUpdated.
                var provider = LocationManager.GetBestProvider(CriteriaCoarse, true);
                if (provider != null)
                    CurrentOnLocationChangeArg.Location = LocationManager.GetLastKnownLocation(provider);

                // The listeners must exist before UpdateLocationListeners runs, because it skips
                // any listener that is null.
                listenerCoarse = new MainLocationListener(this);
                listenerFine = new MainLocationListener(this);

                UpdateLocationListeners();

                StartThread();
            }
            catch (Exception e)
            {
                Utility.Log("Error in GpsMgr.Initialize. " + e.Message);
            }
        }

        /// <summary>
        /// Updates the location listeners.
        /// </summary>
        private void UpdateLocationListeners()
        {
            // GetBestProvider with enabledOnly true returns null when no enabled provider fits,
            // and that listener is then not subscribed. LocationManager is used here without a
            // null check, so Initialize must have set it.
            var coarseProvider = LocationManager.GetBestProvider(CriteriaCoarse, true);
            if (listenerCoarse != null && coarseProvider != null)
                LocationManager.RequestLocationUpdates(coarseProvider, MIN_TIME_BW_UPDATES, MIN_DISTANCE_CHANGE_FOR_UPDATES, listenerCoarse);

            var fineProvider = LocationManager.GetBestProvider(CriteriaFine, true);
            if (listenerFine != null && fineProvider != null)
                LocationManager.RequestLocationUpdates(fineProvider, MIN_TIME_BW_UPDATES, MIN_DISTANCE_CHANGE_FOR_UPDATES, listenerFine);
        }

        /// <summary>
        /// Stop this instance.
        /// </summary>
        public void StopGps()
        {
            try
            {
                // Tells the status loop to exit at its next one-second check; this call does not
                // wait for the loop to end.
                KillThreads = true;

                if (LocationManager == null)
                    return;

                if (listenerCoarse != null)
                    LocationManager.RemoveUpdates(listenerCoarse);

                if (listenerFine != null)
                    LocationManager.RemoveUpdates(listenerFine);

                // Clearing the manager lets Initialize run its setup again.
                LocationManager = null;
            }
            catch (Exception e)
            {
                Utility.Log("Error in GpsMgr.StopGps. " + e.Message);
            }

        }

        /// <summary>
        /// Get the current status.
        /// </summary>
        public void GetStatus()
        {
            SetLocationStatus();
        }

        /// <summary>
        /// Sets the location status.
        /// </summary>
        private void SetLocationStatus()
        {
            var provider = string.Empty;
            // Accuracy is reset to 0 so that with no fix the text reads No Signal. For example,
            // accuracy 12.5 with 3 updates gives "12.5m (3)", and no fix with 3 updates gives "No
            // Signal (3)".
            CurrentOnLocationChangeArg.Accuracy = 0;

            if (CurrentOnLocationChangeArg.Location != null)
            {
                provider = CurrentOnLocationChangeArg.Location.Provider;
                CurrentOnLocationChangeArg.Accuracy = CurrentOnLocationChangeArg.Location.Accuracy;
            }
            CurrentOnLocationChangeArg.StatusText = string.Format("{0} ({1})",
                                                                    CurrentOnLocationChangeArg.Accuracy == 0f ? "No Signal" : CurrentOnLocationChangeArg.Accuracy + "m",
                                                                    CurrentOnLocationChangeArg.UpdateCount);

            SetIcon();

            if (OnLocationChange != null)
                OnLocationChange(this, CurrentOnLocationChangeArg);
        }

        /// <summary>
        /// Sets the icon.
        /// </summary>
        private void SetIcon()
        {
            if (CurrentOnLocationChangeArg == null)
                return;

            var current = DateTime.Now;
            var last = CurrentOnLocationChangeArg.LastUpdated;
            var accuracy = CurrentOnLocationChangeArg.Accuracy;

            // A fix under one minute old with accuracy above 0 and below 100 is valid, one under
            // five minutes old with any nonzero accuracy is weak, and anything else is invalid.
            // For example, 40 m at 30 s is valid, 150 m at 3 minutes is weak, and 40 m at 6
            // minutes is invalid.
            if (last > current.AddMinutes(-1) && accuracy > 0 && accuracy < 100)
                CurrentOnLocationChangeArg.Icon = Resource.Drawable.location_valid;
            else if (last > current.AddMinutes(-5) && accuracy != 0.0f)
                CurrentOnLocationChangeArg.Icon = Resource.Drawable.location_weak;
            else
                CurrentOnLocationChangeArg.Icon = Resource.Drawable.location_invalid;
        }

        /// <summary>
        /// Starts the thread and runs the delegate
        /// </summary>
        private void StartThread()
        {
            KillThreads = false;
            // Each call starts a new thread, and all such threads share the single KillThreads
            // flag.
            Thread thread = new Thread(new ThreadStart(GPSStatusThread)) { Name = "ZennoRio_GPS_Status" };
            thread.Start();
        }

        /// <summary>
        /// Runs the GPS status thread.
        /// 
        /// This thread monitors the icon status
        /// </summary>
        private void GPSStatusThread()
        {
            try
            {
                while (!KillThreads)
                {
                    // The icon is compared before and after the check, so the event is raised only
                    // when time alone has moved the fix into another band, not every second.
                    var currentIcon = CurrentOnLocationChangeArg.Icon;
                    SetIcon();

                    //if the Icon changed, update it
                    if (currentIcon != CurrentOnLocationChangeArg.Icon)
                        SetLocationStatus();

                    //Sleep
                    Thread.Sleep(1000);
                }
            }
            catch (Exception e)
            {
                // Any exception ends the loop for good; it is logged and the loop is not
                // restarted.
                Utility.Log("Error in GpsMgr.GPSStatusThread. " + e.Message + ". \n\n" + e.StackTrace);
            }
        }
    }

    /// <summary>
    /// On location change argument.
    /// </summary>
    public class OnLocationChangeArg : EventArgs
    {
        /// <summary>
        /// The same instance is reused and changed for every event, so a handler that keeps a
        /// reference sees later changes.
        /// </summary>
        public Android.Locations.Location Location { get; set; }
        public Android.Locations.Location PreviousLocation { get; set; }
        public string Provider { get; set; }
        public Availability Availability { get; set; }
        public Bundle Bundle { get; set; }
        /// <summary>
        /// Drawable resource id set by SetIcon.
        /// </summary>
        public int Icon { get; set; }
        public string StatusText { get; set; }
        /// <summary>
        /// Meters taken from the current fix; 0 means there is no fix.
        /// </summary>
        public float Accuracy { get; set; }
        public DateTime LastUpdated { get; set; }
        public long UpdateCount { get; set; }

        public OnLocationChangeArg() { }
        public OnLocationChangeArg(Android.Locations.Location location, Android.Locations.Location prevLocation)
        {
            Location = location;
            PreviousLocation = prevLocation;
        }
    }
}
