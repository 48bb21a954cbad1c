// Stand-in for Unity's WWW, WWWForm and AssetBundle: real HTTP with HttpClient; a host ending in ".example" goes to env GAME_SERVER_URL (path and query kept). A request is done from the frame after it was made.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Each request waits in s_pending until CompletePending blocks on its reply. A reply slower
    /// than 30 s ends as "Request timeout", whereas Unity's WWW sets no timeout of its own.
    /// </summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        static readonly List<WWW> s_pending = new List<WWW>();

        readonly Task<HttpResponseMessage> m_task;
        readonly int m_frame;
        bool m_done;
        byte[] m_bytes = new byte[0];
        string m_error;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            m_frame = Time.frameCount;
            HttpRequestMessage request;
            try
            {
                request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, Route(url));
            }
            catch (Exception e)
            {
                m_error = e.Message;
                m_done = true;
                return;
            }
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
            }
            if (headers != null)
                foreach (var h in headers)
                {
                    if (request.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                    {
                        request.Content.Headers.Remove(h.Key);
                        request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            m_task = s_client.SendAsync(request);
            s_pending.Add(this);
        }

        /// The code names its server by hosts under ".example"; those requests go to env GAME_SERVER_URL.
        static Uri Route(string url)
        {
            var uri = new Uri(url);
            if (!uri.Host.EndsWith(".example", StringComparison.OrdinalIgnoreCase)) return uri;
            var server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            if (string.IsNullOrEmpty(server)) throw new InvalidOperationException("Cannot resolve destination host (GAME_SERVER_URL is not set)");
            return new Uri(server.TrimEnd('/') + uri.PathAndQuery);
        }

        void Finish()
        {
            if (m_done) return;
            try
            {
                var response = m_task.GetAwaiter().GetResult();
                m_bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                if (!response.IsSuccessStatusCode) m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                var inner = e is AggregateException && e.InnerException != null ? e.InnerException : e;
                m_error = inner is TaskCanceledException ? "Request timeout" : inner.Message;
            }
            m_done = true;
        }

        /// The Player, at the start of each frame, waits for the requests made in earlier frames.
        internal static void CompletePending()
        {
            foreach (var w in s_pending.ToArray())
                if (w.m_frame < Time.frameCount) { w.Finish(); s_pending.Remove(w); }
        }

        internal static void ResetPending() { s_pending.Clear(); }

        /// <summary>
        /// The version is ignored and nothing is cached, unlike Unity, which reuses a bundle
        /// already cached at that version.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

        public string url { get; private set; }
        public bool isDone { get { return m_done; } }
        public string error { get { return m_done ? m_error : null; } }
        public string text { get { return m_done ? Encoding.UTF8.GetString(m_bytes) : ""; } }

        public Texture2D texture
        {
            get
            {
                var tex = new Texture2D();
                tex.LoadImage(m_bytes);
                return tex;
            }
        }

        /// <summary>
        /// Gives an empty bundle named by the URL rather than one read from the downloaded bytes,
        /// as Unity would.
        /// </summary>
        public AssetBundle assetBundle { get { return m_done && m_error == null ? new AssetBundle { name = url } : null; } }

        /// <summary>
        /// Only drops the request from s_pending: the HTTP call still runs and isDone never turns
        /// true, where Unity's Dispose aborts the download.
        /// </summary>
        public void Dispose() { s_pending.Remove(this); }
    }

    public class WWWForm
    {
        sealed class Field { public string name; public string value; public byte[] bytes; public string fileName; public string mimeType; }

        readonly List<Field> m_fields = new List<Field>();
        readonly string m_boundary = "----UnityFormBoundary" + Guid.NewGuid().ToString("N").Substring(0, 16);

        public void AddField(string fieldName, string value) { m_fields.Add(new Field { name = fieldName, value = value ?? "" }); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        public void AddBinaryData(string fieldName, byte[] contents)
        {
            m_fields.Add(new Field { name = fieldName, bytes = contents ?? new byte[0], fileName = fieldName + ".dat", mimeType = "application/octet-stream" });
        }

        bool IsMultipart { get { return m_fields.Any(f => f.bytes != null); } }

        internal Dictionary<string, string> headers
        {
            get
            {
                return new Dictionary<string, string> { { "Content-Type", IsMultipart ? "multipart/form-data; boundary=\"" + m_boundary + "\"" : "application/x-www-form-urlencoded" } };
            }
        }

        internal byte[] data
        {
            get
            {
                if (!IsMultipart)
                    return Encoding.UTF8.GetBytes(string.Join("&", m_fields.Select(f => Uri.EscapeDataString(f.name) + "=" + Uri.EscapeDataString(f.value))));
                var body = new System.IO.MemoryStream();
                Action<string> write = t => { var b = Encoding.UTF8.GetBytes(t); body.Write(b, 0, b.Length); };
                foreach (var f in m_fields)
                {
                    write("--" + m_boundary + "\r\n");
                    if (f.bytes == null)
                        write("Content-Disposition: form-data; name=\"" + f.name + "\"\r\nContent-Type: text/plain; charset=\"utf-8\"\r\n\r\n" + f.value + "\r\n");
                    else
                    {
                        write("Content-Disposition: form-data; name=\"" + f.name + "\"; filename=\"" + f.fileName + "\"\r\nContent-Type: " + f.mimeType + "\r\n\r\n");
                        body.Write(f.bytes, 0, f.bytes.Length);
                        write("\r\n");
                    }
                }
                write("--" + m_boundary + "--\r\n");
                return body.ToArray();
            }
        }
    }

    public class AssetBundle : Object
    {
        /// <summary>
        /// Does nothing here; Unity frees the bundle and, when asked to, the objects loaded from
        /// it.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { }
    }
}
