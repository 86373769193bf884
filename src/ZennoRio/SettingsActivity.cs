/*
 * Shows account settings as Android preferences and copies every change into the account's
 * settings row in SQLite. Load fills the controls from the stored account settings when the screen
 * is created. While the screen is resumed, preference changes reach OnSharedPreferenceChanged, and
 * SavePreference writes the matching field and updates the database. Turning on Facebook posting
 * launches a sign-in activity, and OnActivityResult stores its token or turns the option back off.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Preferences;
using Android.Runtime;
using Android.Views;
using Android.Widget;


using DataModel;

namespace ZennoRio
{
	[Activity (Label = "Settings", Theme = "@style/Theme.ZennorioSettings")]			
	public class SettingsActivity : PreferenceActivity, ISharedPreferencesOnSharedPreferenceChangeListener
	{
		#region Controls
		ListPreference lstUnits; 
		ListPreference lstMapType;
		CheckBoxPreference chkScreenPower;

		CheckBoxPreference chkPins;

		CheckBoxPreference chkFacebook;
		CheckBoxPreference chkWorldView;

		Preference preBuild;
		Preference preLevel;
		Preference preRenewal;
		#endregion

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate (bundle);
			// The preference XML must be inflated before Load, because Load looks up each control
			// by its key.
			AddPreferencesFromResource (Resource.Xml.Settings);
			Load ();
		}

		protected override void OnResume()
		{
			base.OnResume ();
			// The listener is registered only while the screen is resumed and is removed in
			// OnPause, so the values Load sets during OnCreate do not trigger saves.
			PreferenceScreen.SharedPreferences.RegisterOnSharedPreferenceChangeListener (this);
		}

		protected override void OnPause()
		{
			base.OnPause ();
			PreferenceScreen.SharedPreferences.UnregisterOnSharedPreferenceChangeListener (this);
		}

		public void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key)
		{
			// The changed key is resolved back to its control so that SavePreference can read the
			// new value from it.
			Preference pref = FindPreference (key);
			SavePreference (pref);
		}

		protected override void OnActivityResult (int requestCode, Result resultCode, Intent data)
		{
			base.OnActivityResult (requestCode, resultCode, data);
			AccountSettings entity = AccountMgr.Instance.CurrentAccountSettings;
			// Request code 0 is the Facebook sign-in started from SavePreference. An Ok result
			// stores the returned AccessToken; any other result unchecks the box and disables
			// posting.
			if (requestCode == 0)
			{
				if (resultCode == Result.Ok)
				{
					string token = data.GetStringExtra ("AccessToken");

					entity.faceBookAccessToken = token;
				} else {
					// Android delivers activity results before OnResume, so the change listener is
					// not registered yet and unchecking here does not call SavePreference again.
					// The update below saves the change.
					chkFacebook.Checked = false;
					entity.post_facebook = false;
				}
			}

			// The settings entity is written back for every result, whatever the request code.
			lock (SqliteDatabaseMgr.Instance.Conn) {
				SqliteDatabaseMgr.Instance.Conn.Update (entity);
			}
		}


		void Load()
		{
			AccountMgr mgr = AccountMgr.Instance;
			AccountSettings settings = mgr.CurrentAccountSettings;
			string version = ApplicationContext.PackageManager.GetPackageInfo (ApplicationContext.PackageName, 0).VersionName;

			lstUnits = (ListPreference)FindPreference ("lstUnits");
			lstMapType = (ListPreference)FindPreference ("lstMapType");
			chkScreenPower = (CheckBoxPreference)FindPreference ("chkScreenPower");


			chkPins = (CheckBoxPreference)FindPreference ("chkPins");

			chkFacebook = (CheckBoxPreference)FindPreference ("chkFacebook");
			chkWorldView = (CheckBoxPreference)FindPreference ("chkWorldView");

			preBuild = FindPreference ("preBuild");
			preLevel = FindPreference ("preLevel");
			preRenewal = FindPreference ("preRenewal");

			// Index 1 is chosen for metric units and 0 otherwise. SavePreference treats the list
			// value "1" as metric, so the list's values must line up with these indexes.
			int lstId = settings.metric_units ? 1 : 0;
			lstUnits.SetDefaultValue (lstId);
			lstUnits.SetValueIndex (lstId);
			lstMapType.SetDefaultValue (settings.map_type);
			// The map type is stored as an int and shown as its string value. The same text is
			// parsed back with int.Parse when it is saved.
			lstMapType.Value = settings.map_type.ToString ();

			chkScreenPower.SetDefaultValue (settings.screen_power);
			chkScreenPower.Checked = settings.screen_power;

			chkPins.SetDefaultValue (settings.display_pins);
			chkPins.Checked = settings.display_pins;
			chkFacebook.SetDefaultValue (settings.post_facebook);
			chkFacebook.Checked = settings.post_facebook;
			chkWorldView.SetDefaultValue (settings.world_view_public);
			chkWorldView.Checked = settings.world_view_public;

			// These summaries only display information: the app version name, the subscription
			// name, and the renewal date formatted as dd/MM/yyyy.
			preBuild.Summary = string.Format ("{0}: v{1}", this.Resources.GetString (Resource.String.preBuildNumber), version);
			preLevel.Summary = string.Format ("{0}: {1}", this.Resources.GetString (Resource.String.preLevelNumber), mgr.SubscriptionDetails.Name);
			preRenewal.Summary = string.Format ("{0}: {1}", this.Resources.GetString (Resource.String.preRenewalDate), mgr.SubscriptionDetails.RenewalDate.ToString ("dd/MM/yyyy"));
		}

		void SavePreference(Preference pref)
		{
			AccountSettings entity = AccountMgr.Instance.CurrentAccountSettings;
			DataModel.UserInfo info = AccountMgr.Instance.User;
			string value = string.Empty;
			bool valueTF = false;

			// The exact runtime type is compared, so only plain ListPreference and
			// CheckBoxPreference controls are saved. Any other preference, including a subclass of
			// these two, returns without writing.
			if (pref.GetType () == typeof(ListPreference))
				value = ((ListPreference)pref).Value;
			else if (pref.GetType () == typeof(CheckBoxPreference))
				valueTF = ((CheckBoxPreference)pref).Checked;
			else
				return;

			switch (pref.Key)
			{
			case "lstUnits":
				// "1" sets metric units and web units "M"; any other value clears metric and sets
				// "U". The user record is written below only for this key.
				entity.metric_units = value == "1";
				info.web_units = (value == "1" ? "M" : "U");
				break;
			case "lstMapType":
				// int.Parse throws on text that is not a whole number, so the list's values must
				// be numeric.
				entity.map_type = int.Parse (value);
				break;
			case "chkScreenPower":
				entity.screen_power = valueTF;
				break;
			case "chkPins":
				entity.display_pins = valueTF;
				break;
			case "chkFacebook":
				entity.post_facebook = valueTF;
				// The stored token is cleared on every toggle. When the box is turned on, a new
				// token comes only from the sign-in result handled in OnActivityResult, which is
				// matched by request code 0.
				entity.faceBookAccessToken = string.Empty;

				if (!valueTF)
					break;
				Android.Content.Intent intent = new Android.Content.Intent (this, typeof (ZennoRio.Facebook.FacebookAuthActivity)); 
				StartActivityForResult (intent, 0);
				break;
			case "chkWorldView":
				entity.world_view_public = valueTF;
				break;
			// Unknown keys return before the lock, so nothing is written for them.
			default:
				return;
			}

			// The settings row is updated under the shared connection lock for every handled key,
			// including chkFacebook before its sign-in finishes.
			lock (SqliteDatabaseMgr.Instance.Conn) {
				SqliteDatabaseMgr.Instance.Conn.Update (entity);
				if (pref.Key == "lstUnits")
					SqliteDatabaseMgr.Instance.Conn.Update (info);
			}
		}
	}
}
