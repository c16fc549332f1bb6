using System;
using System.Collections.Generic;
using System.Threading;

namespace garsaro.shared.Tools
{
	/// ITimeout that calls a delegate.
	public class TimeoutAction : ITimeout
	{
		public Action<object, object> OnTimedout { get; set; }

		public void Timedout(object handle, object state)
		{
			OnTimedout?.Invoke(handle, state);
		}
	}

	/// A one-shot timer that can be set again; the callback runs on the thread pool.
	public class TimeoutTimer
	{
		// The longest delay Timer.Change accepts
		private const uint MaxDueMilliseconds = 4294967294;

		private readonly Timer _timer;

		public TimeoutTimer(TimerCallback callback)
		{
			_timer = new Timer(callback, null, Timeout.Infinite, Timeout.Infinite);
		}

		public void SetTimer(TimeSpan due)
		{
			_timer.Change(due.TotalMilliseconds > MaxDueMilliseconds ? TimeSpan.FromMilliseconds(MaxDueMilliseconds) : due, Timeout.InfiniteTimeSpan);
		}

		public void Stop()
		{
			_timer.Change(Timeout.Infinite, Timeout.Infinite);
		}
	}

	/// A list kept in order, equal items after the ones already there.
	public class SortedNonUniqueList<T> where T : IComparable<T>
	{
		private readonly List<T> _list = new List<T>();

		public bool IsEmpty => _list.Count == 0;

		public T First() => _list[0];

		public T Dequeue()
		{
			var first = _list[0];
			_list.RemoveAt(0);
			return first;
		}

		public void AddSorted(T item)
		{
			int i = _list.Count;
			while (i > 0 && _list[i - 1].CompareTo(item) > 0)
				i--;
			_list.Insert(i, item);
		}

		public bool Remove(T item) => _list.Remove(item);

		public void Clear() => _list.Clear();
	}
}
