// Stand-in for the Android platform: LayoutInflater, inflating the app's layout XML through StandIn.Inflater.
using Android.Content;

namespace Android.Views
{
	public class LayoutInflater : Java.Lang.Object
	{
		public LayoutInflater(Context context) { Context = context; }

		public Context Context { get; private set; }

		public static LayoutInflater From(Context context) { return new LayoutInflater(context); }

		public View Inflate(int resource, ViewGroup root) { return Inflate(resource, root, root != null); }
		public View Inflate(int resource, ViewGroup root, bool attachToRoot) { return StandIn.Inflater.Inflate(Context, resource, root, attachToRoot); }
	}
}
