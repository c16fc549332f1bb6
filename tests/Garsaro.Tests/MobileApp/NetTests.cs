using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Garsaro.Helpers;
using Garsaro.Helpers.NetStandard.CrossPlatform;
using Garsaro.Interfaces;
using Garsaro.Shared.Internal;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Garsaro.Tests.MobileApp
{
    public class M8_Http
    {
        public M8_Http() => Platform.Ensure();

        /// A loopback server that answers /deflate with deflated text and echoes any other body.
        static HttpListener Serve(out string address)
        {
            address = "http://127.0.0.1:" + Platform.FreePort() + "/";
            var l = new HttpListener();
            l.Prefixes.Add(address);
            l.Start();
            Task.Run(async () =>
            {
                while (l.IsListening)
                {
                    var ctx = await l.GetContextAsync();
                    var body = new MemoryStream();
                    ctx.Request.InputStream.CopyTo(body);
                    ctx.Response.AddHeader("X-Gate", ctx.Request.ContentType ?? "none");
                    if (ctx.Request.Url.AbsolutePath == "/deflate")
                        using (var d = new DeflateStream(ctx.Response.OutputStream, CompressionLevel.Fastest, true))
                            d.Write(Encoding.UTF8.GetBytes("packed"));
                    else
                        ctx.Response.OutputStream.Write(body.ToArray());
                    ctx.Response.Close();
                }
            });
            return l;
        }

        [Fact]
        public async Task M8_GetPostDeflateAndHeaders()
        {
            using var l = Serve(out var address);
            using var c = new Garsaro.Helpers.Webhelpers.CrossHttpClient(TimeSpan.FromSeconds(5));
            Assert.Equal(TimeSpan.FromSeconds(5), c.Timeout);
            Assert.Equal("packed", Encoding.UTF8.GetString(await c.GetAsync(address + "deflate", true)));
            Assert.Equal("packed", Encoding.UTF8.GetString(await c.GetAsync(address + "deflate", CancellationToken.None, true)));
            Assert.Equal(new byte[] { 1, 2 }, await c.PostAsync(address + "echo", new byte[] { 1, 2 }));
            var r = await c.PostResponseAsync(address + "echo", Encoding.UTF8.GetBytes("{}"), false, "application/json");
            Assert.Equal("application/json", r["X-Gate"].Single());
            Assert.Equal("{}", Encoding.UTF8.GetString(r.Data));
            Assert.Null(r["Nothing"]);
            Assert.Equal("application/octet-stream", (await c.PostResponseAsync(address + "x", new byte[1], CancellationToken.None))["X-Gate"].Single());
            Assert.Equal("none", (await c.GetResponseAsync(address + "x", CancellationToken.None))["X-Gate"].Single());
            Assert.Equal("packed", Encoding.UTF8.GetString(await c.PostAsync(address + "deflate", new byte[0], CancellationToken.None, true)));
            await Assert.ThrowsAsync<System.Net.Http.HttpRequestException>(() => c.GetAsync("http://127.0.0.1:" + Platform.FreePort() + "/"));
            var cts = new CancellationTokenSource();
            cts.Cancel();
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => c.GetAsync(address, cts.Token));
        }

        [Fact]
        public void M8_ResponseMergesHeadersAndUrlEncode()
        {
            var r = new CrossHttpResponse(new byte[0], new[]
            {
                new KeyValuePair<string, IEnumerable<string>>("Content-Type", new[] { "text/plain" }),
                new KeyValuePair<string, IEnumerable<string>>("Set", new[] { "a" }),
                new KeyValuePair<string, IEnumerable<string>>("Set", new[] { "b" }),
            });
            Assert.Equal("text/plain", r.ContentType);
            Assert.Equal(new[] { "a", "b" }, r["Set"]);
            Assert.Equal(2, r.Count);
            Assert.Equal("2026-12-10T10%3A00%3A00%2B01%3A00", Garsaro.Helpers.Webhelpers.HttpUtillity.UrlEncode("2026-12-10T10:00:00+01:00"));
        }
    }

    public class M9_Crypto
    {
        [Fact]
        public void M9_BytesAndStringsRoundTrip()
        {
            ICrossCryptation c = new CrossCryptation();
            var salt = Encoding.UTF8.GetBytes("garsaro-salt");
            var cipher = c.Encrypt("8C:02 found", "pw", salt);
            Assert.NotEqual("8C:02 found", cipher);
            Assert.Equal("8C:02 found", c.Decrypt(cipher, "pw", salt));
            Assert.Equal(new byte[] { 1, 2, 3 }, c.Decrypt(c.Encrypt(new byte[] { 1, 2, 3 }, "k", salt), "k", salt));
            Assert.Equal(garsaro.shared.System.NanoCryptation.Encrypt(new byte[] { 9 }, "k", salt), c.Encrypt(new byte[] { 9 }, "k", salt));
            Assert.ThrowsAny<System.Security.Cryptography.CryptographicException>(() => c.Decrypt(cipher, "other", salt));
        }
    }

    public class M10_StreamsAndTcp
    {
        public M10_StreamsAndTcp() => Platform.Ensure();

        [Fact]
        public void M10_TcpClientToALoopbackListener()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var echo = Task.Run(() =>
            {
                using var s = listener.AcceptTcpClient();
                var buf = new byte[4];
                var n = s.GetStream().Read(buf, 0, 4);
                s.GetStream().Write(buf.Reverse().ToArray(), 0, n);
            });
            var client = ServiceHelper.NewTcpClient;
            Assert.IsType<CrossTcpClient>(client);
            client.NoDelay = true;
            client.ReceiveTimeout = 5000;
            client.Connect("127.0.0.1", port);
            Assert.True(client.Connected);
            Assert.True(client.NoDelay);
            using (var stream = client.GetStream().AsStream())
            {
                stream.Write(new byte[] { 1, 2, 3, 4 }, 0, 4);
                var back = new byte[4];
                Assert.Equal(4, stream.Read(back, 0, 4));
                Assert.Equal(new byte[] { 4, 3, 2, 1 }, back);
                Assert.True(stream.CanRead);
                Assert.False(stream.CanSeek);
            }
            echo.Wait();
            client.Close();
            listener.Stop();
            Assert.IsType<CrossTcpClient>(new CrossTcpClientManager().Create());
        }

        [Fact]
        public void M10_PlainAndDeflateStreams()
        {
            var packed = new MemoryStream();
            using (var d = new DeflateStream(packed, CompressionLevel.Fastest, true))
                d.Write(new byte[] { 5, 6, 7 });
            var s = new CrossStream(new MemoryStream(packed.ToArray()), true);
            var buf = new byte[8];
            Assert.Equal(3, s.Read(buf, 0, 8));
            Assert.Equal(new byte[] { 5, 6, 7 }, buf.Take(3));
            Assert.False(s.CanWrite);

            var plain = new CrossStream(new MemoryStream()).AsStream();
            plain.Write(new byte[] { 1, 2, 3 }, 0, 3);
            plain.Position = 1;
            Assert.Equal(2, plain.ReadByte());
            Assert.Equal(3, plain.Length);
            plain.SetLength(1);
            Assert.Equal(0, plain.Seek(0, SeekOrigin.Begin));
        }
    }

    public class M11_Queues
    {
        [Fact]
        public void M11_ProcessingQueueKeepsOrderAndClears()
        {
            var q = new ProcessingQueue<int>();
            var seen = new List<int>();
            var gate = new ManualResetEventSlim(false);
            var entered = new ManualResetEventSlim(false);
            q.Consume = i => { if (i == 0) { entered.Set(); gate.Wait(); } if (i < 0) throw new InvalidOperationException(); lock (seen) seen.Add(i); };
            for (int i = 0; i < 50; i++)
                q.Enqueue(i);
            gate.Set();
            Assert.True(SpinWait.SpinUntil(() => { lock (seen) return seen.Count == 50; }, 5000));
            Assert.Equal(Enumerable.Range(0, 50), seen);

            gate.Reset();
            seen.Clear();
            entered.Reset();
            q.Enqueue(0);
            q.Enqueue(1);
            entered.Wait();
            q.Clear();
            q.Enqueue(2);
            Thread.Sleep(1000);
            gate.Set();
            Assert.True(SpinWait.SpinUntil(() => { lock (seen) return seen.Contains(2); }, 5000));
            Assert.Equal(new[] { 0, 2 }, seen);

            q.Enqueue(-1);
            Assert.True(SpinWait.SpinUntil(() => { q.Enqueue(3); Thread.Sleep(10); lock (seen) return seen.Contains(3); }, 5000));
        }

        [Fact]
        public void M11_ExecQueueRunsInOrder()
        {
            var q = new ExecQueue<int>();
            var seen = new List<int>();
            for (int i = 0; i < 20; i++)
                q.Exec(n => { lock (seen) seen.Add(n); }, i);
            Assert.True(SpinWait.SpinUntil(() => { lock (seen) return seen.Count == 20; }, 5000));
            Assert.Equal(Enumerable.Range(0, 20), seen);
            Thread.Sleep(50);
            q.Exec(n => { lock (seen) seen.Add(n); }, 99);
            Assert.True(SpinWait.SpinUntil(() => { lock (seen) return seen.Count == 21; }, 5000));
            q.Exec(n => throw new InvalidOperationException(), 0);
            Assert.True(SpinWait.SpinUntil(() => { q.Exec(n => { lock (seen) seen.Add(n); }, 100); Thread.Sleep(10); lock (seen) return seen.Contains(100); }, 5000));
        }

        [Fact]
        public async Task M11_AsyncTriggerResultTimeoutCancelSecondWaiter()
        {
            var t = new AsyncTrigger<string>();
            var waiting = t.Await();
            Assert.Equal(AsyncTrigger<string>.AsyncTriggerResultState.Error, (await t.Await(10)).State);
            t.Trigger("found");
            var r = await waiting;
            Assert.Equal(AsyncTrigger<string>.AsyncTriggerResultState.Ok, r.State);
            Assert.Equal("found", r.Result);
            Assert.Equal(AsyncTrigger<string>.AsyncTriggerResultState.Timeout, (await t.Await(50)).State);
            var cancelled = t.Await(5000);
            Thread.Sleep(50);
            t.CancelWait();
            Assert.Equal(AsyncTrigger<string>.AsyncTriggerResultState.Cancelled, (await cancelled).State);
            t.Trigger("nobody waits");
            Assert.Equal(AsyncTrigger<string>.AsyncTriggerResultState.Timeout, (await t.Await(20)).State);
        }
    }

    public class M12_DynamicJson
    {
        [Fact]
        public void M12_DictionaryByDottedPathAndDefaults()
        {
            dynamic d = new DynamicDictionary<string>(JObject.Parse("{ app: { common: { yes: 'Yes' } }, skip: 'x' }"), t => t.Path == "skip");
            Assert.Equal("Yes", (string)d.app.common.yes);
            Assert.Equal("*NA*", (string)d.app.common.no);
            Assert.Null((string)d.app.none(null));
            Assert.Equal(new[] { "app.common.yes" }, ((DynamicObject)d).GetDynamicMemberNames());

            dynamic withDefault = new DynamicDictionary<int>(new Dictionary<string, int> { { "a.b", 3 } }, true);
            Assert.Equal(3, (int)withDefault.a.b);
            Assert.Equal(3, (int)withDefault.a.b(null));
            Assert.Equal("3", withDefault.a.b.ToString());
            dynamic plain = new DynamicDictionary<int>(new[] { new KeyValuePair<string, int>("n", 1) });
            Assert.Equal(1, (int)plain.n);
        }
    }

    public class M13_Helpers
    {
        class N { public int V; public List<N> K = new List<N>(); }

        [Fact]
        public void M13_TraverseFlattenFindPathArrayEquals()
        {
            var root = new N { V = 1, K = { new N { V = 2, K = { new N { V = 3 } } }, new N { V = 4 } } };
            Assert.Equal(new[] { 1, 4, 2, 3 }, root.Traverse(n => n.K).Select(n => n.V));
            Assert.Equal(new[] { 1, 2, 3 }, root.FindPath(n => n.V == 3, n => n.K).Select(n => n.V));
            Assert.Empty(root.FindPath(n => n.V == 9, n => n.K));
            Assert.Equal(new[] { "r", "r.0", "r.0.0", "r.1" }, root.Flatten(n => n.K.Select((k, i) => new KeyValuePair<string, N>(i.ToString(), k)), "r").Select(kv => kv.Key));
            Assert.Equal(new[] { "a.b", "c" }, JObject.Parse("{a:{b:1},c:2}").Flatten().Select(t => t.Path));
            Assert.True(new[] { 1, 2 }.ArrayEquals(new[] { 2, 1 }));
            Assert.False(new[] { 1, 2 }.ArrayEquals(new[] { 1 }));
            Assert.False(new[] { 1 }.ArrayEquals(null));
            Assert.True(((int[])null).ArrayEquals(null));
        }
    }
}
