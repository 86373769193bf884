/*
 * A map screen for placing scouting points. It shows field and scouting overlays, tracks GPS
 * quality, and opens ScoutingActivity at the map's center when the add-pin button is pressed.
 * OnCreate subscribes to GpsMgr location changes and wires up the buttons. Once the map fragment
 * supplies a map, OnResume applies the account's map settings, points the shared OverlayMgr at
 * this activity and map, and draws the overlays the first time. Location updates run on the UI
 * thread, where they refresh the toolbar GPS icon, the accuracy text and the user's position
 * overlay.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Gms.Maps.Model;
using Android.Gms.Maps;
using ZennoRio.MapTab;
using ZennoRio.Overlays;
using System.Collections.Generic;

namespace ZennoRio
{
    [Activity(Label = "Add Scouting")]
    public class ScoutingMapActivity : ActivityBase
    {
        /// <summary>
        /// True while the camera should follow the user's position. The position button toggles it,
        /// and map taps, zoom and add-pin clear it.
        /// </summary>
        private bool InFollowMode { get; set; }
        private GoogleMap map;
        private CreateFieldOverlay overlay;
        private bool zoom;
        /// <summary>
        /// Set after the first draw in OnResume, so later resumes skip re-showing all the field and
        /// scouting overlays.
        /// </summary>
        private bool firstSignal { get; set; }
        private string FieldId { get; set; }
        /// <summary>
        /// Status text from the latest location update, shown by the GPS toolbar action.
        /// </summary>
        private string Accuracy { get; set; }
        /// <summary>
        /// Icon resource from the latest location update, kept so the toolbar item created later
        /// can start with the current icon.
        /// </summary>
        private int Icon { get; set; }
        private ImageButton btnPosition { get; set; }
        private ImageButton btnZoom { get; set; }
        private ImageButton btnAddPin { get; set; }
        private ImageView imgBackground { get; set; }
        private IMenuItem abbGps { get; set; }
        private List<LatLng> Points { get; set; }
        private List<LatLng> OldPoints { get; set; }
        private string Id { get; set; }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.activity_scouting_map);

            InitGps();
            InitMisc();
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Until the fragment supplies a map, nothing map-related happens here, but the sync
            // below still starts on every resume.
            if (MapIsSetup())
            {
                SetMapType();
                // OverlayMgr is a shared singleton, so it is pointed at this activity and map on
                // every resume before anything is drawn.
                OverlayMgr.Instance.Context = this;
                OverlayMgr.Instance.Map = map;

                // Removing each handler before adding it keeps exactly one subscription when
                // OnResume runs more than once.
                map.MapClick -= Map_Click;
                map.MapClick += Map_Click;
                map.CameraChange -= map_CameraChange;
                map.CameraChange += map_CameraChange;

                if (!firstSignal)
                {
                    OverlayMgr.Instance.ShowAllOverlays(enumOverlayType.Field);
                    OverlayMgr.Instance.ShowAllOverlays(enumOverlayType.Scouting);
                    OverlayMgr.Instance.Draw();
                    firstSignal = true;
                }
            }

            // Since the Setup and FieldTabs activities were moved into the MapActivity,
            // we need to force a sync from the server to get any updates.
            SyncMgr.Instance.StartScoutingSyncFromServer();
        }

        protected override void OnDestroy()
        {
            // Unsubscribing from the singleton GpsMgr stops it from calling back into this
            // activity after it has been destroyed.
            GpsMgr.Instance.OnLocationChange -= GpsMgr_OnLocationChange;
            base.OnDestroy();
            Finish();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            abbGps = menu.Add(0, Resource.Id.action_gps, 1, "");
            // Icon is still 0 if no location update has arrived yet.
            abbGps.SetIcon(Icon);
            abbGps.SetShowAsAction(ShowAsAction.Always);

            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Every selection returns true, so items not handled below are also reported as
            // consumed.
            switch (item.ItemId)
            {
                // When the Home button is pressed:
                case Android.Resource.Id.Home:
                    Utility.GotoHome(this);
                    break;
                case Resource.Id.action_gps:
                    var dlg = new ZennoRio.Helpers.MessageBox(this);
                    // Accuracy is null until the first location update, and string.Format prints
                    // that as empty text.
                    dlg.Info("GPS Information", string.Format("Signal Accuracy: {0}", Accuracy));
                    break;
            }

            return true;
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (resultCode != Result.Ok)
            {
                return;
            }
        }

        private void map_CameraChange(object sender, GoogleMap.CameraChangeEventArgs e)
        {
        }

        /// <summary>
        /// Any tap on the map ends follow mode, so later fixes stop re-centering the camera.
        /// </summary>
        private void Map_Click(object sender, GoogleMap.MapClickEventArgs e)
        {
            ClearFollowMode();
        }

        private void btnPosition_Click(object sender, System.EventArgs e)
        {
            // Turning follow mode on zooms to the user's position straight away. Turning it off
            // only swaps the button image.
            InFollowMode = !InFollowMode;
            SetFollowMode();
        }

        private void btnZoom_Click(object sender, System.EventArgs e)
        {
            // Zooming to all overlays also ends follow mode, so the next valid fix does not pull
            // the camera back to the user.
            OverlayMgr.Instance.ZoomToBounds();
            ClearFollowMode();
        }

        private void btnAddPin_Click(object sender, System.EventArgs e)
        {
            // The pin goes at the camera target, which is the center of the visible map, not at
            // the GPS position.
            var pos = map.CameraPosition.Target;
            CreateIntent(pos);
            ClearFollowMode();
        }

        private void GpsMgr_OnLocationChange(object sender, OnLocationChangeArg e)
        {
            // Location events can arrive off the UI thread, so the view and menu updates are
            // posted to it.
            RunOnUiThread(() =>
            {
                GpsAccuracy(e);
            });
        }

        private void InitMisc()
        {
            btnPosition = FindViewById<ImageButton>(Resource.Id.btnPosition);
            btnPosition.Click += btnPosition_Click;
            // The button starts enabled only if the overlay keyed by the current user's id is
            // visible. DrawPosition and HidePosition toggle it later.
            btnPosition.Enabled = OverlayMgr.Instance.IsVisible(AccountMgr.Instance.User.id);

            btnZoom = FindViewById<ImageButton>(Resource.Id.btnZoom);
            btnZoom.Click += btnZoom_Click;

            btnAddPin = FindViewById<ImageButton>(Resource.Id.btnAddPin);
            btnAddPin.Click += btnAddPin_Click;

            imgBackground = FindViewById<ImageView>(Resource.Id.imgBackground);
            zoom = true;
            FieldId = string.Empty;
            InFollowMode = false;
            firstSignal = false;
        }

        private bool MapIsSetup()
        {
            if (map == null)
            {
                // The fragment is looked up on each call until a map is obtained, and after that
                // the cached map is reused.
                var fm = FragmentManager.FindFragmentById(Resource.Id.maps) as MapFragment;
                if (fm != null)
                {
                    map = fm.Map;
                }
            }

            return map != null;
        }

        private void InitGps()
        {
            GpsMgr.Instance.OnLocationChange -= GpsMgr_OnLocationChange;
            GpsMgr.Instance.OnLocationChange += GpsMgr_OnLocationChange;
            GpsMgr.Instance.GetStatus();
        }

        private void SetMapType()
        {
            // Without account settings, the map keeps its current type and pin visibility.
            if (AccountMgr.Instance.CurrentAccountSettings == null)
            {
                return;
            }

            // A map_type value that matches none of the three cases leaves the map type unchanged.
            switch (AccountMgr.Instance.CurrentAccountSettings.map_type)
            {
                case (int)enumMapType.Standard:
                    map.MapType = GoogleMap.MapTypeNormal;
                    break;
                case (int)enumMapType.Satellite:
                    map.MapType = GoogleMap.MapTypeSatellite;
                    break;
                case (int)enumMapType.Hybrid:
                    map.MapType = GoogleMap.MapTypeHybrid;
                    break;
            }

            if (AccountMgr.Instance.CurrentAccountSettings.display_pins)
            {
                OverlayMgr.Instance.ShowPins();
            }
            else
            {
                OverlayMgr.Instance.HidePins();
            }
        }

        private void SetFollowMode()
        {
            if (btnPosition == null)
            {
                return;
            }

            if (InFollowMode)
            {
                btnPosition.SetImageResource(Resource.Drawable.GPS64nav90);
                // Entering follow mode zooms to the position overlay at once, and while the mode
                // stays on, each valid fix zooms there again through DrawPosition.
                OverlayMgr.Instance.ZoomToBounds(enumOverlayType.MyPosition);
            }
            else
            {
                btnPosition.SetImageResource(Resource.Drawable.GPS64nav0);
            }
        }

        private void GpsAccuracy(OnLocationChangeArg e)
        {
            // The icon and the accuracy text are stored before the guard below, so the toolbar
            // stays current even when the position overlay cannot be updated yet.
            Icon = e.Icon;
            SetGPSIcon(e.Icon);
            Accuracy = e.StatusText;

            // Drawing the position needs the position button, a signed-in user whose id keys the
            // overlay, and OverlayMgr.InitizedPos to be set.
            if (btnPosition == null || AccountMgr.Instance.User == null || !OverlayMgr.InitizedPos)
            {
                return;
            }

            // No fix ends follow mode and hides the position, a weak fix leaves things as they are,
            // and a valid fix draws the position (GpsMgr sets these icons).
            switch (e.Icon)
            {
                case Resource.Drawable.location_invalid:
                    InFollowMode = false;
                    SetFollowMode();
                    HidePosition();
                    break;
                case Resource.Drawable.location_weak:
                    break;
                case Resource.Drawable.location_valid:
                    DrawPosition();
                    break;
            }
        }

        private void DrawPosition()
        {
            var overlayId = AccountMgr.Instance.User.id;

            OverlayMgr.Instance.ShowOverlay(overlayId);
            OverlayMgr.Instance.Draw();
            btnPosition.Enabled = true;
            // While in follow mode, each valid fix moves the camera to the user's overlay.
            if (InFollowMode)
            {
                OverlayMgr.Instance.ZoomToBounds(overlayId);
            }
        }

        private void HidePosition()
        {
            var overlayId = AccountMgr.Instance.User.id;

            OverlayMgr.Instance.HideOverlay(overlayId);
            OverlayMgr.Instance.Draw();
            // Disabling the button keeps follow mode from being turned on while there is no fix.
            btnPosition.Enabled = false;
        }

        private void ClearFollowMode()
        {
            InFollowMode = false;
            SetFollowMode();
        }

        private void CreateIntent(LatLng pos)
        {
            var intent = new Intent(this, typeof(ScoutingActivity));
            // Latitude and longitude are passed as double extras named "Lat" and "Lon", with
            // request code 0.
            intent.PutExtra("Lat", pos.Latitude);
            intent.PutExtra("Lon", pos.Longitude);
            
            StartActivityForResult(intent, 0);
        }

        public void SetGPSIcon(int res)
        {
            // Location updates can arrive before the options menu exists. In that case only the
            // stored Icon is kept, and OnCreateOptionsMenu applies it later.
            if (abbGps == null)
            {
                return;
            }

            abbGps.SetIcon(res);
        }
    }
}
