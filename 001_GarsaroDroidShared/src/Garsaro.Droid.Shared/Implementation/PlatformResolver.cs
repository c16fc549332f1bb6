/*
 * Finds an implementation of an interface at runtime by looking for a type marked with
 * NanoPlatformImplementationAttribute whose Intf equals that interface. PlatformResolver searches
 * its own assembly, then extra assemblies in the order they were registered, then every assembly
 * loaded in the AppDomain, and creates the first match with its parameterless constructor. In
 * Singleton mode it caches one instance per requested type. It also reports the platform as
 * Android and tracks whether the app is in the background.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Garsaro.Attributes;
using Garsaro.Interfaces;

namespace Garsaro.Droid.Implementation
{
    public static class ReflectionHelper
    {
        public static IEnumerable<TypeInfo> FindClassByAttribute(this Assembly assembly, Type attr)
        {
            // Lazy filter over every type defined in the assembly.
            return assembly.DefinedTypes.Where(type => type.GetCustomAttribute(attr) != null);
        }
        public static Type LocateImplementation(this Assembly asm, Type t)
        {
            // Takes the first matching type in DefinedTypes order; if several types claim the same
            // interface, only that first one is used.
            var attType = asm.FindClassByAttribute(typeof(NanoPlatformImplementationAttribute)).Where(typelist => typelist.GetCustomAttribute<NanoPlatformImplementationAttribute>().Intf == t).FirstOrDefault();
            if (attType != null)
            {
                return attType.AsType();
            }
            return null;
        }
    }
    public class PlatformResolver : IPlatformResolver
    {
        /// <summary>
        /// Keyed by the requested interface type, so all Singleton requests for one interface share
        /// one instance.
        /// </summary>
        ConcurrentDictionary<Type, object> _singletons = new ConcurrentDictionary<Type, object>();

        public EventHandler<NanoAppState> StateChange { get; set; }

        public string OS
        {
            get; private set;
        }

        public bool InBackground
        {
            get; private set;
        }

        public bool HttpAutomaticUnzip => false;

        public string Platform => "Android";

        public PlatformResolver(string os)
        {
            OS = os;
        }
        List<Assembly> _extraAssemblies = new List<Assembly>();
        public void RegisterExtraAssembly(Assembly asm)
        {
            _extraAssemblies.Add(asm);
        }

        public T Create<T>(PlatformResolveType type = PlatformResolveType.Singleton)
        {
            object obj = null;
            // The search stops at the first assembly that supplies a match.
            var impl = typeof(PlatformResolver).Assembly.LocateImplementation(typeof(T));
            if (impl == null)
            {
                foreach (var asm in _extraAssemblies)
                {
                    impl = asm.LocateImplementation(typeof(T));
                    if (impl != null)
                    {
                        break;
                    }
                }
                if (impl == null)
                {
                    foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        impl = asm.LocateImplementation(typeof(T));
                        if (impl != null)
                        {
                            break;
                        }
                    }
                }
            }
            if (impl != null)
            {
                switch (type)
                {
                    case PlatformResolveType.Singleton:
                        // GetOrAdd stores one instance per type, but under concurrent first calls
                        // the factory may run more than once.
                        obj = _singletons.GetOrAdd(typeof(T), (t) => Activator.CreateInstance(impl));
                        break;
                    // Any other resolve type creates a fresh instance on each call.
                    default:
                        obj = Activator.CreateInstance(impl);
                        break;
                }
            }
            // If no implementation is found, obj stays null, so a reference type T comes back as
            // null.
            return (T)obj;
        }

        public void OnStateChange(NanoAppState state)
        {
            // InBackground is updated before handlers run, so they read the new value.
            InBackground = state == NanoAppState.Background;
            StateChange?.Invoke(this, state);
        }
    }
}
