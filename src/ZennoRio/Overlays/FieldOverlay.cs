using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using ZennoRio.Overlays.Base;
using System;
using System.Drawing;

namespace ZennoRio.Overlays
{
    /// <summary>
    /// This is a saved field drawn as a filled polygon, with a pin on each corner when ShowPins is
    /// set. Selecting it loads its name, crop and last activity.
    /// </summary>
    public class FieldOverlay : OverlayBase
    {
        //private members of polys and markers
        private Polygon Item { get; set; }
        private List<Marker> ItemMarkers { get; set; }
        public List<LatLng> Points { get; set; }
       
        //data items that need to be filled out for UI
        //field details click
        public string FieldName { get; set; }
        public string Crop { get; set; }
        public string LastActivity { get; set; }

        //instantitate the object with id and list of LatLongs that define the polygon (boundary)
        public FieldOverlay(string id, List<LatLng> points) : base(id)
        {
            OverlayType = enumOverlayType.Field;
            Points = points;
            ItemMarkers = new List<Marker>(10); 
        }

        //defines how to instantiate a Field - used for drawing boundaries on the map
        public override void Add(GoogleMap Map)
        {
            //Draw Poly
            PolygonOptions polygon = new PolygonOptions();
            polygon.Add(Points.ToArray());
            polygon.InvokeFillColor(Color.FromArgb(50, 0, 255, 0).ToArgb());
            polygon.InvokeStrokeWidth(3);
            polygon.InvokeStrokeColor(Color.FromArgb(200, 0, 255, 0).ToArgb());
            polygon.Visible(true);
            Item = Map.AddPolygon(polygon);
            if (ShowPins)
                AddMarker(Map);
        }
        //used to add the pins on top of the polygon - only used when we need them
        private void AddMarker(GoogleMap Map)
        {
            RemoveMarker();
            var ptSize = Points.Count;
            for (int i = 0; i < ptSize; i++)
            {
                MarkerOptions m = new MarkerOptions();
                m.SetPosition(Points[i]);
                m.Visible(true);
                m.InvokeIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.ic_pin));
                m.Anchor(0.23f, 0.9f); // specific for this rounded pin
                ItemMarkers.Add(Map.AddMarker(m));
            }
        }
        //this is how we remove a field from the display
        public override void Remove()
        {
            IsVisible = false;
            if (Item == null)
                return;

            Item.Remove();
            Item = null;
            RemoveMarker();
        }
        //marker cleanup
        private void RemoveMarker()
        {
            if (ItemMarkers != null && ItemMarkers.Count > 0)
            {
                for (int i = ItemMarkers.Count; i > 0; i--)
                {
                    ItemMarkers[i - 1].Remove();
                    ItemMarkers.RemoveAt(i - 1);
                }
            }
        }
        //selects the field by changing the color of its fill - this does not mean that it is the active field
        public override void Select()
        {
            // Each call toggles selection. The selected fill is fully opaque (alpha 255) and the
            // deselected fill uses alpha 60. Listeners get the new state either way.
            IsSelected = !IsSelected;
            if (IsSelected)
            {
                //highlight with opaque fill
                Item.FillColor = Color.FromArgb(255, 0, 255, 0).ToArgb();
                // Field details are queried only on selection, not on deselection.
                UpdateInfo();
            }
            else
            {
                //transparent fill
                Item.FillColor = Color.FromArgb(60, 0, 255, 0).ToArgb();
            }
            //broadcast when a user selects a field by tap on the map
            if (OnOverlaySelected != null)
                OnOverlaySelected(this, new OverlaySelectedArgs(OverlayType, IsSelected));
        }
        //logic used for field tap - uses this.Points for the polygon
        public override bool isTapOnOverlay(LatLng tap)
        {
            return PolyContainsPoint(tap);
           
        }
        //row of the field details query
        private class Info
        {
            public string FieldName { get; set; }
            public string Crop { get; set; }
            public string LastActivity { get; set; }
        }

        /// <summary>
        /// This uses ray casting. It counts the edges that cross the tap's longitude at a latitude
        /// below the tap, and an odd count means inside. Example: for a square with corners at 0
        /// and 2 on both axes and a tap at (1,1), only the edge at latitude 0 crosses below. That
        /// is one crossing, so the tap is inside.
        /// </summary>
        private bool PolyContainsPoint(LatLng pt)
        {
            // With no points the loop never runs, so the tap counts as outside.
            int j = Points.Count - 1;
            bool isContained = false;

            for (int i = 0; i < Points.Count; i++)
            {
                // An edge qualifies only when its ends lie on opposite sides of the tap's
                // longitude. Their longitudes then differ, so the division below never divides by
                // zero.
                if (Points[i].Longitude < pt.Longitude && Points[j].Longitude >= pt.Longitude ||
                    Points[j].Longitude < pt.Longitude && Points[i].Longitude >= pt.Longitude)
                {
                    if (Points[i].Latitude + (pt.Longitude - Points[i].Longitude) / 
                        (Points[j].Longitude - Points[i].Longitude) * (Points[j].Latitude - Points[i].Latitude) < pt.Latitude)
                    {
                        isContained = !isContained;
                    }
                }
                j = i;
            }
            return isContained;
        }

        private void UpdateInfo()
        {
            // Holding the lock on the shared connection serialises this query with other users of
            // that connection.
            lock(SqliteDatabaseMgr.Instance.Conn)
            {
                string accountId = AccountMgr.Instance.CurrentAccountId;
                // The LEFT JOINs keep a field that has no jobs, giving it a null crop and
                // activity. Sorting by last_worked_date descending puts the most recent job first,
                // and that is the row used.
                string query = @"
                    SELECT f.field_name as FieldName, c.name as Crop, a.name as LastActivity
                    FROM Field f
	                    LEFT JOIN Job j ON j.field_id = f.id AND j.is_deleted = 0
	                    LEFT JOIN Activity a ON a.id = j.activity_id AND a.is_deleted = 0
	                    LEFT JOIN Crop c ON c.id = j.crop_id AND c.is_deleted = 0
                    WHERE f.is_deleted = 0
	                    AND f.account_id = ?
	                    AND f.id = ?
                    ORDER BY j.last_worked_date DESC
                ";

                List<Info> temp = new List<Info>();
                try
                {
                    // The parameters bind in order: the account id, then this field's id.
                    temp = SqliteDatabaseMgr.Instance.Conn.Query<Info>(query, accountId, Id);
                    // If there are no rows, the previous name, crop and activity stay in place.
                    if (temp == null || temp.Count == 0)
                        return;
                }
                catch(Exception x)
                {
                    Utility.Log("Error 1 in FieldOverlay.UpdateInfo. " + x.Message);
                    return;
                }

                Info value = temp.FirstOrDefault();
                FieldName = value.FieldName;
                Crop = value.Crop;
                LastActivity = value.LastActivity;
            }
        }
    }
}
