/*
 * Builds a non-cancelable AlertDialog with one or two buttons and raises OnMessageButtonClick with
 * the enumMessageButtons value of the pressed button. Info shows a single OK button, and
 * RetryCancel shows Retry and Cancel. The int overloads look up their texts as string resources of
 * the context held since construction.
 */
using System;

using Android.App;
using Android.Content;

namespace ZennoRio.Helpers
{
	/// <summary>
	/// A modal alert; the button pressed is reported through OnMessageButtonClick.
	/// </summary>
	public class MessageBox
	{
		private Context context;

		public event EventHandler<OnMessageButtonClickArg> OnMessageButtonClick;

		public MessageBox(Context context)
		{
			this.context = context;
		}

		public void Info(int title, int message)
		{
			Info(context.Resources.GetString(title), context.Resources.GetString(message));
		}

		public void Info(string title, string message)
		{
			Show(title, message, enumMessageButtons.Ok, enumMessageButtons.None);
		}

		/// <summary>The callers pass the description first, then the title.</summary>
		public void RetryCancel(int message, int title)
		{
			Show(context.Resources.GetString(title), context.Resources.GetString(message), enumMessageButtons.Retry, enumMessageButtons.Cancel);
		}

		private void Show(string title, string message, enumMessageButtons positive, enumMessageButtons negative)
		{
			AlertDialog.Builder builder = new AlertDialog.Builder(context);
			builder.SetTitle(title);
			builder.SetMessage(message);
			// Not cancelable, so Back or a touch outside cannot close it, and every close comes
			// through a button and the event.
			builder.SetCancelable(false);
			builder.SetPositiveButton(ButtonText(positive), (sender, e) => Clicked(positive));
			// None leaves the dialog with only the positive button, which is how Info gets a
			// single OK.
			if (negative != enumMessageButtons.None)
				builder.SetNegativeButton(ButtonText(negative), (sender, e) => Clicked(negative));
			builder.Show();
		}

		private string ButtonText(enumMessageButtons button)
		{
			switch (button)
			{
				case enumMessageButtons.Retry:
					return context.Resources.GetString(Resource.String.retry);
				case enumMessageButtons.Cancel:
					return context.Resources.GetString(Resource.String.cancel);
				// Ok and any other value, None included, get the OK text.
				default:
					return context.Resources.GetString(Resource.String.ok);
			}
		}

		private void Clicked(enumMessageButtons button)
		{
			// With no subscriber, a press only closes the dialog.
			if (OnMessageButtonClick != null)
				OnMessageButtonClick(this, new OnMessageButtonClickArg(button));
		}
	}

	public class OnMessageButtonClickArg : EventArgs
	{
		public enumMessageButtons button { get; set; }

		public OnMessageButtonClickArg(enumMessageButtons button)
		{
			this.button = button;
		}
	}
}
