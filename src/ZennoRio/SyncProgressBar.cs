/*
 * Fills a frame layout with the progress_bar_sync layout and acts as its own animation listener,
 * so the end of each animation it is attached to toggles the view between visible and invisible.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Android.Graphics;

using ZennoRio.Helpers;

namespace ZennoRio
{
	public class SyncProgressBar : FrameLayout, Android.Views.Animations.Animation.IAnimationListener
	{
		#region Contructors
		public SyncProgressBar(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
			Initialize(context);
		}

		public SyncProgressBar(Context context, IAttributeSet attrs, int defStyle)
			: base(context, attrs, defStyle)
		{
			Initialize(context);
		}

		private void Initialize(Context context)
		{
			// Passing this as the root attaches the inflated layout as children of this frame.
			Inflate(context, Resource.Layout.progress_bar_sync, this);
		}
		#endregion

		public void OnAnimationStart(Animation ani)
		{
		}

		public void OnAnimationRepeat(Animation ani)
		{
		}

		public void OnAnimationEnd(Animation ani)
		{
			// Gone counts as not visible here, so a gone view becomes visible.
			if(Visibility == ViewStates.Visible)
			{
				Visibility = ViewStates.Invisible;
			}
			else
			{
				Visibility = ViewStates.Visible;
			}
		}

		void slideToBottom()
		{
			TranslateAnimation ta;
			ta = new TranslateAnimation(0.0f, 0.0f, 0.0f, Height);
			ta.Duration = 500;
			ta.FillAfter = true;
		}

		void slideToTop(View view)
		{
			TranslateAnimation ta;
			ta = new TranslateAnimation(0.0f, 0.0f, 0.0f, -view.Height);
			ta.Duration = 500;
			ta.FillAfter = true;
		}

	}//Class
}
