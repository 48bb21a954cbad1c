// Stand-in for the game's server: the HTTP side (127.0.0.1 only), the JSON envelope, form parsing and the dispatch.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>
    /// The server. Start(port) listens on http://127.0.0.1:port/ (0 = a free port) and returns the
    /// bound port; Stop() ends it. Answers:
    ///  - /.../rest.php?methodName=NAME : HTTP 200, {"responseCode":N,"responseInfo":"...","data":...}
    ///  - /.../NAME.php : the plain-text .php endpoints (the client reads www.text directly)
    ///  - /.../avatars/ID.png : the picture a user uploaded (avatar_url points here)
    ///  - /village-assets/.../BundleVersionManifest.xml and .../Bundles/NAME : the content packs (ContentPacks)
    /// All state lives in State, kept in memory while the server runs.
    /// </summary>
    public class Server
    {
        public const int OK = 1;
        public const int INVALID_TOKEN = 2;
        public const int MISSING_FIELD = 3;
        public const int NOT_FOUND = 4;
        public const int UNKNOWN_METHOD = 5;

        static readonly JsonSerializerSettings s_json = new JsonSerializerSettings
        {
            DateFormatString = "yyyy'-'MM'-'dd'T'HH':'mm':'ss'Z'",
            DateTimeZoneHandling = DateTimeZoneHandling.Utc,
        };

        HttpListener m_listener;
        readonly Handlers m_handlers;

        public State State { get; private set; }
        public ContentPacks ContentPacks { get; private set; }
        public int Port { get; private set; }
        public string Url { get { return "http://127.0.0.1:" + Port; } }
        /// <summary>The methodNames answered (each has its own handler).</summary>
        public IEnumerable<string> Methods { get { return m_handlers.Methods; } }
        /// <summary>One line per request when set (the console program sets Console.WriteLine).</summary>
        public Action<string> Log;

        /// <param name="dataDir">Folder of the master data JSON files; default: data/ beside the assembly.</param>
        public Server(string dataDir = null)
        {
            if (dataDir == null)
                dataDir = Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), "data");
            State = new State(dataDir);
            ContentPacks = new ContentPacks(dataDir);
            m_handlers = new Handlers(State);
        }

        public int Start(int port)
        {
            for (int attempt = 0; ; attempt++)
            {
                int p = port;
                if (p == 0)
                {
                    TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                    probe.Start();
                    p = ((IPEndPoint)probe.LocalEndpoint).Port;
                    probe.Stop();
                }
                HttpListener listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + p + "/");
                try
                {
                    listener.Start();
                }
                catch (HttpListenerException)
                {
                    listener.Close();
                    if (port != 0 || attempt > 10)
                        throw;
                    continue;
                }
                m_listener = listener;
                Port = p;
                break;
            }
            Task.Run(AcceptLoop);
            return Port;
        }

        public void Stop()
        {
            if (m_listener == null)
                return;
            HttpListener listener = m_listener;
            m_listener = null;
            try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
        }

        /// <summary>Test hook: starts a caterpillar attack on the user's farm (caterpillar.getAttack then reports it).</summary>
        public int StartCaterpillarAttack(int userId, int smallCount, int mediumCount, int bigCount)
        {
            lock (State)
                return State.StartCaterpillarAttack(userId, smallCount, mediumCount, bigCount);
        }

        /// <summary>
        /// Answers one rest.php call without HTTP (the same path the HTTP requests take); returns the envelope JSON.
        /// </summary>
        public string Call(string methodName, IDictionary<string, string> fields, IDictionary<string, byte[]> files = null)
        {
            lock (State)
                return m_handlers.Dispatch(methodName, fields, files ?? new Dictionary<string, byte[]>()).ToJson();
        }

        async Task AcceptLoop()
        {
            HttpListener listener = m_listener;
            while (listener != null && listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    break;
                }
                _ = Task.Run(() => Serve(ctx));
            }
        }

        void Serve(HttpListenerContext ctx)
        {
            try
            {
                Dictionary<string, string> fields = new Dictionary<string, string>();
                Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
                ReadForm(ctx.Request, fields, files);

                string path = ctx.Request.Url.AbsolutePath;
                string file = path.Substring(path.LastIndexOf('/') + 1);
                string contentType = "application/json";
                int status = 200;
                byte[] body;
                string logLine;
                lock (State)
                {
                    if (file == "rest.php")
                    {
                        string method = ctx.Request.QueryString["methodName"] ?? string.Empty;
                        Reply reply = m_handlers.Dispatch(method, fields, files);
                        body = Encoding.UTF8.GetBytes(reply.ToJson());
                        logLine = method + " -> " + reply.Code + (reply.Code == OK ? string.Empty : " " + reply.Info);
                    }
                    else if (path.Contains("/avatars/"))
                    {
                        int id;
                        User user = int.TryParse(Path.GetFileNameWithoutExtension(file), out id) ? State.FindUser(id) : null;
                        body = user != null && user.Avatar != null ? user.Avatar : new byte[0];
                        contentType = "image/png";
                        logLine = path + " -> " + body.Length + " bytes";
                    }
                    else if (path.StartsWith("/village-assets/"))
                    {
                        body = ContentPacks.Get(path);
                        status = body == null ? 404 : 200;
                        body = body ?? new byte[0];
                        contentType = "application/octet-stream";
                        logLine = path + " -> " + body.Length + " bytes";
                    }
                    else
                    {
                        string text = m_handlers.Php(file, fields);
                        body = Encoding.UTF8.GetBytes(text ?? string.Empty);
                        contentType = "text/plain";
                        logLine = path + " -> " + (text == null ? "unknown" : text.Length + " chars");
                    }
                }
                if (Log != null)
                    Log(logLine);
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = contentType;
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.OutputStream.Close();
            }
            catch (Exception e)
            {
                if (Log != null)
                    Log("error: " + e);
                try { ctx.Response.Abort(); } catch (Exception) { }
            }
        }

        /// <summary>application/x-www-form-urlencoded and multipart/form-data bodies (and the query string).</summary>
        static void ReadForm(HttpListenerRequest request, Dictionary<string, string> fields, Dictionary<string, byte[]> files)
        {
            foreach (string key in request.QueryString.AllKeys)
            {
                if (key != null && key != "methodName")
                    fields[key] = request.QueryString[key];
            }
            if (!request.HasEntityBody)
                return;
            byte[] body;
            using (MemoryStream ms = new MemoryStream())
            {
                request.InputStream.CopyTo(ms);
                body = ms.ToArray();
            }
            string type = request.ContentType ?? string.Empty;
            if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
            {
                int b = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
                string boundary = type.Substring(b + 9).Trim().Trim('"');
                int semi = boundary.IndexOf(';');
                if (semi >= 0)
                    boundary = boundary.Substring(0, semi);
                ReadMultipart(body, boundary, fields, files);
            }
            else
            {
                foreach (string pair in Encoding.UTF8.GetString(body).Split('&'))
                {
                    if (pair.Length == 0)
                        continue;
                    int eq = pair.IndexOf('=');
                    string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                    fields[key] = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
                }
            }
        }

        static void ReadMultipart(byte[] body, string boundary, Dictionary<string, string> fields, Dictionary<string, byte[]> files)
        {
            byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
            int pos = IndexOf(body, delimiter, 0);
            while (pos >= 0)
            {
                int start = pos + delimiter.Length;
                if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-')
                    break;
                int next = IndexOf(body, delimiter, start);
                if (next < 0)
                    break;
                int headerEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                if (headerEnd > 0 && headerEnd < next)
                {
                    string headers = Encoding.UTF8.GetString(body, start, headerEnd - start);
                    int dataStart = headerEnd + 4;
                    int dataEnd = next - 2; // the CRLF before the next delimiter
                    byte[] data = new byte[Math.Max(0, dataEnd - dataStart)];
                    Array.Copy(body, dataStart, data, 0, data.Length);
                    string name = HeaderParam(headers, "name");
                    if (name != null)
                    {
                        if (HeaderParam(headers, "filename") != null)
                            files[name] = data;
                        fields[name] = Encoding.UTF8.GetString(data);
                    }
                }
                pos = next;
            }
        }

        static string HeaderParam(string headers, string param)
        {
            string key = " " + param + "=\"";
            int i = headers.IndexOf(key, StringComparison.OrdinalIgnoreCase);
            if (i < 0)
                key = ";" + param + "=\"";
            i = headers.IndexOf(key, StringComparison.OrdinalIgnoreCase);
            if (i < 0)
                return null;
            int s = i + key.Length;
            int e = headers.IndexOf('"', s);
            return e < 0 ? null : headers.Substring(s, e - s);
        }

        static int IndexOf(byte[] hay, byte[] needle, int from)
        {
            for (int i = from; i <= hay.Length - needle.Length; i++)
            {
                int j = 0;
                while (j < needle.Length && hay[i + j] == needle[j])
                    j++;
                if (j == needle.Length)
                    return i;
            }
            return -1;
        }

        internal static string Serialize(object o)
        {
            return JsonConvert.SerializeObject(o, s_json);
        }

        internal static JToken ToToken(object o)
        {
            return o as JToken ?? JToken.FromObject(o, JsonSerializer.Create(s_json));
        }
    }

    /// <summary>One envelope: code, info text, data.</summary>
    public class Reply
    {
        public int Code;
        public string Info;
        public object Data;

        public Reply(int code, string info, object data)
        {
            Code = code;
            Info = info;
            Data = data;
        }

        public string ToJson()
        {
            JObject o = new JObject();
            o["responseCode"] = Code;
            o["responseInfo"] = Info ?? string.Empty;
            o["data"] = Data == null ? JValue.CreateNull() : Server.ToToken(Data);
            return Server.Serialize(o);
        }
    }

    /// <summary>Thrown by a handler to answer with another code (and, for the calls that read it, data).</summary>
    public class Fail : Exception
    {
        public readonly int Code;
        public readonly object Payload;

        public Fail(int code, string info, object data = null) : base(info)
        {
            Code = code;
            Payload = data;
        }
    }
}
