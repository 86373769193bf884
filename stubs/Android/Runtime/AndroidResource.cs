// Stand-in for the Android platform: the platform's own resource ids (Android.Resource).
namespace Android
{
	public sealed class Resource
	{
		public sealed class Id
		{
			public const int Content = 16908290;
			public const int Home = 16908332;
		}
	}
}
