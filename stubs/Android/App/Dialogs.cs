// Stand-in for the Android platform: Dialog, AlertDialog (+Builder), ProgressDialog; the showing ones are known to StandIn.Device.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Views;

namespace Android.Content
{
	public interface IDialogInterface
	{
		void Dismiss();
		void Cancel();
	}

	public interface IDialogInterfaceOnKeyListener
	{
		bool OnKey(IDialogInterface dialog, [GeneratedEnum] Keycode keyCode, KeyEvent e);
	}

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which) { Which = which; }
		public int Which { get; private set; }
	}
}

namespace Android.App
{
	public class Dialog : Java.Lang.Object, IDialogInterface
	{
		internal bool Cancelable = true;
		internal IDialogInterfaceOnKeyListener KeyListener;
		internal View ContentView;

		public Dialog(Context context) { Context = context; }

		public Context Context { get; private set; }
		public bool IsShowing { get; private set; }
		internal string TitleText { get; set; }

		public event EventHandler DismissEvent;
		public event EventHandler CancelEvent;

		public void SetTitle(string title) { TitleText = title; }
		public void SetTitle(int titleId) { TitleText = Context.GetString(titleId); }
		public void SetCancelable(bool cancelable) { Cancelable = cancelable; }
		/// <summary>
		/// Ignored here, unlike Android, where a touch outside the dialog can then cancel it.
		/// </summary>
		public void SetCanceledOnTouchOutside(bool cancel) { }
		public void SetOnKeyListener(IDialogInterfaceOnKeyListener listener) { KeyListener = listener; }

		public void SetContentView(int layoutResId) { ContentView = LayoutInflater.From(Context).Inflate(layoutResId, null); }
		public void SetContentView(View view) { ContentView = view; }
		public View FindViewById(int id) { return ContentView == null ? null : ContentView.FindViewById(id); }
		public T FindViewById<T>(int id) where T : View { return ContentView == null ? null : ContentView.FindViewById<T>(id); }

		/// <summary>
		/// Showing only marks the dialog and adds it to StandIn.Device.Dialogs, with nothing drawn,
		/// unlike Android, which opens the dialog's window.
		/// </summary>
		public virtual void Show()
		{
			StandIn.UiThread.Run(() =>
			{
				if (IsShowing) return;
				IsShowing = true;
				lock (StandIn.Device.Dialogs) StandIn.Device.Dialogs.Add(this);
			});
		}

		public void Dismiss()
		{
			StandIn.UiThread.Run(() =>
			{
				if (!IsShowing) return;
				IsShowing = false;
				lock (StandIn.Device.Dialogs) StandIn.Device.Dialogs.Remove(this);
				if (DismissEvent != null) DismissEvent(this, EventArgs.Empty);
			});
		}

		public void Cancel()
		{
			StandIn.UiThread.Run(() =>
			{
				if (CancelEvent != null) CancelEvent(this, EventArgs.Empty);
				Dismiss();
			});
		}
	}

	public class AlertDialog : Dialog
	{
		// Buttons in display order: text, which (-1/-2/-3), handler.
		internal readonly List<Tuple<string, int, EventHandler<DialogClickEventArgs>>> Buttons = new List<Tuple<string, int, EventHandler<DialogClickEventArgs>>>();
		internal string[] Items;
		internal EventHandler<DialogClickEventArgs> ItemHandler;
		internal string MessageText;

		public AlertDialog(Context context) : base(context) { }

		public void SetMessage(string message) { MessageText = message; }
		public void SetView(View view) { ContentView = view; }
		/// <summary>
		/// The icon is dropped here, in the dialog and in the Builder alike, unlike Android, which
		/// shows it beside the title.
		/// </summary>
		public void SetIcon(int resId) { }

		internal void SetButtonCore(int which, string text, EventHandler<DialogClickEventArgs> handler)
		{
			Buttons.RemoveAll(b => b.Item2 == which);
			Buttons.Add(Tuple.Create(text, which, handler));
			Buttons.Sort((a, b) => a.Item2.CompareTo(b.Item2) * -1);
		}

		// Pressing a button runs its handler, then the dialog closes (as every AlertDialog button does).
		internal void Press(int which)
		{
			var b = Buttons.Find(x => x.Item2 == which);
			if (b != null && b.Item3 != null)
				b.Item3(this, new DialogClickEventArgs(which));
			Dismiss();
		}

		internal void PressItem(int index)
		{
			if (ItemHandler != null)
				ItemHandler(this, new DialogClickEventArgs(index));
			Dismiss();
		}

		public class Builder : Java.Lang.Object
		{
			readonly AlertDialog dialog;
			readonly Context context;

			public Builder(Context context) { this.context = context; dialog = new AlertDialog(context); }

			public Builder SetTitle(string title) { dialog.TitleText = title; return this; }
			public Builder SetTitle(int titleId) { return SetTitle(context.GetString(titleId)); }
			public Builder SetMessage(string message) { dialog.MessageText = message; return this; }
			public Builder SetMessage(int messageId) { return SetMessage(context.GetString(messageId)); }
			public Builder SetIcon(int iconId) { return this; }
			public Builder SetView(View view) { dialog.ContentView = view; return this; }
			public Builder SetCancelable(bool cancelable) { dialog.Cancelable = cancelable; return this; }

			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.SetButtonCore(-1, text, handler); return this; }
			public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) { return SetPositiveButton(context.GetString(textId), handler); }
			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.SetButtonCore(-2, text, handler); return this; }
			public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) { return SetNegativeButton(context.GetString(textId), handler); }
			public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.SetButtonCore(-3, text, handler); return this; }
			public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) { return SetNeutralButton(context.GetString(textId), handler); }

			public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { dialog.Items = items; dialog.ItemHandler = handler; return this; }
			public Builder SetItems(int itemsId, EventHandler<DialogClickEventArgs> handler) { return SetItems(context.Resources.GetStringArray(itemsId), handler); }

			/// <summary>
			/// Gives the same dialog on every call, unlike Android, whose Builder makes a new
			/// dialog each time Create is called.
			/// </summary>
			public AlertDialog Create() { return dialog; }
			public AlertDialog Show() { dialog.Show(); return dialog; }
		}
	}

	public class ProgressDialog : AlertDialog
	{
		public ProgressDialog(Context context) : base(context) { }

		public bool Indeterminate { get; set; }

		public static ProgressDialog Show(Context context, string title, string message) { return Show(context, title, message, true, false); }
		public static ProgressDialog Show(Context context, string title, string message, bool indeterminate) { return Show(context, title, message, indeterminate, false); }
		public static ProgressDialog Show(Context context, string title, string message, bool indeterminate, bool cancelable)
		{
			var d = new ProgressDialog(context) { Indeterminate = indeterminate };
			d.SetTitle(title);
			d.SetMessage(message);
			d.SetCancelable(cancelable);
			d.Show();
			return d;
		}
	}
}
