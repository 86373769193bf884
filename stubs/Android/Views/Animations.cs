// Stand-in for the Android platform: Android.Views.Animations (animations are held, not played).
using Android.Content;

namespace Android.Views.Animations
{
	public abstract class Animation : Java.Lang.Object
	{
		public int RepeatCount { get; set; }
		public long Duration { get; set; }
		public bool FillAfter { get; set; }

		public interface IAnimationListener
		{
			void OnAnimationStart(Animation animation);
			void OnAnimationEnd(Animation animation);
			void OnAnimationRepeat(Animation animation);
		}
	}

	public class TranslateAnimation : Animation
	{
		public TranslateAnimation(float fromXDelta, float toXDelta, float fromYDelta, float toYDelta) { }
	}

	internal class LoadedAnimation : Animation
	{
	}

	public static class AnimationUtils
	{
		/// <summary>
		/// The id is ignored here, unlike Android, which loads that animation resource.
		/// </summary>
		public static Animation LoadAnimation(Context context, int id) { return new LoadedAnimation(); }
	}
}
