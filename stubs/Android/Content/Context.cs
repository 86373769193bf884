// Stand-in for the Android platform: Android.Content.Context and ContextWrapper.
using System;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;

namespace Android.Content
{
	public abstract class Context : Java.Lang.Object
	{
		public const string LayoutInflaterService = "layout_inflater";
		public const string LocationService = "location";
		public const string ConnectivityService = "connectivity";

		public virtual Resources Resources { get { return StandIn.Device.Resources; } }
		public virtual Context ApplicationContext { get { return Android.App.Application.Context; } }
		public virtual PackageManager PackageManager { get { return PackageManager.Instance; } }
		public virtual string PackageName { get { return StandIn.Device.PackageName; } }
		public virtual ContentResolver ContentResolver { get { return ContentResolver.Instance; } }
		public virtual Looper MainLooper { get { return Looper.MainLooper; } }

		public string GetString(int resId) { return Resources.GetString(resId); }

		public virtual void StartActivity(Intent intent) { StandIn.Activities.Start(this, intent, null, -1); }
		public virtual void StartActivity(Type type) { StartActivity(new Intent(this, type)); }

		public virtual void SendBroadcast(Intent intent) { StandIn.Broadcasts.Send(this, intent); }
		/// <summary>
		/// Always gives null here, unlike Android, which gives the newest matching sticky
		/// broadcast, if any.
		/// </summary>
		public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) { StandIn.Broadcasts.Register(receiver, filter); return null; }
		public virtual void UnregisterReceiver(BroadcastReceiver receiver) { StandIn.Broadcasts.Unregister(receiver); }

		public virtual Java.Lang.Object GetSystemService(string name) { return StandIn.Device.SystemService(this, name); }
	}

	public class ContextWrapper : Context
	{
	}
}
