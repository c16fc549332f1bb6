/*
 * Lets one caller at a time await a value that another thread supplies, using a ManualResetEvent
 * waited on inside a Task.Run worker. Await marks a wait as running and resets the event under the
 * instance lock. Trigger stores the value and sets the event, while CancelWait sets a cancel flag
 * and sets the event. The worker then reads the flag under the same lock, clears the running mark
 * and returns Ok with the value or Cancelled; Await(int) can also return Timeout.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Garsaro.Helpers
{
	public class AsyncTrigger<T>
	{
		public class AsyncTriggerResult
		{
			public AsyncTriggerResultState State { get; internal set; }

			public T Result { get; set; }
		}

		public enum AsyncTriggerResultState { Ok, Timeout, Cancelled, Error }

		private ManualResetEvent ev;
		private bool cancel;
		private bool alreadyWaiting;
		private T _result;

		public AsyncTrigger ()
		{
			ev = new ManualResetEvent(false);
		}


		public async Task<AsyncTriggerResult> Await()
		{
			lock(this) {
				// A second Await while one is running returns Error at once and leaves the running
				// wait untouched.
				if (alreadyWaiting) {
					return new AsyncTriggerResult() { State = AsyncTriggerResultState.Error };
				}

				alreadyWaiting = true;
				cancel = false;
				ev.Reset ();
			}

			return await Task.Run (() => {
				ev.WaitOne ();

				lock(this) {
					alreadyWaiting = false;

					if (cancel == false) {
						return new AsyncTriggerResult() { State = AsyncTriggerResultState.Ok, Result = _result };
					} else {
						return new AsyncTriggerResult() { State = AsyncTriggerResultState.Cancelled };
					}
				}
			});
		}

		public async Task<AsyncTriggerResult> Await(int timeout)
		{
			lock(this) {
				if (alreadyWaiting) {
					return new AsyncTriggerResult() { State = AsyncTriggerResultState.Error };
				}

				alreadyWaiting = true;
				cancel = false;
				ev.Reset ();
			}

			return await Task.Run (() => {
				// False means neither Trigger nor CancelWait set the event within the timeout in
				// milliseconds, so the wait is released and any later Trigger is ignored.
				if (ev.WaitOne (timeout) == false) {
					lock(this) {
						alreadyWaiting = false;
					}

					return new AsyncTriggerResult() { State = AsyncTriggerResultState.Timeout };
				}

				lock(this) {
					alreadyWaiting = false;

					if (cancel == false)
						return new AsyncTriggerResult() { State = AsyncTriggerResultState.Ok, Result = _result };
					else {
						return new AsyncTriggerResult() { State = AsyncTriggerResultState.Cancelled };
					}
				}
			});
		}

		public void CancelWait()
		{
			lock(this) {
				if (alreadyWaiting) {
					cancel = true;
					ev.Set ();
				}
			}
		}

		public void Trigger(T result)
		{
			lock(this) {
				// With no wait running the value is dropped, not stored for the next Await.
				if (alreadyWaiting) {
					_result = result;
					ev.Set ();
				}
			}
		}
	}
}
