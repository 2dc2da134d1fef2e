// Stand-in for the Unity engine's UnityWebRequest (real HTTP through System.Net.Http, completed on the frame loop); the engine does not run here.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }

        public byte[] data { get { return Encoding.UTF8.GetBytes(Networking.UnityWebRequest.Encode(fields)); } }
    }
}

namespace UnityEngine.Networking
{
    public class UploadHandler : IDisposable
    {
        internal byte[] payload;

        public byte[] data { get { return payload; } }
        public string contentType { get; set; }
        public float progress { get { return 0; } }
        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            payload = data;
            contentType = "application/octet-stream";
        }
    }

    public class DownloadHandler : IDisposable
    {
        byte[] received;

        public bool isDone { get; private set; }
        public byte[] data { get { return received; } }
        public string text { get { return received == null ? "" : new UTF8Encoding(false).GetString(received); } }

        internal void Receive(byte[] bytes)
        {
            received = bytes;
            isDone = true;
            OnReceived(bytes);
        }

        internal virtual void OnReceived(byte[] bytes) { }
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        public static string GetContent(UnityWebRequest www) { return www.downloadHandler.text; }
    }

    // the texture is a blank placeholder sized from the PNG header when there is one
    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public DownloadHandlerTexture() { }
        public DownloadHandlerTexture(bool readable) { }

        public Texture2D texture { get; private set; }

        internal override void OnReceived(byte[] bytes)
        {
            texture = new Texture2D(2, 2);
            texture.LoadImage(bytes);
        }

        public static Texture2D GetContent(UnityWebRequest www) { return ((DownloadHandlerTexture)www.downloadHandler).texture; }
    }

    public class CertificateHandler : IDisposable
    {
        // called (on a worker thread) for every https request with the server's certificate; false refuses it
        protected internal virtual bool ValidateCertificate(byte[] certificateData) { return false; }

        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    // real HTTP on a worker thread; results reach the request (and its operation) only inside Engine.Step
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbHEAD = "HEAD";
        public const string kHttpVerbPOST = "POST";
        public const string kHttpVerbPUT = "PUT";
        public const string kHttpVerbCREATE = "CREATE";
        public const string kHttpVerbDELETE = "DELETE";

        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly ConcurrentQueue<KeyValuePair<int, Action>> completions = new ConcurrentQueue<KeyValuePair<int, Action>>();
        static int generation;
        static int pending;

        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string> responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        UnityWebRequestAsyncOperation operation;
        CancellationTokenSource cancel;
        bool sent;

        public UnityWebRequest() { method = kHttpVerbGET; }
        public UnityWebRequest(string url) : this() { this.url = url; }
        public UnityWebRequest(Uri uri) : this(uri.ToString()) { }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
        {
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public Uri uri { get { return new Uri(url); } set { url = value.ToString(); } }
        public string method { get; set; }
        public int timeout { get; set; }
        public int redirectLimit { get; set; } = 32;
        public bool chunkedTransfer { get; set; }
        public bool useHttpContinue { get; set; } = true;
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public CertificateHandler certificateHandler { get; set; }
        public bool disposeCertificateHandlerOnDispose { get; set; } = true;
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;

        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public Result result { get; private set; }
        public bool isNetworkError { get { return result == Result.ConnectionError; } }
        public bool isHttpError { get { return result == Result.ProtocolError; } }
        public bool isModifiable { get { return !sent; } }
        public float downloadProgress { get { return isDone ? 1 : 0; } }
        public float uploadProgress { get { return isDone ? 1 : 0; } }
        public ulong downloadedBytes { get { return downloadHandler == null || downloadHandler.data == null ? 0UL : (ulong)downloadHandler.data.Length; } }
        public ulong uploadedBytes { get { return uploadHandler == null || uploadHandler.data == null ? 0UL : (ulong)uploadHandler.data.Length; } }

        public void SetRequestHeader(string name, string value)
        {
            if (sent) throw new InvalidOperationException("UnityWebRequest has already been sent; its request headers cannot be modified");
            requestHeaders[name] = value;
        }

        public string GetRequestHeader(string name)
        {
            string v;
            return requestHeaders.TryGetValue(name, out v) ? v : null;
        }

        public string GetResponseHeader(string name)
        {
            string v;
            return responseHeaders.TryGetValue(name, out v) ? v : null;
        }

        public Dictionary<string, string> GetResponseHeaders() { return responseHeaders; }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        }

        public static UnityWebRequest Delete(string uri) { return new UnityWebRequest(uri, kHttpVerbDELETE); }
        public static UnityWebRequest Head(string uri) { return new UnityWebRequest(uri, kHttpVerbHEAD); }

        // as Unity: the string is URL-escaped and sent as application/x-www-form-urlencoded
        public static UnityWebRequest Post(string uri, string postData)
        {
            return FormPost(uri, Encoding.UTF8.GetBytes(string.IsNullOrEmpty(postData) ? "" : Uri.EscapeDataString(postData)));
        }

        // the raw string with the given content type (newer Unity)
        public static UnityWebRequest Post(string uri, string postData, string contentType)
        {
            UnityWebRequest r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? "")));
            r.uploadHandler.contentType = contentType;
            return r;
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            return FormPost(uri, formData == null ? new byte[0] : formData.data);
        }

        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            return FormPost(uri, Encoding.UTF8.GetBytes(Encode(formFields)));
        }

        static UnityWebRequest FormPost(string uri, byte[] body)
        {
            UnityWebRequest r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(body));
            r.uploadHandler.contentType = "application/x-www-form-urlencoded";
            return r;
        }

        public static UnityWebRequest Put(string uri, string bodyData) { return Put(uri, Encoding.UTF8.GetBytes(bodyData ?? "")); }

        public static UnityWebRequest Put(string uri, byte[] bodyData)
        {
            return new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
        }

        internal static string Encode(IEnumerable<KeyValuePair<string, string>> fields)
        {
            StringBuilder sb = new StringBuilder();
            if (fields == null) return "";
            foreach (KeyValuePair<string, string> f in fields)
            {
                if (sb.Length > 0) sb.Append('&');
                sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value ?? ""));
            }
            return sb.ToString();
        }

        public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
        public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }

        static readonly Dictionary<string, Task> lanes = new Dictionary<string, Task>();

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (sent) throw new InvalidOperationException("UnityWebRequest has already been sent");
            sent = true;
            operation = new UnityWebRequestAsyncOperation { webRequest = this };
            if (downloadHandler == null) downloadHandler = new DownloadHandlerBuffer();
            result = Result.InProgress;
            pending++;
            int gen = generation;
            string target = url;
            string verb = string.IsNullOrEmpty(method) ? kHttpVerbGET : method;
            Dictionary<string, string> headers = new Dictionary<string, string>(requestHeaders, StringComparer.OrdinalIgnoreCase);
            byte[] body = uploadHandler == null ? null : uploadHandler.data;
            if (uploadHandler != null && !headers.ContainsKey("Content-Type") && uploadHandler.contentType != null)
                headers["Content-Type"] = uploadHandler.contentType;
            CertificateHandler cert = certificateHandler;
            int seconds = timeout;
            cancel = new CancellationTokenSource();
            CancellationToken token = cancel.Token;
            // requests to one host go one at a time in the order sent, as over one connection
            string lane = Uri.TryCreate(target, UriKind.Absolute, out Uri laneUri) ? laneUri.Authority : "";
            lock (lanes)
            {
                Task previous;
                lanes.TryGetValue(lane, out previous);
                lanes[lane] = Task.Run(async () =>
                {
                    if (previous != null) await previous;
                    Outcome o = await Perform(target, verb, headers, body, cert, seconds, token);
                    completions.Enqueue(new KeyValuePair<int, Action>(gen, () => Finish(o)));
                });
            }
            return operation;
        }

        public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }

        public void Abort()
        {
            if (cancel != null && !isDone) cancel.Cancel();
        }

        public void Dispose()
        {
            if (disposeCertificateHandlerOnDispose && certificateHandler != null) certificateHandler.Dispose();
        }

        sealed class Outcome
        {
            public long code;
            public byte[] body;
            public string error;
            public Result result;
            public Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        static async Task<Outcome> Perform(string url, string verb, Dictionary<string, string> headers, byte[] body, CertificateHandler cert,
            int seconds, CancellationToken aborted)
        {
            Outcome o = new Outcome();
            bool certRefused = false;
            HttpClientHandler handler = new HttpClientHandler();
            Uri parsed;
            if (!Uri.TryCreate(url, UriKind.Absolute, out parsed))
            {
                o.error = "Cannot resolve destination host";
                o.result = Result.ConnectionError;
                return o;
            }
            if (parsed.Scheme == "https" && cert != null)
            {
                handler.ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) =>
                {
                    bool ok = false;
                    try { ok = certificate != null && cert.ValidateCertificate(certificate.GetRawCertData()); }
                    catch (Exception e) { Debug.LogException(e); }
                    if (!ok) certRefused = true;
                    return ok;
                };
            }
            using (HttpClient client = new HttpClient(handler) { Timeout = Timeout.InfiniteTimeSpan })
            using (CancellationTokenSource timer = seconds > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(seconds)) : new CancellationTokenSource())
            using (CancellationTokenSource both = CancellationTokenSource.CreateLinkedTokenSource(timer.Token, aborted))
            {
                try
                {
                    HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(verb), parsed);
                    if (body != null) request.Content = new ByteArrayContent(body);
                    foreach (KeyValuePair<string, string> h in headers)
                    {
                        if (IsContentHeader(h.Key))
                        {
                            if (request.Content == null) request.Content = new ByteArrayContent(new byte[0]);
                            request.Content.Headers.Remove(h.Key);
                            request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                        else
                        {
                            request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    }
                    using (HttpResponseMessage response = await client.SendAsync(request, both.Token))
                    {
                        o.body = await response.Content.ReadAsByteArrayAsync(both.Token);
                        o.code = (long)response.StatusCode;
                        foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers) o.headers[h.Key] = string.Join(", ", h.Value);
                        foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers) o.headers[h.Key] = string.Join(", ", h.Value);
                        if (o.code >= 400)
                        {
                            o.result = Result.ProtocolError;
                            o.error = "HTTP/1.1 " + o.code + " " + response.ReasonPhrase;
                        }
                        else
                        {
                            o.result = Result.Success;
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    o.result = Result.ConnectionError;
                    o.error = aborted.IsCancellationRequested ? "Request aborted" : "Request timeout";
                }
                catch (Exception e)
                {
                    o.result = Result.ConnectionError;
                    o.error = certRefused ? "Unable to complete SSL connection" : Describe(e);
                }
            }
            return o;
        }

        static bool IsContentHeader(string name)
        {
            return name.StartsWith("Content-", StringComparison.OrdinalIgnoreCase) || string.Equals(name, "Expires", StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, "Last-Modified", StringComparison.OrdinalIgnoreCase) || string.Equals(name, "Allow", StringComparison.OrdinalIgnoreCase);
        }

        static string Describe(Exception e)
        {
            for (Exception x = e; x != null; x = x.InnerException)
            {
                SocketException se = x as SocketException;
                if (se != null)
                {
                    if (se.SocketErrorCode == SocketError.HostNotFound || se.SocketErrorCode == SocketError.NoData) return "Cannot resolve destination host";
                    return "Cannot connect to destination host";
                }
                if (x is System.Security.Authentication.AuthenticationException) return "Unable to complete SSL connection";
            }
            return e.Message;
        }

        void Finish(Outcome o)
        {
            responseCode = o.code;
            error = o.error;
            result = o.result;
            responseHeaders = o.headers;
            if (o.body != null && downloadHandler != null) downloadHandler.Receive(o.body);
            isDone = true;
            operation.Complete();
        }

        // ---- the engine's side

        internal static int Pending { get { return pending; } }
        internal static bool AnyReady { get { return !completions.IsEmpty; } }

        internal static void DeliverCompleted()
        {
            KeyValuePair<int, Action> item;
            while (completions.TryDequeue(out item))
            {
                if (item.Key != generation) continue;
                pending--;
                Engine.Safe(item.Value);
            }
        }

        internal static void ResetAll()
        {
            generation++;
            pending = 0;
            KeyValuePair<int, Action> item;
            while (completions.TryDequeue(out item)) { }
        }
    }
}
