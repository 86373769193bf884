using System.Threading;

using Android.App;
using Android.OS;
using Android.Graphics;
using Android.Gms.Common;
using Android.Content;


using ZennoRio.Helpers;
using ZennoRio.Login;

namespace ZennoRio
{
	/// <summary>
	/// As the main launcher, this activity is the app's entry point.
	/// </summary>
	[Activity(MainLauncher = true, Theme = "@style/Theme.Splash")]
	public class SplashScreenActivity : ActivityBase
	{
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			// Clear out any other running or starting activities
			UnregisterBroadcast();

			if (!HasPlayServices())
			{
				// The activity stays open showing the message; Mb_OK closes it once the user taps
				// OK.
				return;
			}

			// Buy us some time.
			Thread.Sleep(2000); 

			// Verify that we have a valid account to work under, if not create new account
			if (AccountMgr.Instance.HasDefaultAccountSettings())
			{
				// A saved default account goes straight to the main screen; otherwise account
				// setup opens.
				StartActivity(typeof(MainActivity));
			}
			else
			{
				StartActivity(typeof(LoginCreateActivity));
			}

			// Kill this activity
			Finish();
		}

		//User clicked OK, time to move on and close this base
		void Mb_OK(object Sender, OnMessageButtonClickArg e)
		{
			Finish();
		}

		/// <summary>
		/// Returns true only on Success; every other outcome shows a message and returns false.
		/// </summary>
		private bool HasPlayServices()
		{
			MessageBox mb = new MessageBox(this);
			mb.OnMessageButtonClick += Mb_OK;

			string title = this.Resources.GetString(Resource.String.title_play_services_error);

			// An exception from the check is treated like missing services.
			try
			{
				int resultcode = GooglePlayServicesUtil.IsGooglePlayServicesAvailable(this);
				switch (resultcode)
				{
					case ConnectionResult.ServiceDisabled:
						mb.Info(title, this.Resources.GetString(Resource.String.msg_play_services_error1));
						break;

					case ConnectionResult.Success:
						return true;
					case ConnectionResult.ServiceMissing:
						mb.Info(title, this.Resources.GetString(Resource.String.msg_play_services_error2));
						break;

					case ConnectionResult.ServiceVersionUpdateRequired:
						mb.Info(title, this.Resources.GetString(Resource.String.msg_play_services_error3));
						break;
				   default:
					// Codes without their own case get the update message, except 9, which has a
					// separate one.
					if (resultcode == 9)
						{ // ServiceInvalid 
							mb.Info(title, this.Resources.GetString(Resource.String.msg_play_services_error4));
						}  
						else
						{
							mb.Info(title, this.Resources.GetString(Resource.String.msg_play_services_error3));
						}
						break;
				}
			}
			catch
			{
				mb.Info(title, this.Resources.GetString(Resource.String.msg_play_services_error2));
				return false;
			}
			return false;
		}
	}
}
