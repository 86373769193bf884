/*
 * Drives the Setup tab, the map and the sync of setup data through Phone device-host processes
 * against the shared Cloud fixture, then checks the screen text and the rows in each phone's own
 * SQLite file. Each device test signs up its own email, so the accounts on the one shared server
 * stay apart. The helpers Add, Save and Refresh wrap repeated command sequences, and Rows reads a
 * table straight from the file under the phone's Home. The last two tests call Area and AccountMgr
 * in this process instead, against the test process's own database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataModel;
using SQLite;
using Xunit;
using ZennoRio.Internationalization;

namespace ZennoRio.Tests
{
	/// <summary>The Setup tab, the map and the sync of setup data, as a person uses them on the device against the cloud.</summary>
	[Collection("cloud")]
	public class SetupTests
	{
		/// <summary>
		/// One Cloud serves every class in the "cloud" collection, so its store keeps rows from
		/// earlier tests.
		/// </summary>
		readonly Cloud cloud;

		public SetupTests(Cloud cloud) { this.cloud = cloud; }

		[Fact]
		public void ClientsAndFarmsAreAddedEditedDeletedAndSelected()
		{
			using (var phone = new Phone(cloud))
			{
				Accounts.Create(phone, "clients@example.com", "secret1");
				phone.Send("tap btnTabSetup");
				phone.Send("row lstDashboard 1 0");
				// The Farms row refuses Add while no client exists. OK closes the dialog and back
				// returns to the dashboard.
				Assert.Contains("Please add and select a client before adding a farm.", phone.Send("menu menuAdd"));
				phone.Send("button OK");
				phone.Send("back");

				phone.Send("row lstDashboard 0 1");
				phone.Send("menu menuAdd");
				phone.Send("type txtClientName Zulu");
				// Cancel drops the typed "Zulu", so the list is still empty.
				Assert.Contains("There are no clients yet.", phone.Send("button Cancel"));
				phone.Send("menu menuAdd");
				// A fresh add form has no name yet, so Save is refused with the name message.
				Assert.Contains("Please enter the client name.", phone.Send("button Save"));
				phone.Send("button OK");
				phone.Send("back");
				Add(phone, "txtClientName Acme");
				Add(phone, "txtClientName Bravo");
				phone.Send("back");
				// Acme, the first client, was selected: North is its farm.
				phone.Send("row lstDashboard 1 0");
				Add(phone, "editBoxLayoutInput North");
				// The Farms row of the dashboard shows the farm count and the farm's name.
				Assert.Contains("1 (North)", phone.Send("back"));

				phone.Send("row lstDashboard 0 1");
				Refresh(phone);
				// Row 1 is Bravo, added second, which is renamed here. Row 0, Acme, is then
				// deleted.
				phone.Send("row ClientListView 1 0");
				phone.Send("tap btnTxtEdit");
				phone.Send("type txtClientName Bravo Co");
				phone.Send("button Save");
				phone.Send("row ClientListView 0 0");
				phone.Send("tap btnTxtEdit");
				var screen = phone.Send("button Delete");
				Assert.DoesNotContain("Acme", screen);
				Assert.Contains("row 0.0: Bravo Co", screen);
				phone.Send("row ClientListView 0 0");
				// Selecting Bravo Co, which has no farms, makes the dashboard report none.
				screen = phone.Send("tap btnTxtSelect");
				Assert.Contains("Client | Bravo Co", screen);
				Assert.Contains("Farms | No farms", screen);
				// Farm names are unique in the account, across its clients.
				phone.Send("row lstDashboard 1 0");
				phone.Send("menu menuAdd");
				phone.Send("type editBoxLayoutInput North");
				// North belongs to the deleted Acme, yet its name still blocks a new farm.
				Assert.Contains("A farm with this name already exists.", phone.Send("button Save"));
				phone.Send("button OK");
				phone.Send("back");
				// South goes in as Bravo Co's only farm, at row 0.
				Assert.Contains("row 0.0: South", Add(phone, "editBoxLayoutInput South"));

				// The delete is soft: Acme's row stays with is_deleted set, and the selection is
				// saved in AccountSettings.
				var acme = Rows<Client>(phone).Single(c => c.name == "Acme");
				Assert.True(acme.is_deleted);
				Assert.Equal(Rows<Client>(phone).Single(c => c.name == "Bravo Co").id, Rows<AccountSettings>(phone).Single().SelectedClientId);
			}
		}

		[Fact]
		public void AFieldPinnedOnTheMapIsListedDrawnAndDeleted()
		{
			using (var phone = new Phone(cloud))
			{
				Accounts.Create(phone, "fields@example.com", "secret1");
				phone.Send("tap btnTabSetup");
				phone.Send("row lstDashboard 0 1");
				Add(phone, "txtClientName Acme");
				phone.Send("back");
				phone.Send("row lstDashboard 1 0");
				Add(phone, "editBoxLayoutInput North");
				phone.Send("back");

				phone.Send("row lstDashboard 1 1");
				phone.Send("menu menuAdd");
				phone.Send("tap btnPinBoundary");
				// Three corners of a small triangle. Each one moves the map camera there, then
				// pins it.
				foreach (var at in new[] { "50 -100 15", "50 -99.99", "50.01 -99.99" })
				{
					phone.Send("camera " + at);
					phone.Send("tap btnPin");
				}
				// Back removes the last pin, so markers 0 and 1 remain. Forward puts it back, and
				// the polygon has all three corners again.
				Assert.DoesNotContain("marker 2", phone.Send("tap btnBack"));
				Assert.Contains("polygon 50,-100 50,-99.99 50.01,-99.99", phone.Send("tap btnForward"));
				phone.Send("tap btnFinish");
				// The list shows the area in acres: 396940 m² / 4046.86 ≈ 98.09.
				Assert.Contains("row 0.0: Home | 98.09 acr", Save(phone, "txtFieldName Home"));
				// The stored area is in square metres. A precision of 0 compares rounded to whole
				// units.
				Assert.Equal(396940, Rows<Field>(phone).Single().field_area, 0);
				// One FieldPosition row is stored for each pin.
				Assert.Equal(3, Rows<FieldPosition>(phone).Count);

				phone.Send("back");
				phone.Send("tap btnTabMap");
				phone.Send("tap btnView");
				Assert.Contains("polygon 50,-100 50,-99.99 50.01,-99.99", phone.Send("tap btn_boundary_viewBoundary"));
				// (50.006, -99.993) lies inside the triangle, below its edge from (50, -100) to
				// (50.01, -99.99), so the tap opens the field's details.
				Assert.Contains("txtField TextView \"Home\"", phone.Send("maptap 50.006 -99.993"));
				// A GPS fix adds the user's position as marker 0.
				Assert.Contains("marker 0 50.02,-99.98 \"Your Position\"", phone.Send("gps 50.02 -99.98 5"));
				phone.Send("tap btnView");
				Assert.DoesNotContain("polygon", phone.Send("tap btn_boundary_clearscreen"));
				phone.Send("tap btnView");
				phone.Send("tap btn_boundary_viewField");
				// Choosing the field from the list draws its boundary again.
				Assert.Contains("polygon 50,-100", phone.Send("row FieldList 0 0"));
				Assert.Contains("page 1", phone.Send("tap btnMy"));

				phone.Send("row lstDashboard 1 1");
				phone.Send("row FieldList 0 0");
				phone.Send("button Delete");
				phone.Send("back");
				phone.Send("tap btnTabMap");
				phone.Send("tap btnView");
				// Once the field is deleted, viewBoundary has nothing to draw.
				Assert.DoesNotContain("polygon", phone.Send("tap btn_boundary_viewBoundary"));
			}
		}

		[Fact]
		public void VehiclesImplementsAndCropInputsAreAddedEditedDeletedAndSynced()
		{
			using (var phone = new Phone(cloud))
			{
				Accounts.Create(phone, "machines@example.com", "secret1");
				phone.Send("tap btnTabSetup");
				phone.Send("row lstDashboard 1 2");
				Add(phone, "txtVehicleName Tractor");
				Add(phone, "txtVehicleName Combine");
				Refresh(phone);
				// Going by the checks below, the same steps rename the second row and delete the
				// first, leaving "Tractor 2" alone.
				phone.Send("row VehicleList 1 0");
				phone.Send("type txtVehicleName Tractor 2");
				phone.Send("button Save");
				phone.Send("row VehicleList 0 0");
				var screen = phone.Send("button Delete");
				Assert.Contains("row 0.0: Tractor 2", screen);
				Assert.DoesNotContain("Combine", screen);
				phone.Send("back");

				phone.Send("row lstDashboard 1 3");
				Add(phone, "txtImplementName Seeder", "txtImplementWidth 12");
				Add(phone, "txtImplementName Disc", "txtImplementWidth 20");
				// A mistyped width gets the width message.
				Assert.Contains("The implement width must be greater than zero.", Add(phone, "txtImplementName Roller", "txtImplementWidth 1..5"));
				phone.Send("button OK");
				phone.Send("back");
				Refresh(phone);
				// Disc lists before Seeder, as the assertion below shows: row 1, Seeder, gets
				// width 15, and row 0, Disc, is deleted.
				phone.Send("row ImplementList 1 0");
				phone.Send("type txtImplementWidth 15");
				phone.Send("button Save");
				phone.Send("row ImplementList 0 0");
				screen = phone.Send("button Delete");
				// Widths show with two decimals and a foot mark.
				Assert.Contains("row 0.0: Seeder | 15.00 '", screen);
				Assert.DoesNotContain("Disc", screen);
				phone.Send("back");

				phone.Send("row lstDashboard 1 4");
				Add(phone, "cropInputName_value Urea", "cropInputRate_value 100");
				Add(phone, "cropInputName_value Potash", "cropInputRate_value 50");
				// A mistyped rate gets the rate message.
				Assert.Contains("The rate must be greater than zero.", Add(phone, "cropInputName_value Lime", "cropInputRate_value 1..5"));
				phone.Send("button OK");
				phone.Send("back");
				Refresh(phone);
				// Potash lists before Urea: row 1, Urea, gets rate 120, and row 0, Potash, is
				// deleted.
				phone.Send("row listView 1 0");
				phone.Send("type cropInputRate_value 120");
				phone.Send("button Save");
				phone.Send("row listView 0 0");
				screen = phone.Send("button Delete");
				Assert.Contains("row 0.0: Urea | 120.00 lb/acr", screen);
				Assert.DoesNotContain("Potash", screen);
				// Gives the last uploads time to finish before the sync_status checks.
				phone.Send("wait 1");

				// Each change reached the server, which marked the rows synced.
				Assert.All(Rows<Vehicle>(phone), v => Assert.Equal(1, v.sync_status));
				Assert.All(Rows<Implement>(phone), i => Assert.Equal(1, i.sync_status));
				Assert.All(Rows<CropInput>(phone), c => Assert.Equal(1, c.sync_status));
			}
		}

		[Fact]
		public void ASecondDeviceOfTheAccountSeesSetupDataAndPendingRowsGoUpAtStart()
		{
			string home;
			using (var phone = new Phone(cloud))
			{
				Accounts.Create(phone, "sync@example.com", "secret1");
				phone.Send("tap btnTabSetup");
				phone.Send("row lstDashboard 0 1");
				Add(phone, "txtClientName Acme");
				Refresh(phone);
				// Kept so the same database can be reopened by a new process after this phone
				// quits.
				home = phone.Home;
			}
			// A change the server has not had yet (sync_status 0), as left by a failed upload.
			using (var db = new SQLiteConnection(Path.Combine(home, "ZENNORIO_DB")))
			{
				// The account has one client, Acme.
				var acme = db.Table<Client>().Single();
				acme.name = "Acme West";
				acme.sync_status = 0;
				acme.last_modified = DateTime.UtcNow;
				db.Update(acme);
			}
			// The first phone restarts on its old Home. The pending row must go up while it
			// starts.
			using (var first = new Phone(cloud, home))
			using (var second = new Phone(cloud))
			{
				// Polls for at most 50 × 0.2 s, about 10 s, until the row is marked synced.
				for (int i = 0; i < 50 && Rows<Client>(first).Single().sync_status == 0; i++)
					first.Send("wait 0.2");
				Assert.Equal(1, Rows<Client>(first).Single().sync_status);

				second.Send("tap btnSignIn");
				second.Send("type txtEmail sync@example.com");
				second.Send("type txtPassword secret1");
				second.Send("tap btnLogin");
				second.WaitFor("== MainActivity");
				second.Send("tap btnTabSetup");
				// The second device signs in to the same account and receives the renamed client.
				// This shows the pending edit reached the server.
				second.WaitFor("Client | Acme West");
				second.Send("row lstDashboard 0 1");

				// The first phone reaches the main screen before it works in Setup.
				first.WaitFor("mapFragment");
				first.Send("tap btnTabSetup");
				first.Send("row lstDashboard 0 1");
				Add(first, "txtClientName Bravo");
				first.Send("wait 1");
				// The client list's Refresh on the second phone pulls Bravo down from the server.
				second.Send("menu tb_Refresh");
				second.WaitFor("Bravo");

				// A vehicle from the first phone shows in the second's Setup tab after the main screen's Refresh.
				first.Send("back");
				first.Send("row lstDashboard 1 2");
				Add(first, "txtVehicleName Tractor");
				Refresh(first);
				for (int i = 0; i < 50 && Rows<Vehicle>(first).Single().sync_status == 0; i++)
					first.Send("wait 0.2");
				// Before its Refresh, the second phone's dashboard still has no vehicles. The main
				// screen's mnuRefresh fetches them.
				Assert.Contains("Vehicles | No vehicles", second.Send("back"));
				second.Send("menu mnuRefresh");
				second.WaitFor("Vehicles | 1");
			}
		}

		[Fact]
		public void TheAreaOfABoundaryIsInSquareMetresWhateverItsWinding()
		{
			// A square 0.001° on a side at the equator, roughly 111 m a side, so about 12,350 m².
			var square = new List<GeoPos> { new GeoPos(0, 0), new GeoPos(0, 0.001), new GeoPos(0.001, 0.001), new GeoPos(0.001, 0) };
			Assert.InRange(Area.CalculateArea(square), 12340, 12360);
			square.Reverse();
			// Reversed winding gives the same positive area.
			Assert.InRange(Area.CalculateArea(square), 12340, 12360);
			// Two points enclose nothing, so the area is 0.
			Assert.Equal(0, Area.CalculateArea(square.Take(2).ToList()));
		}

		[Fact]
		public void SelectingAClientSavesItAndSelectsItsFirstFarmOrNone()
		{
			// Runs in this process, against the database under TestHome.Path that the app's
			// singletons share.
			var conn = SqliteDatabaseMgr.Instance.Conn;
			var accounts = AccountMgr.Instance;
			var withFarms = new Client { id = "client-1", account_id = "account-sel", name = "One" };
			var noFarms = new Client { id = "client-2", account_id = "account-sel", name = "Two" };
			// The connection is locked while the rows are set up, since the app's managers use the
			// same connection.
			lock (conn)
			{
				// Clearing the table leaves exactly one settings row, so Single below cannot fail
				// on rows left by other tests.
				conn.DeleteAll<AccountSettings>();
				conn.Insert(accounts.CurrentAccountSettings = new AccountSettings("user-sel", "SEL@EXAMPLE.COM", "pw"));
				conn.InsertAll(new[] { withFarms, noFarms });
				// farm-b goes in before farm-a, yet farm-a is the one chosen below, so the first
				// farm is not picked by insertion order.
				conn.Insert(new Farm { id = "farm-b", account_id = "account-sel", client_id = "client-1", name = "B" });
				conn.Insert(new Farm { id = "farm-a", account_id = "account-sel", client_id = "client-1", name = "A" });
			}
			accounts.CurrentAccountId = "account-sel";

			accounts.SetCurrentClient(withFarms);
			Assert.Equal("farm-a", accounts.CurrentFarm.id);
			var saved = conn.Table<AccountSettings>().Single();
			Assert.Equal("client-1", saved.SelectedClientId);
			Assert.Equal("farm-a", saved.SelectedFarmId);

			// A client with no farms clears the farm, both in memory and in the saved settings.
			accounts.SetCurrentClient(noFarms);
			Assert.Null(accounts.CurrentFarm);
			saved = conn.Table<AccountSettings>().Single();
			Assert.Equal("client-2", saved.SelectedClientId);
			Assert.Null(saved.SelectedFarmId);
		}

		// From a list screen: Add, fill in the fields ("id text" each), Save; answers the list screen.
		static string Add(Phone phone, params string[] fields)
		{
			phone.Send("menu menuAdd");
			return Save(phone, fields);
		}

		static string Save(Phone phone, params string[] fields)
		{
			// Each entry is "id text", sent as a type command.
			foreach (var f in fields)
				phone.Send("type " + f);
			// Returns the screen after Save, which may be a validation dialog rather than the
			// list.
			return phone.Send("button Save");
		}

		// A person's pause, then the list's Refresh: the server has the rows just sent, and the list what the server has.
		// (A refresh that overtakes an upload brings back the row as it was before the change.)
		static void Refresh(Phone phone)
		{
			phone.Send("wait 1");
			phone.Send("menu tb_Refresh");
			phone.Send("wait 0.5");
		}

		// The rows of a table in the phone's own database.
		static List<T> Rows<T>(Phone phone) where T : new()
		{
			// A new connection for each read sees what the device process has committed, and is
			// closed afterwards.
			using (var db = new SQLiteConnection(Path.Combine(phone.Home, "ZENNORIO_DB")))
				return db.Table<T>().ToList();
		}
	}
}
