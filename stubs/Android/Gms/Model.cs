// Stand-in for the Android platform: Google Play services' map model (Android.Gms.Maps.Model).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Gms.Maps.Model
{
	/// <summary>
	/// Holds map values as plain data: options collect settings through chained setters,
	/// GoogleMap's Add methods copy them into shapes that Remove takes off that map, and camera
	/// updates map the current position to the next.
	/// </summary>
	public class LatLng : Java.Lang.Object
	{
		/// <summary>
		/// Stores the values as given, unlike Google Maps, which clamps latitude to -90..90 and
		/// wraps longitude into -180..180.
		/// </summary>
		public LatLng(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public override string ToString() { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.######},{1:0.######}", Latitude, Longitude); }
	}

	public class LatLngBounds : Java.Lang.Object
	{
		public LatLngBounds(LatLng southwest, LatLng northeast) { Southwest = southwest; Northeast = northeast; }
		public LatLng Southwest { get; private set; }
		public LatLng Northeast { get; private set; }
		public LatLng Center { get { return new LatLng((Southwest.Latitude + Northeast.Latitude) / 2, (Southwest.Longitude + Northeast.Longitude) / 2); } }

		public class Builder : Java.Lang.Object
		{
			readonly List<LatLng> points = new List<LatLng>();
			public Builder Include(LatLng point) { points.Add(point); return this; }
			public LatLngBounds Build()
			{
				if (points.Count == 0) throw new InvalidOperationException("no included points");
				// Takes plain minimum and maximum longitudes, unlike Google Maps, which picks
				// bounds across the 180th meridian when that span is smaller.
				return new LatLngBounds(new LatLng(points.Min(p => p.Latitude), points.Min(p => p.Longitude)), new LatLng(points.Max(p => p.Latitude), points.Max(p => p.Longitude)));
			}
		}
	}

	public class CameraPosition : Java.Lang.Object
	{
		public CameraPosition(LatLng target, float zoom, float tilt, float bearing) { Target = target; Zoom = zoom; Tilt = tilt; Bearing = bearing; }
		public LatLng Target { get; private set; }
		public float Zoom { get; private set; }
		public float Tilt { get; private set; }
		public float Bearing { get; private set; }
	}

	public sealed class BitmapDescriptor : Java.Lang.Object
	{
		internal BitmapDescriptor(int resourceId) { ResourceId = resourceId; }
		internal int ResourceId { get; private set; }
	}

	public static class BitmapDescriptorFactory
	{
		public static BitmapDescriptor FromResource(int resourceId) { return new BitmapDescriptor(resourceId); }
	}

	public class MarkerOptions : Java.Lang.Object
	{
		internal LatLng position;
		internal string title, snippet;
		internal bool visible = true;
		internal BitmapDescriptor icon;

		public MarkerOptions SetPosition(LatLng value) { position = value; return this; }
		public MarkerOptions SetTitle(string value) { title = value; return this; }
		public MarkerOptions SetSnippet(string value) { snippet = value; return this; }
		public MarkerOptions Visible(bool value) { visible = value; return this; }
		public MarkerOptions InvokeIcon(BitmapDescriptor value) { icon = value; return this; }
		/// <summary>
		/// Ignores the anchor, which Google Maps uses to place the icon on the position.
		/// </summary>
		public MarkerOptions Anchor(float u, float v) { return this; }
	}

	public class Marker : Java.Lang.Object
	{
		static int next;
		readonly GoogleMap map;

		internal Marker(GoogleMap map, MarkerOptions o)
		{
			this.map = map;
			Id = "m" + System.Threading.Interlocked.Increment(ref next);
			Position = o.position; Title = o.title; Snippet = o.snippet; Visible = o.visible;
			Icon = o.icon == null ? 0 : o.icon.ResourceId;
		}

		internal int Icon;
		internal bool InfoWindowShown;
		public string Id { get; private set; }
		public LatLng Position { get; set; }
		public string Title { get; set; }
		public string Snippet { get; set; }
		public bool Visible { get; set; }

		public void ShowInfoWindow() { InfoWindowShown = true; }
		public void Remove() { map.Forget(this); }
	}

	public class PolygonOptions : Java.Lang.Object
	{
		internal readonly List<LatLng> points = new List<LatLng>();
		internal int fill, stroke;
		internal float width = 10;
		internal bool visible = true;

		public PolygonOptions Add(LatLng point) { points.Add(point); return this; }
		public PolygonOptions Add(params LatLng[] points) { this.points.AddRange(points); return this; }
		public PolygonOptions InvokeFillColor(int color) { fill = color; return this; }
		public PolygonOptions InvokeStrokeColor(int color) { stroke = color; return this; }
		public PolygonOptions InvokeStrokeWidth(float value) { width = value; return this; }
		public PolygonOptions Visible(bool value) { visible = value; return this; }
	}

	public class Polygon : Java.Lang.Object
	{
		readonly GoogleMap map;

		internal Polygon(GoogleMap map, PolygonOptions o)
		{
			this.map = map;
			Points = new List<LatLng>(o.points); FillColor = o.fill; StrokeColor = o.stroke; StrokeWidth = o.width; Visible = o.visible;
		}

		public IList<LatLng> Points { get; set; }
		public int FillColor { get; set; }
		public int StrokeColor { get; set; }
		public float StrokeWidth { get; set; }
		public bool Visible { get; set; }
		public void Remove() { map.Forget(this); }
	}

	public class PolylineOptions : Java.Lang.Object
	{
		internal readonly List<LatLng> points = new List<LatLng>();
		internal int color;
		internal float width = 10;
		internal bool visible = true;

		public PolylineOptions Add(LatLng point) { points.Add(point); return this; }
		public PolylineOptions Add(params LatLng[] points) { this.points.AddRange(points); return this; }
		public PolylineOptions InvokeColor(int value) { color = value; return this; }
		public PolylineOptions InvokeWidth(float value) { width = value; return this; }
		public PolylineOptions Visible(bool value) { visible = value; return this; }
	}

	public class Polyline : Java.Lang.Object
	{
		readonly GoogleMap map;

		internal Polyline(GoogleMap map, PolylineOptions o)
		{
			this.map = map;
			Points = new List<LatLng>(o.points); Color = o.color; Width = o.width; Visible = o.visible;
		}

		public IList<LatLng> Points { get; set; }
		public int Color { get; set; }
		public float Width { get; set; }
		public bool Visible { get; set; }
		public void Remove() { map.Forget(this); }
	}

	public class CircleOptions : Java.Lang.Object
	{
		internal LatLng center;
		internal double radius;
		internal int fill, stroke;
		internal bool visible = true;

		public CircleOptions InvokeCenter(LatLng value) { center = value; return this; }
		public CircleOptions InvokeRadius(double value) { radius = value; return this; }
		public CircleOptions InvokeFillColor(int value) { fill = value; return this; }
		public CircleOptions InvokeStrokeColor(int value) { stroke = value; return this; }
		public CircleOptions Visible(bool value) { visible = value; return this; }
	}

	public class Circle : Java.Lang.Object
	{
		readonly GoogleMap map;

		internal Circle(GoogleMap map, CircleOptions o)
		{
			this.map = map;
			Center = o.center; Radius = o.radius; FillColor = o.fill; StrokeColor = o.stroke; Visible = o.visible;
		}

		public LatLng Center { get; set; }
		public double Radius { get; set; }
		public int FillColor { get; set; }
		public int StrokeColor { get; set; }
		public bool Visible { get; set; }
		public void Remove() { map.Forget(this); }
	}

	public class CameraUpdate : Java.Lang.Object
	{
		internal readonly Func<CameraPosition, CameraPosition> Apply;
		internal CameraUpdate(Func<CameraPosition, CameraPosition> apply) { Apply = apply; }
	}
}

namespace Android.Gms.Maps
{
	using Android.Gms.Maps.Model;

	public static class CameraUpdateFactory
	{
		public static CameraUpdate NewLatLng(LatLng target) { return new CameraUpdate(c => new CameraPosition(target, c.Zoom, c.Tilt, c.Bearing)); }
		public static CameraUpdate NewLatLngZoom(LatLng target, float zoom) { return new CameraUpdate(c => new CameraPosition(target, zoom, c.Tilt, c.Bearing)); }

		// Centres the bounds and picks the zoom at which their larger span fills a 256-pixel tile less the padding.
		public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int padding)
		{
			return new CameraUpdate(c =>
			{
				// Unlike Google Maps, which fits the bounds to the map view's size less the
				// padding, the zoom here uses neither; a span of 1 degree gives log2(360), about
				// 8.49, and a zero span gives 21.
				double span = Math.Max(bounds.Northeast.Latitude - bounds.Southwest.Latitude, bounds.Northeast.Longitude - bounds.Southwest.Longitude);
				float zoom = span <= 0 ? 21 : (float)Math.Min(21, Math.Max(0, Math.Log(360.0 / span, 2)));
				return new CameraPosition(bounds.Center, zoom, c.Tilt, c.Bearing);
			});
		}
	}
}
