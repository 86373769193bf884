/*
 * Opens or creates the SQLite database "ZENNORIO_DB" at version 1, but creates no tables in it.
 */
using Java.Lang;
using Android.App;
using Android.OS;
using Android.Net;
using Android.Gms.Ads;
using Android.Database;
using Android.Widget;
using Android.Views;
using Android.Content;
using Android.Telephony;
using Android.Locations;
using Android.Database.Sqlite;
using Android.Runtime;
using Android.Graphics;
using Android.Text.Method;


namespace ZennoRio 
{
	// ZennoRio SQLite database helper
	class ZennoRioDatabaseHelper : SQLiteOpenHelper {
			private const string DATABASE_NAME = "ZENNORIO_DB";
			private const int DATABASE_VERSION = 1;

			/// <summary>
			/// Passes the same name and version as the constants, with a null cursor factory so
			/// default cursors are used.
			/// </summary>
			public ZennoRioDatabaseHelper(Context context)
					: base(context, "ZENNORIO_DB", null, 1) {
			}
			
			public override void OnCreate(SQLiteDatabase db) {
			}
			
			/// <summary>
			/// Upgrading only reruns the empty OnCreate, so the schema stays unchanged.
			/// </summary>
			public override void OnUpgrade(SQLiteDatabase db, int oldVersion, int newVersion) {
					OnCreate(db);
			}
	}
}
