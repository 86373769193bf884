using System;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using ZennoRio.Helpers;

namespace ZennoRio
{
	/// <summary>
	/// The transparent theme lets this screen appear as a dialog over the caller.
	/// </summary>
	[Activity(Label = "View", Theme = "@style/Theme.Transparent")]
	public class ViewBoundaryActivity : Activity
	{
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			// Set our view from the boundary dialog layout resource
			SetContentView(Resource.Layout.dialog_viewboundary);
		
			//Setup the buttons
			SetupButtons();
		}

		//Setup the buttons
		private void SetupButtons()
		{
			//View Farm
			Button btn = FindViewById<Button>(Resource.Id.btn_boundary_viewBoundary);
			// Each button reports its choice back to the caller and closes this screen.
			btn.Click += delegate(object sender, EventArgs e)
			{
				CreateIntent(enumViewBoundaryButtons.ViewFarm);
				return;
			};

			//View Field
			btn = FindViewById<Button>(Resource.Id.btn_boundary_viewField);
			btn.Click += delegate(object sender, EventArgs e)
			{
				CreateIntent(enumViewBoundaryButtons.ViewField);
				return;
			};

			//Clear Screen
			btn = FindViewById<Button>(Resource.Id.btn_boundary_clearscreen);
			btn.Click += delegate(object sender, EventArgs e)
			{
				CreateIntent(enumViewBoundaryButtons.ClearScreen);
				return;
			};

			//Cancel
			btn = FindViewById<Button>(Resource.Id.btn_cancel);
			btn.Click += delegate(object sender, EventArgs e)
			{
				// Cancel still returns Result.Ok, so the caller must read the "Button" extra to
				// tell it apart.
				CreateIntent(enumViewBoundaryButtons.Cancel);
				return;
			};
		}

		//Create an intent with our button info
		private void CreateIntent(enumViewBoundaryButtons button)
		{
			//Create the intent
			Intent intent = new Intent();

			//Load it up and send it back to the view
			intent.PutExtra("Button", (int)button);
			// The result must be set before Finish so it reaches the caller.
			this.SetResult(Result.Ok, intent);
			Finish();
		}
	}//Class
}
