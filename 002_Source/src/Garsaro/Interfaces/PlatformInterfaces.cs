using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Garsaro.Helpers;
using Garsaro.Model;

namespace Garsaro.Interfaces
{
    /// Key-value store of the app's settings.
    public interface ISettingsWrapper
    {
        bool AddOrUpdateValue(string key, bool value);
        bool AddOrUpdateValue(string key, double value);
        bool AddOrUpdateValue(string key, Guid value);
        bool AddOrUpdateValue(string key, DateTime value);
        bool AddOrUpdateValue(string key, float value);
        bool AddOrUpdateValue(string key, int value);
        bool AddOrUpdateValue(string key, string value);
        bool AddOrUpdateValue(string key, long value);
        bool AddOrUpdateValue(string key, decimal value);
        decimal GetValueOrDefault(string key, decimal defaultValue);
        Guid GetValueOrDefault(string key, Guid defaultValue);
        DateTime GetValueOrDefault(string key, DateTime defaultValue);
        float GetValueOrDefault(string key, float defaultValue);
        int GetValueOrDefault(string key, int defaultValue);
        string GetValueOrDefault(string key, string defaultValue);
        long GetValueOrDefault(string key, long defaultValue);
        bool GetValueOrDefault(string key, bool defaultValue);
        double GetValueOrDefault(string key, double defaultValue);
        string GetSettingsData();
        void Remove(string key);
    }

    public interface ICrossFileSystem
    {
        string CacheFolder { get; }
        bool FileExists(string path);
        bool DirectoryExists(string path);
        void CreateDir(string path);
        IEnumerable<string> ListDirectories(string filePath);
        IEnumerable<string> ListFiles(string filePath);
        Stream OpenRead(string path);
        Stream OpenWrite(string path, bool append = false);
        char PathDelimiter();
        void DeleteFile(string path);
    }

    public interface ICrossHttpClient : IDisposable
    {
        TimeSpan Timeout { get; set; }
        void CancelPendingRequests();
        Task<CrossHttpResponse> GetAsync(string url, bool compressed = false);
        Task<CrossHttpResponse> GetAsync(string url, CancellationToken token, bool compressed = false);
        Task<CrossHttpResponse> PostAsync(string url, byte[] payload, bool compressed = false, string contentType = null);
        Task<CrossHttpResponse> PostAsync(string url, byte[] payload, CancellationToken cancel, bool compressed = false, string contentType = null);
    }

    public interface ICrossDns
    {
        void UriSplit(string uri, out string scheme, out string host, out int port);
    }

    public interface ICrossStream : IDisposable
    {
        bool CanRead { get; }
        bool CanSeek { get; }
        bool CanWrite { get; }
        long Length { get; }
        long Position { get; set; }
        void Flush();
        int Read(byte[] buffer, int offset, int count);
        long Seek(long offset, SeekOrigin origin);
        void SetLength(long value);
        void Write(byte[] buffer, int offset, int count);
    }

    public interface ICrossTcpClient
    {
        ICrossStream GetStream();
        bool Connected { get; }
        bool NoDelay { get; set; }
        int ReceiveBufferSize { get; set; }
        int ReceiveTimeout { get; set; }
        int SendBufferSize { get; set; }
        int SendTimeout { get; set; }
        void Close();
        void Connect(string hostname, int port);
    }

    public interface ICrossTcpClientManager
    {
        ICrossTcpClient Create();
    }

    public interface ICrossCryptation
    {
        byte[] Encrypt(byte[] data, string key, byte[] salt);
        byte[] Decrypt(byte[] data, string key, byte[] salt);
    }

    /// The platform's part of the app: creates the implementations that carry [NanoPlatformImplementation].
    public interface IPlatformResolver
    {
        string OS { get; }
        string Platform { get; }
        bool HttpAutomaticUnzip { get; }
        bool InBackground { get; }
        T Create<T>(PlatformResolveType type = PlatformResolveType.Singleton);
        void RegisterExtraAssembly(Assembly asm);
    }

    public interface IIconBase
    {
        string MDFont { get; }
        string NLFont { get; }
        Dictionary<string, char> MDKeys { get; }
        Dictionary<string, char> NLKeys { get; }
    }

    public delegate void BTLEPermissionGranted(bool granted);

    /// The phone's BLE scanner, written by the app's platform code.
    public interface IBTLEScanner
    {
        DetectorInfo CreateInfo(LocationInfo location);
        bool ConnectedToWifi();
    }

    public interface IBTLEScannerExtended : IBTLEScanner
    {
        bool IsBatteryOptimized { get; }
        bool IsDeviceAdmin { get; }
        bool IsHuawei { get; }
        AddOnState AddOnState { get; }
        void RequestExcludeBatteryOptimization(BTLEPermissionGranted granted);
        void RequestHuaweiProtectedApp();
        void RequestDeviceAdmin(Action<bool> done);
        void ActivateKnoxLicense(Action<bool> done);
        void FixAddOn(Action<bool> done);
    }

    public interface IBTLEScannerExtendedIOS : IBTLEScanner
    {
        bool IsBackgroundingEnabled { get; }
        void RequestEnableBackgrounding();
    }
}

namespace Garsaro.Helpers
{
    public interface IScanDataUploader
    {
        long MaxPayload { get; }
        double LastRatio { get; set; }
        Task<ScanDataUploadResult> Upload(byte[] data, string serverUrl = null);
        Task<ScanDataUploadResult> UploadDirect(AssetRecord[] result, LocationInfo location, CancellationToken cancel, string serverUrl = null);
        void BackgroundUpload(DetectorInfo info, Action<bool> done, Func<bool> connectedToWifi);
        void ClearTransmissionFiles();
    }
}

namespace Garsaro.MobileApp.Shared.Interfaces
{
    public interface ICrossLooper
    {
        void InvokeAsync(Action<Action> action, Action done);
        void InvokeSync(Action action);
        void Quit();
    }

    public interface ICrossLooperHandler
    {
        bool InvokeRequiered { get; }
        ICrossLooper CreateLooper();
        ICrossLooper GetMainLooper();
    }

    /// What the phone allows, written by the app's platform code.
    public interface IPermissionStatus
    {
        bool CamaraAllowed { get; }
        bool LocationAllowed { get; }
        bool LocationAllowedBackground { get; }
        bool PushAllowed { get; }
        bool StorageAllowed { get; }
        bool GpsEnabled { get; }
        bool GpsSupported { get; }
        bool BluetoothSupported { get; }
        bool BluetoothEnabled { get; }
        bool BackgroundRefreshAllowed { get; }
    }
}
