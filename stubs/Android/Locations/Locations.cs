// Stand-in for the Android platform: Android.Locations (the device feeds fixes to the registered listeners).
using System.Collections.Generic;
using Android.OS;

namespace Android.Locations
{
	/// <summary>
	/// Location types for a one-provider device: LocationManager keeps each listener once, with its
	/// provider, plus a last fix, and GetBestProvider returns gps whatever the criteria, where
	/// Android weighs them against its providers.
	/// </summary>
	public enum Accuracy
	{
		NoRequirement = 0,
		Fine = 1,
		Coarse = 2,
	}

	public enum Power
	{
		NoRequirement = 0,
		Low = 1,
		Medium = 2,
		High = 3,
	}

	public enum Availability
	{
		OutOfService = 0,
		TemporarilyUnavailable = 1,
		Available = 2,
	}

	public enum GpsEvent
	{
		Started = 1,
		Stopped = 2,
		FirstFix = 3,
		SatelliteStatus = 4,
	}

	public class Location : Java.Lang.Object
	{
		public Location(string provider) { Provider = provider; }

		public string Provider { get; set; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public float Accuracy { get; set; }
		public long Time { get; set; }
	}

	public interface ILocationListener
	{
		void OnLocationChanged(Location location);
		void OnProviderDisabled(string provider);
		void OnProviderEnabled(string provider);
		void OnStatusChanged(string provider, Availability status, Bundle extras);
	}

	public sealed class GpsStatus : Java.Lang.Object
	{
		public interface IListener
		{
			void OnGpsStatusChanged(GpsEvent e);
		}
	}

	public class Criteria : Java.Lang.Object
	{
		public Accuracy Accuracy { get; set; }
		public bool AltitudeRequired { get; set; }
		public bool BearingRequired { get; set; }
		public bool SpeedRequired { get; set; }
		public bool CostAllowed { get; set; }
		public Power PowerRequirement { get; set; }
	}

	// The device has one provider, "gps"; StandIn.Device.Gps feeds its fixes.
	public class LocationManager : Java.Lang.Object
	{
		public const string GpsProvider = "gps";
		public const string ProvidersChangedAction = "android.location.PROVIDERS_CHANGED";

		internal static readonly LocationManager Instance = new LocationManager();
		internal readonly List<KeyValuePair<string, ILocationListener>> Listeners = new List<KeyValuePair<string, ILocationListener>>();
		internal Location LastKnown;

		public string GetBestProvider(Criteria criteria, bool enabledOnly) { return GpsProvider; }
		public Location GetLastKnownLocation(string provider) { return provider == GpsProvider ? LastKnown : null; }

		public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener)
		{
			lock (Listeners)
			{
				Listeners.RemoveAll(x => x.Value == listener);
				Listeners.Add(new KeyValuePair<string, ILocationListener>(provider, listener));
			}
		}

		public void RemoveUpdates(ILocationListener listener)
		{
			lock (Listeners) Listeners.RemoveAll(x => x.Value == listener);
		}
	}
}
