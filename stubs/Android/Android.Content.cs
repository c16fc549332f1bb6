// Stand-in for Android (Xamarin.Android's Mono.Android), which can't be had or run here: Android.Content,
// Android.Content.PM and Android.App over a device whose packages, grants, activities, services and
// system services a test or the example sets up. Not the real Android.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content.PM;
using Android.OS;

namespace Android.Content
{
    [Flags]
    public enum Bind
    {
        AutoCreate = 1
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x4000000,
        NewTask = 0x10000000,
        ResetTaskIfNeeded = 0x200000
    }

    public class ComponentName : Java.Lang.Object
    {
        public string PackageName { get; }
        public string ClassName { get; }

        public ComponentName(string pkg, string cls)
        {
            PackageName = pkg;
            ClassName = cls;
        }

        public override bool Equals(object obj) => obj is ComponentName c && c.PackageName == PackageName && c.ClassName == ClassName;

        public override int GetHashCode() => (PackageName + "/" + ClassName).GetHashCode();
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        public string Action { get; }
        public Android.Net.Uri Data { get; }
        public ActivityFlags Flags { get; private set; }
        public ComponentName Component { get; private set; }

        public Intent()
        {
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetComponent(ComponentName component)
        {
            Component = component;
            return this;
        }
    }

    public interface IServiceConnection
    {
        void OnServiceConnected(ComponentName name, IBinder service);
        void OnServiceDisconnected(ComponentName name);
    }

    public class Context : Java.Lang.Object
    {
        public const string LocationService = "location";
        public const string ConnectivityService = "connectivity";
        public const string PowerService = "power";
        public const string DevicePolicyService = "device_policy";

        readonly Dictionary<ComponentName, IBinder> _services = new Dictionary<ComponentName, IBinder>();
        readonly List<Tuple<ComponentName, IServiceConnection>> _bound = new List<Tuple<ComponentName, IServiceConnection>>();

        public string PackageName { get; }
        public PackageManager PackageManager { get; }

        /// The system services by name; a new device has each of them.
        public Dictionary<string, object> SystemServices { get; } = new Dictionary<string, object>()
        {
            { LocationService, new Android.Locations.LocationManager() },
            { ConnectivityService, new Android.Net.ConnectivityManager() },
            { PowerService, new PowerManager() },
            { DevicePolicyService, new Android.App.Admin.DevicePolicyManager() },
        };

        /// The activities started, in order.
        public List<Intent> StartedActivities { get; } = new List<Intent>();

        public Context(string packageName, PackageManager packageManager)
        {
            PackageName = packageName;
            PackageManager = packageManager;
        }

        public object GetSystemService(string name) => SystemServices.TryGetValue(name, out var s) ? s : null;

        public void StartActivity(Intent intent)
        {
            if (!PackageManager.QueryIntentActivities(intent, 0).Any(r => intent.Component == null || (r.ActivityInfo.PackageName == intent.Component.PackageName && r.ActivityInfo.Name == intent.Component.ClassName)))
                throw new ActivityNotFoundException("Nothing on the device opens " + intent.Action);
            StartedActivities.Add(intent);
        }

        /// A service the device runs; BindService connects to it with this binder. A service that starts
        /// again connects the bindings that are still there.
        public void RegisterService(ComponentName name, IBinder binder)
        {
            foreach (var c in BoundTo(name, () => _services[name] = binder))
                Task.Run(() => c.OnServiceConnected(name, binder));
        }

        /// The service's process dies: its connections are told, and it can't be bound until it is
        /// registered again. The bindings stay until they are unbound.
        public void StopRegisteredService(ComponentName name)
        {
            foreach (var c in BoundTo(name, () => _services.Remove(name)))
                c.OnServiceDisconnected(name);
        }

        List<IServiceConnection> BoundTo(ComponentName name, Action change)
        {
            lock (_services)
            {
                change();
                return _bound.Where(b => b.Item1.Equals(name)).Select(b => b.Item2).ToList();
            }
        }

        public void UnbindService(IServiceConnection conn)
        {
            lock (_services) _bound.RemoveAll(b => b.Item2 == conn);
        }

        public bool BindService(Intent service, IServiceConnection conn, Bind flags)
        {
            IBinder binder;
            lock (_services)
            {
                if (service.Component == null || !_services.TryGetValue(service.Component, out binder))
                    return false;
                _bound.Add(Tuple.Create(service.Component, conn));
            }
            Task.Run(() => conn.OnServiceConnected(service.Component, binder));
            return true;
        }
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum PackageInfoFlags
    {
        MetaData = 0x80,
        Permissions = 0x1000
    }

    [Flags]
    public enum Protection
    {
        Normal = 0,
        Dangerous = 1
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public IList<string> RequestedPermissions { get; set; } = new List<string>();
        /// The requested permissions that the user granted.
        public ISet<string> Granted { get; } = new HashSet<string>();
    }

    public class PermissionInfo : Java.Lang.Object
    {
        public string Name { get; set; }
        public string Group { get; set; }
        public Protection ProtectionLevel { get; set; }
    }

    public class ActivityInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string Name { get; set; }
    }

    public class ResolveInfo : Java.Lang.Object
    {
        public ActivityInfo ActivityInfo { get; set; }
        /// The action and data scheme that the activity answers.
        public string Action { get; set; }
        public string Scheme { get; set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }

        /// The installed packages by name.
        public Dictionary<string, PackageInfo> Packages { get; } = new Dictionary<string, PackageInfo>();
        /// The permissions the system defines, by name.
        public Dictionary<string, PermissionInfo> Permissions { get; } = new Dictionary<string, PermissionInfo>();
        /// The activities that answer intents.
        public List<ResolveInfo> Activities { get; } = new List<ResolveInfo>();

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (!Packages.TryGetValue(packageName, out var info))
                throw new NameNotFoundException(packageName);
            return info;
        }

        public int[] GetPackageGids(string packageName)
        {
            GetPackageInfo(packageName, 0);
            return new int[0];
        }

        public PermissionInfo GetPermissionInfo(string name, PackageInfoFlags flags)
        {
            if (!Permissions.TryGetValue(name, out var info))
                throw new NameNotFoundException(name);
            return info;
        }

        public Permission CheckPermission(string permName, string packageName)
        {
            return Packages.TryGetValue(packageName, out var p) && p.RequestedPermissions.Contains(permName) && p.Granted.Contains(permName)
                ? Permission.Granted : Permission.Denied;
        }

        public IList<PermissionInfo> QueryPermissionsByGroup(string group, PackageInfoFlags flags)
        {
            return Permissions.Values.Where(p => p.Group == group).ToList();
        }

        public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags)
        {
            return Activities.Where(a => a.Action == intent.Action && (a.Scheme == null || a.Scheme == intent.Data?.Scheme)).ToList();
        }
    }
}

namespace Android.App
{
    public static class Application
    {
        /// The app's context on the device under test.
        public static Android.Content.Context Context { get; set; }
    }

    public class Activity : Android.Content.Context
    {
        /// Permissions the user denied once, without "don't ask again".
        public ISet<string> DeniedOnce { get; } = new HashSet<string>();

        public Activity(string packageName, PackageManager packageManager) : base(packageName, packageManager)
        {
        }

        public bool ShouldShowRequestPermissionRationale(string permission)
        {
            return DeniedOnce.Contains(permission) && PackageManager.CheckPermission(permission, PackageName) != Permission.Granted;
        }
    }
}

namespace Android.App.Admin
{
    public class DevicePolicyManager : Java.Lang.Object
    {
        /// The active device admins; null when there is none, as on Android.
        public IList<Android.Content.ComponentName> ActiveAdmins { get; set; }
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Android.Content.Context context, string permission)
        {
            return context.PackageManager.CheckPermission(permission, context.PackageName);
        }
    }
}
