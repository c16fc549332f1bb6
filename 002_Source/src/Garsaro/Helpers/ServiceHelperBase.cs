/*
 * Gives app code one entry point to platform services through PlatformResolverWrapper. Static
 * members look up the OS, the platform and resolved instances, while instance helpers cover TCP
 * clients, the BLE scanner, upload results and crash reports. The generic subclass adds a lazily
 * created singleton of the concrete helper type and hooks its OnUploadResult to the resolver's
 * UploadResult event on construction. Its Initialize installs the platform resolver before the
 * helper and the permission lookup use it.
 */
using Garsaro.Helpers;
using Garsaro.Interfaces;
using Garsaro.MobileApp.Shared.Interfaces;
using System;
using System.Net.Http;
using System.Reflection;
using System.Text;

namespace Garsaro.Helpers
{
    public class ServiceHelperBase
    {
        public PlatformResolverWrapper Resolver => PlatformResolverWrapper.Instance;

        public static bool IsInitialized => PlatformResolverWrapper.IsInitialized;

        public static IScanDataUploader Uploader => PlatformResolverWrapper.Instance.Create<IScanDataUploader>(PlatformResolveType.ResolveGlobalInstance);

        public static T Get<T>(PlatformResolveType typ = PlatformResolveType.ResolveGlobalInstance)
        {
            // Returns default(T) when no wrapper instance exists yet.
            if (PlatformResolverWrapper.Instance != null)
                return PlatformResolverWrapper.Instance.Create<T>(typ);
            return default;
        }

        public static string OS => PlatformResolverWrapper.Instance.OS;

        public static string Platform => PlatformResolverWrapper.Instance.Platform;

        public static bool HttpAutomaticUnzip => PlatformResolverWrapper.Instance.HttpAutomaticUnzip;

        public virtual void InitializeHelper(IPlatformResolver resolver)
        {
        }

        public static void RegisterExtraAssembly(Assembly asm)
        {
           PlatformResolverWrapper.Instance.RegisterExtraAssembly(asm);
        }

        public ICrossTcpClient CreateTcpClient()
        {
            return Resolver.CreateTcpClient();
        }

        public void PostUploadResult(byte[] data)
        {
            Resolver.OnUploadResult(data);
        }

        public IBTLEScanner GetScanner()
        {
            var scanner = Resolver.GetScanner(out bool created);

            // The hook runs only when the resolver reports that it has just created the scanner,
            // not on later calls that reuse it.
            if (created)
                OnScannerInitialized(scanner);

            return scanner;
        }

        protected virtual void OnScannerInitialized(IBTLEScanner scanner)
        {

        }

        public void SendCrash(Exception exception)
        {
            // Crash posting is bounded: the client times out after 2 seconds, the caller waits at
            // most 3, and the response is not checked.
            using var c = new HttpClient();
            c.Timeout = TimeSpan.FromSeconds(2);

            var platf = PlatformResolverWrapper.Instance.OS.ToLower();

            var crashuploaduri = $"{ConfigKeys.LanguageServerAddress}/registercrash.ashx?os={platf}&versionname={ConfigKeys.VersionName}&versioncode={ConfigKeys.VersionCode}";

            var strexc = ExceptionSerializer.SerializeException(exception);

            c.PostAsync(crashuploaduri, new ByteArrayContent(Encoding.UTF8.GetBytes(strexc))).Wait(3000);
        }
    }

    public class ServiceHelperBase<S> : ServiceHelperBase where S : ServiceHelperBase, new()
    {
        public static S _instance;

        public static S Instance
        {
            get
            {
                // Created on first access with S's parameterless constructor.
                if (_instance == null)
                    _instance = new S();
                return _instance;
            }
        }

        public static IPermissionStatus PermissionStatus { get; private set; }

        public ServiceHelperBase()
        {
            // Each constructed helper receives upload results, such as those UploadDirect
            // forwards, through its OnUploadResult override.
            Resolver.UploadResult += (s, d) => OnUploadResult(d);
        }

        protected virtual void OnUploadResult(byte[] e)
        {
         
        }

        public static void Initialize(IPlatformResolver resolver)
        {
            // The resolver goes in first because InitializeHelper and the permission lookup below
            // resolve through it.
            PlatformResolverWrapper.SetResolver(resolver);
            Instance.InitializeHelper(resolver);
            PermissionStatus = ServiceHelperBase.Get<IPermissionStatus>();
        }

        public static bool InBackground => Instance.Resolver.InBackground;

        public virtual bool ConnectedToWifi()
        {
            // Reports no Wi-Fi unless a platform helper overrides it.
            return false;

        }
    }
}
