using System;
using System.Threading;

namespace ZennoRio
{
	/// <summary>
	/// What Utility.GetResult hands its callback once the call has run: AsyncState is the call's
	/// result (or the exception it threw), AsyncState2 the state passed to GetResult.
	/// </summary>
	public class MyAsyncResult : IAsyncResult
	{
		private ManualResetEvent waitHandle;

		public MyAsyncResult(object result, object state)
		{
			AsyncState = result;
			AsyncState2 = state;
		}

		public object AsyncState { get; private set; }
		public object AsyncState2 { get; private set; }

		public bool IsCompleted { get { return true; } }
		public bool CompletedSynchronously { get { return false; } }

		public WaitHandle AsyncWaitHandle
		{
			get
			{
				lock (this)
				{
					return waitHandle ?? (waitHandle = new ManualResetEvent(true));
				}
			}
		}
	}
}
