/*
 * Gives screens up navigation, a refresh menu action and a receiver for the CLOSE_ALL broadcast.
 * The refresh action runs work on a background thread while a spinning icon shows. The receiver is
 * registered in OnResume and unregistered in OnPause, so it listens only while the activity is in
 * the foreground. Subclasses supply the background work by overriding ThreadRunSync, and
 * AnimateRefreshEnd puts the menu item's normal view back.
 */
using System;
using System.Threading;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Locations;
using Android.Preferences;
using Android.Util;
using Android.Text;
using Android.Net;
using DataModel;
using ZennoRio.Helpers;
using Android.Views.Animations;

namespace ZennoRio
{
	public class ActivityBase : Android.App.Activity
	{
		private IMenuItem refreshItem;
		private ActivityBroadcast broadcastReceiver;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			Utility.SetOrientation (this);

			if (ActionBar != null) {
				ActionBar.SetDisplayHomeAsUpEnabled (true);
				ActionBar.SetDisplayShowTitleEnabled (true);
			}
		}


		protected override void OnStart ()
		{
			base.OnStart ();
		}

		protected override void OnResume ()
		{
			base.OnResume ();
			RegisterBroadcast ();
		}

		protected override void OnPause ()
		{
			base.OnPause ();
			UnregisterBroadcast ();
		}

		protected override void OnStop ()
		{
			base.OnStop ();
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();
		}

		public override bool OnOptionsItemSelected (IMenuItem item)
		{

			// Returns true for every item, including ids not matched here, so the menu event is
			// always reported as handled.
			switch (item.ItemId) {
			case Android.Resource.Id.Home:
				{
					Utility.GotoHome (this);
					break;
				}
			case Resource.Id.tb_Refresh:
				{
					Refresh (item);
					break;
				}
			}
			return true;
		}

		public virtual void Refresh(IMenuItem item)
		{
			// The thread starts before the animation does. ThreadRunSync is empty here, so without
			// an override only the icon spins.
			var thread = new System.Threading.Thread (ThreadRunSync) {
				Name = "ZennoRio_SyncListData"
			};
			thread.Start ();

			if(item != null)
			{
				AnimateRefreshStart (item);
			}
		}

		//Run in Async Thread
		public virtual void ThreadRunSync()
		{
		}

		public virtual void AnimateRefreshStart(IMenuItem item)
		{
			refreshItem = item;
			var ani = AnimationUtils.LoadAnimation (this, Resource.Animation.Rotate);
			// A repeat count of -1 keeps the rotation going until AnimateRefreshEnd clears it.
			ani.RepeatCount = -1;
			var iv = (ImageView)(((LayoutInflater)GetSystemService(Context.LayoutInflaterService)).Inflate (Resource.Layout.iv_refresh, null));
			iv.StartAnimation (ani);
			refreshItem.SetActionView (iv);
		}

		public virtual void AnimateRefreshEnd()
		{
			if (refreshItem == null) return;

			try
			{
				refreshItem.ActionView.ClearAnimation();
				refreshItem.SetActionView(null);
			}
			catch
			{
			}
		}

		//System broadcast messages
		public void RegisterBroadcast()
		{ 
			//subscribe to our event
			IntentFilter dbLoadCompleteFilter = new IntentFilter ();
			dbLoadCompleteFilter.AddAction ("CLOSE_ALL");
			// Each call puts a new receiver in the field, so OnPause must have unregistered the
			// previous one first.
			broadcastReceiver = new ActivityBroadcast (this);
			RegisterReceiver (broadcastReceiver, dbLoadCompleteFilter);
		}

		public void UnregisterBroadcast()
		{
			try
			{
				if (broadcastReceiver == null)
					throw new Exception ("Broadcastreceiver is null");
				
				UnregisterReceiver (broadcastReceiver);
				broadcastReceiver = null;
			}
			catch(Exception ex)
			{
				Utility.Log ("Error in ActivityBase.UnregisterBroadcast. " + ex.Message + ". \n\n" + ex.StackTrace);
			}
		}
	}
}
