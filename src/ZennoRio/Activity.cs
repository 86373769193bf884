/*
 * Shows activity records from the local SQLite store in a grouped list. ActivityListView loads the
 * non-deleted rows under a lock on the shared connection and passes them to ActivityListAdapter.
 * The adapter groups the rows under major or minor headers and builds an ActivityListViewDetails
 * for each row view to copy the item's name into it. The details class also builds a blank
 * activity when given none, and writes edits back onto the item, marking a deletion with a flag
 * rather than removing the row.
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
using Activity = DataModel.Activity;

namespace ZennoRio
{
	#region Activity Adapter
	class ActivityListAdapter : ZennoRio.GeneralControls.Base.ListAdapterBase<Activity>
	{
		public 
		ActivityListAdapter(Context context, List<Activity> list,
			int rowLayout) : base (context, rowLayout, list)
		{
		}

		public override View GetChildView (int groupPosition, int childPosition, bool isLastChild,
			View view, ViewGroup parent)
		{
			view = base.GetChildView (groupPosition, childPosition, isLastChild, view, parent);

			// The child id from the base adapter is used directly as an index into items, so it
			// must equal the item's position in the list given to the constructor.
			var i = (int)GetChildId (groupPosition, childPosition);

			// A new details object is made on every call, even for a recycled view, so the row
			// always shows the item at this position.
			var detail = new ActivityListViewDetails<Activity> (view, items [i]);
			detail.UpdateRow ();
			return view;
		}

		/// <summary>
		/// The section key is the first character of the name as written, not upper-cased, so
		/// "barley" gives "b".
		/// </summary>
		public override string GetSection (Activity item)
		{
			if (!string.IsNullOrEmpty (item.name))
				return item.name [0].ToString ();

			return " "; //space = weird symbol in list view gui
		}

		/// <summary>
		/// Headers split the list in two by the major flag, using localized strings for the major
		/// and minor group titles.
		/// </summary>
		public override string GetHeader (Activity item)
		{
			if (item.major)
				return context.Resources.GetString (Resource.String.phActivityGroupMajor);
			else
				return context.Resources.GetString (Resource.String.phActivityGroupMinor);
		}
	}
	#endregion

	#region ActivityListViewDetails
	public class ActivityListViewDetails<T> : ListViewDetailsBase<T>
	{
		EditText txtActivityName { get; set; }
		TextView lblActivityName { get; set; }

		public 
		ActivityListViewDetails(View view, T item = default (T)) : base (view, item)
		{
			// With no item, a new unsaved activity is built with a fresh GUID id, the current
			// account, both timestamps set to UTC now, an empty name and major false. The cast
			// through object is needed because T is generic.
			if (item == null) {
				var activity = new Activity { 
					id = Guid.NewGuid ().ToString (),
					account_id = AccountMgr.Instance.CurrentAccountId,
					date_added = DateTime.UtcNow, 
					last_modified = DateTime.UtcNow, 
					name = "",
					major = false,
				};
				Item = (T)(object)activity;
			}
			lblActivityName = view.FindViewById<TextView> (Resource.Id.lblActivityName);
		}

		public override void UpdateItem(enumInputDialogType type)
		{
			base.UpdateItem (type);
			Activity activity = (Activity)(object)Item;

			// The base update runs first; then the edited name is copied back, last_modified is
			// stamped with UTC now and sync_status is reset to 0.
			activity.name = txtActivityName.Text;
			activity.last_modified = DateTime.UtcNow;
			activity.sync_status = 0;

			// Delete only sets is_deleted, so the row stays in the table and GetDatabaseInfo
			// filters it out by that flag.
			if (type == enumInputDialogType.Delete)
				activity.is_deleted = true;
		}

		public override void UpdateRow()
		{
			base.UpdateRow ();
			Activity activity = (Activity)(object)Item;
			// A row layout that has lblActivityName only displays the name. Otherwise the edit box
			// is filled and the caret is placed after the last character, so "Spraying" puts it at
			// 8.
			if (lblActivityName != null) {
				lblActivityName.Text = activity.name;
			} else {
				txtActivityName.Text = activity.name;
				txtActivityName.SetSelection (activity.name.Length);
			}
		}
	}
	#endregion

	#region ActivityListView
	public class ActivityListView : ListViewBase<Activity>
	{
		public 
		ActivityListView (Context context) : base (context)
		{
		}

		public 
		ActivityListView (Context context, Android.Util.IAttributeSet attrs) : base (context, attrs)
		{
		}

		public 
		ActivityListView (Context context, Android.Util.IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
		{
		}

		public void Initialize()
		{
			var info = GetDatabaseInfo ();
			// The adapter is built from the single list that GetDatabaseInfo returns at this
			// moment.
			SetMyAdapter(new ActivityListAdapter (context, info, Resource.Layout.ListViewActivityDetails));
		}

		protected override List<Activity> GetDatabaseInfo ()
		{
			var info = new List<Activity> ();
			// Locks the shared connection object, so this read does not interleave with other code
			// that locks the same instance.
			lock (SqliteDatabaseMgr.Instance.Conn) {
				var query = SqliteDatabaseMgr.Instance.Conn.Table<Activity> ().Where (z => z.is_deleted == false).OrderByDescending (x => x.major).OrderBy (y => y.name);
				// On an empty result, info stays as the new empty list, so the caller always gets
				// a non-null list.
				if (query.Count () > 0) {
					info = query.ToList ();
				}
			}
			return info;
		}

		public override void Add ()
		{
		}

		public override void Remove (Activity item)
		{
		}

		public override void Edit (Activity item)
		{
		}


		public override void AddComplete (Activity ide)
		{
		}

		public override void RemoveComplete (Activity ide)
		{
		}

		public override void EditComplete (Activity ide)
		{
		}
	}
	#endregion
}
