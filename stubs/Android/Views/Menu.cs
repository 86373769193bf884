// Stand-in for the Android platform: options menus (IMenu, IMenuItem, MenuInflater from the app's menu XML).
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.Views
{
	[Flags]
	public enum ShowAsAction
	{
		Never = 0,
		IfRoom = 1,
		Always = 2,
		WithText = 4,
		CollapseActionView = 8,
	}

	public interface IMenu
	{
		IMenuItem Add(int groupId, int itemId, int order, string title);
		IMenuItem FindItem(int id);
	}

	public interface IMenuItem
	{
		int ItemId { get; }
		string Title { get; }
		View ActionView { get; }
		bool IsVisible { get; }
		IMenuItem SetIcon(int iconRes);
		IMenuItem SetVisible(bool visible);
		IMenuItem SetActionView(View view);
		void SetShowAsAction(ShowAsAction actionEnum);
	}

	public class MenuInflater : Java.Lang.Object
	{
		readonly Context context;
		public MenuInflater(Context context) { this.context = context; }

		public void Inflate(int menuRes, IMenu menu) { StandIn.Inflater.InflateMenu(context, menuRes, menu); }
	}
}

namespace StandIn
{
	using Android.Views;

	internal class MenuItem : IMenuItem
	{
		public int ItemId { get; set; }
		public string Title { get; set; }
		public int Order { get; set; }
		public int Icon { get; set; }
		public View ActionView { get; set; }
		public bool IsVisible { get; set; } = true;
		public bool IsEnabled { get; set; } = true;
		public IMenuItem SetIcon(int iconRes) { Icon = iconRes; return this; }
		public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
		public IMenuItem SetActionView(View view) { ActionView = view; return this; }
		/// <summary>
		/// This does nothing here, unlike Android, where the item keeps these flags to decide
		/// whether it shows in the action bar.
		/// </summary>
		public void SetShowAsAction(ShowAsAction actionEnum) { }
	}

	internal class Menu : IMenu
	{
		internal readonly List<MenuItem> Items = new List<MenuItem>();

		public IMenuItem Add(int groupId, int itemId, int order, string title)
		{
			// The groupId is dropped here; Android keeps it on the item.
			var item = new MenuItem { ItemId = itemId, Order = order, Title = title };
			int i = Items.FindLastIndex(x => x.Order <= order);
			Items.Insert(i + 1, item);
			return item;
		}
		public IMenuItem FindItem(int id) { return Items.Find(x => x.ItemId == id); }
	}
}
