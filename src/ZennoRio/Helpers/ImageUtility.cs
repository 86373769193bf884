using System;
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Net;
using Android.OS;

namespace ZennoRio.Helpers
{
	public static class ImageUtility
	{
        /// <summary>
        /// Gets the image path.
        /// </summary>
        /// <returns>The image path.</returns>
        public static string GetImagePath(ContentResolver cr, Android.Net.Uri uri)
        {
            string imagePath = null;

			string[] projection = { Android.Provider.MediaStore.MediaColumns.Data };

			using (ICursor cursor = cr.Query(uri, projection,  null, null, null))
			{
				if (cursor != null)
				{
					cursor.MoveToFirst();
					int column_index = cursor.GetColumnIndex(projection[0]);
					imagePath = cursor.GetString(column_index);
					cursor.Close();
				}
			}

			if (string.IsNullOrEmpty(imagePath))
			{
				imagePath = uri.Path;
			}

            return imagePath; 
        }

		/// <summary>
		/// Gets the image bitmap.
		/// </summary>
		/// <returns>The image bitmap.</returns>
		/// <param name="cr">Cr.</param>
		/// <param name="uri">URI.</param>
        public static Bitmap GetImageBitmap(ContentResolver cr, Android.Net.Uri uri)
        {
			string imagePath = GetImagePath(cr, uri);
            // DecodeFile returns null when the path does not lead to a readable image, which
            // triggers the stream fallback.
            Bitmap bitmap = BitmapFactory.DecodeFile(imagePath); 
            
			if (bitmap == null)
			{
				// Fall back to reading through the content resolver
				Stream stream = cr.OpenInputStream(uri); 
				bitmap = BitmapFactory.DecodeStream(stream); 
			}

            return bitmap;
        }

        /// <summary>
        /// Scales the down bitmap.
        /// </summary>
        /// <returns>The down bitmap.</returns>
        /// <param name="originalImage">Original image.</param>
        /// <param name="maxImageSize">Max image size.</param>
        /// <param name="filter">If set to <c>true</c> filter.</param>
        public static Bitmap ScaleDownBitmap(Bitmap originalImage, float maxImageSize, bool filter)
        {
            // Keeps the aspect ratio and makes the longer side equal maxImageSize. For example,
            // 4000×3000 with a maximum of 1024 gives a ratio of 0.256 and a result of 1024×768. A
            // ratio above 1 enlarges smaller images.
            float ratio = Math.Min(maxImageSize / originalImage.Width, maxImageSize / originalImage.Height);
            int width = (int)Math.Round((double)(ratio * originalImage.Width));
            int height = (int)Math.Round((double)(ratio * originalImage.Height));

            return Bitmap.CreateScaledBitmap(originalImage, width, height, filter);
        }

		/// <summary>
		/// Scales the bitmap.
		/// </summary>
		/// <returns>The bitmap.</returns>
		/// <param name="originalImage">Original image.</param>
		/// <param name="wantedWidth">Wanted width.</param>
		/// <param name="wantedHeight">Wanted height.</param>
		public static Bitmap ScaleBitmap(Bitmap originalImage, int wantedWidth, int wantedHeight)
		{
			// Stretches the image to exactly the requested size, ignoring aspect ratio. For
			// example, 200×100 scaled to 100×100 uses x scale 0.5 and y scale 1. A new ARGB_8888
			// bitmap is returned and the original is left as it was.
			Bitmap output = Bitmap.CreateBitmap(wantedWidth, wantedHeight, Bitmap.Config.Argb8888);
			Canvas canvas = new Canvas(output);
			Matrix m = new Matrix();
			m.SetScale((float)wantedWidth / originalImage.Width, (float)wantedHeight / originalImage.Height);
			canvas.DrawBitmap(originalImage, m, new Paint());

			return output;
		}

		/// <summary>
		/// Determines if is there an app to take pictures.
		/// </summary>
		/// <returns><c>true</c> if is there an app to take pictures; otherwise, <c>false</c>.</returns>
		/// <param name="pm">Pm.</param>
		public static bool IsThereAnAppToTakePictures(Android.Content.PM.PackageManager pm)
		{
			Intent intent = new Intent(Android.Provider.MediaStore.ActionImageCapture);
			// MatchDefaultOnly keeps only activities with the default category, which are the ones
			// StartActivity can resolve for this implicit intent.
			IList<Android.Content.PM.ResolveInfo> availableActivities = pm.QueryIntentActivities(intent, Android.Content.PM.PackageInfoFlags.MatchDefaultOnly);
			return availableActivities != null && availableActivities.Count > 0;
		}
	}
}
