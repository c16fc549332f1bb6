/*
 * Runs submitted functions on dedicated threads, with a capped number of workers draining one
 * shared queue. Each submission enqueues an element that carries its function, argument and
 * completion source. Submit returns that source's task, which receives the result, the exception
 * or a cancellation.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace garsaro.shared.Tools
{
    /// Helper until we have a more resource friendly way to start (and cancel) threads
    /// This is not meant to be for clients and do not throw Exceptions!
    /// Exceptions are propergated through Task.Result.
    public class LimittedThreadQueue
    {
        public LimittedThreadQueue(int maxThreads) => _maxThreads = maxThreads;
        ConcurrentQueue<QueueElement> _queue = new ConcurrentQueue<QueueElement>();
        int _activeThreads;
        int _maxThreads;

        public Task<R> Submit<T, R>(Func<T, R> func, T state, CancellationToken token)
        {
            var tcs = new TaskCompletionSource<R>();
            var elem = new QueueElement<T, R>(func, state, tcs, token);
            _queue.Enqueue(elem);
            // _activeThreads counts submissions not yet performed, queued ones included, and a new
            // worker starts only while that count is at or below the maximum. With a maximum of 2,
            // three quick submissions start two workers, and the third waits for one of them.
            if (Interlocked.Increment(ref _activeThreads) <= _maxThreads)
            {
                var thread = new Thread(() => 
                {
                    // A worker exits as soon as it finds the queue empty.
                    while (_queue.TryDequeue(out var next))
                    {
                        next.Perform();
                        Interlocked.Decrement(ref _activeThreads);
                    }
                });
                thread.Start();
            }
            return tcs.Task;
        }

        abstract class QueueElement
        {
            public abstract void Perform();
            public abstract Task Task { get; }
        }
        class QueueElement<T, R> : QueueElement
        {
            Func<T, R> action;
            T state;

            public TaskCompletionSource<R> tcs { get; private set; }
            public override Task Task => tcs.Task;

            public QueueElement(Func<T, R> a, T s, TaskCompletionSource<R> taskCompletion, CancellationToken cancellation)
            {
                action = a;
                state = s;
                tcs = taskCompletion;
                // Cancellation only marks the task canceled. If the element is performed later,
                // its function still runs and TrySetResult discards the result.
                var registration = cancellation.Register(() => tcs.TrySetCanceled());
                // The registration is released once the task finishes in any way.
                tcs.Task.ContinueWith(t => registration.Dispose());
            }
            
            public override void Perform()
            {
                try
                {
                    tcs.TrySetResult(action(state));
                }
                catch (Exception ex)
                {
                    tcs.TrySetException(ex);
                }
            }
        }
    }
}
