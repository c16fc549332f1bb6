using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using garsaro.shared;
using garsaro.shared.Attributes;
using garsaro.shared.BaseClasses;
using garsaro.shared.System;
using garsaro.shared.Tools;
using MongoDB.Bson;
using Newtonsoft.Json;
using Xunit;

namespace Garsaro.Tests.Shared
{
    public class S19_Gates
    {
        [Fact]
        public void S19_OnlyOneCallerGetsTheGate()
        {
            var g = new BoolGate();
            Assert.True(g.Enter());
            Assert.False(g.Enter());
            Assert.True(g);
            Assert.True(g.Leave());
            Assert.False(g.Leave());
            Assert.False(g);
            Assert.False(new BoolGate(true).Enter());
        }

        [Fact]
        public async Task S19_AsyncGateHandsOverInOrderAndAquireLock()
        {
            var g = new BoolGateAsync();
            Assert.True(await g.EnterAsync());
            var second = g.EnterAsync();
            var third = g.EnterAsync();
            Assert.False(second.IsCompleted);
            g.Leave();
            Assert.True(second.IsCompleted);
            Assert.False(third.IsCompleted);
            g.Leave();
            g.Leave();
            Assert.False(g);

            using (await g.AquireLock())
            {
                Assert.True(g);
                Assert.False(g.Enter());
            }
            Assert.False(g);
        }

        [Fact]
        public async Task S19_ObservableGateReportsChangesAndSkipsCancelledWaiters()
        {
            var changes = new List<bool>();
            var g = new BoolGateObservable(changes.Add);
            Assert.True(await g.EnterAsync());
            var cts = new CancellationTokenSource();
            var cancelled = g.EnterAsync(cts.Token);
            var waiting = g.EnterAsync();
            cts.Cancel();
            Assert.False(await cancelled);
            Assert.True(g.Leave());
            Assert.True(await waiting);
            Assert.True(g.Leave());
            Assert.False(g);
            Assert.False(g.Leave());
            Assert.Equal(new[] { true, false }, changes);
        }

        [Fact]
        public void S19_AWaiterQueuedWhileTheHolderLeavesStillEnters()
        {
            const int rounds = 20000;
            var gates = Enumerable.Range(0, rounds).Select(i => new BoolGateAsync(true)).ToArray();
            var observables = Enumerable.Range(0, rounds).Select(i => new BoolGateObservable(true)).ToArray();
            var waiters = new List<Task<bool>>();
            var barrier = new Barrier(2);
            var entering = new Thread(() =>
            {
                for (int i = 0; i < rounds; i++)
                {
                    barrier.SignalAndWait();
                    waiters.Add(gates[i].EnterAsync());
                    waiters.Add(observables[i].EnterAsync());
                }
            });
            var leaving = new Thread(() =>
            {
                for (int i = 0; i < rounds; i++)
                {
                    barrier.SignalAndWait();
                    gates[i].Leave();
                    observables[i].Leave();
                }
            });
            entering.Start();
            leaving.Start();
            entering.Join();
            leaving.Join();
            Assert.All(waiters, w => Assert.True(w.IsCompleted && w.Result));
        }
    }

    public class S20_Concurrency
    {
        [Fact]
        public async Task S20_LimiterQueuesUntilDone()
        {
            var limiter = new ConcurrencyLimiter<int>(1);
            Action releaseFirst = null;
            var first = limiter.CreateNew(done => { releaseFirst = done; return Task.FromResult(1); });
            int secondStarted = 0;
            var second = limiter.CreateNew(done => { secondStarted++; done(); return Task.FromResult(2); });
            Assert.Equal(1, await first);
            Assert.False(second.IsCompleted);
            Assert.Equal(0, secondStarted);
            releaseFirst();
            Assert.Equal(2, await second);
            Assert.Equal(3, await limiter.CreateNew(done => { done(); return Task.FromResult(3); }));

            await Assert.ThrowsAsync<InvalidOperationException>(() => limiter.CreateNew(done => throw new InvalidOperationException()));
            var afterFailure = limiter.CreateNew(done => { done(); return Task.FromResult(4); });
            Assert.True(afterFailure.IsCompleted);
        }

        [Fact]
        public async Task S20_ThreadQueueRunsAtMostMaxAtOnce()
        {
            var q = new LimittedThreadQueue(2);
            int running = 0, peak = 0;
            var tasks = Enumerable.Range(0, 6).Select(i => q.Submit<int, int>(n =>
            {
                var now = Interlocked.Increment(ref running);
                lock (q) peak = Math.Max(peak, now);
                Thread.Sleep(30);
                Interlocked.Decrement(ref running);
                return n * n;
            }, i, CancellationToken.None)).ToList();
            Assert.Equal(new[] { 0, 1, 4, 9, 16, 25 }, await Task.WhenAll(tasks));
            Assert.Equal(2, peak);

            var failing = q.Submit<int, int>(n => throw new InvalidOperationException("x"), 0, CancellationToken.None);
            await Assert.ThrowsAsync<InvalidOperationException>(() => failing);
            var cts = new CancellationTokenSource();
            cts.Cancel();
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => q.Submit<int, int>(n => n, 1, cts.Token));
        }

        class Worker { public string Name; public int Jobs; }
        interface IWorkerView { }

        [Fact]
        public void S20_ConcurrentListWrapsItsMembers()
        {
            var list = new ConcurrentList<Worker, Worker>();
            var a = list.Add(() => new Worker { Name = "a" });
            var bWorker = new Worker { Name = "b" };
            list.Add(ConcurrentList<Worker, Worker>.Wrap(bWorker));
            a.Update(w => w.Jobs++);
            Assert.Equal(1, a.Read(w => w.Jobs));
            Assert.Equal(2, list.Count);
            Assert.Equal("b", list[1].Read(w => w.Name));
            Assert.Same(a, list.Find(o => o.Read(w => w.Jobs == 1)));
            Assert.Single(list.FindAll(o => o.Read(w => w.Name == "b")));
            string found = null;
            list.Find(o => o.Read(w => w.Name == "b"), o => found = o.Read(w => w.Name));
            Assert.Equal("b", found);
            Assert.True(a.Equals(list.First()));
            Assert.True(list.Remove(bWorker));
            Assert.False(list.Remove(bWorker));
            Assert.Equal(1, list.RemoveAll(o => true));
            Assert.Empty(list);
        }
    }

    public class S21_ByteArrays
    {
        [Fact]
        public void S21_AppendAndBuilder()
        {
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, new byte[] { 1 }.Append(new byte[] { 2, 3 }, new byte[0], new byte[] { 4 }));
            Assert.Equal(new byte[] { 5, 6 }, new List<byte[]> { new byte[] { 5 }, new byte[] { 6 } }.Append());
            var b = new ByteArrayBuilder(4);
            Assert.Empty(b.ToArray());
            var expected = new List<byte>();
            for (byte i = 0; i < 7; i++)
            {
                var part = Enumerable.Range(i, i % 3 + 1).Select(n => (byte)n).ToArray();
                b.Append(part);
                expected.AddRange(part);
            }
            var big = new byte[] { 50, 51, 52, 53, 54 };
            b.Append(big);
            b.Append(new byte[] { 60 });
            expected.AddRange(big);
            expected.Add(60);
            Assert.Equal(expected, b.ToArray());
            Assert.Equal(50, big[0]);
            Assert.Equal(new byte[] { 2, 3 }, new byte[] { 1, 2, 3 }.Slice(1));
            Assert.Equal(new byte[] { 2 }, new byte[] { 1, 2, 3 }.Cut(1, 1));
        }
    }

    public class S22_Bson
    {
        public class Doc
        {
            public ObjectId Id { get; set; }
            public string Name { get; set; }
            public object Any { get; set; }
        }

        [Fact]
        public void S22_SerialiseAndDeserialiseEveryWay()
        {
            var doc = new Doc { Id = ObjectId.GenerateNewId(), Name = "gate", Any = new MobileBag { C = "c" } };
            var bytes = BsonConvert.SerializeObject(doc, typeof(Doc));
            var typed = BsonConvert.DeserializeObject<Doc>(bytes);
            Assert.Equal(doc.Id, typed.Id);
            Assert.Equal("gate", typed.Name);
            Assert.Equal("c", Assert.IsType<MobileBag>(typed.Any).C);
            Assert.Equal(doc.Id, ((Doc)BsonConvert.DeserializeObject(bytes, typeof(Doc))).Id);

            var ms = new MemoryStream();
            BsonConvert.SerializeObject(doc, typeof(Doc), ms);
            Assert.Equal(bytes, BsonConvert.GetBuffer(ms));
            ms.Position = 0;
            Assert.Equal("gate", BsonConvert.DeserializeObject<Doc>(ms).Name);
            ms.Position = 0;
            Assert.Equal("gate", ((Doc)BsonConvert.DeserializeObject(ms, typeof(Doc))).Name);
        }
    }

    public class S23_ExceptionsAsJson
    {
        [Fact]
        public void S23_NanoExceptionRoundTrips()
        {
            var json = JsonConvert.SerializeObject(new NanoException("Gate offline", "errors.gate.offline"));
            Assert.Equal("{\"$type\":\"garsaro.shared.NanoException, garsaro.shared\",\"Message\":\"Gate offline\",\"ErrorKey\":\"errors.gate.offline\"}", json);
            var back = JsonConvert.DeserializeObject<NanoException>(json);
            Assert.Equal("Gate offline", back.Message);
            Assert.Equal("errors.gate.offline", back.ErrorKey);
            Assert.Equal("errors.generic", new NanoException("x").ErrorKey);
            Assert.Null(JsonConvert.DeserializeAnonymousType("{\"Status\":\"ok\",\"Error\":null}", new { Status = "", Error = (NanoException)null }).Error);
        }
    }

    public class S24_StoredObjects
    {
        class MemoryContext : CustomerContextBase
        {
            long _version = 41;
            public List<Tuple<Type, object>> Saved = new List<Tuple<Type, object>>();
            public override object SaveObject<T>(T obj) { Saved.Add(Tuple.Create(typeof(T), (object)obj)); return obj.MongoCollectionName(); }
            public override long NewVersion() => ++_version;
        }

        [Fact]
        public void S24_SaveVersionsAndStoresThroughEachType()
        {
            var ctx = new MemoryContext();
            var detector = new Detector();
            var location = new Location();
            var tag = new GarsaRo();
            var groups = new UserGroupRoot();
            Assert.Equal("Detectors", detector.Save(ctx));
            Assert.Equal("References", location.Save(ctx));
            Assert.Equal("GarsaRos", tag.Save(ctx));
            Assert.Equal("UserGroups", groups.Save(ctx));
            Assert.Equal(new[] { typeof(Detector), typeof(Reference), typeof(MongoObjectBase), typeof(UserGroupRoot) }, ctx.Saved.Select(s => s.Item1));
            Assert.Equal(42, detector.Version);
            Assert.Equal(43, location.Version);
            Assert.Equal(44, groups.Version);
        }

        [Fact]
        public void S24_CollectionNamesAndIds()
        {
            Assert.Equal("References", typeof(User).MongoCollectionName());
            Assert.Equal(typeof(Reference), new User().MongoCollectionBaseType());
            Assert.Null(typeof(ServiceData).MongoCollectionName());
            Assert.Null(new GarsaRo().IdStr);
            var id = ObjectId.GenerateNewId();
            Assert.Equal(id.ToString(), new GarsaRo { Id = id }.IdStr);
            var sub = new ServiceDataOneshot();
            Assert.NotEqual(ObjectId.Empty, sub.Id);
            Assert.Equal(sub.Id, sub.Id);
        }

        public class Ids
        {
            [JsonConverter(typeof(ObjectIdConverter))]
            public ObjectId Id { get; set; }
            [JsonConverter(typeof(NullableObjectIdConverter))]
            public ObjectId? Maybe { get; set; }
            [JsonConverter(typeof(DictionaryObjectConverter))]
            public Dictionary<ObjectId, int> Counts { get; set; }
            [JsonConverter(typeof(DictionaryObjectConverter))]
            public Dictionary<int, string> Names { get; set; }
        }

        [Fact]
        public void S24_ObjectIdAndDictionaryConverters()
        {
            var id = ObjectId.GenerateNewId();
            var settings = new JsonSerializerSettings { Converters = { new ObjectIdConverter() } };
            var json = JsonConvert.SerializeObject(new Ids { Id = id, Maybe = id, Counts = new Dictionary<ObjectId, int> { { id, 3 } }, Names = new Dictionary<int, string> { { 7, "seven" } } }, settings);
            var back = JsonConvert.DeserializeObject<Ids>(json, settings);
            Assert.Equal(id, back.Id);
            Assert.Equal(id, back.Maybe);
            Assert.Equal(3, back.Counts[id]);
            Assert.Equal("seven", back.Names[7]);

            var empty = JsonConvert.DeserializeObject<Ids>("{\"Id\":null,\"Maybe\":null,\"Names\":{}}");
            Assert.Equal(ObjectId.Empty, empty.Id);
            Assert.Null(empty.Maybe);
            Assert.Empty(empty.Names);
            Assert.Contains("\"Maybe\":null", JsonConvert.SerializeObject(new Ids()));
        }
    }

    public class S25_Bags
    {
        [Fact]
        public void S25_PackAndUnpack()
        {
            var c = ObjectId.GenerateNewId().ToString();
            var p = ObjectId.GenerateNewId().ToString();
            var mobile = new MobileBag();
            mobile.SetBytes(new MobileBag { C = c, P = p }.GetBytes());
            Assert.Equal(c, mobile.C);
            Assert.Equal(p, mobile.P);
            var unpacked = new MobileBag();
            unpacked.SetPacked(c + p);
            Assert.Equal(p, unpacked.P);

            var service = new ServiceBag();
            service.SetBytes(new ServiceBag { C = c, S = p }.GetBytes());
            Assert.Equal(c, service.C);
            Assert.Equal(p, service.S);
            Assert.Throws<ArgumentOutOfRangeException>(() => new ServiceBag().SetBytes(new byte[10]));
        }
    }

    public class S27_Users
    {
        [Fact]
        public void S27_ExternalUserAndFullName()
        {
            var ext = GlobalConsts.GetExternalUser();
            Assert.Same(ext, GlobalConsts.GetExternalUser());
            Assert.Equal(ObjectId.Parse(GlobalConsts.ExternalUserObjectId), ext.Id);
            Assert.Equal("External User", ext.FullName);
            Assert.Equal("Ann B Smith", new User { FirstName = "Ann", MiddleName = "B", LastName = "Smith" }.FullName);
            Assert.Equal("Ann", new User { FirstName = "Ann" }.FullName);
        }
    }
}
