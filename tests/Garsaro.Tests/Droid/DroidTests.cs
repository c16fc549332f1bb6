using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.App.Admin;
using Android.Bluetooth;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Android.Net;
using Android.OS;
using Garsaro.Droid.Implementation;
using Garsaro.Droid.Shared.CrossPlatform;
using Garsaro.Droid.Shared.Helpers;
using Garsaro.Helpers;
using Garsaro.Interfaces;
using Garsaro.MobileApp.Shared.Interfaces;
using Xunit;
using AddOnState = Garsaro.Helpers.AddOnState;

namespace Garsaro.Tests.Droid
{
    public class D1_PlatformResolver
    {
        public D1_PlatformResolver() => Platform.Ensure();

        [Fact]
        public void D1_CreatesRegisteredImplementations()
        {
            var r = new PlatformResolver("Android 10");
            Assert.IsType<Garsaro.Droid.CrossPlatform.CrossFileSystem>(r.Create<ICrossFileSystem>());
            Assert.Same(r.Create<ICrossLooperHandler>(), r.Create<ICrossLooperHandler>());
            Assert.NotSame(r.Create<ICrossLooperHandler>(PlatformResolveType.ResolveNewInstance), r.Create<ICrossLooperHandler>(PlatformResolveType.ResolveNewInstance));
            Assert.IsType<Garsaro.Helpers.NetStandard.CrossPlatform.CrossDns>(r.Create<ICrossDns>());
            r.RegisterExtraAssembly(typeof(D1_PlatformResolver).Assembly);
            Assert.IsType<TestScanner>(r.Create<IBTLEScanner>());
            Assert.Null(r.Create<IDisposable>());
            Assert.Equal("Android 10", r.OS);
            Assert.Equal("Android", r.Platform);
            Assert.False(r.HttpAutomaticUnzip);
        }

        [Fact]
        public void D1_StateChangesAreRaised()
        {
            var r = new PlatformResolver("Android");
            var states = new List<NanoAppState>();
            r.StateChange += (s, st) => states.Add(st);
            r.OnStateChange(NanoAppState.Background);
            Assert.True(r.InBackground);
            r.OnStateChange(NanoAppState.Foreground);
            Assert.False(r.InBackground);
            Assert.Equal(new[] { NanoAppState.Background, NanoAppState.Foreground }, states);
        }
    }

    public class D2_Files
    {
        public D2_Files() => Platform.Ensure();

        [Fact]
        public void D2_FileSystemInTheAppsFolder()
        {
            var fs = new Garsaro.Droid.CrossPlatform.CrossFileSystem();
            Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Caches"), fs.CacheFolder);
            var dir = Path.Combine(fs.CacheFolder, "d2");
            fs.CreateDir(dir);
            Assert.True(fs.DirectoryExists(dir));
            var f = Path.Combine(dir, "x");
            using (var s = fs.OpenWrite(f)) s.Write(new byte[] { 1, 2 });
            using (var s = fs.OpenWrite(f, true)) s.Write(new byte[] { 3 });
            using (var s = fs.OpenRead(f)) Assert.Equal(3, s.Length);
            using (var s = fs.OpenWrite(f)) s.Write(new byte[] { 9 });
            using (var s = fs.OpenRead(f)) Assert.Equal(1, s.Length);
            Assert.Equal(new[] { f }, fs.ListFiles(dir));
            Assert.Contains(dir, fs.ListDirectories(fs.CacheFolder));
            fs.DeleteFile(f);
            Assert.False(fs.FileExists(f));
            Assert.Equal(Path.DirectorySeparatorChar, fs.PathDelimiter());
            Assert.Throws<FileNotFoundException>(() => fs.OpenRead(f));
        }
    }

    public class D3_Loopers
    {
        [Fact]
        public void D3_LooperRunsPostedWorkInOrderOnItsThread()
        {
            var handler = new CrossLooperHandler();
            var looper = handler.CreateLooper();
            var seen = new List<int>();
            var done = new ManualResetEventSlim();
            for (int i = 0; i < 5; i++)
            {
                int n = i;
                looper.InvokeAsync(d => { seen.Add(n); d?.Invoke(); }, n == 4 ? (Action)done.Set : null);
            }
            Assert.True(done.Wait(5000));
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, seen);

            int looperThread = 0;
            looper.InvokeSync(() => looperThread = Thread.CurrentThread.ManagedThreadId);
            Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, looperThread);
            bool inner = false;
            looper.InvokeSync(() => looper.InvokeSync(() => inner = Thread.CurrentThread.ManagedThreadId == looperThread));
            Assert.True(inner);

            looper.Quit();
            var after = new ManualResetEventSlim();
            looper.InvokeAsync(d => after.Set(), null);
            Assert.False(after.Wait(200));
        }

        [Fact]
        public void D3_MainLooperAndInvokeRequired()
        {
            var handler = new CrossLooperHandler();
            Assert.True(handler.InvokeRequiered);
            bool onMain = true;
            handler.GetMainLooper().InvokeSync(() => onMain = handler.InvokeRequiered);
            Assert.False(onMain);
        }
    }

    public class D4_ServiceBinding
    {
        static readonly ComponentName Addon = new ComponentName(Garsaro.Droid.DroidConsts.BackgroundApp, Garsaro.Droid.DroidConsts.BackgroundServiceClass);

        [Fact]
        public void D4_ConnectsToTheAddOnServiceAndMessagesIt()
        {
            var ctx = Platform.NewDevice();
            var received = new TaskCompletionSource<int>();
            MessageHandler service = null;
            var created = new ManualResetEventSlim();
            new Handler(Looper.MainLooper).Post(() => { service = new MessageHandler { OnHandleMessage = m => received.TrySetResult(m.What) }; created.Set(); });
            Assert.True(created.Wait(5000));
            ctx.RegisterService(Addon, new Messenger(service).Binder);

            var states = new List<ServiceConnectionState>();
            var connected = new ManualResetEventSlim();
            var disconnected = new ManualResetEventSlim();
            var looper = new CrossLooperHandler().CreateLooper();
            var h = new ServiceConnectionHandler(ctx, looper, Addon.PackageName, Addon.ClassName);
            h.ConnectionStatusChanged += (s, st) => { states.Add(st); if (st == ServiceConnectionState.Connected) connected.Set(); if (st == ServiceConnectionState.Disconnected) disconnected.Set(); };
            h.Connect();
            Assert.True(connected.Wait(5000));
            h.Messenger.Send(new Message { What = Garsaro.Droid.DroidConsts.BackgroundMessageScan });
            Assert.True(received.Task.Wait(5000));
            Assert.Equal(9001, received.Task.Result);

            ctx.StopRegisteredService(Addon);
            Assert.True(disconnected.Wait(5000));
            Assert.Null(h.Messenger);
            Assert.Equal(new[] { ServiceConnectionState.Connecting, ServiceConnectionState.Connected, ServiceConnectionState.Disconnected }, states);

            connected.Reset();
            ctx.RegisterService(Addon, new Messenger(service).Binder);
            h.Connect();
            Assert.True(connected.Wait(5000));
            Assert.NotNull(h.Messenger);
            var settled = new ManualResetEventSlim();
            looper.InvokeAsync(() => settled.Set());
            Assert.True(settled.Wait(5000));
            Assert.Equal(new[] { ServiceConnectionState.Connecting, ServiceConnectionState.Connected, ServiceConnectionState.Disconnected, ServiceConnectionState.Connecting, ServiceConnectionState.Connected }, states);

            var cts = new CancellationTokenSource();
            h.Run(cts.Token);
            cts.Cancel();
            var ran = new ManualResetEventSlim();
            looper.InvokeAsync(() => ran.Set());
            Assert.False(ran.Wait(200));
        }

        [Fact]
        public void D4_ServiceThatWontBindIsDisconnectedAndConnectTriesAgain()
        {
            var ctx = Platform.NewDevice();
            var states = new List<ServiceConnectionState>();
            var looper = new CrossLooperHandler().CreateLooper();
            var h = new ServiceConnectionHandler(ctx, looper, Addon.PackageName, Addon.ClassName);
            h.ConnectionStatusChanged += (s, st) => states.Add(st);
            h.Connect();
            h.Connect();
            looper.InvokeSync(() => { });
            Assert.Equal(new[] { ServiceConnectionState.Connecting, ServiceConnectionState.Disconnected, ServiceConnectionState.Connecting, ServiceConnectionState.Disconnected }, states);
            Assert.Null(h.Messenger);
        }
    }
}
