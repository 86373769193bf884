/*
 * Loads the user types not marked deleted from the shared SQLite connection, sorted by name, and
 * hands them to a UserTypeListAdapter that uses the user type row layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;

using ZennoRio.Helpers;
using ZennoRio.GeneralControls;
using SQLite;

using DataModel;

using ZennoRio.SetupTab;

namespace ZennoRio
{
	public class UserTypeListView : ListViewBase<UserType>
	{
		#region Constructor
		//Constructors
		public UserTypeListView(Context context)
			: base(context)
		{
		}

		public UserTypeListView(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		public UserTypeListView(Context context, IAttributeSet attrs, int defStyle)
			: base(context, attrs, defStyle)
		{
		}
		#endregion

		//Setup the overrided list view
		public void Initialize()
		{
			// Initialize must be called after construction, since the constructors only forward to
			// the base and never load data.
			List<UserType> userTypes = GetDatabaseInfo();
			SetMyAdapter(new UserTypeListAdapter(this.context, userTypes, Resource.Layout.list_row_user_type));
		}

		//Connect to the database and get the User Types if any
		protected override List<UserType> GetDatabaseInfo()
		{
			List<UserType> userTypes = new List<UserType>();

			// Locking on the shared connection keeps other threads from using it while the query
			// runs.
			lock (SqliteDatabaseMgr.Instance.Conn)
			{
				TableQuery<UserType> tbl = SqliteDatabaseMgr.Instance.Conn.Table<UserType>();
				TableQuery<UserType> qry = tbl.Where(z => z.is_deleted == false)
										  .OrderBy(y => y.user_type); 

				// With no matching rows the empty list made above is returned, so the adapter
				// never gets null.
				if (qry.Count() > 0)
				{
					userTypes = qry.ToList();
				}
			}
			return userTypes;
		}

		public override void Add()
		{
		}

		public override void Remove(UserType item)
		{
		}

		public override void Edit(UserType item)
		{
		}

		public override void AddComplete(UserType ide)
		{
		}

		public override void RemoveComplete(UserType ide)
		{
		}

		public override void EditComplete(UserType ide)
		{
		}
	}
}
