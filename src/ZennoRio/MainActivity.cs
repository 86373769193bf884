using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

using ZennoRio.Helpers;
using ZennoRio.InboxTab;
using ZennoRio.Login;

namespace ZennoRio
{
	/// <summary>
	/// Main screen: signs in with the saved account, then hosts the Map, Setup, History and Inbox
	/// tabs on a pager that only the tab buttons move. Its menu holds the GPS status, refresh,
	/// settings, help and sign-out.
	/// </summary>
	[Activity(Label = "@string/app_name")]
	public class MainActivity : ActivityBase
	{
		private NonSwipeableViewPager pager;
		private SyncDialogProgressBar pgbSync;
		private IMenuItem abbGps;
		private int Icon { get; set; }

		// Set by MapsFragment with the status text of the last location change.
		public string Accuracy { get; set; }

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			SetContentView(Resource.Layout.MainActivity);
			pager = FindViewById<NonSwipeableViewPager>(Resource.Id.fragment_container);

			FindViewById<Button>(Resource.Id.btnTabMap).Click += (sender, e) => SelectTab(enumMainTabs.Map);
			FindViewById<Button>(Resource.Id.btnTabSetup).Click += (sender, e) => SelectTab(enumMainTabs.Setup);
			FindViewById<Button>(Resource.Id.btnTabHistory).Click += (sender, e) => SelectTab(enumMainTabs.History);
			FindViewById<Button>(Resource.Id.btnTabInbox).Click += (sender, e) => SelectTab(enumMainTabs.Inbox);

			// The splash screen leaves the saved account in LoginMgr; after LoginActivity this
			// answers AlreadyLoggedIn. The tabs read the account, so they come after the login.
			if (!AccountMgr.Instance.LoggedIn)
			{
				pgbSync = new SyncDialogProgressBar(this);
				pgbSync.Show();
			}
			LoginMgr.Instance.OnLogin -= LoginMgr_OnLogin;
			LoginMgr.Instance.OnLogin += LoginMgr_OnLogin;
			LoginMgr.Instance.Login();
		}

		// Raised on the login thread.
		void LoginMgr_OnLogin(object sender, LoginArgs e)
		{
			LoginMgr.Instance.OnLogin -= LoginMgr_OnLogin;
			RunOnUiThread(() =>
			{
				if (pgbSync != null)
					pgbSync.Dismiss();

				if (e.Type == enumLoginTypes.LoginFailed)
				{
					ShowSignIn();
					return;
				}

				pager.Adapter = new MainPagerAdapter(FragmentManager);
				SelectTab(enumMainTabs.Map);
			});
		}

		public void SelectTab(enumMainTabs tab)
		{
			pager.CurrentItem = (int)tab;
		}

		public void SetGPSIcon(int res)
		{
			// Kept in Icon for OnCreateOptionsMenu when the menu does not exist yet.
			Icon = res;
			if (abbGps == null)
				return;

			abbGps.SetIcon(res);
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.MainMenuActionBar, menu);
			abbGps = menu.FindItem(Resource.Id.MainMenuActionBarGPS);
			abbGps.SetIcon(Icon);
			return true;
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			base.OnOptionsItemSelected(item);

			switch (item.ItemId)
			{
			case Resource.Id.MainMenuActionBarGPS:
				new MessageBox(this).Info("GPS Information", string.Format("Signal Accuracy: {0}", Accuracy));
				break;
			case Resource.Id.mnuRefresh:
				Refresh(item);
				break;
			case Resource.Id.mnuSettings:
				StartActivity(typeof(SettingsActivity));
				break;
			case Resource.Id.mnuHelp:
				new HelpDialog(this).ShowHelp();
				break;
			case Resource.Id.mnuSignOut:
				// SyncMgr asks for its threads to be halted around a logout.
				SyncMgr.Instance.HaltManagedThreads();
				LoginMgr.Instance.Logout();
				ShowSignIn();
				break;
			}

			return true;
		}

		// Runs on the refresh thread that ActivityBase.Refresh starts.
		public override void ThreadRunSync()
		{
			SyncMgr.Instance.SyncAllSynchronous();
			RunOnUiThread(() =>
			{
				AnimateRefreshEnd();
				// The Setup tab's counts show what the sync pulled, as the list screens reload after theirs.
				var setup = FragmentManager.FindFragmentByTag("android:switcher:" + pager.Id + ":" + (int)enumMainTabs.Setup) as SetupFragment;
				if (setup != null)
					setup.SetupDisplayInformation();
			});
		}

		private void ShowSignIn()
		{
			var intent = new Intent(this, typeof(LoginCreateActivity));
			intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
			StartActivity(intent);
			Finish();
		}

		/// <summary>
		/// One fragment per enumMainTabs value, at the position of its value.
		/// </summary>
		class MainPagerAdapter : Android.Support.V13.App.FragmentPagerAdapter
		{
			public MainPagerAdapter(FragmentManager fm) : base(fm)
			{
			}

			public override int Count
			{
				get { return Enum.GetValues(typeof(enumMainTabs)).Length; }
			}

			public override Fragment GetItem(int position)
			{
				switch ((enumMainTabs)position)
				{
				case enumMainTabs.Setup:
					return new SetupFragment();
				case enumMainTabs.History:
					return new HistoryFragment();
				case enumMainTabs.Inbox:
					return new InboxFragment();
				default:
					return new MapsFragment();
				}
			}
		}
	}
}
