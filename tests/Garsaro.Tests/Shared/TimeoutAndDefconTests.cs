using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using garsaro.shared;
using garsaro.shared.BaseClasses;
using garsaro.shared.defcon;
using garsaro.shared.Tools;
using Xunit;

namespace Garsaro.Tests.Shared
{
    public class S3_Timeouts
    {
        [Fact]
        public void S3_CallbacksFireOnceInTimeOrder()
        {
            var h = new TimeoutHandlerBase();
            var fired = new List<object>();
            var all = new CountdownEvent(3);
            Action<object, object> cb = (handle, state) => { lock (fired) fired.Add(state); all.Signal(); };
            h.Schedule(DateTime.UtcNow.AddDays(60), cb, "far");
            h.Timeout(150, cb, "c");
            h.Schedule(DateTime.UtcNow.AddMilliseconds(50), cb, "a");
            h.Schedule(DateTimeOffset.UtcNow.AddMilliseconds(100), cb, "b");
            Assert.True(all.Wait(3000));
            Thread.Sleep(200);
            Assert.Equal(new object[] { "a", "b", "c" }, fired);
        }

        [Fact]
        public void S3_CancelResubmitAndCancelAll()
        {
            var h = new TimeoutHandlerBase();
            var fired = new List<object>();
            Action<object, object> cb = (handle, state) => { lock (fired) fired.Add(state); };
            var cancelled = h.Timeout(100, cb, "cancelled");
            var moved = h.Timeout(100, cb, "moved");
            h.Timeout(200, cb, "kept");
            var viaHandle = h.Timeout(100, cb, "viaHandle");
            h.CancelTimeout(cancelled);
            viaHandle.Cancel();
            moved.Resubmit(2500);
            Assert.True(SpinWait.SpinUntil(() => fired.Count > 0, 2000));
            Assert.Equal(new object[] { "kept" }, fired);
            Assert.True(SpinWait.SpinUntil(() => fired.Count > 1, 5000));
            Assert.Equal(new object[] { "kept", "moved" }, fired);

            h.Timeout(100, cb, "late");
            h.CancelAll();
            Thread.Sleep(300);
            Assert.Equal(2, fired.Count);
        }
    }

    public class S9_Defcon
    {
        class Store : CustomerContextBase
        {
            public List<object> Saved = new List<object>();
            long _version;
            public override object SaveObject<T>(T obj) { Saved.Add(obj); return typeof(T); }
            public override long NewVersion() => ++_version;
        }

        [Fact]
        public void S9_IncidentTypesAndDoneAreComplementary()
        {
            var status = MobileStatus.iOS_Bt_Off | MobileStatus.iOS_Old_App;
            Assert.Equal(new[] { IncidentType.iOS_Bt_Off, IncidentType.iOS_Old_App }, status.IncidentTypes());
            var done = status.IncidentTypesDone().ToList();
            Assert.Equal(11, done.Count);
            Assert.DoesNotContain(IncidentType.iOS_Bt_Off, done);
            Assert.Contains(IncidentType.Droid_Addon_Missing, done);
            Assert.Contains(IncidentType.Droid_Addon_Permissions, MobileStatus.Droid_Addon_Permissions.IncidentTypes());
            Assert.Empty(MobileStatus.DeviceiOS.IncidentTypes());
            var droid = MobileStatus.Droid_Gps_Off | MobileStatus.Droid_Bt_Failure;
            Assert.Equal(new[] { IncidentType.Droid_Bt_Failure, IncidentType.Droid_Gps_Off }, droid.IncidentTypes());
            Assert.Contains(IncidentType.iOS_Gps_Off, droid.IncidentTypesDone());
        }

        [Fact]
        public void S9_ResolveRunsResolverAndSaveStoresAsIncident()
        {
            int resolved = 0;
            var incident = new DefconIncident(() => resolved++) { Type = IncidentType.Droid_Gps_Off };
            incident.Resolve();
            new DefconIncident().Resolve();
            Assert.Equal(1, resolved);

            var store = new Store();
            Assert.Equal(typeof(DefconIncident), incident.Save(store));
            Assert.Same(incident, store.Saved.Single());
            Assert.Equal("Defcons", incident.CollectionName);
        }
    }
}
