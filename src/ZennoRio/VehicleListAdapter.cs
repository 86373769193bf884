/*
 * Expandable list adapter for vehicles. The base class supplies each child row, a
 * VehicleListViewDetails binds the matching vehicle into it, and vehicles are sectioned by the
 * first letter of their description.
 */
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;


using ZennoRio.GeneralControls;
using SQLite; //SQLite
using DataModel; //SQLite
using ZennoRio.Helpers;

namespace ZennoRio
{
	public class VehicleListAdapter : ZennoRio.GeneralControls.Base.ListAdapterBase<Vehicle>
	{
		public VehicleListAdapter (Context context,  List<Vehicle> list, int rowLayout) 
            :
            base(context, rowLayout, list)
		{
				
		}

        public override global::Android.Views.View GetChildView(int groupPosition, int childPosition, bool isLastChild, global::Android.Views.View view, global::Android.Views.ViewGroup parent)
        {
            view = base.GetChildView(groupPosition, childPosition, isLastChild, view, parent);

            // The child id is used directly as an index into items, so it must equal the vehicle's
            // position in the list.
            int id = (int)GetChildId(groupPosition, childPosition);
            Vehicle vehicle = items[id];
            VehicleListViewDetails<Vehicle> details = new VehicleListViewDetails<Vehicle>(view, vehicle);
            details.UpdateRow();

            return view;
        }

        public override string GetSection(Vehicle item)
        {
            // Null or empty descriptions go into a single-space section, and "Truck" yields "T".
            return string.IsNullOrEmpty(item.description) ? " " : item.description[0].ToString();
        }
	}
}
