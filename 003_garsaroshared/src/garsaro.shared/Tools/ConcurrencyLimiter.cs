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
            _waitQueue = new ConcurrentQueue<TaskCompletionSource<T>>();
        }
        public async Task<T> CreateNew(ConcurrentObjectFactory<T> factory)
        {
            TaskCompletionSource<T> queuedTask = null;

            lock (this)
            {
                if (_currentConcurrent == MaxConcurrent)
                {
                    queuedTask = new TaskCompletionSource<T>();
                    _waitQueue.Enqueue(queuedTask);
                }
                else
                    _currentConcurrent++;
            }

            if (queuedTask == null)
                return await CreateTask();

            return await queuedTask.Task;

            async Task<T> CreateTask()
            {
                return await factory(() =>
                {
                    TaskCompletionSource<T> item = null;
                    lock (this)
                    {
                        if (!_waitQueue.TryDequeue(out item))
                            _currentConcurrent--;
                    }

                    if (item != null)
                    {
                        CreateTask().ContinueWith(t =>
                        {

                            if (t.IsFaulted)
                                item.SetException(t.Exception);
                            else if (t.IsCanceled)
                                item.SetCanceled();
                            else
                                item.SetResult(t.Result);
                        });
                    }
                });
            }
        }

        ConcurrentQueue<TaskCompletionSource<T>> _waitQueue;
        int _currentConcurrent;
    }
}
