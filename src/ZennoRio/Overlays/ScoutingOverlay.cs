/*
 * Places one category pin on a Google map at Location and, when that pin's info window is tapped,
 * opens ScoutingActivity with this overlay's Id. Add creates the marker and hooks the map's
 * info-window event; Remove takes the marker off, after which the hook ignores clicks.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using ZennoRio.MapTab;
using ZennoRio.Overlays.Base;

namespace ZennoRio.Overlays
{
    public class ScoutingOverlay:OverlayBase
    {
        //Privates
        protected Marker Item { get; set; } 
        public LatLng Location { get; set; }  

        //Constructor
        public ScoutingOverlay(string id, LatLng location, string category) : base(id) 
        {
            OverlayType = enumOverlayType.Scouting;
            Location = location;
            Category = category;
        }

        public override void Add(GoogleMap Map)
        {
            //Draw Pin and stick it to the map at Location
            MarkerOptions m = new MarkerOptions();
            m.SetPosition(Location);
            m.SetTitle(Category);
            m.Visible(true);
            m.InvokeIcon(BitmapDescriptorFactory.FromResource(Utility.GetScoutingCategoryIcon(Category)));
            // Anchor (0.5, 0.9) puts the point half across and nine tenths down the icon on
            // Location, near the pin's tip.
            m.Anchor(0.5f, 0.9f); //standard for a drop pin
            Item = Map.AddMarker(m);

            //external intent when user selects info window
            Map.InfoWindowClick -= Map_InfoWindowClick;
            // Removing the handler before adding it keeps one subscription per overlay even if Add
            // runs again on the same map.
            Map.InfoWindowClick += Map_InfoWindowClick;
        }

        public override void Remove()
        {
            IsVisible = false;
            if (Item == null)
                return;

            Item.Remove();
            Item = null;
        }

        public override void Select()
        {
            //no action is taken here
        }

        public override bool isTapOnOverlay(LatLng tap)
        {
            //when using InfoWindow we are not using this logic
            return false;
        }

        private void CreateIntent()
        {
            Intent i = new Intent(Context, typeof(ScoutingActivity));
            i.PutExtra("Id", Id);
            Context.StartActivity(i);
        }

        private void Map_InfoWindowClick(object sender, GoogleMap.InfoWindowClickEventArgs e)
        {
            if (Item == null)
                return;

            // Every scouting overlay on the map gets the same click event, so only the one whose
            // marker was tapped opens the activity.
            if (e.P0.Id == Item.Id)
                CreateIntent();
        }
    }
}
