// Stand-in for the Android platform: Android.App.Activity (lifecycle driven by StandIn.Activities).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	public enum Result
	{
		Canceled = 0,
		Ok = -1,
		FirstUser = 1,
	}

	public class Activity : ContextWrapper
	{
		// Lifecycle state kept by the device: 0 none, 1 created/stopped, 2 started/paused, 3 resumed, 4 destroyed.
		internal int State;
		internal bool Creating, Finishing;
		internal Result ResultCode = Result.Canceled;
		internal Intent ResultData;
		internal Activity Caller;
		internal Fragment CallerFragment;
		internal int RequestCode = -1;
		internal readonly List<Action> PendingResults = new List<Action>();
		internal readonly FrameLayout Content;
		internal StandIn.Menu OptionsMenu;
		FragmentManager fragmentManager;
		ActionBar actionBar;

		public Activity()
		{
			Content = new FrameLayout(this);
			Content.Id = Android.Resource.Id.Content;
		}

		public Intent Intent { get; set; }
		public string Title { get; set; }
		/// <summary>
		/// Only stored here; Android also turns the screen to the requested orientation.
		/// </summary>
		public ScreenOrientation RequestedOrientation { get; set; }
		public bool IsFinishing { get { return Finishing; } }
		public virtual ActionBar ActionBar { get { return actionBar ?? (actionBar = new ActionBar(this)); } }
		public FragmentManager FragmentManager { get { return fragmentManager ?? (fragmentManager = new FragmentManager(this)); } }
		public LayoutInflater LayoutInflater { get { return new LayoutInflater(this); } }
		public MenuInflater MenuInflater { get { return new MenuInflater(this); } }
		internal IEnumerable<Fragment> Fragments { get { return fragmentManager == null ? new Fragment[0] : fragmentManager.Added.ToArray(); } }

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnStart() { }
		protected virtual void OnRestart() { }
		protected virtual void OnResume() { }
		protected virtual void OnPause() { }
		protected virtual void OnStop() { }
		protected virtual void OnDestroy() { }
		protected virtual void OnNewIntent(Intent intent) { }
		protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
		public virtual bool OnCreateOptionsMenu(IMenu menu) { return true; }
		public virtual bool OnPrepareOptionsMenu(IMenu menu) { return true; }
		public virtual bool OnOptionsItemSelected(IMenuItem item) { return false; }
		public virtual void OnBackPressed() { Finish(); }

		/// <summary>
		/// The saved state is always null here, unlike Android, which passes the saved Bundle when
		/// it recreates the activity.
		/// </summary>
		internal void PerformCreate() { OnCreate(null); }
		internal void PerformStart(bool restart) { if (restart) OnRestart(); OnStart(); }
		internal void PerformResume() { OnResume(); }
		internal void PerformPause() { OnPause(); }
		internal void PerformStop() { OnStop(); }
		internal void PerformDestroy() { OnDestroy(); }
		internal void PerformNewIntent(Intent intent) { OnNewIntent(intent); }
		internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) { OnActivityResult(requestCode, resultCode, data); }

		public virtual void SetContentView(int layoutResId)
		{
			Content.RemoveAllViews();
			LayoutInflater.Inflate(layoutResId, Content, true);
		}

		public virtual void SetContentView(View view)
		{
			Content.RemoveAllViews();
			Content.AddView(view);
		}

		public View FindViewById(int id) { return Content.FindViewById(id); }
		public T FindViewById<T>(int id) where T : View { return Content.FindViewById<T>(id); }

		public void SetTitle(int titleId) { Title = GetString(titleId); }

		public void StartActivityForResult(Intent intent, int requestCode) { StandIn.Activities.Start(this, intent, null, requestCode); }
		public void StartActivityForResult(Type activityType, int requestCode) { StartActivityForResult(new Intent(this, activityType), requestCode); }

		public void SetResult(Result resultCode) { SetResult(resultCode, null); }
		public void SetResult(Result resultCode, Intent data) { ResultCode = resultCode; ResultData = data; }

		public virtual void Finish() { StandIn.Activities.Finish(this); }

		public void RunOnUiThread(Action action) { StandIn.UiThread.Run(action); }

		public void InvalidateOptionsMenu() { StandIn.UiThread.Run(() => StandIn.Activities.CreateMenu(this)); }
	}

	public class Application : ContextWrapper
	{
		internal static readonly Application Instance = new Application();
		public static Context Context { get { return Instance; } }
	}
}
