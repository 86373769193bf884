// Stand-in for the Android platform: Android.Content.Res.Resources (strings and arrays from the app's values XML).
namespace Android.Content.Res
{
	public class Resources : Java.Lang.Object
	{
		public string GetString(int id) { return StandIn.ResourceTable.String(id); }
		public string GetText(int id) { return StandIn.ResourceTable.String(id); }
		public string[] GetStringArray(int id) { return StandIn.ResourceTable.StringArray(id); }

		public class NotFoundException : System.Exception
		{
			public NotFoundException(string message) : base(message) { }
		}
	}
}
