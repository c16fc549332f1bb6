/*
 * Context extensions that list the android.permission.* permissions a package requests, check
 * whether each is granted and group them by permission group, plus helpers to open the Play Store
 * page of a package. GetPermissions is the common source for all permission views: it resolves the
 * package, filters the names and yields only entries whose PermissionInfo can be read. Every view
 * built on it is a lazy enumerable, so each enumeration queries the PackageManager again and may
 * give different results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;

namespace Garsaro.Droid.Shared.Helpers
{
    public static class PackageHelpers
    {
        /// <summary>
        /// Grant state of one permission, read once when the object is built; it does not update if
        /// the user later grants or revokes the permission.
        /// </summary>
        public class PermissionState
        {
            public string PackageName { get; private set; }
            public string PermissionName { get; private set; }
            public Protection ProtectionLevel { get; private set; }
            public bool Granted { get; private set; }

            public PermissionInfo Info { get; private set; }

            public PermissionState(string packageName, string name, bool granted, Protection protectionLevel, PermissionInfo inf)
            {
                PackageName = packageName;
                PermissionName = name;
                Granted = granted;
                ProtectionLevel = protectionLevel;
                Info = inf;
            }
        }
        /// <summary>
        /// A named set of permission states. Its Granted and Dangerous values are computed from
        /// that list on each read.
        /// </summary>
        public class PermissionGroupState
        {
            List<PermissionState> _permissions;

            public string PackageName { get; set; }
            public string Name { get; private set; }
            public IReadOnlyList<PermissionState> Permissions => _permissions;
            /// <summary>
            /// An empty group counts as granted, since none of its permissions is denied.
            /// </summary>
            public bool Granted => Permissions.Count(p => !p.Granted) == 0;
            /// <summary>
            /// ProtectionLevel is treated as a bit set, so the Dangerous bit is masked out and
            /// tested, not compared to the whole value.
            /// </summary>
            public bool Dangerous => Permissions.Count(p => (p.ProtectionLevel & Protection.Dangerous) == Protection.Dangerous) > 0;

            public PermissionGroupState(string packageName, string name, IEnumerable<PermissionState> permissions)
            {
                PackageName = packageName;
                Name = name;
                // The input is copied into a new list, so a lazy sequence is read only once and
                // later changes to the caller's collection have no effect.
                _permissions = new List<PermissionState>(permissions);
            }
        }
        /// <summary>
        /// A null packageName falls back to the calling context's own package.
        /// </summary>
        static IEnumerable<PermissionInfo> GetPermissions(this Context ctx, string packageName = null)
        {
            PackageInfo pInfo = null;
            // Any exception from GetPackageInfo, such as one for an unknown package, is swallowed;
            // pInfo then stays null and nothing is yielded.
            try
            {
                pInfo = ctx.PackageManager.GetPackageInfo(packageName ?? ctx.PackageName, PackageInfoFlags.Permissions);
            }
            catch (Exception)
            {
            }
            if (pInfo?.RequestedPermissions != null)
            {
                foreach (var permissionName in pInfo.RequestedPermissions)
                {
                    PermissionInfo perm = null;
                    // Only names under android.permission. are kept, and names under
                    // android.permission.sec. are dropped.
                    if (!permissionName.StartsWith("android.permission.sec.") && permissionName.StartsWith("android.permission."))
                    {
                        try
                        {
                            // A permission whose info lookup throws is skipped silently instead of
                            // ending the enumeration.
                            perm = ctx.PackageManager.GetPermissionInfo(permissionName, PackageInfoFlags.MetaData);
                        }
                        catch
                        {
                        }
                        if (perm != null)
                        {
                            yield return perm;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The permissions are checked against the named package through
        /// PackageManager.CheckPermission; the overload below uses CheckSelfPermission for the
        /// calling app.
        /// </summary>
        public static IEnumerable<PermissionState> PermissionsInfo(this Context ctx, string packageName)
        {
            return ctx.GetPermissions(packageName).Select(p =>
            {
                return new PermissionState(packageName, p.Name, ctx.PackageManager.CheckPermission(p.Name, packageName) == Permission.Granted, p.ProtectionLevel, p);
            });
        }
        public static IEnumerable<PermissionState> PermissionsInfo(this Context ctx)
        {
            return ctx.GetPermissions(ctx.PackageName).Select(p =>
            {
                return new PermissionState(ctx.PackageName, p.Name, ContextCompat.CheckSelfPermission(ctx, p.Name) == Permission.Granted, p.ProtectionLevel, p);
            });
        }

        /// <summary>
        /// Returns true unless some android.permission.* member of the group is denied to this app.
        /// A group with no such members returns true.
        /// </summary>
        public static bool PermissionGroupAllowed(this Context ctx, string permGroup)
        {
            return !ctx.PackageManager.QueryPermissionsByGroup(permGroup, PackageInfoFlags.MetaData).Where(n => n.Name.StartsWith("android.permission.") && ContextCompat.CheckSelfPermission(ctx, n.Name) == Permission.Denied).Any();
        }
        /// <summary>
        /// Sorting by group and then by name places each group's permissions next to each other, so
        /// the loop emits one group whenever the group name changes. For example, A (LOCATION), B
        /// (no group) and C (LOCATION) sort as B, A, C, because null sorts first. The loop then
        /// yields OTHER holding [B] and LOCATION holding [A, C].
        /// </summary>
        public static IEnumerable<PermissionGroupState> PermissionGroupsInfo(this Context ctx, string packageName = null)
        {
            string group = null;
            List<PermissionState> localList = null;
            foreach (var p in ctx.GetPermissions(packageName).OrderBy(n => n.Group).ThenBy(n => n.Name))
            {
                // Permissions without a group are filed under android.permission-group.OTHER.
                string newGroup = p.Group ?? "android.permission-group.OTHER";
                if (localList == null)
                {
                    localList = new List<PermissionState>();
                    group = newGroup;
                }
                else if (group != newGroup)
                {
                    yield return new PermissionGroupState(packageName ?? ctx.PackageName, group, localList);
                    localList = new List<PermissionState>();
                    group = newGroup;
                }
                // PermissionGranted uses a self-check when packageName is null and a
                // PackageManager check otherwise.
                localList.Add(new PermissionState(packageName ?? ctx.PackageName, p.Name, PermissionGranted(p.Name, packageName, ctx), p.ProtectionLevel, p));
            }
            // localList stays null only when no permission was enumerated, so an empty or
            // unreadable package yields no groups.
            if (localList != null)
            {
                yield return new PermissionGroupState(packageName ?? ctx.PackageName, group, localList);
            }
        }

        /// <summary>
        /// Stops at the first denied permission. It also returns true when no permission could be
        /// read at all.
        /// </summary>
        public static bool IsPermissionsOk(this Context ctx, string packageName)
        {
            return PermissionsInfo(ctx, packageName).FirstOrDefault(p => !p.Granted) == null;
        }

        public static bool IsPermissionsOk(this Context ctx)
        {
            return PermissionsInfo(ctx).FirstOrDefault(p => !p.Granted) == null;
        }
        public static bool ShouldShowRequestPermissionRationale(this PermissionState info, Activity activity)
        {
            return activity.ShouldShowRequestPermissionRationale(info.PermissionName);
        }
        public static bool ShouldShowRequestPermissionRationale(this PermissionGroupState info, Activity activity)
        {
            // The group needs a rationale if any of its permissions does.
            return info.Permissions.Count(n => n.ShouldShowRequestPermissionRationale(activity)) > 0;
        }
        
        public static Intent GetGooglePlayIntent(this Context ctx, string packageName)
        {
            var query = new Intent(Intent.ActionView, Android.Net.Uri.Parse(string.Format("market://details?id={0}", packageName)));
            foreach (var resolveInfo in ctx.PackageManager.QueryIntentActivities(query, 0))
            {
                if (resolveInfo.ActivityInfo.PackageName == "com.android.vending")
                {
                    var component = new ComponentName(resolveInfo.ActivityInfo.PackageName, resolveInfo.ActivityInfo.Name);
                    // NewTask lets the intent start from a non-Activity context such as the
                    // application context.
                    query.AddFlags(ActivityFlags.NewTask);
                    query.AddFlags(ActivityFlags.ResetTaskIfNeeded);
                    query.AddFlags(ActivityFlags.ClearTop);
                    // Setting the component sends the intent straight to the Play Store activity,
                    // so the user is not asked to choose among other handlers.
                    query.SetComponent(component);
                    return query;
                }
            }
            return null;
        }
        public static void OpenGooglePlay(this Context ctx, string packageName)
        {
            var query = GetGooglePlayIntent(ctx, packageName);
            // When no Play Store activity was found, the call does nothing.
            if (query != null)
            {
                ctx.StartActivity(query);
            }
        }
        static bool PermissionGranted(string permission, string packageName, Context ctx)
        {
            if (packageName == null)
            {
                return ContextCompat.CheckSelfPermission(ctx, permission) == Permission.Granted;
            }
            return ctx.PackageManager.CheckPermission(permission, packageName) == Permission.Granted;
        }
    }
}
