// Stand-in for the Unity engine: UnityWebRequest and its handlers, WWW and WWWForm, doing real HTTP on a background task (isDone flips when the answer arrives).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    namespace Networking
    {
        public class DownloadHandler : IDisposable
        {
            internal byte[] m_data;
            public bool isDone { get; internal set; }
            public byte[] data { get { return m_data; } }
            public string text { get { return m_data == null ? null : WebTransport.Decode(m_data); } }
            public void Dispose() { }
        }

        public sealed class DownloadHandlerBuffer : DownloadHandler { }

        public class UploadHandler : IDisposable
        {
            internal byte[] m_data;
            public byte[] data { get { return m_data; } }
            public string contentType { get; set; } = "application/octet-stream";
            public void Dispose() { }
        }

        public sealed class UploadHandlerRaw : UploadHandler
        {
            public UploadHandlerRaw(byte[] data) { m_data = data; }
        }

        public class UnityWebRequestAsyncOperation : AsyncOperation
        {
            public UnityWebRequest webRequest { get; internal set; }
        }

        public class UnityWebRequest : IDisposable
        {
            public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

            readonly Dictionary<string, string> m_requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            WebTransport.Response m_response;
            volatile bool m_done;
            UnityWebRequestAsyncOperation m_op;
            CancellationTokenSource m_cancel;

            public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
            public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
            {
                this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
            }

            public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null); }
            public static UnityWebRequest Head(string uri) { return new UnityWebRequest(uri, "HEAD"); }
            public static UnityWebRequest Put(string uri, byte[] bodyData) { return new UnityWebRequest(uri, "PUT", new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData)); }
            public static UnityWebRequest Post(string uri, WWWForm formData)
            {
                var up = new UploadHandlerRaw(formData.data) { contentType = "application/x-www-form-urlencoded" };
                return new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), up);
            }

            public string url { get; set; }
            public string method { get; set; } = "GET";
            public int timeout { get; set; }
            public DownloadHandler downloadHandler { get; set; }
            public UploadHandler uploadHandler { get; set; }
            public bool isDone { get { return m_done; } }
            public long responseCode { get { return m_done ? m_response.Code : 0; } }
            public string error { get { return m_done ? m_response.Error : null; } }
            public Result result { get { return !m_done ? Result.InProgress : m_response.Kind; } }
            public bool isNetworkError { get { return result == Result.ConnectionError; } }
            public bool isHttpError { get { return result == Result.ProtocolError; } }

            public void SetRequestHeader(string name, string value) { m_requestHeaders[name] = value; }
            public string GetRequestHeader(string name) { return m_requestHeaders.TryGetValue(name, out string v) ? v : null; }
            public string GetResponseHeader(string name) { return m_done && m_response.Headers.TryGetValue(name, out string v) ? v : null; }

            public UnityWebRequestAsyncOperation SendWebRequest()
            {
                if (m_op != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its method cannot be changed");
                m_op = new UnityWebRequestAsyncOperation { webRequest = this };
                m_cancel = new CancellationTokenSource();
                byte[] body = uploadHandler?.m_data;
                string contentType = GetRequestHeader("Content-Type") ?? uploadHandler?.contentType;
                var headers = m_requestHeaders.Where(h => !h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)).ToList();
                // The response fields, downloadHandler and isDone are written on a worker thread,
                // so they can change in the middle of a frame. Unity updates them only on the main
                // thread. Only the operation's completion is posted back to the engine loop.
                Task.Run(async () =>
                {
                    WebTransport.Response r = await WebTransport.Send(method, url, headers, body, contentType, timeout, m_cancel.Token);
                    m_response = r;
                    if (downloadHandler != null) { downloadHandler.m_data = r.Body ?? new byte[0]; downloadHandler.isDone = true; }
                    m_done = true;
                    EngineLoop.Post(m_op.Complete);
                });
                return m_op;
            }

            [Obsolete("Use SendWebRequest.")]
            public AsyncOperation Send() { return SendWebRequest(); }

            public void Abort() { m_cancel?.Cancel(); }
            public void Dispose() { if (!m_done) Abort(); }
        }
    }

    // The HTTP transport shared by UnityWebRequest and WWW. Client may be replaced (e.g. by a test pointing at a local server).
    public static class WebTransport
    {
        public static HttpClient Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        internal sealed class Response
        {
            public long Code;
            public string Status;
            public string Error;
            public Networking.UnityWebRequest.Result Kind;
            public byte[] Body;
            public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        internal static string Decode(byte[] data)
        {
            int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(data, skip, data.Length - skip);
        }

        internal static async Task<Response> Send(string method, string url, IEnumerable<KeyValuePair<string, string>> headers, byte[] body, string contentType, int timeoutSeconds, CancellationToken cancel)
        {
            var r = new Response();
            using (var cts = CancellationTokenSource.CreateLinkedTokenSource(cancel))
            {
                if (timeoutSeconds > 0) cts.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
                try
                {
                    if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
                        throw new UriFormatException();
                    var req = new HttpRequestMessage(new HttpMethod(method ?? "GET"), uri);
                    if (body != null)
                    {
                        req.Content = new ByteArrayContent(body);
                        if (!string.IsNullOrEmpty(contentType)) req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                    }
                    foreach (var h in headers)
                        if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value)) req.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    using (HttpResponseMessage resp = await Client.SendAsync(req, cts.Token))
                    {
                        r.Body = await resp.Content.ReadAsByteArrayAsync(cts.Token);
                        foreach (var h in resp.Headers.Concat(resp.Content.Headers)) r.Headers[h.Key] = string.Join(", ", h.Value);
                        r.Code = (int)resp.StatusCode;
                        r.Status = r.Code + " " + resp.ReasonPhrase;
                        if (r.Code >= 400) { r.Kind = Networking.UnityWebRequest.Result.ProtocolError; r.Error = "HTTP/1.1 " + r.Status; }
                        else r.Kind = Networking.UnityWebRequest.Result.Success;
                    }
                }
                catch (UriFormatException) { Fail(r, "Malformed URL"); }
                catch (OperationCanceledException) { Fail(r, cancel.IsCancellationRequested ? "Request aborted" : "Request timeout"); }
                catch (HttpRequestException e)
                {
                    bool unresolved = e.InnerException is SocketException se && (se.SocketErrorCode == SocketError.HostNotFound || se.SocketErrorCode == SocketError.TryAgain || se.SocketErrorCode == SocketError.NoData);
                    Fail(r, unresolved ? "Cannot resolve destination host" : "Cannot connect to destination host");
                }
                catch (Exception e) { Fail(r, e.Message); }
            }
            return r;
        }

        static void Fail(Response r, string error) { r.Kind = Networking.UnityWebRequest.Result.ConnectionError; r.Error = error; r.Code = 0; }
    }

    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }

        public Dictionary<string, string> headers { get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
        public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", m_fields.Select(f => Escape(f.Key) + "=" + Escape(f.Value)))); } }

        // Form escaping: space as '+', other reserved bytes as %xx with lower-case hex.
        internal static string Escape(string s)
        {
            string e = WebUtility.UrlEncode(s) ?? "";
            var sb = new StringBuilder(e.Length);
            for (int i = 0; i < e.Length; i++)
            {
                if (e[i] == '%' && i + 2 < e.Length) { sb.Append('%').Append(char.ToLowerInvariant(e[i + 1])).Append(char.ToLowerInvariant(e[i + 2])); i += 2; }
                else sb.Append(e[i]);
            }
            return sb.ToString();
        }
    }

    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
        WebTransport.Response m_response;
        volatile bool m_done;
        Texture2D m_texture;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            var h = headers != null ? new Dictionary<string, string>(headers, StringComparer.OrdinalIgnoreCase) : new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string contentType = null;
            if (postData != null) { contentType = h.TryGetValue("Content-Type", out string ct) ? ct : "application/x-www-form-urlencoded"; h.Remove("Content-Type"); }
            Task.Run(async () =>
            {
                m_response = await WebTransport.Send(postData != null ? "POST" : "GET", url, h, postData, contentType, 0, m_cancel.Token);
                m_done = true;
            });
        }

        public static string EscapeURL(string s) { return WWWForm.Escape(s); }

        public string url { get; private set; }
        public bool isDone { get { return m_done; } }
        public override bool keepWaiting { get { return !m_done; } }
        public float progress { get { return m_done ? 1f : 0f; } }

        // Unity's WWW reports an HTTP failure as its status line ("404 Not Found").
        public string error
        {
            get
            {
                if (!m_done) return null;
                return m_response.Kind == Networking.UnityWebRequest.Result.ProtocolError ? m_response.Status : m_response.Error;
            }
        }
        public byte[] bytes { get { return m_done ? (m_response.Body ?? new byte[0]) : new byte[0]; } }
        public string text { get { return m_done ? WebTransport.Decode(bytes) : ""; } }

        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }
        /// <summary>
        /// The cached texture here stays readable. Unity's textureNonReadable gives a texture whose
        /// pixels cannot be read back.
        /// </summary>
        public Texture2D textureNonReadable { get { return m_texture ?? (m_texture = texture); } }

        public void Dispose() { if (!m_done) m_cancel.Cancel(); }
    }
}
