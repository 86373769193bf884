/*
 * Checks where the app starts. Two tests start device-host processes and read their first screen.
 * The third calls AccountMgr in this process against the test's own database.
 */
using DataModel;
using Xunit;

namespace ZennoRio.Tests
{
	/// <summary>The start: the splash screen routes a new install to sign-in, a saved default login to the main screen.</summary>
	[Collection("cloud")]
	public class StartTests
	{
		readonly Cloud cloud;

		public StartTests(Cloud cloud) { this.cloud = cloud; }

		[Fact]
		public void NewInstallOpensSignInOrCreateAccount()
		{
			// A null cloud leaves the phone with a service URL that no Cloud serves. The first
			// screen shows up anyway.
			using (var phone = new Phone(null))
			{
				Assert.StartsWith("== LoginCreateActivity", phone.Screen);
				Assert.Contains("btnSignIn", phone.Screen);
				Assert.Contains("btnCreateAccount", phone.Screen);
			}
		}

		[Fact]
		public void SavedDefaultLoginOpensTheMainScreen()
		{
			string home;
			using (var phone = new Phone(cloud))
			{
				Accounts.Create(phone, "start@example.com", "secret1");
				home = phone.Home;
			}
			// Reusing the Home brings back the account that Create saved as the default login.
			using (var phone = new Phone(cloud, home))
				Assert.StartsWith("== MainActivity", phone.Screen);
		}

		[Fact]
		public void DefaultAccountSettingsNeedTheDefaultFlagAUsernameAndAPassword()
		{
			Assert.False(HasDefault(null));
			Assert.False(HasDefault(new AccountSettings("u1", "U1@EXAMPLE.COM", "") { IsDefaultLogIn = true }));
			Assert.False(HasDefault(new AccountSettings("u2", "U2@EXAMPLE.COM", "pw") { IsDefaultLogIn = false }));
			Assert.True(HasDefault(new AccountSettings("u3", "U3@EXAMPLE.COM", "pw3") { IsDefaultLogIn = true }));
			// After the last HasDefault call, LoginMgr holds that account's username and password.
			Assert.Equal("U3@EXAMPLE.COM", LoginMgr.Instance.Username);
			Assert.Equal("pw3", LoginMgr.Instance.Password);
		}

		static bool HasDefault(AccountSettings settings)
		{
			var conn = SqliteDatabaseMgr.Instance.Conn;
			lock (conn)
			{
				// Each call starts from an empty table, so only the given settings count.
				conn.DeleteAll<AccountSettings>();
				if (settings != null) conn.Insert(settings);
			}
			return AccountMgr.Instance.HasDefaultAccountSettings();
		}
	}
}
