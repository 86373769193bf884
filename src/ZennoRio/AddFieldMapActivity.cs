/*
 * Lets the user trace a field boundary by dropping pins at the map's camera centre, with
 * step-by-step undo and redo, and hands the finished outline back to the calling activity. The
 * Points list is shared with a CreateFieldOverlay registered under a fresh GUID; each edit
 * reassigns overlay.Points, shows that overlay by id and redraws through OverlayMgr. OldPoints is
 * a copy taken on every new pin, so Back trims Points and Forward refills it from OldPoints until
 * the two lengths match. GPS events from GpsMgr are moved onto the UI thread and drive the action
 * bar icon, the accuracy text and the user's position overlay. Finishing needs more than two pins.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using DataModel;
using ZennoRio.Overlays;
using ZennoRio.Helpers;

namespace ZennoRio
{
    [Activity(Label = "Add Field")]
    public class AddFieldMapActivity : ActivityBase
    {
        /// <summary>
        /// True while the camera should keep following the user's position; any pin edit or map tap
        /// clears it.
        /// </summary>
        private bool InFollowMode { get; set; }
        /// <summary>
        /// Guards the one-time showing of existing field overlays in OnResume; InitMisc sets it
        /// false.
        /// </summary>
        private bool firstSignal { get; set; }
        private string FieldId { get; set; }
        private string Accuracy { get; set; }
        /// <summary>
        /// Latest GPS icon resource, kept so OnCreateOptionsMenu can start with it when the menu is
        /// built after a GPS event has arrived.
        /// </summary>
        private int Icon { get; set; }

        private GoogleMap map;
        private Android.Widget.ImageButton btnPosition { get; set; }
        private Android.Widget.ImageButton btnBack { get; set; }
        private Android.Widget.ImageButton btnForward { get; set; }
        private Android.Widget.ImageButton btnFinish { get; set; }
        private ImageView imgBackground { get; set; }

        private IMenuItem abbGps { get; set; }

        private CreateFieldOverlay overlay;
        private List<LatLng> Points { get; set; }
        /// <summary>
        /// Redo history: the pin list as it stood after the last added pin; Forward copies entries
        /// back from it by index.
        /// </summary>
        private List<LatLng> OldPoints { get; set; }

        private string Id { get; set; }
        private bool zoom;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.AddFieldMapActivity);

            InitGps();
            InitMisc();
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Any CreateField overlay still registered is removed before this one is added back,
            // so only this activity's outline is drawn; OnPause removes it again.
            OverlayMgr.Instance.RemoveAllOverlay(enumOverlayType.CreateField);
            OverlayMgr.Instance.AddOverlay(overlay);

            if (MapIsSetup())
            {
                SetMapType();
                OverlayMgr.Instance.Map = this.map;
                // Detaching before attaching keeps each handler subscribed once across repeated
                // resumes.
                this.map.MapClick -= Map_Click;
                this.map.MapClick += Map_Click;
                this.map.CameraChange -= map_CameraChange;
                this.map.CameraChange += map_CameraChange;

                // only want to run this code ONE time
                if (!firstSignal)
                {
                    // Existing field outlines are shown so the new boundary can be traced against
                    // them.
                    OverlayMgr.Instance.ShowAllOverlays(enumOverlayType.Field);
                    OverlayMgr.Instance.Draw();
                    firstSignal = true;
                }
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            OverlayMgr.Instance.RemoveAllOverlay(enumOverlayType.CreateField);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Unsubscribes so the GpsMgr singleton stops calling into this activity.
            GpsMgr.Instance.OnLocationChange -= GpsMgr_OnLocationChange;
            Finish();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Add Action bar buttons
            abbGps = menu.Add(0, Resource.Id.menuDetails, 1, "");
            abbGps.SetIcon(Icon);
            abbGps.SetShowAsAction(ShowAsAction.Always);

            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    Utility.GotoHome(this);
                    break;

                case Resource.Id.menuDetails:
                    MessageBox msg = new MessageBox(this);
                    // Before any GPS event Accuracy is null, which string.Format prints as empty.
                    msg.Info("GPS Information", string.Format("Signal Accuracy: {0}", this.Accuracy));
                    break;
            }

            // Every item reports handled, including unrecognised ids.
            return true;
        }

        void map_CameraChange(object sender, GoogleMap.CameraChangeEventArgs e)
        {
        }

        void Map_Click(object sender, GoogleMap.MapClickEventArgs e)
        {
            ClearFollowMode();
        }

        void btnPosition_Click(object sender, EventArgs e)
        {
            InFollowMode = !InFollowMode;
            SetFollowMode();
        }

        void btnBack_Click(object sender, EventArgs e)
        {
            // Nothing to undo on an empty list.
            if (Points.Count == 0)
            {
                return;
            }

            ClearFollowMode();
            // Undo removes only from Points; OldPoints keeps the pin for Forward. Example: Points
            // [A,B,C] with OldPoints [A,B,C] becomes [A,B], Finish is disabled since 2 <= 2 and
            // Forward is enabled.
            Points.RemoveAt(Points.Count - 1);
            overlay.Points = Points;
            OverlayMgr.Instance.ShowOverlay(Id);
            OverlayMgr.Instance.Draw();

            if (Points.Count <= 0)
            {
                btnBack.Enabled = false;
            }

            if (Points.Count <= 2)
            {
                btnFinish.Enabled = false;
            }

            btnForward.Enabled = true;
        }

        void btnAddPin_Click(object sender, EventArgs e)
        {
            // The pin goes at the centre of the visible map, not at a tapped point or a GPS fix.
            LatLng pos = this.map.CameraPosition.Target;

            // The Count check keeps the index valid for the first pin; a target equal to the last
            // pin adds nothing.
            if (Points.Count > 0 && pos == Points[Points.Count - 1])
            {
                return;
            }

            ClearFollowMode();
            Points.Add(pos);
            // A new copy replaces the redo history, so adding after an undo drops the undone pins.
            // Example: Points [A,B] with OldPoints [A,B,C]; adding D makes both [A,B,D] and
            // disables Forward.
            OldPoints = Points.ToList();

            overlay.Points = Points;
            OverlayMgr.Instance.ShowOverlay(Id);
            OverlayMgr.Instance.Draw();

            if (Points.Count > 2)
            {
                btnFinish.Enabled = true;
            }

            btnBack.Enabled = true;
            btnForward.Enabled = false;
        }

        void btnForward_Click(object sender, EventArgs e)
        {
            // Nothing to redo once Points has caught up with OldPoints.
            if (OldPoints.Count <= Points.Count)
            {
                return;
            }

            ClearFollowMode();
            // Points is always a prefix of OldPoints, so Points.Count indexes the next undone pin.
            // Example: Points [A,B], OldPoints [A,B,C] appends OldPoints[2], C.
            Points.Add(OldPoints[Points.Count]);
            overlay.Points = Points;
            OverlayMgr.Instance.ShowOverlay(Id);
            OverlayMgr.Instance.Draw();

            if (OldPoints.Count <= Points.Count)
            {
                btnForward.Enabled = false;
            }

            if (Points.Count > 2)
            {
                btnFinish.Enabled = true;
            }

            btnBack.Enabled = true;
        }

        void btnFinish_Click(object sender, EventArgs e)
        {
            if (Points.Count > 2)
            {
                CreateIntent();
            }
        }

        void GpsMgr_OnLocationChange(object sender, OnLocationChangeArg e)
        {
            // RunOnUiThread moves the view and overlay updates onto the UI thread whichever thread
            // raised the event.
            RunOnUiThread(() => GpsAccuracy(e));
        }

        //---------
        // Methods
        //---------

        void InitMisc()
        {
            this.Id = System.Guid.NewGuid().ToString();
            // 10 is only the initial capacity; the lists grow past it.
            Points = new List<LatLng>(10);
            OldPoints = new List<LatLng>(10);
            overlay = new CreateFieldOverlay(Id, Points);
            OverlayMgr.Instance.AddOverlay(overlay);

            btnPosition = FindViewById<Android.Widget.ImageButton>(Resource.Id.btnPosition);
            btnPosition.Click += btnPosition_Click;
            // The position button starts usable only if the user's position overlay is already
            // visible; DrawPosition and HidePosition toggle it later.
            btnPosition.Enabled = OverlayMgr.Instance.IsVisible(AccountMgr.Instance.User.id);

            btnBack = FindViewById<Android.Widget.ImageButton>(Resource.Id.btnBack);
            btnBack.Click += btnBack_Click;
            btnBack.Enabled = false; // enable when adding another

            Android.Widget.ImageButton btnPin = FindViewById<Android.Widget.ImageButton>(Resource.Id.btnPin);
            btnPin.Click += btnAddPin_Click;

            btnForward = FindViewById<Android.Widget.ImageButton>(Resource.Id.btnForward);
            btnForward.Click += btnForward_Click;
            btnForward.Enabled = false;

            btnFinish = FindViewById<Android.Widget.ImageButton>(Resource.Id.btnFinish);
            btnFinish.Click += btnFinish_Click;
            btnFinish.Enabled = false; // enable when adding another

            imgBackground = FindViewById<ImageView>(Resource.Id.upperLevel);
            zoom = true;
            FieldId = string.Empty;
            InFollowMode = false;
            firstSignal = false;
        }

        bool MapIsSetup()
        {
            if (map == null)
            {
                // The map is fetched lazily; a missing fragment or null Map leaves map null, so
                // OnResume skips all map setup and retries on the next resume.
                MapFragment f = FragmentManager.FindFragmentById(Resource.Id.map) as MapFragment;
                if (f != null) map = f.Map;
            }

            return map != null;
        }

        void InitGps()
        {
            GpsMgr.Instance.OnLocationChange -= GpsMgr_OnLocationChange;
            GpsMgr.Instance.OnLocationChange += GpsMgr_OnLocationChange;
            GpsMgr.Instance.GetStatus();
        }

        private void SetMapType()
        {
            // Without account settings both the map type and pin visibility keep their current
            // state.
            if (AccountMgr.Instance.CurrentAccountSettings == null)
            {
                return;
            }

            // A map_type outside these three cases leaves the map type unchanged.
            switch (AccountMgr.Instance.CurrentAccountSettings.map_type)
            {
                case (int)enumMapType.Standard:
                    this.map.MapType = GoogleMap.MapTypeNormal;
                    break;

                case (int)enumMapType.Hybrid:
                    this.map.MapType = GoogleMap.MapTypeHybrid;
                    break;

                case (int)enumMapType.Satellite:
                    this.map.MapType = GoogleMap.MapTypeSatellite;
                    break;
            }

            if (AccountMgr.Instance.CurrentAccountSettings.display_pins == true)
            {
                OverlayMgr.Instance.ShowPins();
            }
            else
            {
                OverlayMgr.Instance.HidePins();
            }
        }

        void SetFollowMode()
        {
            if (btnPosition == null)
            {
                return;
            }

            if (InFollowMode)
            {
                btnPosition.SetImageResource(Resource.Drawable.location_on);
                // Turning follow mode on zooms to the MyPosition overlays at once; later fixes
                // keep the camera on the user through DrawPosition.
                OverlayMgr.Instance.ZoomToBounds(enumOverlayType.MyPosition);
            }
            else
            {
                btnPosition.SetImageResource(Resource.Drawable.location_off);
            }
        }

        void GpsAccuracy(OnLocationChangeArg e)
        {
            // Icon and status text are stored before the guard so the action bar and details
            // dialog stay current even when the position cannot be drawn yet.
            Icon = e.Icon;
            SetGPSIcon(e.Icon);
            Accuracy = e.StatusText;

            if (btnPosition == null || AccountMgr.Instance.User == null || !OverlayMgr.InitizedPos)
            {
                return;
            }

            // Icons other than these four leave follow mode and the marker untouched.
            switch (e.Icon)
            {
                case Resource.Drawable.location_invalid: // 0 bars
                    // With no signal, follow mode ends and the marker is hidden, which also
                    // disables the position button.
                    InFollowMode = false;
                    SetFollowMode();
                    HidePosition();
                    break;

                case Resource.Drawable.location_valid: // 3 bars
                case Resource.Drawable.location_weak: // 2 bars
                case Resource.Drawable.location_found_one: // 1 bar
                    DrawPosition();
                    break;
            }
        }

        void DrawPosition()
        {
            string id = AccountMgr.Instance.User.id;
            OverlayMgr.Instance.ShowOverlay(id);
            OverlayMgr.Instance.Draw();
            btnPosition.Enabled = true;

            if (InFollowMode)
            {
                // Zooming on every fix while following makes the camera track movement.
                OverlayMgr.Instance.ZoomToBounds(id);
            }
        }

        void HidePosition()
        {
            string id = AccountMgr.Instance.User.id;
            OverlayMgr.Instance.HideOverlay(id);
            OverlayMgr.Instance.Draw();
            btnPosition.Enabled = false;
        }

        void ClearFollowMode()
        {
            this.InFollowMode = false;
            SetFollowMode();
        }

        void CreateIntent()
        {
            // Two strings per pin, latitude then longitude. Example: pins A, B, C give six
            // entries: A.lat, A.lon, B.lat, B.lon, C.lat, C.lon.
            string[] ret = new string[Points.Count * 2];
            int counter = 0;

            for (int i = 0; i < Points.Count; i++)
            {
                ret[counter++] = Points[i].Latitude.ToString();
                ret[counter++] = Points[i].Longitude.ToString();
            }

            try
            {
                Intent intent = new Intent();
                intent.PutExtra("Points", ret);
                SetResult(Result.Ok, intent);

            }
            catch (Exception ex)
            {
                // If building the result fails, the message is only logged and the activity still
                // finishes, leaving Android's default cancelled result.
                Console.WriteLine(ex.Message);
            }

            // The temporary outline is dropped from the shared OverlayMgr before the activity
            // ends.
            OverlayMgr.Instance.RemoveAllOverlay(enumOverlayType.CreateField);
            Finish();
        }

        public void SetGPSIcon(int res)
        {
            // abbGps stays null until OnCreateOptionsMenu runs; the Icon field covers that gap.
            if (abbGps == null)
            {
                return;
            }

            abbGps.SetIcon(res);
        }

    }
}
