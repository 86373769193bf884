// Stand-in for the Android platform: Android.Database.Sqlite (the open-helper base the app derives from; the app keeps its data through sqlite-net).
using Android.Content;

namespace Android.Database.Sqlite
{
	public class SQLiteDatabase : Java.Lang.Object
	{
		public interface ICursorFactory
		{
		}
	}

	public abstract class SQLiteOpenHelper : Java.Lang.Object
	{
		protected SQLiteOpenHelper(Context context, string name, SQLiteDatabase.ICursorFactory factory, int version) { }

		public abstract void OnCreate(SQLiteDatabase db);
		public abstract void OnUpgrade(SQLiteDatabase db, int oldVersion, int newVersion);
	}
}
