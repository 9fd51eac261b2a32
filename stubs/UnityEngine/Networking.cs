// Stand-in for the Unity engine: UnityWebRequest doing real HTTP through System.Net.Http (and plain files for file paths).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    // Fields sent as application/x-www-form-urlencoded.
    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));

        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

        public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" };

        public byte[] data
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var f in m_fields)
                    sb.Append(sb.Length > 0 ? "&" : "").Append(WebUtility.UrlEncode(f.Key)).Append('=').Append(WebUtility.UrlEncode(f.Value));
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }

        /// <summary>
        /// Fixed at 0.5 while running here; Unity reports the actual fraction.
        /// </summary>
        public override float progress => webRequest.isDone ? 1f : 0.5f;
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET", kHttpVerbHEAD = "HEAD", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbDELETE = "DELETE";

        private static readonly HttpClient s_client = new HttpClient();
        private readonly Dictionary<string, string> m_requestHeaders = new Dictionary<string, string>();
        private readonly Dictionary<string, string> m_responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
        private UnityWebRequestAsyncOperation m_operation;
        private volatile bool m_done;
        private long m_downloaded;

        public UnityWebRequest() { }

        public UnityWebRequest(string url) { this.url = url; }

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone => m_done;
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;
        // long, not ulong: the callers pass it where a long is expected.
        public long downloadedBytes => Interlocked.Read(ref m_downloaded);
        /// <summary>
        /// Only 0 or 1 here; Unity reports the fraction received so far.
        /// </summary>
        public float downloadProgress => m_done ? 1f : 0f;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);

        public static UnityWebRequest Get(Uri uri) => Get(uri.ToString());

        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, kHttpVerbHEAD);

        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, kHttpVerbDELETE);

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var request = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(formData.data));
            request.uploadHandler.contentType = "application/x-www-form-urlencoded";
            return request;
        }

        // The raw string is sent as it is, typed as a form, as in Unity.
        public static UnityWebRequest Post(string uri, string postData)
        {
            var request = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? "")));
            request.uploadHandler.contentType = "application/x-www-form-urlencoded";
            return request;
        }

        public static UnityWebRequest Put(string uri, byte[] bodyData)
            => new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));

        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);

        public static string UnEscapeURL(string s) => WebUtility.UrlDecode(s);

        public void SetRequestHeader(string name, string value) => m_requestHeaders[name] = value;

        public string GetRequestHeader(string name) => m_requestHeaders.TryGetValue(name, out string v) ? v : null;

        public string GetResponseHeader(string name) => m_responseHeaders.TryGetValue(name, out string v) ? v : null;

        public Dictionary<string, string> GetResponseHeaders() => new Dictionary<string, string>(m_responseHeaders);

        // The request runs on the thread pool; isDone turns true there, and the operation completes at the next frame.
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second call returns the first operation here; Unity throws when a request is sent
            // twice.
            if (m_operation != null) return m_operation;
            m_operation = new UnityWebRequestAsyncOperation { webRequest = this };
            Task.Run(Run);
            return m_operation;
        }

        public void Abort() => m_cancel.Cancel();

        private async Task Run()
        {
            try
            {
                if (Uri.TryCreate(url, UriKind.Absolute, out Uri uri) && (uri.Scheme == "http" || uri.Scheme == "https")) await SendHttp(uri);
                else ReadFile(uri != null && uri.IsFile ? uri.LocalPath : url);
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e is OperationCanceledException ? "Request aborted" : e.Message;
            }
            finally
            {
                downloadHandler?.Finish();
                m_done = true;
                Engine.Post(m_operation.SetDone);
            }
        }

        private async Task SendHttp(Uri uri)
        {
            using var request = new HttpRequestMessage(new HttpMethod(method), uri);
            if (uploadHandler != null)
            {
                request.Content = new ByteArrayContent(uploadHandler.data ?? Array.Empty<byte>());
                if (uploadHandler.contentType != null) request.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
            }
            foreach (var h in m_requestHeaders)
            {
                if (request.Headers.TryAddWithoutValidation(h.Key, h.Value)) continue;
                if (request.Content == null) continue;
                request.Content.Headers.Remove(h.Key);
                request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            using var cancel = CancellationTokenSource.CreateLinkedTokenSource(m_cancel.Token);
            if (timeout > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            using HttpResponseMessage response = await s_client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel.Token);
            foreach (var h in response.Headers) m_responseHeaders[h.Key] = string.Join(", ", h.Value);
            foreach (var h in response.Content.Headers) m_responseHeaders[h.Key] = string.Join(", ", h.Value);
            using Stream body = await response.Content.ReadAsStreamAsync(cancel.Token);
            var buffer = new byte[16384];
            int n;
            while ((n = await body.ReadAsync(buffer, 0, buffer.Length, cancel.Token)) > 0)
            {
                downloadHandler?.Receive(buffer, n);
                Interlocked.Add(ref m_downloaded, n);
            }
            responseCode = (long)response.StatusCode;
            if (responseCode >= 400) error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
        }

        // A file path or file:// address reads the file, as Unity does for local content.
        private void ReadFile(string path)
        {
            if (!File.Exists(path)) throw new FileNotFoundException("Cannot connect to destination host", path);
            byte[] bytes = File.ReadAllBytes(path);
            m_responseHeaders["Content-Length"] = bytes.Length.ToString();
            if (method != kHttpVerbHEAD) { downloadHandler?.Receive(bytes, bytes.Length); m_downloaded = bytes.Length; }
            responseCode = 200;
        }

        public void Dispose()
        {
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
            uploadHandler?.Dispose();
        }
    }

    public abstract class DownloadHandler : IDisposable
    {
        private readonly MemoryStream m_buffer = new MemoryStream();

        internal virtual void Receive(byte[] bytes, int count)
        {
            lock (m_buffer) m_buffer.Write(bytes, 0, count);
        }

        /// <summary>
        /// Only DownloadHandlerFile sets isDone here; in Unity every handler reports done once the
        /// download ends.
        /// </summary>
        internal virtual void Finish() { }

        public byte[] data
        {
            get { lock (m_buffer) return m_buffer.ToArray(); }
        }

        public string text => Encoding.UTF8.GetString(data);

        public bool isDone { get; internal set; }

        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        public static string GetContent(UnityWebRequest www) => www.downloadHandler?.text;
    }

    // Writes what is downloaded to the file as it arrives.
    public sealed class DownloadHandlerFile : DownloadHandler
    {
        private readonly FileStream m_file;

        public DownloadHandlerFile(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            m_file = new FileStream(path, FileMode.Create, FileAccess.Write);
        }

        /// <summary>
        /// Stored but never read here; in Unity, true deletes the partial file when the request is
        /// aborted.
        /// </summary>
        public bool removeFileOnAbort { get; set; }

        internal override void Receive(byte[] bytes, int count) => m_file.Write(bytes, 0, count);

        internal override void Finish()
        {
            m_file.Dispose();
            isDone = true;
        }

        public override void Dispose() => m_file.Dispose();
    }

    // Images are not decoded here: the texture is a blank placeholder.
    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public DownloadHandlerTexture() { }

        public DownloadHandlerTexture(bool readable) { }

        public Texture2D texture => new Texture2D(1, 1);

        public static Texture2D GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerTexture)?.texture;
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(), null);

        /// <summary>
        /// nonReadable is ignored here.
        /// </summary>
        public static UnityWebRequest GetTexture(string uri, bool nonReadable) => GetTexture(uri);
    }

    public abstract class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }

        public string contentType { get; set; }

        public virtual void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }
}
