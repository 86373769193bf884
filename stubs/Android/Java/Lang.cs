// Stand-in for the Android platform: Java.Lang (the Java object base, boxed Integer, Runnable).
using System;

namespace Java.Lang
{
	/// <summary>
	/// Dispose releases nothing here, unlike Xamarin.Android, where it frees the Java peer
	/// reference.
	/// </summary>
	public class Object : IDisposable
	{
		public void Dispose() { Dispose(true); }
		protected virtual void Dispose(bool disposing) { }
	}

	public interface IRunnable
	{
		void Run();
	}

	public class Runnable : Object, IRunnable
	{
		readonly Action action;
		public Runnable(Action action) { this.action = action; }
		public void Run() { action(); }
	}

	public sealed class Integer : Object
	{
		readonly int value;
		public Integer(int value) { this.value = value; }
		public static explicit operator Integer(int value) { return new Integer(value); }
		public static explicit operator int(Integer value) { return value.value; }
		public override string ToString() { return value.ToString(); }
	}
}
