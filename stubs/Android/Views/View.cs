// Stand-in for the Android platform: Android.Views.View and ViewGroup (state kept, events raised by the device).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views.Animations;

namespace Android.Views
{
	public enum ViewStates
	{
		Visible = 0,
		Invisible = 4,
		Gone = 8,
	}

	public interface IViewParent
	{
	}

	public class View : Java.Lang.Object
	{
		public View(Context context) { Context = context; }
		public View(Context context, IAttributeSet attrs) : this(context) { StandIn.Attrs.ApplyView(this, attrs); }
		public View(Context context, IAttributeSet attrs, int defStyle) : this(context, attrs) { }

		public Context Context { get; private set; }
		public Android.Content.Res.Resources Resources { get { return Context.Resources; } }
		public int Id { get; set; }
		public ViewStates Visibility { get; set; }
		public bool Enabled { get; set; } = true;
		public Java.Lang.Object Tag { get; set; }
		public IViewParent Parent { get; internal set; }
		public ViewGroup.LayoutParams LayoutParameters { get; set; }
		/// <summary>
		/// Width and Height are always 0 here, unlike Android, which gives the size from the last
		/// layout.
		/// </summary>
		public int Width { get { return 0; } }
		public int Height { get { return 0; } }
		public int MeasuredHeight { get; private set; }
		public Animation Animation { get; private set; }

		public event EventHandler Click;
		public event EventHandler<LongClickEventArgs> LongClick;

		public bool PerformClick()
		{
			if (Click == null) return false;
			Click(this, EventArgs.Empty);
			return true;
		}

		public bool PerformLongClick()
		{
			if (LongClick == null) return false;
			LongClick(this, new LongClickEventArgs(true));
			return true;
		}

		public View FindViewById(int id) { return Find(id); }
		public T FindViewById<T>(int id) where T : View { return Find(id) as T; }
		internal virtual View Find(int id) { return Id == id && id != 0 ? this : null; }

		public static View Inflate(Context context, int resource, ViewGroup root) { return LayoutInflater.From(context).Inflate(resource, root); }

		/// <summary>
		/// The animation is only stored and never run, while Android plays it on the view.
		/// </summary>
		public void StartAnimation(Animation animation) { Animation = animation; }
		public void ClearAnimation() { Animation = null; }

		protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) { SetMeasuredDimension(0, 0); }
		/// <summary>
		/// Only the height is kept here; Android records both the measured width and height.
		/// </summary>
		protected void SetMeasuredDimension(int width, int height) { MeasuredHeight = height; }
		public virtual bool OnTouchEvent(MotionEvent e) { return false; }

		public class LongClickEventArgs : EventArgs
		{
			public LongClickEventArgs(bool handled) { Handled = handled; }
			public bool Handled { get; set; }
		}

		public static class MeasureSpec
		{
			public static int MakeMeasureSpec(int size, MeasureSpecMode mode) { return size | (int)mode; }
		}
	}

	public enum MeasureSpecMode
	{
		Unspecified = 0,
		Exactly = 0x40000000,
		AtMost = int.MinValue,
	}

	public class ViewGroup : View, IViewParent
	{
		internal readonly List<View> Children = new List<View>();

		public ViewGroup(Context context) : base(context) { }
		public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ViewGroup(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

		public int ChildCount { get { return Children.Count; } }
		public View GetChildAt(int index) { return index >= 0 && index < Children.Count ? Children[index] : null; }

		public virtual void AddView(View child) { AddView(child, -1); }
		public virtual void AddView(View child, int index)
		{
			if (child.Parent is ViewGroup) ((ViewGroup)child.Parent).RemoveView(child);
			child.Parent = this;
			if (index < 0 || index > Children.Count) Children.Add(child); else Children.Insert(index, child);
		}
		public virtual void AddView(View child, LayoutParams lp) { child.LayoutParameters = lp; AddView(child, -1); }

		public virtual void RemoveView(View child)
		{
			if (Children.Remove(child)) child.Parent = null;
		}

		public virtual void RemoveAllViews()
		{
			foreach (var c in Children) c.Parent = null;
			Children.Clear();
		}

		public virtual bool OnInterceptTouchEvent(MotionEvent e) { return false; }

		internal override View Find(int id)
		{
			var v = base.Find(id);
			if (v != null) return v;
			foreach (var c in Children.ToArray())
			{
				v = c.Find(id);
				if (v != null) return v;
			}
			return null;
		}

		public class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1;
			public const int WrapContent = -2;

			public LayoutParams(int width, int height) { Width = width; Height = height; }
			public int Width { get; set; }
			public int Height { get; set; }
		}

	}

	[Flags]
	public enum GravityFlags
	{
		Center = 17,
	}

	public enum Keycode
	{
		Back = 4,
		Search = 84,
	}

	public class KeyEvent : Java.Lang.Object
	{
		public KeyEvent(KeyEventActions action, Keycode code) { Action = action; KeyCode = code; }
		public KeyEventActions Action { get; private set; }
		public Keycode KeyCode { get; private set; }
		/// <summary>
		/// This is always 0 here; on Android it counts the repeats of a held key.
		/// </summary>
		public int RepeatCount { get { return 0; } }
	}

	public enum KeyEventActions
	{
		Down = 0,
		Up = 1,
	}

	public class MotionEvent : Java.Lang.Object
	{
	}
}
