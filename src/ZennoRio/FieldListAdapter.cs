/*
 * Each field's row is filled by FieldListViewDetails. Sections come from the first character of
 * the name.
 */
using System.Collections.Generic;

using Android.Content;
using Android.Views;

using DataModel;
using ZennoRio.GeneralControls.Base;

namespace ZennoRio
{
	/// <summary>
	/// Fields of a farm, sectioned by the first letter of their name.
	/// </summary>
	public class FieldListAdapter : ListAdapterBase<Field>
	{
		public FieldListAdapter(Context context, List<Field> list, int rowLayout) : base(context, rowLayout, list)
		{
		}

		public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View view, ViewGroup parent)
		{
			view = base.GetChildView(groupPosition, childPosition, isLastChild, view, parent);
			// The child id is the item's index in items, so it picks the field directly.
			int index = (int)GetChildId(groupPosition, childPosition);
			new FieldListViewDetails<Field>(view, items[index]).UpdateRow();
			return view;
		}

		public override string GetSection(Field item)
		{
			// Nameless fields share the " " section. "apple" and "Apple" fall into separate
			// sections because headers compare exactly.
			return string.IsNullOrEmpty(item.field_name) ? " " : item.field_name[0].ToString();
		}
	}
}
