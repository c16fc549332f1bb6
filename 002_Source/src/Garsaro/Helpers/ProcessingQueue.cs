/*
 * Provides two background work queues. ProcessingQueue passes queued items to Consume on one
 * Task.Run worker at a time, swapping out the whole queue under the lock for each batch. Clear
 * cancels the current worker's token so a new worker can start. ExecQueue runs queued action and
 * argument pairs in order on a single task that starts on the first Exec and ends when a swap
 * finds nothing queued.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Garsaro.Helpers
{
	public class ProcessingQueue<T>
	{
		Queue<T> _queue;
		bool _processing;
		CancellationTokenSource _cancel;
		readonly object _consumeLock = new object ();

		public Action<T> Consume;

		public ProcessingQueue ()
		{
			_queue = new Queue<T> ();
		}

		public void Enqueue(T obj)
		{
			lock (this) {
				_queue.Enqueue (obj);

				if (!_processing) {
					_processing = true;
					// Each worker keeps its own token source, and the _cancel == cancel checks
					// stop a cancelled worker from clearing _processing for a newer worker started
					// after Clear.
					var cancel = _cancel = new CancellationTokenSource ();

					Task.Run (() => {
						bool run = false;
						Queue<T> q = null;

						do {
							lock(this) {
								// _processing is cleared in the same lock that finds the queue
								// empty, so a later Enqueue sees false and starts a new worker.
								run = _queue.Count > 0  && !cancel.IsCancellationRequested;
								if (run) {
									q = _queue;
									_queue = new Queue<T>();
								} else if (_cancel == cancel) {
									_processing = false;
								}
							}

							if (run) {
								while (q.Count > 0) {
									// Serializes Consume calls between an old worker and a newer
									// one. The cancel check runs per item, so after Clear the rest
									// of the old batch is skipped.
									lock (_consumeLock) {
										if (!cancel.IsCancellationRequested) {
											Consume?.Invoke (q.Dequeue ());
										} else {
											break;
										}
									}
								}
							}
						} while (run);
					}).ContinueWith ((t) => {
						// This runs only if Consume throws. Clearing _processing lets the next
						// Enqueue start a worker; the rest of that batch is not processed.
						lock (this) {
							if (_cancel == cancel)
								_processing = false;
						}
					}, TaskContinuationOptions.OnlyOnFaulted);
				}
			}
		}

		public void Clear()
		{
			lock (this) {
				_cancel?.Cancel ();
				_processing = false;
				_queue = new Queue<T> ();
			}
		}
	}

	public class ExecQueue<T>
	{
		private class ExecItem
		{
			public Action<T> Action;
			public T Arg;
		}
		private Queue<ExecItem> execQueue;
		private Task execQueueTask;
		public void Exec(Action<T> action, T state)
		{
			lock (this) {
				if (execQueue == null) {
					execQueue = new Queue<ExecItem> ();
				}

				execQueue.Enqueue (new ExecItem () { Action = action, Arg = state });

				if (execQueueTask == null) {
					execQueueTask = Task.Factory.StartNew (() => {
						Queue<ExecItem> q = null;

						do {
							lock (this) {
								q = execQueue;
								execQueue = null;
								// A null queue means nothing was added since the last swap.
								// Clearing execQueueTask inside the lock makes the next Exec start
								// a new task.
								if (q == null)
									execQueueTask = null;
							}

							if (q != null) {
								while (q.Count > 0) {
									var item = q.Dequeue ();

									item.Action (item.Arg);
								}
							}
						} while (q != null);
					}).ContinueWith ((t) => {
						lock (this) {
							execQueueTask = null;
						}
					}, TaskContinuationOptions.OnlyOnFaulted);
				}
			}
		}

		public void Clear()
		{
			lock (this) {
				// Drops only items not yet swapped out; a batch already taken by the task still
				// runs.
				execQueue = null;
			}
		}
	}
}
