/*
 * Checks the form in a fixed order and stops at the first failure with a message. It then builds
 * three records that share one new account id and timestamp: the user, a profile owned by that
 * user, and an access row tying the two together. The login handlers are attached before a worker
 * thread checks the e-mail and registers, so events raised during registration are caught. Every
 * path that ends the attempt detaches both handlers, and all UI work goes back through
 * RunOnUiThread.
 */
using System;
using System.Linq;
using System.Threading;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;

using ZennoRio.Helpers;
using DataModel;

namespace ZennoRio
{
	/// <summary>
	/// New account: e-mail, password, name, user type and country. LoginMgr registers the user
	/// with the server as owner of a new account and signs in; success opens the main screen.
	/// </summary>
	[Activity(Label = "@string/create_an_account", Theme = "@style/Theme.LoginCreate2")]
	public class CreateAccountActivity : ActivityBase
	{
		private EditText txtEmail;
		private EditText txtPassword;
		private EditText txtFirstName;
		private EditText txtLastName;
		private UserTypeListView lstUserType;
		private CountryListView lstCountry;
		/// <summary>
		/// Null until a row of the matching list is tapped, and btnRegister_Click refuses to
		/// register while either one is null.
		/// </summary>
		private UserType userType;
		private Country country;
		private SyncDialogProgressBar pgbSync;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			SetContentView(Resource.Layout.LoginCreateAccountActivity);

			txtEmail = FindViewById<EditText>(Resource.Id.txtEmail);
			txtPassword = FindViewById<EditText>(Resource.Id.txtPassword);
			txtFirstName = FindViewById<EditText>(Resource.Id.txtFirstName);
			txtLastName = FindViewById<EditText>(Resource.Id.txtLastName);

			// A tap on a row selects it; without OnClick the list would open its edit screen.
			lstUserType = FindViewById<UserTypeListView>(Resource.Id.lstUserType);
			lstUserType.OnClick += (sender, e) => { userType = e.Item; lstUserType.SetSelectedChild(e.GroupPosition, e.ChildPosition, true); };
			lstUserType.Initialize();
			lstCountry = FindViewById<CountryListView>(Resource.Id.lstCountry);
			lstCountry.OnClick += (sender, e) => { country = e.Item; lstCountry.SetSelectedChild(e.GroupPosition, e.ChildPosition, true); };
			lstCountry.Initialize();

			FindViewById<Button>(Resource.Id.btnRegister).Click += btnRegister_Click;
		}

		void btnRegister_Click(object sender, EventArgs e)
		{
			string email = txtEmail.Text.Trim();
			string password = txtPassword.Text;
			MessageBox mb = new MessageBox(this);

			if (string.IsNullOrEmpty(email))
			{
				mb.Info(Resource.String.register, Resource.String.you_must_enter_your_email_address);
				return;
			}
			if (string.IsNullOrEmpty(password))
			{
				mb.Info(Resource.String.register, Resource.String.you_must_enter_a_password);
				return;
			}
			// Four characters or fewer are refused: "abcd" (4) fails here and "abcde" (5) passes.
			if (password.Length <= 4)
			{
				mb.Info(Resource.String.register, Resource.String.you_password_must_be_greater_than_4_characters);
				return;
			}
			if (userType == null)
			{
				mb.Info(Resource.String.register, Resource.String.you_must_select_a_user_type);
				return;
			}
			if (country == null)
			{
				mb.Info(Resource.String.register, Resource.String.you_must_select_a_country);
				return;
			}
			// The reachability check comes after the local checks, so form errors are reported
			// even when the device is offline.
			if (!Reachability.IsHostReachable())
			{
				mb.Info(Resource.String.register, Resource.String.you_must_be_connected_to_the_internet_in_order_to_register);
				return;
			}

			// The new user owns a new account, with the Admin access type.
			DateTime now = DateTime.UtcNow;
			string accountId = Guid.NewGuid().ToString();
			int admin = (int)AccountType.PermissionType.Admin;
			AccountType adminType;
			// Reads through the shared connection under the same lock the other database code
			// takes on it.
			lock (SqliteDatabaseMgr.Instance.Conn)
			{
				adminType = SqliteDatabaseMgr.Instance.Conn.Table<AccountType>().Where(t => t.type == admin).FirstOrDefault();
			}
			// The profile points at user.id and the access row at both user.id and profile.id, so
			// the records must be built in this order.
			UserInfo user = new UserInfo
			{
				id = Guid.NewGuid().ToString(), account_id = accountId, date_added = now, last_modified = now,
				usr_email = email, password = password, first_name = txtFirstName.Text, last_name = txtLastName.Text,
				user_type = userType.user_type, country = country.country
			};
			// Trim drops the space when a name part is blank: an empty first name with the last
			// name "Smith" gives "Smith", and both blank give "".
			AccountProfile profile = new AccountProfile
			{
				id = Guid.NewGuid().ToString(), account_id = accountId, date_added = now, last_modified = now,
				userOwner_id = user.id, account_name = (user.first_name + " " + user.last_name).Trim()
			};
			// accountType_id stays null when the local AccountType table has no row of the Admin
			// type.
			AccountAccess access = new AccountAccess
			{
				id = Guid.NewGuid().ToString(), account_id = accountId, date_added = now, last_modified = now,
				accountType_id = adminType == null ? null : adminType.id, userInfo_id = user.id, accountProfile_id = profile.id
			};

			pgbSync = new SyncDialogProgressBar(this);
			pgbSync.Show();

			LoginMgr.Instance.Username = email;
			LoginMgr.Instance.Password = password;
			// Removing each handler before adding it keeps a single subscription when Register is
			// tapped again, so one login never runs a handler twice.
			LoginMgr.Instance.OnLogin -= LoginMgr_OnLogin;
			LoginMgr.Instance.OnLogin += LoginMgr_OnLogin;
			LoginMgr.Instance.OnSyncProgressChanged -= LoginMgr_OnSyncProgressChanged;
			LoginMgr.Instance.OnSyncProgressChanged += LoginMgr_OnSyncProgressChanged;

			// The availability check and the registration run off the UI thread, which only shows
			// the progress dialog meanwhile.
			var thread = new Thread(() =>
			{
				if (SyncMgr.Instance.UsernameAvaiable(email))
				{
					LoginMgr.Instance.RegisterAndLogin(user, profile, access);
					return;
				}
				// No registration happens here, so no OnLogin will come to detach the handlers.
				// They are removed here instead, and the dialog is closed on the UI thread because
				// this is the worker thread.
				LoginMgr.Instance.OnLogin -= LoginMgr_OnLogin;
				LoginMgr.Instance.OnSyncProgressChanged -= LoginMgr_OnSyncProgressChanged;
				RunOnUiThread(() =>
				{
					pgbSync.Dismiss();
					new MessageBox(this).Info(Resource.String.register, Resource.String.this_email_already_exists_in_our_system);
				});
			}) {
				Name = "ZennoRio_UsernameAvailable"
			};
			thread.Start();
		}

		// The initial sync after the sign-in reports its steps.
		void LoginMgr_OnSyncProgressChanged(object sender, ProgressArgs e)
		{
			// Steps with no message are skipped, so the dialog keeps the last text it showed.
			if (!string.IsNullOrEmpty(e.Message))
				RunOnUiThread(() => pgbSync.SetMessage(e.Message));
		}

		// Raised on the login thread.
		void LoginMgr_OnLogin(object sender, LoginArgs e)
		{
			// Detached first, so later LoginMgr events do not reach this activity once it has been
			// handled.
			LoginMgr.Instance.OnLogin -= LoginMgr_OnLogin;
			LoginMgr.Instance.OnSyncProgressChanged -= LoginMgr_OnSyncProgressChanged;

			RunOnUiThread(() =>
			{
				pgbSync.Dismiss();

				// Only these two types show an error and keep this screen open; any other login
				// type is treated as success.
				switch (e.Type)
				{
				case enumLoginTypes.RegisterFailed:
					new MessageBox(this).Info(Resource.String.register, Resource.String.there_was_an_error);
					return;
				case enumLoginTypes.LoginFailed:
					new MessageBox(this).Info(Resource.String.sign_in, Resource.String.the_system_could_not_log_you_in_please_check_your_internet_connection);
					return;
				}

				var intent = new Intent(this, typeof(MainActivity));
				// NewTask with ClearTask empties the back stack, so Back on the main screen cannot
				// return to registration.
				intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
				StartActivity(intent);
				Finish();
			});
		}
	}
}
