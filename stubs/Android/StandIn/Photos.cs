// Stand-in for the Android device: the camera and the gallery. A request of the app for a picture waits
// until the host's photo command answers it with an image file; back cancels it.
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Provider;

namespace StandIn
{
	public static partial class Device
	{
		// A camera intent, or a chooser (or get-content intent) for images.
		internal static bool IsPictureRequest(Intent intent)
		{
			var target = intent.Extras.Get("android.intent.extra.INTENT") as Intent ?? intent;
			return target.Action == MediaStore.ActionImageCapture || (target.Action == Intent.ActionGetContent && target.Type != null && target.Type.StartsWith("image/"));
		}

		// The camera answers with the picture as a Bitmap in extra "data"; the gallery with a content Uri
		// that the app's ContentResolver opens.
		public static void Photo(string path)
		{
			Act(() =>
			{
				var request = Activities.PictureRequest;
				if (request == null) throw new InvalidOperationException("no app waits for a picture");
				path = System.IO.Path.GetFullPath(path);
				var bitmap = BitmapFactory.DecodeFile(path);
				if (bitmap == null) throw new InvalidOperationException(path + " is no PNG or JPEG image");
				var data = new Intent();
				if (request.Action == MediaStore.ActionImageCapture) data.Extras.Values["data"] = bitmap;
				else data.SetData(ContentResolver.Instance.AddPicture(path));
				Activities.PictureAnswer(Result.Ok, data);
			});
		}
	}
}
