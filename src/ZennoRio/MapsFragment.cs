/*
 * Map tab fragment that shows the Google map with overlays, the user's GPS position and an info
 * panel for a tapped field, and routes its buttons to other activities. OnCreateView inflates the
 * layout, subscribes to GpsMgr and wires up the buttons. OnResume, once the map is found, hands
 * the context and map to the shared OverlayMgr and re-subscribes the map and overlay events.
 * Location updates from GpsMgr are moved onto the UI thread, where they show or hide the position
 * overlay. Results of the View and Start menus return through OnActivityResult, keyed by
 * enumMapButtons. The selected field's id is kept so the label button can open that field's jobs.
 */
using System;

using Android.App;
using Android.Views;
using Android.Gms.Maps;
using Android.Widget;

using ZennoRio.Overlays;
using ZennoRio.Overlays.Base;
using ZennoRio.GeneralControls;
using ZennoRio.MapTab.ManualJob;
using ZennoRio.MapTab;
using System.Linq;
using Android.Locations;
using Android.Gms.Maps.Model;
using DataModel;
using Android.OS;
using ZennoRio.RestAPI;
using Android.Content;
using Android.Runtime;

namespace ZennoRio
{	
	public class MapsFragment : Fragment
	{
		private View view;
		private GoogleMap map;

		/// <summary>
		/// Toggled by the position button; while true, each valid fix zooms to the position
		/// overlay.
		/// </summary>
		private bool InFollowMode { get; set; }
        /// <summary>
        /// False until the first valid fix is drawn; that first fix zooms to the position once,
        /// even with follow mode off.
        /// </summary>
        private bool firstSignal { get; set; }
        /// <summary>
        /// Id of the selected field overlay; empty when none is selected, which makes the label
        /// button do nothing.
        /// </summary>
        private string FieldId { get; set; }

        //Buttons
        private ImageButton btnPosition { get; set; }
		
        //Field Info
        private ImageView imgBackground {get; set;}
        private TableLayout tblInfo { get; set; }
        private TextView txtField { get; set; }
        private TextView txtCrop { get; set; }
        private TextView txtLastActivity { get; set; }

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{		
            // attachToRoot is false because the fragment manager attaches the returned view
            // itself.
            view = inflater.Inflate (ZennoRio.Resource.Layout.MapsFragment, container, false);

            // GpsAccuracy tolerates a null btnPosition, so an update that arrives before InitMisc
            // finds the views only refreshes the action bar.
            InitGps();
            InitMisc();					
			
			return view;
		}		

		public override void OnResume ()
		{
			base.OnResume();
					
			// Until the hosting activity's map fragment yields a map, none of the overlay setup or
			// panel reset below runs.
			if(MapIsSetup())
			{
                SetMapType();

                // OverlayMgr is a shared singleton, so the current activity and map are assigned
                // again before Initialize on every resume.
                OverlayMgr.Instance.Context = Activity;
                OverlayMgr.Instance.Map = map;
                OverlayMgr.Instance.Initialize();

                // Removing before adding keeps exactly one subscription across repeated resumes;
                // removing a handler that is not attached is a no-op for C# events.
                OverlayMgr.Instance.OnOverlaySelected -= Overlay_OnOverlaySelected;
                OverlayMgr.Instance.OnOverlaySelected += Overlay_OnOverlaySelected;

				map.MapClick -= Map_Click;
				map.MapClick += Map_Click;

                map.CameraChange -= map_CameraChange;
                map.CameraChange += map_CameraChange;

                OverlayMgr.Instance.ShowAllOverlays(enumOverlayType.MyPosition);
                OverlayMgr.Instance.Draw();

                //Reset field info
                imgBackground.SetImageResource(Resource.Drawable.main_FieldInfoNone);
                tblInfo.Visibility = ViewStates.Invisible;

                // Cleared together with the hidden panel, so the label button cannot open a field
                // that is no longer shown as selected.
                FieldId = string.Empty;
            }
		}

		public override void OnDestroy()
		{
			base.OnDestroy ();
		}

		public override void OnDestroyView()
		{
			// Detaches from the GpsMgr singleton so location events stop reaching this fragment
			// after its view is gone.
			GpsMgr.Instance.OnLocationChange -= GpsMgr_OnLocationChange;
			base.OnDestroyView ();
		}

        public override void OnActivityResult (int requestCode, [GeneratedEnum] Result resultCode, Intent data)
		{
            base.OnActivityResult (requestCode, resultCode, data);
			
			// Cancelled results are ignored; data is dereferenced below without a null check, so
			// only Ok results may get this far.
			if(resultCode != Result.Ok)
			    return;

			// requestCode is the enumMapButtons value passed to StartActivityForResult by
			// btnView_Click, btnStart_Click and the ViewField case.
			switch((enumMapButtons)requestCode)
            {
                case enumMapButtons.View:
                    {
                        // A missing "Button" extra reads as -1.
                        switch ((enumViewBoundaryButtons)data.GetIntExtra("Button", -1))
                        {							
                            case enumViewBoundaryButtons.Cancel:                                
                                break;

                            case enumViewBoundaryButtons.ViewFarm:
                                OverlayMgr.Instance.ShowAllOverlays(enumOverlayType.Field);
                                OverlayMgr.Instance.ZoomToBounds(enumOverlayType.Field);

                                break;

                            case enumViewBoundaryButtons.ViewField:
                                Intent intent = new Intent(Activity, typeof(FieldSelectActivity));
                                intent.AddFlags(ActivityFlags.ClearTop);
                                // The chosen field comes back through the View_FieldList case
                                // below.
                                StartActivityForResult(intent, (int)enumMapButtons.View_FieldList);

                                break;

                            case enumViewBoundaryButtons.ClearScreen:
                                //Reset field info
                                imgBackground.SetImageResource(Resource.Drawable.main_FieldInfoNone);
                                tblInfo.Visibility = ViewStates.Invisible;

                                OverlayMgr.Instance.ClearOverlays();

                                break;
                        }

                        break;
                    }

                case enumMapButtons.View_FieldList:
                    {
                        var fieldId = data.GetStringExtra("Id");

                        // All overlays are cleared first, so only the chosen field stays visible
                        // before the zoom.
                        OverlayMgr.Instance.ClearOverlays();
                        OverlayMgr.Instance.ShowOverlay(fieldId);
                        OverlayMgr.Instance.ZoomToBounds(fieldId);

                        break;
                    }

                case enumMapButtons.Start:
                    {
                        Intent intent;

                        switch ((enumAddJobMenuButtons)data.GetIntExtra("Button", -1))
                        {
                            case enumAddJobMenuButtons.GrainTrackingRecord:
                                {
                                    var loc = GpsMgr.Instance.CurrentLocation;
                                    // Stays 0.0 when there is no fix or when either coordinate is
                                    // exactly zero.
                                    double lat = 0.0, lng = 0.0;
                                    if (loc != null && loc.Longitude != 0 && loc.Latitude != 0)
                                    {
                                        lat = loc.Latitude;
                                        lng = loc.Longitude;
                                    }

                                    var accSettings = AccountMgr.Instance.CurrentAccountSettings;

                                    intent = new Intent(Activity, typeof(GrainTrackingActivity));
                                    intent.AddFlags(ActivityFlags.ClearTop);
                                    intent.PutExtra("Lat", lat);
                                    intent.PutExtra("Lng", lng);
                                    // Each account default is an "id~name" string; CreateIntent
                                    // skips any that are empty or malformed, so the extras are
                                    // optional.
                                    CreateIntent(ref intent, accSettings.DefaultOperator, "operator");
                                    CreateIntent(ref intent, accSettings.DefaultVehicle, "vehicle");
                                    CreateIntent(ref intent, accSettings.DefaultField, "field");
                                    CreateIntent(ref intent, accSettings.DefaultCrop, "crop");
                                    StartActivity(intent);

                                    break;
                                }

                            case enumAddJobMenuButtons.Cancel:
                                break;
                            case enumAddJobMenuButtons.ManualRecord:
                                intent = new Intent(Activity, typeof(ManualJobActivity));
                                intent.AddFlags(ActivityFlags.ClearTop);                                
                                StartActivity(intent);
                                break;

                            case enumAddJobMenuButtons.ScoutingRecord:
                                intent = new Intent(Activity, typeof(ScoutingMapActivity));
                                intent.AddFlags(ActivityFlags.ClearTop);                                
                                StartActivity(intent);

                                break;

                            // No action is taken for this choice.
                            case enumAddJobMenuButtons.GpsRecord:
                                break;
                        }

                        break;
                    }
            }
            
		}

        //Map Events
        void map_CameraChange(object sender, GoogleMap.CameraChangeEventArgs e)
        {

        }

		//Event Methods
		void btnPosition_Click(object sender, EventArgs e)
		{
			// Turning follow mode on zooms at once (SetFollowMode); turning it off only swaps the
			// icon.
			InFollowMode = !InFollowMode;
			
            SetFollowMode();
		}

        void btnClear_Click(object sender, EventArgs e)
        {
            OverlayMgr.Instance.ZoomToBounds();
        }
		
		void btnSetup_Click (object sender, EventArgs e)
		{
			((MainActivity)Activity).SelectTab(enumMainTabs.Setup);
		}

        void btnView_Click(object sender, EventArgs e)
        {
            var intent = new Intent(Activity, typeof(ViewBoundaryActivity));

            StartActivityForResult(intent, (int)enumMapButtons.View);
        }

        void btnStart_Click(object sender, EventArgs e)
        {
            var intent = new Intent(Activity, typeof(AddJobMenuActivity));

            StartActivityForResult(intent, (int)enumMapButtons.Start);
        }

		void btnDashboard_Click (object sender, EventArgs e)
		{
            // No field is selected, so there is nothing to open.
            if (string.IsNullOrEmpty(FieldId))
                return;

            var intent = new Intent(Activity, typeof(FieldJobsSelectActivity));
            intent.PutExtra("FieldId", FieldId);

            StartActivity(intent);
        }

        void Map_Click(object sender, GoogleMap.MapClickEventArgs e)
        {
            // P0 is the tapped LatLng; OverlayMgr decides what is hit and reports it through
            // OnOverlaySelected.
            OverlayMgr.Instance.SelectOverlay(e.P0);
        }

        void Overlay_OnOverlaySelected(object sender, OverlaySelectedArgs e)
        {
            // Reset first, so a deselect or any non-field overlay leaves no stale id behind.
            FieldId = string.Empty;

            switch(e.Type)
            {
                case enumOverlayType.Field:
                    var overlay = sender as FieldOverlay;
                    // A non-FieldOverlay sender leaves the panel as it is, but FieldId has already
                    // been cleared.
                    if (overlay == null)
                        return;

                    if(e.IsSelected == true)
                    {
                        //Show info
                        imgBackground.SetImageResource(Resource.Drawable.main_FieldInfoBackground);
                        txtField.Text = overlay.FieldName;
                        txtCrop.Text = overlay.Crop;
                        txtLastActivity.Text = overlay.LastActivity;
                        tblInfo.Visibility = ViewStates.Visible;

                        FieldId = overlay.Id;
                    }
                    else
                    {
                        //Hide info
                        imgBackground.SetImageResource(Resource.Drawable.main_FieldInfoNone);
                        tblInfo.Visibility = ViewStates.Invisible;
                    }

                    break;
            }
        }

        //GPS accuracy Event Handlers
        void GpsMgr_OnLocationChange(object sender, OnLocationChangeArg e)
        {
            // Activity is null once the fragment is detached; UI work is then posted to the UI
            // thread because the event is not assumed to arrive there.
            if (Activity == null)
                return;

            Activity.RunOnUiThread(() => GpsAccuracy(e));
        }				
		
		#region Init
		private void InitMisc()
        {
            btnPosition = view.FindViewById<ImageButton>(Resource.Id.btnPosition);
			btnPosition.Click += btnPosition_Click;
            // Stays disabled until DrawPosition shows the first valid fix.
            btnPosition.Enabled = false;
			
            view.FindViewById<ImageButton>(Resource.Id.btnClear).Click += btnClear_Click;
            view.FindViewById<ImageButton>(Resource.Id.btnView).Click += btnView_Click;
            // The btnMy button switches the host to the Setup tab.
            view.FindViewById<ImageButton>(Resource.Id.btnMy).Click += btnSetup_Click;
			view.FindViewById<ImageButton>(Resource.Id.btnStart).Click += btnStart_Click;
			view.FindViewById<ImageButton>(Resource.Id.btnLabel).Click += btnDashboard_Click;

            //Field Info
            imgBackground = view.FindViewById<ImageView>(Resource.Id.imgBackground);
            tblInfo = view.FindViewById<TableLayout>(Resource.Id.tblInfo);
            txtField = view.FindViewById<TextView>(Resource.Id.txtField);
            txtCrop = view.FindViewById<TextView>(Resource.Id.txtCrop);
            txtLastActivity = view.FindViewById<TextView>(Resource.Id.txtLastActivity);

            //Misc
            FieldId = string.Empty;
            InFollowMode = false;
            firstSignal = false;
		}
		   
        private bool MapIsSetup()
        {
            //Setup the map fragment
            if (map == null)
            {
                // The MapFragment lives in the activity's fragment manager, not this fragment's
                // child manager; once found, the map is cached for later resumes.
                var mapFrag = Activity.FragmentManager.FindFragmentById(Resource.Id.mapFragment) as MapFragment;
                if (mapFrag != null)
                    map = mapFrag.Map;
            }

            return (map != null);
        }

        private void InitGps()
        {
	        GpsMgr.Instance.OnLocationChange -= GpsMgr_OnLocationChange;
            GpsMgr.Instance.OnLocationChange += GpsMgr_OnLocationChange;

            // Initialized with the application context rather than the hosting activity.
            GpsMgr.Instance.Initialize(Android.App.Application.Context);   
        }

        private void SetMapType()
        {
            if (AccountMgr.Instance.CurrentAccountSettings == null)
                return;

            // map_type is stored as an int; a value outside the three cases leaves the map type
            // unchanged.
            switch ((enumMapType)AccountMgr.Instance.CurrentAccountSettings.map_type)
            {
                case enumMapType.Standard:
                    map.MapType = GoogleMap.MapTypeNormal;
                    break;
                case enumMapType.Satellite:
                    map.MapType = GoogleMap.MapTypeSatellite;
                    break;
                case enumMapType.Hybrid:
                    map.MapType = GoogleMap.MapTypeHybrid;
                    break;
            }

            if(AccountMgr.Instance.CurrentAccountSettings.display_pins)
                OverlayMgr.Instance.ShowPins();
            else
                OverlayMgr.Instance.HidePins();
         }

        private void SetFollowMode()
        {
            if (btnPosition == null)
                return;
			
            // Entering follow mode zooms to the MyPosition overlays right away; leaving it only
            // changes the icon, and the camera stays where it is.
            if (InFollowMode)
            {
                btnPosition.SetImageResource(Resource.Drawable.main_Icon_Position_Follow);
                OverlayMgr.Instance.ZoomToBounds(enumOverlayType.MyPosition);
            }
            else
            {
                btnPosition.SetImageResource(Resource.Drawable.main_Icon_Position_NoFollow);
            }
        }

        private void GpsAccuracy(OnLocationChangeArg e)
        {
            // Runs before the guards below, so the action bar icon and text update even when no
            // user is signed in or the position overlay is not yet initialized.
            SetGPSIconAndText(e.Icon, e.StatusText);

            if (btnPosition == null || AccountMgr.Instance.User == null || !OverlayMgr.InitizedPos)
                return;

            // location_invalid hides the position and ends follow mode, weak or valid fixes draw
            // it, and stats_reading_good or any other icon leaves the map unchanged.
            switch (e.Icon)
            {
                case Resource.Drawable.location_invalid: //GPS disabled
                    //Hide position
                    InFollowMode = false;
                    SetFollowMode();

                    HidePosition();

                    break;

                case Resource.Drawable.location_weak:
                case Resource.Drawable.location_valid:
                    DrawPosition();

                    break;

                case Resource.Drawable.stats_reading_good:
                    break;
            }
        }

        private void SetGPSIconAndText(int icon, string txt)
        {
            //Need to update the MainActivity's action bar, which is hosting this fragment
            var mainActivity = Activity as MainActivity;
            if (mainActivity == null)
                return;
			
            mainActivity.SetGPSIcon(icon);
            mainActivity.Accuracy = txt;
        }
				
        private void DrawPosition()
        {
            // The position overlay is keyed by the signed-in user's id.
            var id = AccountMgr.Instance.User.id;

            OverlayMgr.Instance.ShowOverlay(id);
            OverlayMgr.Instance.Draw();
            btnPosition.Enabled = true;

            // Example: the first valid fix with follow mode off sees firstSignal false, zooms once
            // and sets it true; later fixes zoom only while in follow mode.
            if (InFollowMode || !firstSignal)
            {
                OverlayMgr.Instance.ZoomToBounds(id);
                firstSignal = true;
            }
        }

        private void HidePosition()
        {
            var id = AccountMgr.Instance.User.id;

            OverlayMgr.Instance.HideOverlay(id);
            OverlayMgr.Instance.Draw();
            btnPosition.Enabled = false;
        }

        /// <summary>
        /// Adds name + "_id" and name + "_name" extras, e.g. operator_id and operator_name.
        /// </summary>
        private void CreateIntent(ref Intent intent, string setting, string name)
        {
            if (string.IsNullOrEmpty(setting))
                return;

            // "12~North" splits into "12" and "North"; text without "~", or with two or more,
            // gives a part count other than 2 and adds nothing.
            var arr = setting.Split(new string[]{"~"}, StringSplitOptions.None);
            if (arr.Count() != 2)
                return;

            intent.PutExtra(name + "_id", arr[0]);
            intent.PutExtra(name + "_name", arr[1]);
        }
		#endregion
	}
}
