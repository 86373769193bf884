// Stand-in for the Android platform: Android.Content.PM (the app's package info) and the content resolver.
using System.Collections.Generic;
using System.IO;

namespace Android.Content.PM
{
	public enum PackageInfoFlags
	{
		MatchDefaultOnly = 0x10000,
	}

	public enum ScreenOrientation
	{
		Unspecified = -1,
		Landscape = 0,
		Portrait = 1,
		Sensor = 4,
	}

	public class PackageInfo : Java.Lang.Object
	{
		public string PackageName { get; set; }
		public string VersionName { get; set; }
	}

	public class ResolveInfo : Java.Lang.Object
	{
	}

	public class PackageManager : Java.Lang.Object
	{
		internal static readonly PackageManager Instance = new PackageManager();

		// The app's version comes from its manifest.
		public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
		{
			return new PackageInfo { PackageName = packageName, VersionName = StandIn.Device.VersionName };
		}

		// The only other app on the stand-in device is its camera (the host's photo command answers it).
		public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags)
		{
			return intent.Action == Android.Provider.MediaStore.ActionImageCapture ? new List<ResolveInfo> { new ResolveInfo() } : new List<ResolveInfo>();
		}
	}
}

namespace Android.Content
{
	public class ContentResolver : Java.Lang.Object
	{
		internal static readonly ContentResolver Instance = new ContentResolver();
		// The gallery's pictures: content Uris naming image files (StandIn.Device.Photo adds them).
		readonly Dictionary<string, string> pictures = new Dictionary<string, string>();

		internal Android.Net.Uri AddPicture(string path)
		{
			lock (pictures)
			{
				var uri = "content://media/external/images/media/" + (pictures.Count + 1);
				pictures[uri] = path;
				return Android.Net.Uri.Parse(uri);
			}
		}

		// No content provider answers on the stand-in device: a null cursor.
		public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) { return null; }
		public Stream OpenInputStream(Android.Net.Uri uri)
		{
			string path;
			lock (pictures) pictures.TryGetValue(uri.ToString(), out path);
			return File.OpenRead(path ?? uri.Path);
		}
	}
}

namespace Android.Database
{
	public interface ICursor : System.IDisposable
	{
		bool MoveToFirst();
		int GetColumnIndex(string name);
		string GetString(int column);
		void Close();
	}
}

namespace Android.Provider
{
	public static class MediaStore
	{
		public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
		public const string ExtraOutput = "output";

		public static class MediaColumns
		{
			public const string Data = "_data";
		}
	}
}
