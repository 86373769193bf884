using System;

using Android.App;
using Android.OS;

namespace ZennoRio.AccountManagement
{
	/// <summary>
	/// The app's version and the device it runs on, as reported to the server.
	/// </summary>
	public sealed class DeviceMgr
	{
		static readonly Lazy<DeviceMgr> lazy = new Lazy<DeviceMgr>(() => new DeviceMgr());

		public static DeviceMgr Instance { get { return lazy.Value; } }

		private DeviceMgr() { }

		/// <summary>The package's version name; the assembly's version before the app has a context.</summary>
		public string AppVersion
		{
			get
			{
				var context = Application.Context;
				if (context == null)
					return typeof(DeviceMgr).Assembly.GetName().Version.ToString();
				return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
			}
		}

		public string Model { get { return Build.Model; } }
		public string OSVersion { get { return Build.VERSION.Release; } }
		public string Make { get { return Build.Manufacturer; } }
	}
}
