/*
 * Plain latitude and longitude pair that can be turned into a Google Maps LatLng.
 */
using Android.Content;
using Android.OS;
using Android.Locations;
using Android.Util;


namespace ZennoRio
{
    public class GeoPos
    {
        public double Lat { get; set; }
        public double Lon { get; set; }


        public GeoPos()
        {

        }
        public GeoPos(double lat, double lon)
        {
            Lat = lat;
            Lon = lon;
        }

        /// <summary>
        /// Builds a new LatLng on each call from the current Lat and Lon values.
        /// </summary>
        public Android.Gms.Maps.Model.LatLng ToLatLng()
        {
            return new Android.Gms.Maps.Model.LatLng(Lat, Lon);
        }
    }
}
