/*
 * Shared helper contracts: an async object factory delegate given a done callback, and a read-only
 * object reached only through callbacks. It also holds timeout callbacks with handles that cancel
 * or resubmit a new timeout, and non-generic list and collection wrappers that expose the wrapped
 * instance.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using garsaro.shared.Tools;
using System.Collections;
using System.Collections.Generic;

namespace garsaro.shared.Tools
{
    public delegate Task<T> ConcurrentObjectFactory<T>(Action done);
    public interface ICapacitorTask
    {
        Task Perform(ICapacitorTask task);
    }
    public interface ISafeObjectReadOnly<RO>
    {
        void Use(Action<RO> action);
        RT Use<RT>(Func<RO, RT> func);
    }
    public interface ITimeout {
        void Timedout(object handle, object state);
    }
    public interface ITimeoutHandle {
        void Cancel();
        void Resubmit(double timeout);
    }
    public interface IArrayHelper : IList
    {
        object GetInstance();
    }
    public interface ICollectionWrapper : ICollection<object>
    {
        object GetInstance();
    }
}
