// Stand-in for the engine's web requests: WWW, WWWForm and UnityEngine.Networking.UnityWebRequest, over HttpClient.
// A request runs on a thread of the pool; the frame loop sees it finish by polling isDone.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    internal static class Http
    {
        internal static readonly HttpClient Client = new HttpClient(new HttpClientHandler { UseProxy = false })
        {
            Timeout = Timeout.InfiniteTimeSpan
        };

        internal sealed class Result
        {
            public byte[] Bytes = new byte[0];
            public string Error;
            public long StatusCode;
            public Dictionary<string, string> Headers;
        }

        // Sends the request; the result comes back on another thread.
        internal static async Task<Result> Send(string method, string url, byte[] body, IDictionary<string, string> headers, CancellationToken cancel)
        {
            var result = new Result();
            Frame.BeginIo();
            try
            {
                using (var request = new HttpRequestMessage(new HttpMethod(method), url))
                {
                    string contentType = null;
                    if (body != null) request.Content = new ByteArrayContent(body);
                    if (headers != null)
                    {
                        foreach (var kv in headers)
                        {
                            if (string.Equals(kv.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = kv.Value;
                            else if (!request.Headers.TryAddWithoutValidation(kv.Key, kv.Value) && request.Content != null)
                                request.Content.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
                        }
                    }
                    if (request.Content != null)
                        request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/x-www-form-urlencoded");
                    using (var response = await Client.SendAsync(request, cancel).ConfigureAwait(false))
                    {
                        result.Bytes = await response.Content.ReadAsByteArrayAsync(cancel).ConfigureAwait(false);
                        result.StatusCode = (long)response.StatusCode;
                        var h = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        foreach (var kv in response.Headers) h[kv.Key] = string.Join(", ", kv.Value);
                        foreach (var kv in response.Content.Headers) h[kv.Key] = string.Join(", ", kv.Value);
                        h["STATUS"] = "HTTP/" + response.Version.ToString(2) + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                        result.Headers = h;
                        if ((int)response.StatusCode >= 400) result.Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                result.Error = cancel.IsCancellationRequested ? "Request aborted" : (e.InnerException ?? e).Message;
            }
            finally
            {
                Frame.EndIo();
            }
            return result;
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private volatile Http.Result result;
        private Texture2D m_Texture;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        // POST when there is data, else GET.
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            var method = postData != null ? "POST" : "GET";
            var copy = headers != null ? new Dictionary<string, string>(headers) : null;
            Task.Run(async () => result = await Http.Send(method, url, postData, copy, cancel.Token).ConfigureAwait(false));
        }

        public string url { get; private set; }
        public bool isDone { get { return result != null; } }
        public override bool keepWaiting { get { return result == null; } }

        public string error { get { var r = result; return r == null ? null : r.Error; } }
        public byte[] bytes { get { var r = result; return r == null ? new byte[0] : r.Bytes; } }
        public string text { get { var r = result; return r == null ? string.Empty : Encoding.UTF8.GetString(r.Bytes).TrimStart('\uFEFF'); } }
        public Dictionary<string, string> responseHeaders
        {
            get { var r = result; return r == null || r.Headers == null ? new Dictionary<string, string>() : r.Headers; }
        }

        // The downloaded image as a texture (blank, sized from the image when the bytes are one); null until done or on error.
        public Texture2D texture
        {
            get
            {
                var r = result;
                if (r == null || r.Error != null) return null;
                if (m_Texture == null)
                {
                    m_Texture = new Texture2D(2, 2);
                    m_Texture.LoadImage(r.Bytes);
                }
                return m_Texture;
            }
        }

        public void Dispose() { cancel.Cancel(); }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
    }

    public class WWWForm
    {
        private readonly StringBuilder body = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (body.Length > 0) body.Append('&');
            body.Append(WebUtility.UrlEncode(fieldName)).Append('=').Append(WebUtility.UrlEncode(value ?? ""));
        }

        public byte[] data { get { return Encoding.UTF8.GetBytes(body.ToString()); } }
    }
}

namespace UnityEngine.Networking
{
    // A web request as the code hands it to a set-up callback: it holds the headers set on it.
    public class UnityWebRequest
    {
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        public void SetRequestHeader(string name, string value) { headers[name] = value; }
    }
}
