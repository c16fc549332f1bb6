using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace garsaro.shared.Tools
{
    /// <summary>
    /// Every list operation locks the list instance. Elements are wrapped so reads and updates lock
    /// the wrapped instance instead. Readers see it as ROT, writers as RWT.
    /// </summary>
    public class ConcurrentList<ROT, RWT> : IReadOnlyList<ConcurrentList<ROT, RWT>.ReadOnlyObject>
        where ROT : class
        where RWT : class
    {
        /// Helper to safely wrap a pool member in ReadOnlyObject.
        public static ReadOnlyObject Wrap(RWT obj) => new ReadOnlyObject(obj);
        public static ReadOnlyObject<T> Wrap<T>(T obj) where T : class, RWT => new ReadOnlyObject<T>(obj);
        public static ReadOnlyObject Wrap(Func<RWT> factory) => new ReadOnlyObject(factory());

        /// Add a new object and safely return it.
        public ReadOnlyObject Add(Func<RWT> factory)
        {
            ReadOnlyObject obj;
            // The factory runs while the list lock is held, so a slow factory blocks all other
            // callers.
            lock (this)
                _list.Add(obj = Wrap(factory));
            return obj;
        }

        public void Add(ReadOnlyObject obj)
        {
            lock (this)
                _list.Add(obj);
        }

        /// Safely remove the object
        public bool Remove(ReadOnlyObject obj)
        {
            lock (this)
                return _list.Remove(obj);
        }

        /// Check if a specific object is in the list, then remove it.
        /// You might not have a lock on the object to compare it!
        public bool Remove(RWT obj)
        {
            lock (this)
            {
                // Lock order here is list then element. Code holding an element lock must not call
                // back into the list from another thread's path.
                var found = Find(n => n.Read(m => m.Equals(obj)));
                if (found != null)
                    return _list.Remove(found);
                return false;
            }
        }

        public void RemoveAt(int idx)
        {
            lock (this)
                _list.RemoveAt(idx);
        }

        /// <summary>
        /// The predicate runs under the list lock.
        /// </summary>
        public int RemoveAll(Predicate<ReadOnlyObject> predicate)
        {
            lock (this)
                return _list.RemoveAll(predicate);
        }

        /// Perform the search while safely locked.
        /// Returns a copy of the resulting sublist, but it may no longer be valid after returning!
        public List<ReadOnlyObject> FindAll(Predicate<ReadOnlyObject> predicate)
        {
            // Returns a new list, so later changes to this list don't alter it.
            lock (this)
                return _list.FindAll(predicate);
        }

        /// Perform the search while safely locked.
        /// You will need to lock the element before using it!
        public ReadOnlyObject Find(Predicate<ReadOnlyObject> predicate)
        {
            lock (this)
                return _list.Find(predicate);
        }

        /// Perform the search while locked and perform the action before unlocking the list.
        /// The element and list will be locked during the action, So prudence is advised.
        public void Find(Predicate<ReadOnlyObject> predicate, Action<ReadOnlyObject> foundAction)
        {
            lock (this)
            {
                // foundAction runs with the list lock held, so it must not wait on another thread
                // that needs this list.
                var target = _list.Find(predicate);
                if (target != null)
                    foundAction(target);
            }
        }

        /// Count of objects in the list.
        public int Count
        {
            get
            {
                lock(this)
                    return _list.Count;
            }
        }

        /// Read item from the list.
        public ReadOnlyObject this[int index]
        {
            // An index read under one lock may point elsewhere after another caller removes items.
            get
            {
                lock (this)
                    return _list[index];
            }
        }

        public IEnumerator<ReadOnlyObject> GetEnumerator()
        {
            List<ReadOnlyObject> enumerator;
            // Enumerates a snapshot copied under the lock, so concurrent adds and removes never
            // break iteration, but removed items may still appear.
            lock(this)
                enumerator = _list.ToList();
            return enumerator.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            List<ReadOnlyObject> enumerator;
            lock (this)
                enumerator = _list.ToList();
            return enumerator.GetEnumerator();
        }

        List<ReadOnlyObject> _list = new List<ReadOnlyObject>();

        /// Represents a safely un-locked object
        /// Locking is basically impossible and not advised.
        public class ReadOnlyObject
        {
            RWT _instance;

            public ReadOnlyObject(RWT instance) => _instance = instance;

            /// "safely" read the object using the provided delegate.
            public R Read<R>(Func<ROT, R> action)
            {
                // The instance is cast to ROT with as; if it is not an ROT, action receives null.
                lock (_instance)
                    return action(_instance as ROT);
            }

            /// "safely" update the worker and therefore the contents of the pool.
            public void Update(Action<RWT> update)
            {
                lock (_instance)
                    update(_instance);
            }

            public override bool Equals(object obj)
            {
                // Accepts another wrapper or a bare RWT, which lets Remove(RWT) and List.Remove
                // compare by the wrapped instance.
                var candidate = (obj as ReadOnlyObject)?._instance ?? obj as RWT;
                if (_instance == null)
                    return candidate == null;
                return candidate != null && _instance.Equals(candidate);
            }

            /// <summary>
            /// Hashes the wrapped instance so wrappers of the same instance hash alike.
            /// </summary>
            public override int GetHashCode() => _instance.GetHashCode();
        }

        /// A version of ReadOnlyObject that also knows the inherited type
        public class ReadOnlyObject<T> : ReadOnlyObject where T : class, RWT
        {
            public ReadOnlyObject(RWT instance)
                : base(instance)
            {
            }

            /// "safely" read the object using the provided delegate, but properly cast to the derived type
            public R ReadSpecific<R>(Func<T, R> action) => Read(n => action(n as T));
            public void UpdateSpecific(Action<T> update) => Update(n => update(n as T));
        }
    }
}
