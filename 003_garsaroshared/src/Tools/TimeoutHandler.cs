using System;
using System.Collections.Generic;
using System.Threading;

namespace garsaro.shared.Tools
{
	public class TimeoutHandlerBase
	{
		private class TimeoutElement : IComparable<TimeoutElement>, ITimeoutHandle
		{
			public DateTimeOffset time;
			public ITimeout timeout;
			public object state;
			public bool cancelled;
			public TimeoutHandlerBase owner;

			public TimeoutElement(TimeoutHandlerBase owner)
			{
				this.owner = owner;
			}

			public void Cancel()
			{
				this.owner.CancelTimeout(this);
			}

			public int CompareTo(TimeoutElement i)
			{
				return time.CompareTo(i.time);
			}

			public void Resubmit(double delay)
			{
				time = DateTime.UtcNow + TimeSpan.FromMilliseconds(delay);
				owner.Resubmit(this);
			}
		}

		private TimeoutTimer _timerThread;
		SortedNonUniqueList<TimeoutElement> _timeoutList = new SortedNonUniqueList<TimeoutElement>();

		public TimeoutHandlerBase()
		{
			_timerThread = new TimeoutTimer(o =>
			{
				ProcessTimeout();
			});
		}

		private void SetTimeout(TimeSpan timeout)
		{
			_timerThread.SetTimer(timeout);
		}

		void ProcessTimeout()
		{
			var now = DateTime.UtcNow;
			List<TimeoutElement> timeouts;

			lock (this)
			{
				timeouts = new List<TimeoutElement>();
				while (!_timeoutList.IsEmpty && _timeoutList.First().time <= now)
				{
					var i = _timeoutList.Dequeue();
					if (i.cancelled == false)
						timeouts.Add(i);
				}
			}

			foreach (var t in timeouts)
			{
				try
				{
					t.timeout.Timedout(t, t.state);
				}
				catch { }
			}

			lock (this)
			{
				if (!_timeoutList.IsEmpty)
				{
					now = DateTime.UtcNow;
					var a = _timeoutList.First();
					SetTimeout(a.time > now ? a.time - now : TimeSpan.Zero);
				}
			}
		}

		/// <summary>
		/// Queue timeout
		/// </summary>
		/// <param name="delay"></param>
		/// <param name="timedOut"></param>
		/// <param name="state"></param>
		/// <returns>Timeout handle to be used with CancelTimeout</returns>
		public ITimeoutHandle Timeout(double delay, ITimeout timedout, object state)
		{
			TimeoutElement element;

			lock (this) _timeoutList.AddSorted(element = new TimeoutElement(this) { time = DateTime.UtcNow + TimeSpan.FromMilliseconds(delay), timeout = timedout, state = state });

			ProcessTimeout();
			return element;
		}

		/// <summary>
		/// Queue timeout
		/// </summary>
		/// <param name="delay"></param>
		/// <param name="timedOut"></param>
		/// <param name="state"></param>
		/// <returns>Timeout handle to be used with CancelTimeout</returns>
		public ITimeoutHandle Timeout(double delay, Action<object, object> timedOut, object state)
		{
			return Timeout(delay, new TimeoutAction() { OnTimedout = timedOut }, state);
		}

		/// <summary>
		/// Queue a timeout to be fired once at a specific date time.
		/// </summary>
		public ITimeoutHandle Schedule(DateTime when, ITimeout timedout, object state)
		{
			TimeoutElement element;

			lock (this) _timeoutList.AddSorted(element = new TimeoutElement(this) { time = when, timeout = timedout, state = state });

			ProcessTimeout();

			return element;
		}

		/// <summary>
		/// Queue a timeout to be fired once at a specific date time.
		/// </summary>
		public ITimeoutHandle Schedule(DateTime when, Action<object, object> timedOut, object state)
		{
			return Schedule(when, new TimeoutAction() { OnTimedout = timedOut }, state);
		}

		/// <summary>
		/// Queue a timeout to be fired once at a specific date time.
		/// </summary>
		/// <param name="when"></param>
		/// <param name="timedout"></param>
		/// <param name="state"></param>
		/// <returns></returns>
		public ITimeoutHandle Schedule(DateTimeOffset when, ITimeout timedout, object state)
		{
			TimeoutElement element;

			lock (this) _timeoutList.AddSorted(element = new TimeoutElement(this) { time = when, timeout = timedout, state = state });

			ProcessTimeout();

			return element;
		}

		/// <summary>
		/// Queue a timeout to be fired once at a specific date time.
		/// </summary>
		/// <param name="when"></param>
		/// <param name="timedOut"></param>
		/// <param name="state"></param>
		/// <returns></returns>
		public ITimeoutHandle Schedule(DateTimeOffset when, Action<object, object> timedOut, object state)
		{
			return Schedule(when, new TimeoutAction() { OnTimedout = timedOut }, state);
		}

		private void Resubmit(TimeoutElement e)
		{
			lock (this)
			{
				_timeoutList.Remove(e);
				_timeoutList.AddSorted(e);
			}
			ProcessTimeout();
		}

		public static ITimeout GetITimeoutFromHandle(object handle)
		{
			return (handle as TimeoutElement)?.timeout;
		}

		/// <summary>
		/// Cancel timeout
		/// </summary>
		/// <param name="handle">Handle from Timeout</param>
		public void CancelTimeout(object handle)
		{
			var element = handle as TimeoutElement;
			element.cancelled = true;

			lock (this)
			{
				_timeoutList.Remove(element);
			}
		}

		public void CancelAll()
		{
			lock (this)
			{
				_timeoutList.Clear();
				_timerThread.Stop();
			}
		}
	}
}
