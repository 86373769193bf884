/*
 * Drives a phone through the account flows by sending it text commands (tap, type, menu, button)
 * and checking the screen text each command returns. Where a screen is not enough, the tests also
 * read the SQLite databases on the device and the server. Register seeds accounts straight through
 * the data service, so the sign-in tests do not depend on the create-account screens. A Phone's
 * Home folder is kept after its using block ends, which lets a later Phone reopen the same device
 * with or without the server. The xUnit collection groups these tests with the others on the
 * shared cloud fixture, so none of them run in parallel.
 */
using System;
using System.Linq;
using DataModel;
using DorteTro;
using SQLite;
using Xunit;

namespace ZennoRio.Tests
{
	/// <summary>
	/// The account jobs on the device against the cloud stand-in: create an account, sign in, the main screen
	/// with its menu (settings, help, sign out) and the app-update housekeeping at sign-in.
	/// </summary>
	[Collection("cloud")]
	public class AccountTests
	{
		/// <summary>
		/// Register stores this as the bought product. MainScreenTabsMenuSettingsAndHelp then
		/// expects the settings screen to show its level and a renewal one year from today.
		/// </summary>
		const string FieldPack = "6efa50bc-587f-4207-ad4f-05464cedb915";  // seed.json: "Adds ten fields to the account"

		/// <summary>
		/// Shared fixture that xUnit injects for the collection. Passing it to Phone connects the
		/// device to the server, while passing null runs a phone with no server.
		/// </summary>
		readonly Cloud cloud;

		public AccountTests(Cloud cloud) { this.cloud = cloud; }

		[Fact]
		public void CreateAccountThenSignOutAndTheNameIsTaken()
		{
			// Declared outside the using block so that the device folder can be reopened after the
			// first phone is disposed.
			string home;
			using (var phone = new Phone(cloud))
			{
				home = phone.Home;
				phone.Send("tap btnCreateAccount");
				// Tapping register on an empty form must show the email error. OK dismisses that
				// dialog before the form is filled.
				Assert.Contains("You must enter your email address.", phone.Send("tap btnRegister"));
				phone.Send("button OK");
				FillNewAccount(phone, "new@example.com");
				phone.WaitFor("== MainActivity");

				Assert.StartsWith("== LoginCreateActivity", phone.Send("menu mnuSignOut"));
				phone.Send("tap btnCreateAccount");
				// The same address in different letter case must still be reported as taken.
				FillNewAccount(phone, "NEW@example.com");
				phone.WaitFor("This email already exists in our system.");
			}
			// A new phone on the same home after sign-out opens at the sign-in and create screen,
			// so sign-out cleared the saved login and did not only change screens.
			using (var phone = new Phone(cloud, home))
				Assert.StartsWith("== LoginCreateActivity", phone.Screen);
		}

		[Fact]
		public void SignInRefusesAWrongPasswordThenSyncsAndRecordsTheAppVersion()
		{
			string home;
			// Seeded without the field pack; only the email and password matter here.
			Register("signin@example.com", "secret1", false);
			using (var phone = new Phone(cloud))
			{
				home = phone.Home;
				phone.Send("tap btnSignIn");
				// The email is typed in mixed case and the password is left empty, so the
				// missing-password message must come first.
				phone.Send("type txtEmail SignIn@Example.com");
				Assert.Contains("You must enter a password.", phone.Send("tap btnLogin"));
				phone.Send("button OK");
				phone.Send("type txtPassword wrong1");
				phone.Send("tap btnLogin");
				phone.WaitFor("Please check your username and password.");
				phone.Send("button OK");
				phone.Send("type txtPassword secret1");
				phone.Send("tap btnLogin");
				phone.WaitFor("== MainActivity");
			}
			AccountSettings settings;
			// Read after the phone is closed: a sign-in must leave exactly one AccountSettings
			// row, marked as the default login and holding an app version.
			using (var db = new SQLiteConnection(System.IO.Path.Combine(home, "ZENNORIO_DB")))
				settings = db.Table<AccountSettings>().Single();
			Assert.True(settings.IsDefaultLogIn);
			Assert.False(string.IsNullOrEmpty(settings.CurrentAppVersion));
			// The server's UserStats must hold a row with that same version, which is how the
			// sign-in housekeeping shows up on the cloud side.
			using (var db = new SQLiteConnection(cloud.DbPath))
				Assert.Contains(db.Table<UserStats>().ToList(), s => s.app_version == settings.CurrentAppVersion);

			// The saved login opens the main screen without the server too.
			using (var phone = new Phone(null, home))
				Assert.StartsWith("== MainActivity", phone.Screen);

			// After the password is changed on the web site, the new one signs in on this phone.
			using (var db = new SQLiteConnection(cloud.DbPath))
				db.Execute("update UserInfo set password = ? where usr_email = ?", "secret2", "signin@example.com");
			// Signing out first forces a fresh sign-in against the server, so success with secret2
			// shows that the login checks the changed server row.
			using (var phone = new Phone(cloud, home))
			{
				phone.Send("menu mnuSignOut");
				phone.Send("tap btnSignIn");
				phone.Send("type txtEmail signin@example.com");
				phone.Send("type txtPassword secret2");
				phone.Send("tap btnLogin");
				phone.WaitFor("== MainActivity");
			}
		}

		[Fact]
		public void MainScreenTabsMenuSettingsAndHelp()
		{
			// Seeded with the field pack so that the settings screen has a level and a renewal
			// date to show.
			Register("main@example.com", "secret1", true);
			using (var phone = new Phone(cloud))
			{
				phone.Send("tap btnSignIn");
				phone.Send("type txtEmail main@example.com");
				phone.Send("type txtPassword secret1");
				phone.Send("tap btnLogin");
				// The map fragment appearing marks the main screen as loaded, with the map tab
				// showing first.
				phone.WaitFor("mapFragment");

				string setup = phone.Send("tap btnTabSetup");
				Assert.Contains("lstDashboard", setup);
				Assert.Contains("ic_edit", setup);
				Assert.Contains("listview_history", phone.Send("tap btnTabHistory"));
				Assert.Contains("lvwInbox", phone.Send("tap btnTabInbox"));
				// The edit icon belongs only to the setup tab; moving to the map tab removes it.
				Assert.DoesNotContain("ic_edit", phone.Send("tap btnTabMap"));
				// Gives a fix with 5 m accuracy, then waits over a second before the location
				// marker and the GPS dialog are checked.
				phone.Send("gps 49.9 -97.1 5");
				phone.Send("wait 1.2");
				Assert.Contains("<location_valid>", phone.Screen);
				Assert.Contains("Signal Accuracy: 5m", phone.Send("menu MainMenuActionBarGPS"));
				phone.Send("button OK");

				string settings = phone.Send("menu mnuSettings");
				Assert.Contains("Level: Adds ten fields to the account", settings);
				// The expected renewal is today plus one year in UTC, written day/month/year.
				Assert.Contains("Renewal date: " + DateTime.UtcNow.AddYears(1).ToString("dd/MM/yyyy"), settings);
				phone.Send("tap lstUnits");
				phone.Send("button Metric");
				phone.Send("check chkPins");
				// Facebook's sign-in (the stand-in signs nobody in) turns posting off again.
				Assert.Contains("chkFacebook CheckBoxPreference \"Facebook\" [ ]", phone.Send("check chkFacebook"));
				// Backing out leaves the settings, and reopening them shows whether the choices
				// were kept.
				phone.Send("back");
				settings = phone.Send("menu mnuSettings");
				Assert.Contains("lstUnits ListPreference \"Units\" = Metric", settings);
				Assert.Contains("chkPins CheckBoxPreference \"Pins\" [x]", settings);
				// The choices are also in the device database: metric units appear as web_units
				// "M" on the user row.
				using (var db = new SQLiteConnection(System.IO.Path.Combine(phone.Home, "ZENNORIO_DB")))
				{
					var saved = db.Table<AccountSettings>().Single();
					Assert.True(saved.metric_units && saved.display_pins && !saved.post_facebook);
					Assert.Equal("M", db.Table<UserInfo>().Single().web_units);
				}
				phone.Send("back");

				Assert.Contains("btnFeedback", phone.Send("menu mnuHelp"));
				string mail = phone.Send("tap btnFeedback");
				Assert.Contains("act=android.intent.action.CHOOSER", mail);
				Assert.Contains("typ=message/rfc822", mail);
				Assert.Contains("support@vendor.example", mail);
				phone.Send("menu mnuHelp");
				Assert.Contains("dat=http://help.vendor.example", phone.Send("tap btnSupport"));
				// Neither help link may leave a dialog open.
				Assert.DoesNotContain("dialog:", phone.Screen);

				// The next account signed in on this phone sees its own settings, not the last account's.
				phone.Send("menu mnuSignOut");
				// A second account is created on the same phone. Its settings must show pins off
				// even though the previous account turned them on.
				Accounts.Create(phone, "main2@example.com", "secret1");
				Assert.Contains("chkPins CheckBoxPreference \"Pins\" [ ]", phone.Send("menu mnuSettings"));
			}
		}

		[Fact]
		public void WithoutTheServerSignInAndRegistrationSaySo()
		{
			// A null cloud gives a phone with no server, so sign-in and registration must each
			// fail with their own connection message.
			using (var phone = new Phone(null))
			{
				phone.Send("tap btnSignIn");
				phone.Send("type txtEmail nobody@example.com");
				phone.Send("type txtPassword secret1");
				phone.Send("tap btnLogin");
				phone.WaitFor("Please check your internet connection.");
				phone.Send("button OK");
				phone.Send("back");
				phone.Send("tap btnCreateAccount");
				FillNewAccount(phone, "nobody@example.com");
				phone.WaitFor("You must be connected to the internet in order to register.");
			}
		}

		/// <summary>
		/// Fills the create-account form with the given email and a fixed password, picks rows from
		/// the user type and country lists, then submits. The caller waits for whatever outcome it
		/// expects.
		/// </summary>
		static void FillNewAccount(Phone phone, string email)
		{
			phone.Send("type txtEmail " + email);
			phone.Send("type txtPassword secret1");
			phone.Send("row lstUserType 0 0");
			phone.Send("row lstCountry 2 2");
			phone.Send("tap btnRegister");
		}

		// Registers a user as owner of a new account on the server, as CreateAccountActivity does; with a field pack bought.
		static void Register(string email, string password, bool withPurchase)
		{
			// One timestamp is used for every row, so date_added and last_modified match across
			// the new records.
			var now = DateTime.UtcNow;
			string account = Guid.NewGuid().ToString();
			AccountType admin;
			// The shared connection is locked around the read. If no type-0 row exists, the access
			// gets a null type rather than failing here.
			lock (SqliteDatabaseMgr.Instance.Conn)
				admin = SqliteDatabaseMgr.Instance.Conn.Table<AccountType>().Where(t => t.type == 0).FirstOrDefault();
			// The three rows share the new account id and link by ids: the profile is owned by the
			// user, and the access joins user, profile and type.
			var user = new UserInfo { id = Guid.NewGuid().ToString(), account_id = account, usr_email = email, password = password,
				first_name = "Ann", last_name = "Field", date_added = now, last_modified = now };
			var profile = new AccountProfile { id = Guid.NewGuid().ToString(), account_id = account, userOwner_id = user.id, account_name = "Ann Field",
				date_added = now, last_modified = now };
			var access = new AccountAccess { id = Guid.NewGuid().ToString(), account_id = account, userInfo_id = user.id, accountProfile_id = profile.id,
				accountType_id = admin == null ? null : admin.id, date_added = now, last_modified = now };
			var service = new RestAPI.ZennoRioDataServiceWrapper<IZennoRioDataCloudService>().Channel;
			// The test stops here unless the registration result is Valid.
			Assert.True(service.RegisterNewUser("", "", 0, user, profile, access).Valid);
			// The purchase is sent with the new user's email and password, so it depends on the
			// registration above having succeeded.
			if (withPurchase)
				Assert.True(service.InsertPurchasedProduct(email, password, 0, new PurchasedProduct {
					id = Guid.NewGuid().ToString(), account_id = account, product_id = FieldPack, date_added = now, last_modified = now }).Success);
		}
	}
}
