/*
 * Loads the non-deleted countries from the local SQLite store, sorted by name, and binds them to a
 * CountryListAdapter with the country detail row layout. Initialize must be called before the list
 * shows anything, because the constructors only pass through to the base view.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

using ZennoRio.Classes;
using ZennoRio.SetupTab;
using DataModel;

namespace ZennoRio
{
	#region Country ListView
	public class CountryListView : ListViewBase<Country>
	{
		public 
		CountryListView (Context context) : base (context)
		{
		}

		public 
		CountryListView (Context context, Android.Util.IAttributeSet attrs) : base (context, attrs)
		{
		}

		public 
		CountryListView (Context context, Android.Util.IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
		{
		}

		public void Initialize()
		{
			var info = GetDatabaseInfo ();
			SetMyAdapter(new CountryListAdapter (context, info, Resource.Layout.ListViewCountryDetails));
		}

		protected override List<Country> GetDatabaseInfo ()
		{
			var info = new List<Country> ();
			// The shared connection is locked for the whole query, so it is not used at the same
			// time by other code that locks the same object. An empty result returns the empty
			// list made above.
			lock (SqliteDatabaseMgr.Instance.Conn) {
				var query = SqliteDatabaseMgr.Instance.Conn.Table<Country> ().Where (z => z.is_deleted == false).OrderBy (y => y.country);
				if (query.Count () > 0) {
					info = query.ToList ();
				}
			}
			return info;
		}

		public override void Add ()
		{
		}

		public override void Remove (Country item)
		{
		}

		public override void Edit (Country item)
		{
		}


		public override void AddComplete (Country ide)
		{
		}

		public override void RemoveComplete (Country ide)
		{
		}

		public override void EditComplete (Country ide)
		{
		}
	}
	#endregion
}
