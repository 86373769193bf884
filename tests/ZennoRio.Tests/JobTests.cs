using System;
using System.IO;
using System.Linq;
using System.Threading;
using DataModel;
using DorteTro;
using SQLite;
using Xunit;

namespace ZennoRio.Tests
{
	/// <summary>
	/// The record jobs (manual job, scouting, grain tracking), the field dashboard, the history lists, the inbox and
	/// the job sync down, each as a person runs it on a phone signed in to an account that the web site (or another
	/// device of the account) has set up on the cloud stand-in.
	/// </summary>
	[Collection("cloud")]
	public class JobTests
	{
		const string Password = "secret1";
		// A 4x3 PNG: the picture the camera or the gallery gives.
		static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAQAAAADCAIAAAA7ljmRAAAAEElEQVR4nGM4YWQERww4OQAZdg4Rwnj2aQAAAABJRU5ErkJggg==");

		readonly Cloud cloud;

		public JobTests(Cloud cloud) { this.cloud = cloud; }

		[Fact]
		public void ManualJobIsUploadedAndArrivesWithAPctLayerOnAnotherDeviceOfTheAccount()
		{
			var user = Web.Register("manual@example.com", "Ann");
			var field = Web.AddField(user);
			using (var phone = SignIn(user))
			{
				phone.Send("tap btnStart");
				phone.Send("tap btnManual");
				Pick(phone, "lstJob 0 0", "FieldListView 0 0");
				Pick(phone, "lstJob 0 2", "ActivityListView 0 1");
				Pick(phone, "lstMisc 0 0", "CropInputListView 0 0");
				Pick(phone, "lstMisc 0 2", "JobStatusListView 1 0");
				phone.Send("row lstMisc 0 1");
				phone.Send("type txtValue Seeded the north half");
				var screen = phone.Send("button OK");
				Assert.Contains("Field | North 40", screen);
				Assert.Contains("Activity | Seeding", screen);
				Assert.Contains("Crop input | Urea", screen);
				Assert.Contains("Job status | Completed", screen);
				phone.Send("menu mnuSave");

				// The job sync uploads the job with its crop input, then its session.
				var job = Until(() => Web.Service.GetJobsByDate(user.usr_email, Password, 0, DateTime.MinValue, user.account_id).SingleOrDefault(), phone);
				Assert.Equal((int)Job.JobType.Manual, job.job_type);
				Assert.Equal((int)Job.JobStatus.Completed, job.status);
				Assert.Equal(field.id, job.field_id);
				Assert.Equal("Seeded the north half", job.comments);
				Assert.Single(job.crop_inputs);
				Until(() => Web.Service.GetJobSessions(user.usr_email, Password, 0, job.id, DateTime.MinValue, 0).Count == 1 ? job : null, phone);

				// History files the job under the month it was worked, as on the account's other devices.
				phone.Send("tap btnTabHistory");
				Assert.Contains("group 0: " + DateTime.UtcNow.ToString("yyyy MMM"), phone.Send("row listview_history 0 0"));

				// The field dashboard shows the job's worked area once, however often the list is drawn.
				phone.Send("back");
				phone.Send("tap btnTabSetup");
				phone.Send("tap btnTabMap");
				phone.Send("tap btnView");
				phone.Send("tap btn_boundary_viewBoundary");
				phone.Send("maptap 49.992 -99.998");
				phone.Send("tap btnLabel");
				Assert.Contains("| Seeding |  - 0.00 acr | <ic_complete>", phone.Send("screen"));
			}

			// The web site adds a PCT layer; the other device signs in and receives the job, its session and the layer.
			using (var store = new SQLiteConnection(cloud.DbPath))
			{
				var now = DateTime.UtcNow;
				store.CreateTable<PctLayer>();
				store.Insert(new PctLayer { id = Guid.NewGuid().ToString(), account_id = user.account_id, field_id = field.id, name = "Yield", date_added = now, last_modified = now, added_to_server = true });
			}
			using (var other = SignIn(user))
			{
				other.Send("tap btnTabHistory");
				other.Send("row listview_history 0 0");
				other.WaitFor("<ic_activity_planting> | Seeding");
				Assert.Contains("Completed", other.Screen);
				using (var db = new SQLiteConnection(Path.Combine(other.Home, "ZENNORIO_DB")))
				{
					Assert.Equal(1, db.Table<JobSession>().Count());
					Until(() => db.Table<PctLayer>().FirstOrDefault(l => l.name == "Yield"), other);
				}
			}

			// Another device records a second session of the job: the manual job list still shows the job once.
			var uploaded = Web.Service.GetJobsByDate(user.usr_email, Password, 0, DateTime.MinValue, user.account_id).Single();
			Web.Service.AddJobSession(user.usr_email, Password, 0, new JobSession { id = Guid.NewGuid().ToString(), job_id = uploaded.id, account_id = user.account_id, date_added = DateTime.UtcNow });
			using (var third = SignIn(user))
			{
				third.Send("tap btnTabHistory");
				third.Send("row listview_history 0 0");
				third.WaitFor("<ic_activity_planting> | Seeding");
				Assert.DoesNotContain("row 0.1:", third.Screen);
			}
		}

		[Fact]
		public void ScoutingPinWithAPhotoIsUploadedAndShownOnTheMapTheFieldDashboardAndTheHistory()
		{
			var user = Web.Register("scout@example.com", "Sam");
			Web.AddField(user);
			using (var phone = SignIn(user))
			{
				// The setup tab picks the account's first farm, whose fields and pins the map shows.
				phone.Send("tap btnTabSetup");
				phone.Send("tap btnTabMap");
				phone.Send("tap btnStart");
				phone.Send("tap btnScouting");
				phone.Send("camera 49.995 -99.995 15");
				phone.Send("tap btnAddPin");
				Pick(phone, "lstScouting 0 0", "FieldListView 0 0");
				Pick(phone, "lstScouting 0 1", "ScoutingCategoryListView 2 0");
				Pick(phone, "lstScouting 0 2", "ScoutingTypeListView 3 0");
				phone.Send("tap imgScouting");
				phone.Send("tap btnLiveView");
				Assert.Contains("waiting for a picture", phone.Screen);
				Assert.Contains("image=bitmap 4x3", phone.Send("photo " + PngFile()));
				phone.Send("menu mnuSave");
				var pin = System.Text.RegularExpressions.Regex.Match(phone.WaitFor("49.995,-99.995 \"Weeds\""), @"marker (\d+) 49.995,-99.995 ""Weeds""").Groups[1].Value;

				// The pin's info window opens the record for editing.
				var screen = phone.Send("info " + pin);
				Assert.StartsWith("== ScoutingActivity", screen);
				Assert.Contains("Type | Wild Oats", screen);
				Assert.Contains("mnuDelete", screen);
				phone.Send("back");
				phone.Send("back");

				phone.Send("menu mnuRefresh");
				var scout = Until(() => Web.Service.GetSingleScoutingInfo(user.usr_email, Password, 0, DateTime.MinValue, user.account_id), phone);
				Assert.Equal(Png, scout.imageData);

				// The field dashboard lists the field's scouting.
				phone.Send("tap btnView");
				phone.Send("tap btn_boundary_viewBoundary");
				phone.Send("maptap 49.992 -99.998");
				phone.Send("tap btnLabel");
				phone.WaitFor("Weeds - Wild Oats");

				// History: the scouting results of a category are the pins on the map.
				phone.Send("back");
				phone.Send("tap btnTabHistory");
				phone.Send("row listview_history 0 1");
				screen = phone.Send("row ScoutingCategoryList 3 0");
				Assert.Contains("NonSwipeableViewPager page 0", screen);
				Assert.Contains("\"Weeds\"", screen);
			}
		}

		[Fact]
		public void GrainTicketIsSavedListedAndUploaded()
		{
			var user = Web.Register("grain@example.com", "Gus");
			var field = Web.AddField(user);
			using (var phone = SignIn(user))
			{
				phone.Send("tap btnStart");
				phone.Send("tap btnGrainTracking");
				Pick(phone, "lstGrainTracking 0 0", "FieldListView 0 0");
				phone.Send("row lstGrainTracking 0 3");
				phone.Send("type txtValue 12500");
				phone.Send("button OK");
				phone.Send("row lstGrainTracking 0 8");
				phone.Send("type txtValue T-1001");
				phone.Send("button OK");
				phone.Send("tap imgTicket");
				phone.Send("tap btnGallery");
				Assert.Contains("image=bitmap", phone.Send("photo " + PngFile()));
				phone.Send("menu mnuSave");

				phone.Send("tap btnTabHistory");
				Assert.Contains("North 40 - T-1001", phone.Send("row listview_history 0 2"));
				phone.Send("back");
				phone.Send("menu mnuRefresh");
				var ticket = Until(() => Web.Service.GetGrainTrackingSingle(user.usr_email, Password, 0, Site.ZennoRio, DateTime.MinValue, null, user.account_id), phone);
				Assert.Equal(field.id, ticket.field_id);
				Assert.Equal(12500, ticket.weight);
				Assert.Equal("T-1001", ticket.ticket_number);

				// The ticket opens from History with what was saved; an edit saved there updates its row on the server.
				phone.Send("tap btnTabHistory");
				phone.Send("row listview_history 0 2");
				var screen = phone.Send("row GrainTrackingList 0 0");
				Assert.StartsWith("== GrainTrackingActivity", screen);
				Assert.Contains("Field | North 40", screen);
				Assert.Contains("Weight | 12500", screen);
				Assert.Contains("Ticket number | T-1001", screen);
				Assert.Contains("image=bitmap 4x3", screen);
				phone.Send("row lstGrainTracking 0 8");
				phone.Send("type txtValue T-1002");
				phone.Send("button OK");
				phone.Send("menu mnuSave");
				phone.Send("back");
				phone.Send("menu mnuRefresh");
				using (var store = new SQLiteConnection(cloud.DbPath))
				{
					Until(() => store.Table<GrainTracking>().FirstOrDefault(g => g.ticket_number == "T-1002"), phone);
					Assert.Equal(1, store.Table<GrainTracking>().Count(g => g.account_id == user.account_id));
				}
			}
		}

		[Fact]
		public void InboxShowsAnAccountInviteFromAnotherUser()
		{
			var ann = Web.Register("inviter@example.com", "Ann");
			var bob = Web.Register("invitee@example.com", "Bob");
			var profile = Web.Service.GetAccountProfileFromOwnerId(ann.usr_email, Password, 0, DateTime.MinValue, ann.id);
			Assert.True(Web.Service.AddAccountInvite(ann.usr_email, Password, 0, new AccountInvite { account_id = ann.account_id, account_profile_id = profile.id, invitee_id = bob.id }).Success);
			using (var phone = SignIn(bob))
			{
				phone.Send("tap btnTabInbox");
				phone.WaitFor("Ann Field invites you to Ann Field");

				// An invite that reaches the server later shows after Refresh on the Inbox tab.
				var cat = Web.Register("inviter2@example.com", "Cat");
				profile = Web.Service.GetAccountProfileFromOwnerId(cat.usr_email, Password, 0, DateTime.MinValue, cat.id);
				Assert.True(Web.Service.AddAccountInvite(cat.usr_email, Password, 0, new AccountInvite { account_id = cat.account_id, account_profile_id = profile.id, invitee_id = bob.id }).Success);
				phone.Send("menu mnuRefresh");
				phone.WaitFor("Cat Field invites you to Cat Field");
			}
		}

		[Fact]
		public void AtTheTransactionLimitANewJobStaysOnThePhone()
		{
			var user = Web.Register("limit@example.com", "Lin");
			var field = Web.AddField(user);
			for (int i = 0; i < 15; i++)
				Web.Service.AddJob(user.usr_email, Password, 0, new Job { id = Guid.NewGuid().ToString(), account_id = user.account_id, field_id = field.id, job_type = (int)Job.JobType.Manual, date_added = DateTime.UtcNow }, DateTime.UtcNow);
			using (var phone = SignIn(user))
			{
				phone.Send("tap btnTabHistory");
				phone.Send("row listview_history 0 0");
				phone.WaitFor("row 0.14:");
				phone.Send("back");
				phone.Send("tap btnTabMap");
				phone.Send("tap btnStart");
				phone.Send("tap btnManual");
				Pick(phone, "lstJob 0 0", "FieldListView 0 0");
				Pick(phone, "lstJob 0 2", "ActivityListView 0 1");
				phone.Send("menu mnuSave");
				// The job sync looks for a job to upload every 5 seconds.
				phone.Send("wait 12");
				Assert.Equal(15, Web.Service.GetJobsByDate(user.usr_email, Password, 0, DateTime.MinValue, user.account_id).Length);
				using (var db = new SQLiteConnection(Path.Combine(phone.Home, "ZENNORIO_DB")))
					Assert.Equal(1, db.Table<Job>().Count(j => j.sync_status == 0 && !j.added_to_server));
			}
		}

		[Fact]
		public void AnAccountWithNoPurchaseReachesItsTransactionLimitAtFifteenRecordsOnTheServer()
		{
			// The job sync uploads no new job while the limit is reached (SyncMgr.JobBackGroundSync).
			string account = Guid.NewGuid().ToString();
			var conn = SqliteDatabaseMgr.Instance.Conn;
			var limit = AccountManagement.SubscriptionMgr.Instance;
			AccountMgr.Instance.CurrentAccountId = account;
			AccountMgr.Instance.SubscriptionDetails = null;
			Assert.Equal(15, limit.GetSubscriptionDetails(account).Transactions);
			lock (conn)
			{
				for (int i = 0; i < 13; i++)
					conn.Insert(new Job { id = Guid.NewGuid().ToString(), account_id = account, added_to_server = true, date_added = DateTime.UtcNow });
				conn.Insert(new GrainTracking { id = Guid.NewGuid().ToString(), account_id = account, added_to_server = true, date_added = DateTime.UtcNow });
				conn.Insert(new Job { id = Guid.NewGuid().ToString(), account_id = account, date_added = DateTime.UtcNow });
			}
			limit.UpdateTotalTransactions(account);
			Assert.False(limit.ReachedTransactionLimit);
			lock (conn)
				conn.Insert(new ScoutingInfo { id = Guid.NewGuid().ToString(), account_id = account, added_to_server = true, date_added = DateTime.UtcNow });
			limit.UpdateTotalTransactions(account);
			Assert.True(limit.ReachedTransactionLimit);
		}

		[Fact]
		public void ScoutingPullTakesOneRecordAtATimeUntilTheServerAnswersNull()
		{
			var user = Web.Register("pull@example.com", "Pat");
			for (int i = 0; i < 2; i++)
				Assert.True(Web.Service.AddScoutingInfo(user.usr_email, Password, 0, new ScoutingInfoDet { account_id = user.account_id, comment = "pin " + i, photo = "pin" + i + ".jpg", imageData = Png }).Success);
			AccountMgr.Instance.User = user;
			AccountMgr.Instance.CurrentAccountId = user.account_id;
			AccountMgr.Instance.CurrentAccountSettings = null;
			var sync = SyncMgr.Instance;
			sync.ReInit();
			var done = new ManualResetEventSlim();
			SyncMgr.ScoutingSyncComplete end = pulled => { if (pulled.Length == 0) done.Set(); };
			sync.OnScoutingSyncComplete += end;
			sync.StartScoutingSyncFromServer();
			Assert.True(done.Wait(20000), "the scouting pull never ended");
			sync.OnScoutingSyncComplete -= end;

			ScoutingInfo[] local;
			lock (SqliteDatabaseMgr.Instance.Conn)
				local = SqliteDatabaseMgr.Instance.Conn.Table<ScoutingInfo>().Where(x => x.account_id == user.account_id).OrderBy(x => x.comment).ToArray();
			Assert.Equal(new[] { "pin 0", "pin 1" }, local.Select(x => x.comment));
			Assert.All(local, x => Assert.Equal(1, x.sync_status));
			Assert.Equal(new[] { "pin0.jpg", "pin1.jpg" }, local.Select(x => x.photo));
			Assert.True(File.Exists(Utility.GetImagePath(local[1].id)));
			Assert.Null(Web.Service.GetSingleScoutingInfo(user.usr_email, Password, 0, sync.GetLastSyncTime("ScoutingInfo"), user.account_id));
		}

		[Fact]
		public void AJobFetchedFromTheCloudGetsTheWorksOfEachOfItsSessions()
		{
			var user = Web.Register("fetch@example.com", "Fay");
			var now = DateTime.UtcNow;
			var job = new Job { id = Guid.NewGuid().ToString(), account_id = user.account_id, date_added = now, last_modified = now };
			Web.Service.AddJob(user.usr_email, Password, 0, job, now);
			for (int i = 0; i < 2; i++)
			{
				// Sessions and works stored as PulledFromCloud, which the second session round updates in place.
				var session = new JobSession { id = Guid.NewGuid().ToString(), account_id = user.account_id, job_id = job.id, date_added = now, last_modified = now, sync_status = SyncStatus.PulledFromCloud };
				Web.Service.AddJobSession(user.usr_email, Password, 0, session);
				Web.Service.AddSessionWork(user.usr_email, Password, 0, new SessionWork { id = "work " + i, account_id = user.account_id, session_id = session.id, sync_status = SyncStatus.PulledFromCloud });
			}
			AccountMgr.Instance.User = user;
			AccountMgr.Instance.CurrentAccountId = user.account_id;
			job.last_modified = now.AddYears(-1);

			var done = new ManualResetEventSlim();
			Action<string> changed = id => { if (id == job.id) done.Set(); };
			JobMgr.Instance.OnJobsChanged += changed;
			SyncMgr.Instance.SyncJobFromCloud(job);
			Assert.True(done.Wait(20000), "the job download never ended");
			JobMgr.Instance.OnJobsChanged -= changed;
			lock (SqliteDatabaseMgr.Instance.Conn)
				Assert.Equal(new[] { "work 0", "work 1" }, SqliteDatabaseMgr.Instance.Conn.Table<SessionWork>().Where(w => w.account_id == user.account_id).ToList().Select(w => w.id).OrderBy(x => x));
		}

		[Fact]
		public void JobStatusNames()
		{
			Assert.Equal("Completed", new Classes.JobViewModel { status = (int)Job.JobStatus.Completed }.StatusName);
			Assert.Equal("Not Completed", new Classes.JobViewModel { status = (int)Job.JobStatus.Pending }.StatusName);
		}

		Phone SignIn(UserInfo user)
		{
			var phone = new Phone(cloud);
			phone.Send("tap btnSignIn");
			phone.Send("type txtEmail " + user.usr_email);
			phone.Send("type txtPassword " + Password);
			phone.Send("tap btnLogin");
			phone.WaitFor("mapFragment MapView");
			return phone;
		}

		// Opens a row's pick list and taps a row of it.
		static void Pick(Phone phone, string row, string pick)
		{
			Assert.Contains("ListSelectActivity", phone.Send("row " + row));
			Assert.DoesNotContain("error:", phone.Send("row " + pick));
		}

		static string PngFile()
		{
			var path = Path.Combine(TestHome.NewFolder("pictures"), "picture.png");
			File.WriteAllBytes(path, Png);
			return path;
		}

		// Lets the phone work until the condition gives a value.
		static T Until<T>(Func<T> value, Phone phone, int seconds = 20) where T : class
		{
			var until = DateTime.UtcNow.AddSeconds(seconds);
			T v;
			while ((v = value()) == null && DateTime.UtcNow < until)
				phone.Send("wait 0.3");
			Assert.True(v != null, "nothing came within " + seconds + " s:\n" + phone.Screen + "\n-- device log --\n" + phone.Log);
			return v;
		}

		/// <summary>The web site and the account's other devices: the service calls they make.</summary>
		static class Web
		{
			public static IZennoRioDataCloudService Service { get { return SyncServiceConnectionFactory.GetConnection(); } }

			// Signs up a new user owning a new account, with the Admin access type.
			public static UserInfo Register(string email, string firstName)
			{
				string account = Guid.NewGuid().ToString();
				var admin = Service.GetAccountTypesByDate("", "", 0, DateTime.MinValue).First(t => t.type == (int)AccountType.PermissionType.Admin);
				var user = new UserInfo { id = Guid.NewGuid().ToString(), account_id = account, usr_email = email, password = Password, first_name = firstName, last_name = "Field" };
				var profile = new AccountProfile { id = Guid.NewGuid().ToString(), account_id = account, userOwner_id = user.id, account_name = firstName + " Field" };
				var access = new AccountAccess { account_id = account, userInfo_id = user.id, accountProfile_id = profile.id, accountType_id = admin.id };
				Assert.True(Service.RegisterNewUser("", "", 0, user, profile, access).Valid);
				return user;
			}

			// A client with a farm holding the field North 40 (a square near 50 N, 100 W), and a crop input.
			public static Field AddField(UserInfo user)
			{
				var s = Service;
				string a = user.account_id, e = user.usr_email;
				var client = new Client { id = Guid.NewGuid().ToString(), account_id = a, name = "Acme" };
				var farm = new Farm { id = Guid.NewGuid().ToString(), account_id = a, name = "Home Farm", client_id = client.id };
				var field = new Field { id = Guid.NewGuid().ToString(), account_id = a, field_name = "North 40", field_area = 161874, farm_id = farm.id };
				double[] lat = { 50, 50, 49.99, 49.99 }, lng = { -100, -99.99, -99.99, -100 };
				var points = Enumerable.Range(0, 4).Select(i => new FieldPosition { account_id = a, field_id = field.id, lat = lat[i], lon = lng[i], series_id = i }).ToArray();
				Assert.True(s.AddClient(e, Password, 0, client).Success);
				Assert.True(s.AddFarm(e, Password, 0, farm).Success);
				Assert.True(s.AddBoundary(e, Password, 0, new Boundary { field = field, fieldPositions = points }).Success);
				Assert.True(s.AddCropInput(e, Password, 0, new CropInput { account_id = a, description = "Urea", rate = 100 }).Success);
				return field;
			}
		}
	}
}
