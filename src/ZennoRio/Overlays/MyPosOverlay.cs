using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using ZennoRio.Overlays.Base;

namespace ZennoRio.Overlays
{
    /// <summary>
    /// This is the device-position marker; it starts with IsVisible set to false.
    /// </summary>
    public class MyPosOverlay : OverlayBase
    {
        //Privates
        private Marker Item { get; set; }  
        public LatLng Location { get; set; }  

        //Constructor
        public MyPosOverlay(string id, LatLng location):base(id)
        {
            OverlayType = enumOverlayType.MyPosition;
            Location = location;
            IsVisible = false;
        }
        //adding a drop pin with appropriate details
        public override void Add(GoogleMap Map)
        {
            MarkerOptions m = new MarkerOptions();
            m.SetPosition(Location);
            m.SetTitle("Your Position");
            m.Visible(true);
            Item = Map.AddMarker(m);
        }

        public override void Remove()
        {
            if (Item == null)
                return;

            Item.Remove();
            Item = null;
        }

        public override void Select()
        {
            //return logic to show state, not used in MyPositon
        }

        public override bool isTapOnOverlay(LatLng tap)
        {
            //not used for this overlay
            return false;
        }
        //update the LatLong of the overlay as we move with the device
        public void SetLocation(LatLng pos)
        {
            // Before Add has run, or after Remove, the position is only stored, and the next Add
            // uses it.
            Location = pos;

            if(Item!=null) Item.Position = Location;
        }
    }
}
