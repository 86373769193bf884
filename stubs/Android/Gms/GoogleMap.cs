// Stand-in for the Android platform: Google Play services' map (Android.Gms.Maps): map objects are plain data; the device raises the events.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Util;
using Android.Views;

namespace Android.Gms.Maps
{
	/// <summary>
	/// Keeps added shapes in a locked list that Remove and Clear edit, moves the camera by applying
	/// a CameraUpdate to the current position and raising CameraChange synchronously, and raises
	/// clicks only when the device calls the internal Raise methods.
	/// </summary>
	public class GoogleMap : Java.Lang.Object
	{
		public const int MapTypeNone = 0;
		public const int MapTypeNormal = 1;
		public const int MapTypeSatellite = 2;
		public const int MapTypeTerrain = 3;
		public const int MapTypeHybrid = 4;

		internal readonly List<Java.Lang.Object> Objects = new List<Java.Lang.Object>();

		public int MapType { get; set; } = MapTypeNormal;
		public bool MyLocationEnabled { get; set; }
		public CameraPosition CameraPosition { get; private set; } = new CameraPosition(new LatLng(0, 0), 2, 0, 0);

		public event EventHandler<MapClickEventArgs> MapClick;
		public event EventHandler<MapLongClickEventArgs> MapLongClick;
		public event EventHandler<CameraChangeEventArgs> CameraChange;
		public event EventHandler<MarkerClickEventArgs> MarkerClick;
		public event EventHandler<InfoWindowClickEventArgs> InfoWindowClick;

		public Marker AddMarker(MarkerOptions options) { return Keep(new Marker(this, options)); }
		public Polygon AddPolygon(PolygonOptions options) { return Keep(new Polygon(this, options)); }
		public Polyline AddPolyline(PolylineOptions options) { return Keep(new Polyline(this, options)); }
		public Circle AddCircle(CircleOptions options) { return Keep(new Circle(this, options)); }

		T Keep<T>(T o) where T : Java.Lang.Object { lock (Objects) Objects.Add(o); return o; }
		internal void Forget(Java.Lang.Object o) { lock (Objects) Objects.Remove(o); }

		public void Clear() { lock (Objects) Objects.Clear(); }

		public void MoveCamera(CameraUpdate update) { SetCamera(update.Apply(CameraPosition)); }
		/// <summary>
		/// Jumps straight to the new position, unlike Google Maps, which animates the move.
		/// </summary>
		public void AnimateCamera(CameraUpdate update) { MoveCamera(update); }

		internal void SetCamera(CameraPosition position)
		{
			CameraPosition = position;
			if (CameraChange != null) CameraChange(this, new CameraChangeEventArgs(position));
		}

		internal void RaiseMapClick(LatLng p) { if (MapClick != null) MapClick(this, new MapClickEventArgs(p)); }
		internal void RaiseMapLongClick(LatLng p) { if (MapLongClick != null) MapLongClick(this, new MapLongClickEventArgs(p)); }
		internal void RaiseInfoWindowClick(Marker m) { if (InfoWindowClick != null) InfoWindowClick(this, new InfoWindowClickEventArgs(m)); }

		// A marker click not handled by the app shows the marker's info window.
		internal bool RaiseMarkerClick(Marker m)
		{
			// Unlike Google Maps, whose default also moves the camera to the marker, an unhandled
			// click here only flags the info window as shown.
			var e = new MarkerClickEventArgs(false, m);
			if (MarkerClick != null) MarkerClick(this, e);
			if (!e.Handled) m.InfoWindowShown = true;
			return e.Handled;
		}

		public class MapClickEventArgs : EventArgs
		{
			public MapClickEventArgs(LatLng p0) { P0 = p0; }
			public LatLng P0 { get; private set; }
		}

		public class MapLongClickEventArgs : EventArgs
		{
			public MapLongClickEventArgs(LatLng p0) { P0 = p0; }
			public LatLng P0 { get; private set; }
		}

		public class CameraChangeEventArgs : EventArgs
		{
			public CameraChangeEventArgs(CameraPosition p0) { P0 = p0; }
			public CameraPosition P0 { get; private set; }
		}

		public class MarkerClickEventArgs : EventArgs
		{
			public MarkerClickEventArgs(bool handled, Marker p0) { Handled = handled; P0 = p0; }
			public bool Handled { get; set; }
			public Marker P0 { get; private set; }
			public Marker Marker { get { return P0; } }
		}

		public class InfoWindowClickEventArgs : EventArgs
		{
			public InfoWindowClickEventArgs(Marker p0) { P0 = p0; }
			public Marker P0 { get; private set; }
			public Marker Marker { get { return P0; } }
		}
	}

	// The map's view; MapFragment shows one.
	public class MapView : View
	{
		public MapView(Context context) : base(context) { }
		public MapView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public GoogleMap Map { get; } = new GoogleMap();
	}

	public class MapFragment : Fragment
	{
		MapView view;

		public GoogleMap Map { get { return view == null ? null : view.Map; } }

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return view ?? (view = new MapView(inflater.Context));
		}
	}
}

namespace Android.Gms.Common
{
	public static class ConnectionResult
	{
		public const int Success = 0;
		public const int ServiceMissing = 1;
		public const int ServiceVersionUpdateRequired = 2;
		public const int ServiceDisabled = 3;
		public const int ServiceInvalid = 9;
	}

	// Play services are always present on the stand-in device.
	public static class GooglePlayServicesUtil
	{
		public static int IsGooglePlayServicesAvailable(Context context) { return ConnectionResult.Success; }
	}
}
