using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace ZennoRio
{
	/// <summary>
	/// App-wide helpers: background calls, logging, cached scouting names and the image files kept
	/// in the app's personal folder. Utility.App.cs holds the helpers that need the app's screens.
	/// </summary>
	public static partial class Utility
	{
		/// <summary>sync_status values of the inbox rows; 0 is a row not yet on the server.</summary>
		public static class SyncStatus
		{
			public const int NEW = 0;
		}

		/// <summary>While set, incoming inbox messages are queued instead of stored (SyncMgr.Inbox).</summary>
		public static volatile bool DeletingMessages;

		/// <summary>Scouting category and type names by id; filled by LoadLocalData and the syncs.</summary>
		public static readonly Dictionary<string, string> ScoutingCatIdToName = new Dictionary<string, string>();
		public static readonly Dictionary<string, string> ScoutingTypeIdToName = new Dictionary<string, string>();

		/// <summary>
		/// Runs call on a worker thread, then callback (when given) on that thread with a
		/// MyAsyncResult. If call throws, AsyncState holds the exception, so the callbacks' casts
		/// give null and their failure paths run. An exception from the callback is logged.
		/// </summary>
		public static void GetResult<T>(Func<T> call, Action<IAsyncResult> callback, object state)
		{
			ThreadPool.QueueUserWorkItem(_ =>
			{
				object result;
				try
				{
					result = call();
				}
				catch (Exception e)
				{
					Log("Background call failed. " + e.Message);
					result = e;
				}

				if (callback == null)
					return;

				try
				{
					callback(new MyAsyncResult(result, state));
				}
				catch (Exception e)
				{
					Log("Background call callback failed. " + e.Message + ". \n\n" + e.StackTrace);
				}
			});
		}

		public static void GetResult(Action call, Action<IAsyncResult> callback, object state)
		{
			GetResult<object>(() => { call(); return null; }, callback, state);
		}

		public static void Log(string message)
		{
			Android.Util.Log.Debug("ZennoRio", message);
		}

		#region Image files

		private static string ImageFolder(string folder)
		{
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), folder);
		}

		/// <summary>The photo of a scouting entry.</summary>
		public static string GetImagePath(string id)
		{
			return Path.Combine(ImageFolder("ScoutingImages"), id);
		}

		/// <summary>The applied image of a job, and the photo of a grain-tracking ticket.</summary>
		public static string GetAppliedImagePath(string id)
		{
			return Path.Combine(ImageFolder("AppliedImages"), id);
		}

		/// <summary>A PCT layer image, by the blob's name.</summary>
		public static string GetPCTImagePath(string name)
		{
			return Path.Combine(ImageFolder("PctImages"), Path.GetFileName(name));
		}

		public static bool ImageExists(string path)
		{
			return File.Exists(path);
		}

		public static byte[] ReadImageFile(string path)
		{
			return File.ReadAllBytes(path);
		}

		public static void WriteImageFile(byte[] data, string path)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, data);
		}

		#endregion
	}
}
