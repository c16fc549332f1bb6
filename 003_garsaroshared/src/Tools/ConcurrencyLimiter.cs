/*
 * Limits how many objects made by ConcurrentObjectFactory<T> can be live at once. CreateNew either
 * takes a slot or queues the request with a TaskCompletionSource. Each factory gets a done
 * callback that releases its slot, and a released slot goes straight to the oldest queued request
 * instead of being freed. The counter and the queue are only changed together under the lock on
 * the instance.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace garsaro.shared.Tools
{
    public class ConcurrencyLimiter<T>
    {
        public int MaxConcurrent { get; private set; }
        public ConcurrencyLimiter(int maxConcurrent)
        {
            this.MaxConcurrent = maxConcurrent;
            _waitQueue = new ConcurrentQueue<Tuple<TaskCompletionSource<T>, ConcurrentObjectFactory<T>>>();
        }
        public async Task<T> CreateNew(ConcurrentObjectFactory<T> factory)
        {
            TaskCompletionSource<T> queuedTask = null;

            lock (this)
            {
                // With MaxConcurrent 2, calls A and B take the two slots and C waits here; when A
                // calls done, C's factory starts and the count stays at 2.
                if (_currentConcurrent == MaxConcurrent)
                {
                    queuedTask = new TaskCompletionSource<T>();
                    _waitQueue.Enqueue(Tuple.Create(queuedTask, factory));
                }
                else
                    _currentConcurrent++;
            }

            if (queuedTask == null)
                return await CreateTask(factory);

            return await queuedTask.Task;

            async Task<T> CreateTask(ConcurrentObjectFactory<T> create)
            {
                Action done = () =>
                {
                    Tuple<TaskCompletionSource<T>, ConcurrentObjectFactory<T>> item = null;
                    lock (this)
                    {
                        // An empty queue frees the slot; otherwise the count stays the same,
                        // because the dequeued request takes over the slot.
                        if (!_waitQueue.TryDequeue(out item))
                            _currentConcurrent--;
                    }

                    if (item != null)
                    {
                        CreateTask(item.Item2).ContinueWith(t =>
                        {

                            // Passes the outcome to the waiting caller; a fault arrives as the
                            // task's AggregateException, not as the factory's own exception.
                            if (t.IsFaulted)
                                item.Item1.SetException(t.Exception);
                            else if (t.IsCanceled)
                                item.Item1.SetCanceled();
                            else
                                item.Item1.SetResult(t.Result);
                        });
                    }
                };
                try
                {
                    return await create(done);
                }
                catch
                {
                    // Releases the slot when the factory throws, so a failure does not use up
                    // capacity.
                    done();
                    throw;
                }
            }
        }

        ConcurrentQueue<Tuple<TaskCompletionSource<T>, ConcurrentObjectFactory<T>>> _waitQueue;
        int _currentConcurrent;
    }
}
