/*
 * Lists a fixed set of four estimated-weight choices whose labels come from string resources. It
 * follows the same adapter, row-details and list-view pattern as the other setup lists.
 * EstimatedWeightListView builds the list in memory instead of reading the database.
 * EstimatedWeightListAdapter groups it by first letter, and EstimatedWeightListViewDetails writes
 * each name into its row.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Android.App;
using Android.Util;
using Android.OS;
using Android.Content;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Android.Graphics.Drawables;
using Android.Graphics;
using DataModel;
using ZennoRio.Classes;
using ZennoRio.GeneralControls.Base;
using ZennoRio.SetupTab;

namespace ZennoRio
{
	/// <summary>
	/// Estimated weight list adapter.
	/// </summary>
	public class EstimatedWeightListAdapter : ListAdapterBase<EstimatedWeightModel>
	{
		public EstimatedWeightListAdapter (Context context, List<EstimatedWeightModel> list, int rowLayout):
			base(context, rowLayout, list)
		{
		}

		public override View GetChildView (int groupPosition, int childPosition, bool isLastChild, View view, ViewGroup parent)
		{
			view = base.GetChildView (groupPosition, childPosition, isLastChild, view, parent);
			int index = (int)GetChildId (groupPosition, childPosition);
			// Each time a row is requested, a new details object is created to fill it; that
			// object is not kept afterwards.
			new EstimatedWeightListViewDetails<EstimatedWeightModel> (view, items [index]).UpdateRow ();
			return view;
		}

		public override string GetSection (EstimatedWeightModel item)
		{
			// The section is the name's first character, so a label starting with L goes under
			// "L". A null or empty name goes under a single space, so it still has a section.
			return string.IsNullOrEmpty(item.name) ? " " : item.name[0].ToString();
		}
	}
		
	/// <summary>
	/// Estimated weight list view details.
	/// </summary>
	public class EstimatedWeightListViewDetails<T> : ListViewDetailsBase<T>
	{
		private TextView lblEstimatedWeightName {get;set;}
		/// <summary>
		/// Initializes a new instance of the <see cref="EstimatedWeightListViewDetails{T}"/> class.
		/// </summary>
		/// <param name="view">The view.</param>
		public EstimatedWeightListViewDetails (View view, T item = default(T)) : base(view, item)
		{
			// A null item gets a blank model with a new Guid id, the current account, UTC
			// timestamps and an empty name, as the other list details do.
			if (item == null) {
				var b = new EstimatedWeightModel ();
				b.id = System.Guid.NewGuid ().ToString ();
				b.account_id = AccountMgr.Instance.CurrentAccountId;
				b.date_added = DateTime.UtcNow;
				b.last_modified = DateTime.UtcNow;
				b.name = "";
				Item = (T)(object)b;
			}
			// The label is looked up by the id lblTankCapacityName, so the row layout must contain
			// that id or UpdateRow leaves the text unset.
			lblEstimatedWeightName = (TextView)view.FindViewById (Resource.Id.lblTankCapacityName);
		}

		/// <summary>
		/// Sets the item after selecting a row.
		/// </summary>
		public override void UpdateItem(enumInputDialogType type)
		{
			// Only the base handling runs here. No timestamp, sync status or delete flag is set on
			// the model.
			base.UpdateItem (type);
			var p = (EstimatedWeightModel)(object)Item;
		}

		/// <summary>
		/// Updates the row displayed on the screen.
		/// </summary>
		public override void UpdateRow()
		{
			base.UpdateRow ();
			var p = (EstimatedWeightModel)(object)Item;
			if (lblEstimatedWeightName != null)
			{
				lblEstimatedWeightName.Text = p.name;
			}
		}
	}
		
	/// <summary>
	/// Estimated weight list view.
	/// </summary>
	public class EstimatedWeightListView : ListViewBase<EstimatedWeightModel>
	{
		public EstimatedWeightListView (Context context)
			: base(context)
		{
		}

		public EstimatedWeightListView (Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		public EstimatedWeightListView (Context context, IAttributeSet attrs, int defStyle)
			: base(context, attrs, defStyle)
		{
		}

		public void Initialize()
		{
			var items = GetDatabaseInfo ();
			SetMyAdapter(new EstimatedWeightListAdapter (context, items, Resource.Layout.EstimatedWeightRow));
		}

		protected override List<EstimatedWeightModel> GetDatabaseInfo()
		{
			// Ids run from "0" to "3" in list order. The labels are read through this view's
			// Resources, so they follow the device language.
			return new List<EstimatedWeightModel> () {
				new EstimatedWeightModel("0", this.Resources.GetString(Resource.String.margin_1)),
				new EstimatedWeightModel("1", this.Resources.GetString(Resource.String.margin_2)),
				new EstimatedWeightModel("2", this.Resources.GetString(Resource.String.margin_3)),
				new EstimatedWeightModel("3", this.Resources.GetString(Resource.String.margin_4)),
			};
		}
		
		public override void Add()
		{

		}

		public override void Remove(EstimatedWeightModel item)
		{

		}

		public override void Edit(EstimatedWeightModel item)
		{

		}
			
		public override void AddComplete(EstimatedWeightModel ide)
		{
		}

		public override void RemoveComplete(EstimatedWeightModel ide)
		{
		}

		public override void EditComplete(EstimatedWeightModel ide)
		{
		}
	}
}
