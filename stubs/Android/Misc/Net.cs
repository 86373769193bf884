// Stand-in for the Android platform: Android.Net (Uri, ConnectivityManager: the device is always connected).
namespace Android.Net
{
	/// <summary>
	/// Uri keeps its text; Path returns it whole unless it is absolute.
	/// </summary>
	public class Uri : Java.Lang.Object
	{
		readonly string text;
		Uri(string text) { this.text = text; }

		public static Uri Parse(string text) { return new Uri(text); }

		public string Path
		{
			get
			{
				System.Uri u;
				return System.Uri.TryCreate(text, System.UriKind.Absolute, out u) ? u.AbsolutePath : text;
			}
		}

		public override string ToString() { return text; }
	}

	public class NetworkInfo : Java.Lang.Object
	{
		public bool IsConnected { get { return true; } }
	}

	public class ConnectivityManager : Java.Lang.Object
	{
		public NetworkInfo ActiveNetworkInfo { get { return new NetworkInfo(); } }
	}
}
