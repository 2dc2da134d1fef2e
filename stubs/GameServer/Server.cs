// Stand-in for the game's HTTP server (the real one is not part of this project): listener, routing table and request parsing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using LitJson;

namespace GameServer
{
    /// <summary>
    /// The game's server on 127.0.0.1: every path HttpURLManager maps ("user_find" -> /user/find/, callers append
    /// ids as further segments). Requests are form posts or JSON bodies; the user is found by the
    /// "Authorization: Bearer token" header, else by an access_token field. Replies are JSON computed from the
    /// per-user state kept in memory (see Game.cs), seeded from seed.json.
    /// </summary>
    public partial class Server
    {
        int port;
        HttpListener listener;
        readonly object gate = new object();
        readonly Dictionary<string, Func<Req, JsonData>> routes = new Dictionary<string, Func<Req, JsonData>>();
        readonly HashSet<string> openRoutes = new HashSet<string>();

        /// <summary>The server's clock; daily resets and record times use it (a test may move it).</summary>
        public Func<DateTime> Clock = () => DateTime.Now;

        /// <summary>One line per request when set (the console entry sets Console.Out).</summary>
        public TextWriter Log;

        public string Url { get { return "http://127.0.0.1:" + port; } }

        public Server(int port)
        {
            this.port = port;
            LoadSeed();
            AddRoutes();
        }

        public void Start()
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            listener = new HttpListener();
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            Task.Run(Loop);
        }

        public void Stop()
        {
            if (listener == null)
            {
                return;
            }
            HttpListener l = listener;
            listener = null;
            l.Close();
        }

        static JsonData ReadSeed()
        {
            using (Stream s = typeof(Server).Assembly.GetManifestResourceStream("GameServer.seed.json"))
            using (StreamReader r = new StreamReader(s, Encoding.UTF8))
            {
                return JsonMapper.ToObject(r.ReadToEnd());
            }
        }

        // "task_gain" -> "task/gain"; open routes answer without a user.
        void Route(string key, Func<Req, JsonData> handler, bool open = false)
        {
            string path = key.Replace('_', '/');
            routes[path] = handler;
            if (open)
            {
                openRoutes.Add(path);
            }
        }

        async Task Loop()
        {
            HttpListener l = listener;
            while (l != null && l.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = await l.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Handle(ctx));
            }
        }

        // The WeChat profile photo a bind gives (UserInfo): a blank 1x1 PNG.
        static readonly byte[] photo = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR4nGP4//8/AwAI/AL+p5qgoAAAAABJRU5ErkJggg==");

        void Handle(HttpListenerContext ctx)
        {
            int status = 200;
            string reply;
            string path = ctx.Request.Url.AbsolutePath;
            if (path == "/photo.png")
            {
                ctx.Response.ContentType = "image/png";
                ctx.Response.OutputStream.Write(photo, 0, photo.Length);
                ctx.Response.Close();
                return;
            }
            try
            {
                List<string> segments = new List<string>();
                foreach (string s in path.Split('/'))
                {
                    if (s != "")
                    {
                        segments.Add(Uri.UnescapeDataString(s));
                    }
                }
                // Two-segment keys first (task/gain), then one-segment keys (findWithdraw); the rest are arguments.
                string key = null;
                int used = 0;
                for (int n = Math.Min(2, segments.Count); n > 0 && key == null; n--)
                {
                    string k = string.Join("/", segments.GetRange(0, n));
                    if (routes.ContainsKey(k))
                    {
                        key = k;
                        used = n;
                    }
                }
                if (key == null)
                {
                    throw new Failure(404, "no such path: " + path);
                }
                Req req = new Req();
                req.Args = segments.GetRange(used, segments.Count - used).ToArray();
                ReadBody(ctx.Request, req);
                string auth = ctx.Request.Headers["Authorization"];
                if (auth != null && auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                {
                    req.Token = auth.Substring(7).Trim();
                }
                if (string.IsNullOrEmpty(req.Token))
                {
                    req.Token = req.Str("access_token");
                }
                lock (gate)
                {
                    req.User = UserByToken(req.Token);
                    if (req.User == null && !openRoutes.Contains(key))
                    {
                        throw new Failure(401, "unauthorized");
                    }
                    if (req.User != null)
                    {
                        NewDayCheck(req.User);
                    }
                    reply = JsonMapper.ToJson(routes[key](req));
                }
            }
            catch (Failure f)
            {
                status = f.Status;
                reply = JsonMapper.ToJson(Obj("code", f.Status, "msg", f.Message));
            }
            catch (Exception e)
            {
                status = 500;
                reply = JsonMapper.ToJson(Obj("code", 500, "msg", e.GetType().Name + ": " + e.Message));
            }
            if (Log != null)
            {
                lock (Log)
                {
                    Log.WriteLine(ctx.Request.HttpMethod + " " + path + " -> " + status + " " + (reply.Length > 300 ? reply.Substring(0, 300) + "..." : reply));
                }
            }
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(reply);
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = "application/json; charset=utf-8";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
            catch (Exception)
            {
            }
        }

        // JSON body (application/json or anything starting with '{') or a url-encoded form; the query string adds fields too.
        static void ReadBody(HttpListenerRequest request, Req req)
        {
            string body = "";
            if (request.HasEntityBody)
            {
                using (StreamReader r = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    body = r.ReadToEnd();
                }
            }
            string trimmed = body.Trim();
            if (trimmed.StartsWith("{"))
            {
                req.Json = JsonMapper.ToObject(trimmed);
            }
            else
            {
                ParseForm(trimmed, req.Form);
            }
            ParseForm(request.Url.Query.TrimStart('?'), req.Form);
        }

        static void ParseForm(string text, Dictionary<string, string> form)
        {
            foreach (string pair in text.Split('&'))
            {
                if (pair == "")
                {
                    continue;
                }
                int eq = pair.IndexOf('=');
                string k = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                string v = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
                if (!form.ContainsKey(k))
                {
                    form[k] = v;
                }
            }
        }

        class Failure : Exception
        {
            public int Status;
            public Failure(int status, string msg) : base(msg)
            {
                Status = status;
            }
        }

        /// <summary>One request: path arguments after the route, fields from the JSON body or the form, and its user.</summary>
        class Req
        {
            public string[] Args;
            public JsonData Json;
            public Dictionary<string, string> Form = new Dictionary<string, string>();
            public string Token;
            public User User;

            public string Arg(int i)
            {
                return i < Args.Length ? Args[i] : null;
            }

            public int ArgInt(int i, int def)
            {
                int v;
                return int.TryParse(Arg(i), out v) ? v : def;
            }

            public JsonData Field(string key)
            {
                if (Json != null && Json.IsObject && Json.ContainsKey(key))
                {
                    return Json[key];
                }
                return null;
            }

            public bool Has(string key)
            {
                return Field(key) != null || Form.ContainsKey(key);
            }

            public string Str(string key)
            {
                JsonData j = Field(key);
                if (j != null)
                {
                    return j.IsString ? (string)j : JsonMapper.ToJson(j);
                }
                string v;
                return Form.TryGetValue(key, out v) ? v : null;
            }

            public double Num(string key, double def)
            {
                JsonData j = Field(key);
                if (j != null)
                {
                    if (j.IsInt) return (int)j;
                    if (j.IsLong) return (long)j;
                    if (j.IsDouble) return (double)j;
                }
                double v;
                string s = Str(key);
                return s != null && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : def;
            }

            public int Int(string key, int def)
            {
                return (int)Num(key, def);
            }

            // A JSON array of ints, or a comma list in a form field.
            public List<int> Ints(string key)
            {
                List<int> list = new List<int>();
                JsonData j = Field(key);
                if (j != null && j.IsArray)
                {
                    for (int i = 0; i < j.Count; i++)
                    {
                        list.Add(int.Parse(j[i].ToString()));
                    }
                    return list;
                }
                string s = Str(key);
                if (!string.IsNullOrEmpty(s))
                {
                    foreach (string p in s.Trim('[', ']').Split(','))
                    {
                        int v;
                        if (int.TryParse(p.Trim(), out v))
                        {
                            list.Add(v);
                        }
                    }
                }
                return list;
            }
        }

        // ---- JSON building ----

        static JsonData Obj(params object[] kv)
        {
            JsonData d = new JsonData();
            d.SetJsonType(JsonType.Object);
            for (int i = 0; i + 1 < kv.Length; i += 2)
            {
                d[(string)kv[i]] = Val(kv[i + 1]);
            }
            return d;
        }

        static JsonData Arr(IEnumerable<JsonData> items)
        {
            JsonData a = new JsonData();
            a.SetJsonType(JsonType.Array);
            foreach (JsonData item in items)
            {
                a.Add(item);
            }
            return a;
        }

        static JsonData Val(object v)
        {
            if (v is JsonData) return (JsonData)v;
            if (v is int) return new JsonData((int)v);
            if (v is long) return new JsonData((long)v);
            if (v is bool) return new JsonData((bool)v);
            if (v is string) return new JsonData((string)v);
            if (v is double) return Number((double)v);
            if (v is float) return Number((float)v);
            if (v is DateTime) return new JsonData(Time((DateTime)v));
            return new JsonData(v == null ? "" : v.ToString());
        }

        // Whole numbers go out as ints (the client casts some with (int)), others as doubles.
        static JsonData Number(double v)
        {
            if (v == Math.Floor(v) && Math.Abs(v) < int.MaxValue)
            {
                return new JsonData((int)v);
            }
            return new JsonData(Math.Round(v, 4));
        }

        static string Time(DateTime t)
        {
            return t.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        static double ToDouble(JsonData j)
        {
            if (j.IsInt) return (int)j;
            if (j.IsLong) return (long)j;
            if (j.IsDouble) return (double)j;
            return double.Parse(j.ToString(), CultureInfo.InvariantCulture);
        }

        static bool HasKey(JsonData j, string key)
        {
            return j != null && j.IsObject && j.ContainsKey(key);
        }
    }
}
