// Stand-in for the Android platform: Google Play services' map (Android.Gms.Maps).
namespace Android.Gms.Maps
{
	public class GoogleMap
	{
	}
}
