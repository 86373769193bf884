// Stand-in for the Android platform: TextView, EditText, Button, compound buttons, images, progress and pickers.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public class TextView : View
	{
		string text = "";

		public TextView(Context context) : base(context) { }
		public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { StandIn.Attrs.ApplyText(this, attrs); }
		public TextView(Context context, IAttributeSet attrs, int defStyle) : this(context, attrs) { }

		public string Text
		{
			get { return text; }
			set
			{
				var old = text;
				text = value ?? "";
				// No event is raised when the new text equals the old one, whereas Android's
				// setText notifies watchers even then.
				if (old != text && TextChanged != null)
					TextChanged(this, new TextChangedEventArgs(text, 0, old.Length, text.Length));
			}
		}

		public string Hint { get; set; }
		public float TextSize { get; set; }
		public GravityFlags Gravity { get; set; }

		public event EventHandler<TextChangedEventArgs> TextChanged;

		public void SetText(int resId) { Text = Context.GetString(resId); }
		/// <summary>
		/// The colour is dropped here; Android applies it to the text.
		/// </summary>
		public void SetTextColor(Color color) { }
	}

	public class EditText : TextView
	{
		public EditText(Context context) : base(context) { }
		public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public EditText(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

		/// <summary>
		/// Both overloads do nothing here; Android moves the cursor or selection and throws when an
		/// index lies outside the text.
		/// </summary>
		public void SetSelection(int index) { }
		public void SetSelection(int start, int stop) { }
	}

	public class Button : TextView
	{
		public Button(Context context) : base(context) { }
		public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public Button(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
	}

	public abstract class CompoundButton : Button
	{
		bool isChecked;

		public CompoundButton(Context context) : base(context) { }
		public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { StandIn.Attrs.ApplyChecked(this, attrs); }
		public CompoundButton(Context context, IAttributeSet attrs, int defStyle) : this(context, attrs) { }

		public bool Checked
		{
			get { return isChecked; }
			set
			{
				if (isChecked == value) return;
				isChecked = value;
				if (CheckedChange != null) CheckedChange(this, new CheckedChangeEventArgs(value));
				var group = Parent as RadioGroup;
				if (value && group != null) group.OnChildChecked(this);
			}
		}

		public void Toggle() { Checked = !Checked; }

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		public class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
			public bool IsChecked { get; private set; }
		}
	}

	public class CheckBox : CompoundButton
	{
		public CheckBox(Context context) : base(context) { }
		public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public CheckBox(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
	}

	public class RadioButton : CompoundButton
	{
		public RadioButton(Context context) : base(context) { }
		public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public RadioButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
	}

	public class ImageView : View
	{
		public ImageView(Context context) : base(context) { }
		public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { ImageResource = StandIn.Attrs.Resource(attrs, "src"); }
		public ImageView(Context context, IAttributeSet attrs, int defStyle) : this(context, attrs) { }

		internal int ImageResource;
		internal Bitmap ImageBitmap;

		public void SetImageResource(int resId) { ImageResource = resId; ImageBitmap = null; }
		public void SetImageBitmap(Bitmap bm) { ImageBitmap = bm; ImageResource = 0; }
	}

	public class ImageButton : ImageView
	{
		public ImageButton(Context context) : base(context) { }
		public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ImageButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
	}

	public class ProgressBar : View
	{
		public ProgressBar(Context context) : base(context) { }
		public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ProgressBar(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

		public int Progress { get; set; }
		public int Max { get; set; } = 100;
		public bool Indeterminate { get; set; }
	}

	public class DatePicker : FrameLayout
	{
		public DatePicker(Context context) : base(context) { }
		public DatePicker(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public DateTime DateTime { get; set; } = DateTime.Today;

		// month is zero-based, as on the device.
		public void Init(int year, int monthOfYear, int dayOfMonth, IOnDateChangedListener listener) { DateTime = new DateTime(year, monthOfYear + 1, dayOfMonth); }

		public interface IOnDateChangedListener
		{
			void OnDateChanged(DatePicker view, int year, int monthOfYear, int dayOfMonth);
		}
	}

	public class TimePicker : FrameLayout
	{
		public TimePicker(Context context) : base(context) { }
		public TimePicker(Context context, IAttributeSet attrs) : base(context, attrs) { }

		/// <summary>
		/// Both start at 0 here, whereas Android's picker starts at the current time.
		/// </summary>
		public Java.Lang.Integer CurrentHour { get; set; } = (Java.Lang.Integer)0;
		public Java.Lang.Integer CurrentMinute { get; set; } = (Java.Lang.Integer)0;
	}
}

namespace Android.Text
{
	public class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs(IEnumerable<char> text, int start, int beforeCount, int afterCount)
		{
			Text = text; Start = start; BeforeCount = beforeCount; AfterCount = afterCount;
		}
		public IEnumerable<char> Text { get; private set; }
		public int Start { get; private set; }
		public int BeforeCount { get; private set; }
		public int AfterCount { get; private set; }
	}
}
