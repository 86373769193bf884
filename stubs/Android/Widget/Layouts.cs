// Stand-in for the Android platform: the layout containers (they only hold children).
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context) { }
		public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public FrameLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context) { }
		public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public LinearLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
	}

	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context) : base(context) { }
		public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public RelativeLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

		public new class LayoutParams : ViewGroup.LayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
		}
	}

	public class ScrollView : FrameLayout
	{
		public ScrollView(Context context) : base(context) { }
		public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class TableLayout : LinearLayout
	{
		public TableLayout(Context context) : base(context) { }
		public TableLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class TableRow : LinearLayout
	{
		public TableRow(Context context) : base(context) { }
		public TableRow(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class RadioGroup : LinearLayout
	{
		public RadioGroup(Context context) : base(context) { }
		public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public int CheckedRadioButtonId { get; private set; } = -1;

		public event System.EventHandler<CheckedChangeEventArgs> CheckedChange;

		public void Check(int id)
		{
			// Check(-1) leaves the selection as it is here, while Android clears the group's
			// check.
			var b = FindViewById<RadioButton>(id);
			if (b != null) b.Checked = true;
		}

		// A radio button turned on turns the others of its group off.
		internal void OnChildChecked(CompoundButton button)
		{
			foreach (var c in Children)
				if (c != button && c is RadioButton) ((RadioButton)c).Checked = false;
			CheckedRadioButtonId = button.Id;
			if (CheckedChange != null) CheckedChange(this, new CheckedChangeEventArgs(button.Id));
		}

		public class CheckedChangeEventArgs : System.EventArgs
		{
			public CheckedChangeEventArgs(int checkedId) { CheckedId = checkedId; }
			public int CheckedId { get; private set; }
		}
	}
}
