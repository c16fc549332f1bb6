// Stand-in for the Garsaro server and its language server, which can't be had here: an HTTP server on
// 127.0.0.1 that does the server's part of each call the phone app makes. Not the real server.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using garsaro.shared;
using garsaro.shared.Tools;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Garsaro.ServerStandIn
{
    public class GarsaroServer : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        readonly string _langFolder;

        /// The reports stored, in the order they came.
        public List<DetectorInfoMobile> Reports { get; } = new List<DetectorInfoMobile>();
        /// The crash reports received.
        public List<string> Crashes { get; } = new List<string>();
        /// The errors that parsing the reports gave.
        public List<Exception> ParseErrors { get; } = new List<Exception>();

        public string Address { get; }

        public GarsaroServer(int port, string langFolder = null)
        {
            _langFolder = langFolder ?? Path.Combine(AppContext.BaseDirectory, "lang");
            Address = "http://127.0.0.1:" + port;
            _listener.Prefixes.Add(Address + "/");
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(Serve);
        }

        public void Dispose()
        {
            _listener.Close();
        }

        async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Handle(ctx));
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            int status = 200;
            string answer;
            try
            {
                var path = req.Url.AbsolutePath;
                var body = ReadBody(req);
                if (path == "/api/mobilebin" && req.QueryString["action"] == "uploadscandata"
                    || path == "/mobileapi.ashx" && req.QueryString["action"] == "manualregistration")
                    answer = StoreReports(body, req.QueryString["localtime"]);
                else if (path == "/getlang.ashx")
                    answer = Language(req.QueryString["c"], req.QueryString["md5"]);
                else if (path.EndsWith("/languagelist.json"))
                    answer = File.ReadAllText(Path.Combine(_langFolder, "languagelist.json"));
                else if (path == "/registercrash.ashx")
                {
                    lock (Crashes) Crashes.Add(Encoding.UTF8.GetString(body));
                    answer = "{}";
                }
                else
                {
                    status = 404;
                    answer = "{\"error\":\"not found\"}";
                }
            }
            catch (Exception e)
            {
                status = e is FileNotFoundException ? 404 : 400;
                answer = JsonConvert.SerializeObject(new { error = e.Message });
            }
            var data = Encoding.UTF8.GetBytes(answer);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json";
            ctx.Response.OutputStream.Write(data, 0, data.Length);
            ctx.Response.Close();
        }

        static byte[] ReadBody(HttpListenerRequest req)
        {
            var ms = new MemoryStream();
            req.InputStream.CopyTo(ms);
            return ms.ToArray();
        }

        /// A deflated body holds the mobile bag (2-byte length first) and a JSON array of reports;
        /// a plain JSON body is one report.
        string StoreReports(byte[] body, string localtime)
        {
            var offset = localtime.TryParseDateTime().TimeOffsetInSeconds();
            JToken reports;
            MobileBag bag = null;
            if (body.Length > 0 && body[0] == (byte)'{')
            {
                reports = JToken.Parse(Encoding.UTF8.GetString(body));
            }
            else
            {
                var plain = new MemoryStream();
                using (var inflate = new DeflateStream(new MemoryStream(body), CompressionMode.Decompress))
                    inflate.CopyTo(plain);
                var data = plain.ToArray();
                int bagLength = BitConverter.ToUInt16(data, 0);
                bag = new MobileBag();
                bag.SetBytes(data.Skip(2).Take(bagLength).ToArray());
                reports = JToken.Parse(Encoding.UTF8.GetString(data, 2 + bagLength, data.Length - 2 - bagLength));
            }
            var list = (reports is JArray a ? a.Children<JObject>().ToList() : new List<JObject> { (JObject)reports })
                .Select(r => r.ParseDetectorInfoMobile(offset, e => { lock (ParseErrors) ParseErrors.Add(e); }))
                .ToList();
            lock (Reports) Reports.AddRange(list);
            return JsonConvert.SerializeObject(new
            {
                stored = list.Count,
                garsaros = list.Sum(r => r.GarsaRosFound),
                customer = bag?.C,
                detector = bag?.P,
            });
        }

        string Language(string code, string md5)
        {
            var text = File.ReadAllText(Path.Combine(_langFolder, Path.GetFileName(code) + ".json"));
            return (string)JObject.Parse(text)["md5"] == md5 ? "{}" : text;
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            using (var server = new GarsaroServer(port))
            {
                server.Start();
                Console.WriteLine("Garsaro server stand-in listening on " + server.Address + " (Ctrl+C to stop)");
                var stop = new System.Threading.ManualResetEventSlim(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
                stop.Wait();
            }
        }
    }
}
