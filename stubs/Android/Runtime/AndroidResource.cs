// Stand-in for the Android platform: the platform's own resource ids (Android.Resource).
namespace Android
{
	public sealed class Resource
	{
		public sealed class Id
		{
			public const int Content = 16908290;
			public const int Home = 16908332;
			public const int Text1 = 16908308;
		}

		public sealed class Layout
		{
			public const int SimpleListItem1 = 17367043;
			public const int SimpleSpinnerItem = 17367048;
			public const int SimpleSpinnerDropDownItem = 17367049;
		}
	}
}
