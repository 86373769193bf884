using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using ZennoRio.Overlays.Base;
using System.Drawing;

namespace ZennoRio.Overlays
{
    /// <summary>
    /// This draws the boundary being built: a pin for every point, a line for two points and a
    /// filled polygon for three or more.
    /// </summary>
    public class CreateFieldOverlay : OverlayBase
    {
        //private properties
        private Polygon ItemPoly { get; set; }
        private Polyline ItemLine { get; set; }
        private List<Marker> ItemMarkers { get; set; }
        //this is to be populated from the activity with map touches
        public List<LatLng> Points { get; set; }

        //constructor
        public CreateFieldOverlay(string id, List<LatLng> points) : base(id)
        {
            OverlayType = enumOverlayType.CreateField;
            // The caller's list is kept, not copied, so points it adds appear on the next Add.
            Points = points;
            ItemMarkers = new List<Marker>(10); 
        }
        //this is where we check the state of our current points and decide what we should show on the map
        public override void Add(GoogleMap Map)
        {
            // Add is called again after each change, and each case clears the shapes that no
            // longer apply. For example, going from 2 to 3 points draws the polygon and removes
            // the line.
            switch (Points.Count)
            {
                case 2:
                    AddMarker(Map);
                    AddPolyline(Map);
                    RemovePolygon();
                    break;
                case 1:
                    AddMarker(Map);
                    RemovePolygon();
                    RemovePolyline();
                    break;
                case 0:
                    RemoveMarker();
                    RemovePolygon();
                    RemovePolyline();
                    break;
                default:
                    AddMarker(Map);
                    AddPolygon(Map);
                    RemovePolyline();
                    break;
            }
        }

        //adds a pin for each point that the user has selected
        private void AddMarker(GoogleMap Map)
        {
            // All pins are redrawn from scratch so that they match Points exactly.
            RemoveMarker();
            var ptSize = Points.Count;
            for (int i = 0; i < ptSize; i++)
            {
                MarkerOptions m = new MarkerOptions();
                m.SetPosition(Points[i]);
                m.Visible(true);
                m.InvokeIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.ic_pin));
                // The anchor values are fractions of the icon's width and height, and that spot of
                // the icon lands on the point.
                m.Anchor(0.23f, 0.9f);
                ItemMarkers.Add(Map.AddMarker(m));
            }
        }
        //marker cleanup
        private void RemoveMarker()
        {
            if (ItemMarkers != null && ItemMarkers.Count > 0)
            {
                // Walking from the end lets RemoveAt run without shifting the items still to be
                // removed.
                for (int i = ItemMarkers.Count; i > 0; i--)
                {
                    ItemMarkers[i-1].Remove();
                    ItemMarkers.RemoveAt(i-1);
                }
            }
        }
        //where we connect all the points on the map with a defined Polygon
        //if we already have it remove it first
        private void AddPolygon(GoogleMap Map)
        {
            if (ItemPoly != null)
                RemovePolygon();

            PolygonOptions polygon = new PolygonOptions();
            polygon.Add(Points.ToArray());
            // An alpha of 50 out of 255 gives a fill about 20% opaque; the stroke uses 200.
            polygon.InvokeFillColor(Color.FromArgb(50, 0, 255, 0).ToArgb());
            polygon.InvokeStrokeWidth(3);
            polygon.InvokeStrokeColor(Color.FromArgb(200, 0, 255, 0).ToArgb());
            polygon.Visible(true);
            ItemPoly = Map.AddPolygon(polygon);
        }
        //poly clean up
        private void RemovePolygon()
        {
            if (ItemPoly == null)
                return;

            ItemPoly.Remove();
            ItemPoly = null;
        }
        //this is when the user has placed two points - we draw a line to show this
        private void AddPolyline(GoogleMap Map)
        {
            // An existing line is updated in place rather than recreated.
            if (ItemLine == null)
            {
                PolylineOptions polyline = new PolylineOptions();
                polyline.Add(Points.ToArray());
                polyline.InvokeWidth(3);
                polyline.InvokeColor(Color.FromArgb(200, 0, 255, 0).ToArgb());
                polyline.Visible(true);
                ItemLine = Map.AddPolyline(polyline);
            }
            else
                ItemLine.Points = Points;
        }
        //clean up poly line
        private void RemovePolyline()
        {
            if (ItemLine == null)
                return;

            ItemLine.Remove();
            ItemLine = null;
        }
        //complete cleanup
        public override void Remove()
        {
            // This marks the overlay hidden and clears every shape; calling it again does nothing
            // more.
            IsVisible = false;
            RemoveMarker();
            RemovePolygon();
            RemovePolyline();
        }
        public override void Select()
        {
            //not used in CreateField
        }
    }
}
