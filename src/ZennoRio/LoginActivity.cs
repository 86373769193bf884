using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;

using ZennoRio.Helpers;

namespace ZennoRio
{
	/// <summary>
	/// Sign-in with e-mail and password through LoginMgr; a good login opens the main screen as
	/// the only screen left.
	/// </summary>
	[Activity(Label = "@string/sign_in", Theme = "@style/Theme.LoginCreate2")]
	public class LoginActivity : ActivityBase
	{
		private EditText txtEmail;
		private EditText txtPassword;
		private SyncDialogProgressBar pgbSync;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			SetContentView(Resource.Layout.LoginActivity);

			txtEmail = FindViewById<EditText>(Resource.Id.txtEmail);
			txtPassword = FindViewById<EditText>(Resource.Id.txtPassword);
			FindViewById<Button>(Resource.Id.btnLogin).Click += btnLogin_Click;
		}

		void btnLogin_Click(object sender, EventArgs e)
		{
			string email = txtEmail.Text.Trim();
			string password = txtPassword.Text;
			MessageBox mb = new MessageBox(this);

			if (string.IsNullOrEmpty(email))
			{
				mb.Info(Resource.String.sign_in, Resource.String.you_must_enter_your_email_address);
				return;
			}
			if (string.IsNullOrEmpty(password))
			{
				mb.Info(Resource.String.sign_in, Resource.String.you_must_enter_a_password);
				return;
			}

			pgbSync = new SyncDialogProgressBar(this);
			pgbSync.Show();

			LoginMgr.Instance.Username = email;
			LoginMgr.Instance.Password = password;
			LoginMgr.Instance.OnLogin -= LoginMgr_OnLogin;
			LoginMgr.Instance.OnLogin += LoginMgr_OnLogin;
			LoginMgr.Instance.OnSyncProgressChanged -= LoginMgr_OnSyncProgressChanged;
			LoginMgr.Instance.OnSyncProgressChanged += LoginMgr_OnSyncProgressChanged;
			LoginMgr.Instance.Login();
		}

		// First sign-in on this device: the initial sync reports its steps.
		void LoginMgr_OnSyncProgressChanged(object sender, ProgressArgs e)
		{
			if (!string.IsNullOrEmpty(e.Message))
				RunOnUiThread(() => pgbSync.SetMessage(e.Message));
		}

		// Raised on the login thread.
		void LoginMgr_OnLogin(object sender, LoginArgs e)
		{
			LoginMgr.Instance.OnLogin -= LoginMgr_OnLogin;
			LoginMgr.Instance.OnSyncProgressChanged -= LoginMgr_OnSyncProgressChanged;
			// A failed login is either no connection to the server or a wrong e-mail or password.
			bool reachable = e.IsLoggedIn || Reachability.IsHostReachable();

			RunOnUiThread(() =>
			{
				pgbSync.Dismiss();

				if (!e.IsLoggedIn)
				{
					new MessageBox(this).Info(Resource.String.sign_in, reachable
						? Resource.String.the_system_could_not_log_you_in_please_check_your_username_and_password
						: Resource.String.the_system_could_not_log_you_in_please_check_your_internet_connection);
					return;
				}

				var intent = new Intent(this, typeof(MainActivity));
				intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
				StartActivity(intent);
				Finish();
			});
		}
	}
}
