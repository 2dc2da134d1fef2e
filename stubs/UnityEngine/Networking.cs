// Stand-in for the Unity engine's UnityWebRequest (real HTTP through System.Net.Http, completed on the frame loop); the engine does not run here.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>
    /// SendWebRequest copies the request's settings and chains a task behind the previous one for
    /// the same host. Perform then sends it with HttpClient and turns timeouts, socket and TLS
    /// failures and status codes of 400 or more into a Result and a Unity-style error string. The
    /// outcome is queued with the generation current at send time. DeliverCompleted applies only
    /// outcomes whose generation still matches, so ResetAll discards everything sent before it.
    /// Finish fills in the request, feeds its download handler and completes its operation.
    /// </summary>
    public class UploadHandler : IDisposable
    {
        internal byte[] payload;

        public byte[] data { get { return payload; } }
        public string contentType { get; set; }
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

        public string text { get { return received == null ? "" : new UTF8Encoding(false).GetString(received); } }

        internal void Receive(byte[] bytes)
        {
            received = bytes;
            OnReceived(bytes);
        }

        internal virtual void OnReceived(byte[] bytes) { }
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    // the texture is a blank placeholder sized from the PNG header when there is one
    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        /// <summary>
        /// The readable argument is ignored here; in Unity it decides whether the texture's pixels
        /// stay readable from script.
        /// </summary>
        public DownloadHandlerTexture(bool readable) { }

        public Texture2D texture { get; private set; }

        internal override void OnReceived(byte[] bytes)
        {
            texture = new Texture2D(2, 2);
            texture.LoadImage(bytes);
        }
    }

    public class CertificateHandler
    {
        // called (on a worker thread) for every https request with the server's certificate; false refuses it
        protected internal virtual bool ValidateCertificate(byte[] certificateData) { return false; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    // real HTTP on a worker thread; results reach the request (and its operation) only inside Engine.Step
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        /// <summary>
        /// Unity's Result also has DataProcessingError, which this stub never reports.
        /// </summary>
        public enum Result { InProgress, Success, ConnectionError, ProtocolError}

        static readonly ConcurrentQueue<KeyValuePair<int, Action>> completions = new ConcurrentQueue<KeyValuePair<int, Action>>();
        static int generation;
        static int pending;

        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        UnityWebRequestAsyncOperation operation;
        bool sent;

        public UnityWebRequest() { method = kHttpVerbGET; }
        public UnityWebRequest(string url) : this() { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
        {
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public CertificateHandler certificateHandler { get; set; }

        public long responseCode { get; private set; }
        public string error { get; private set; }
        public Result result { get; private set; }
        public bool isNetworkError { get { return result == Result.ConnectionError; } }
        public bool isHttpError { get { return result == Result.ProtocolError; } }

        public void SetRequestHeader(string name, string value)
        {
            if (sent) throw new InvalidOperationException("UnityWebRequest has already been sent; its request headers cannot be modified");
            requestHeaders[name] = value;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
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

        static readonly Dictionary<string, Task> lanes = new Dictionary<string, Task>();

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (sent) throw new InvalidOperationException("UnityWebRequest has already been sent");
            sent = true;
            operation = new UnityWebRequestAsyncOperation();
            // Unlike Unity, where a request without a download handler discards the response body
            // and downloadHandler stays null, this stub gives it a DownloadHandlerBuffer, so the
            // body is kept.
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
            // requests to one host go one at a time in the order sent, as over one connection
            string lane = Uri.TryCreate(target, UriKind.Absolute, out Uri laneUri) ? laneUri.Authority : "";
            lock (lanes)
            {
                Task previous;
                lanes.TryGetValue(lane, out previous);
                lanes[lane] = Task.Run(async () =>
                {
                    if (previous != null) await previous;
                    Outcome o = await Perform(target, verb, headers, body, cert, seconds);
                    completions.Enqueue(new KeyValuePair<int, Action>(gen, () => Finish(o)));
                });
            }
            return operation;
        }

        /// <summary>
        /// Dispose does nothing in this stub; in Unity it releases the request's native resources
        /// and by default disposes its handlers, after which the request must not be used.
        /// </summary>
        public void Dispose() { }

        sealed class Outcome
        {
            public long code;
            public byte[] body;
            public string error;
            public Result result;
        }

        static async Task<Outcome> Perform(string url, string verb, Dictionary<string, string> headers, byte[] body, CertificateHandler cert,
            int seconds)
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
                    using (HttpResponseMessage response = await client.SendAsync(request, timer.Token))
                    {
                        o.body = await response.Content.ReadAsByteArrayAsync(timer.Token);
                        o.code = (long)response.StatusCode;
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
                    o.error = "Request timeout";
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
            if (o.body != null && downloadHandler != null) downloadHandler.Receive(o.body);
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
