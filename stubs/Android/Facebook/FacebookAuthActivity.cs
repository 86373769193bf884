// Stand-in for the Facebook sign-in service: signs nobody in.
using Android.App;
using Android.OS;

namespace ZennoRio.Facebook
{
	// Answers SettingsActivity's request at once with Canceled, which turns Facebook posting off.
	public class FacebookAuthActivity : Activity
	{
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			SetResult(Result.Canceled);
			Finish();
		}
	}
}
