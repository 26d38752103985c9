// Part of the Unity engine stand-in (stubs/UnityEngine): WWW, an HTTP request done for real on a worker
// thread (System.Net.Http): a GET, or a POST when there is a body (Content-Type defaults to
// application/x-www-form-urlencoded, as in Unity). isDone turns true when the answer is in; error is
// null on success, "<code> <reason>" for an HTTP error status, or the failure's message. A coroutine may
// yield it to wait for it.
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
    public sealed class WWW : IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient();

        readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        volatile bool m_Done;
        byte[] m_Bytes = new byte[0];
        string m_Text;
        string m_Error;
        Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            Dictionary<string, string> copy = headers == null ? null : new Dictionary<string, string>(headers);
            Task.Run(() => Run(postData, copy));
        }

        public string url { get; private set; }
        public bool isDone { get { return m_Done; } }

        public string error { get { return m_Done ? m_Error : null; } }

        // The body read as UTF-8 (a byte-order mark is dropped); empty until done.
        public string text
        {
            get
            {
                if (!m_Done) return "";
                if (m_Text == null)
                {
                    using (StreamReader reader = new StreamReader(new MemoryStream(m_Bytes), Encoding.UTF8, true)) m_Text = reader.ReadToEnd();
                }
                return m_Text;
            }
        }

        // Header names in upper case, with "STATUS" holding the status line, as in Unity.
        public Dictionary<string, string> responseHeaders { get { return m_Done ? m_ResponseHeaders : new Dictionary<string, string>(); } }

        void Run(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url))
                {
                    string contentType = null;
                    if (postData != null) request.Content = new ByteArrayContent(postData);
                    if (headers != null)
                    {
                        foreach (KeyValuePair<string, string> h in headers)
                        {
                            if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
                            else if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                                request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    }
                    if (request.Content != null)
                        request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/x-www-form-urlencoded");

                    using (HttpResponseMessage response = s_Client.Send(request, HttpCompletionOption.ResponseContentRead, m_Cancel.Token))
                    {
                        using (MemoryStream body = new MemoryStream())
                        {
                            response.Content.ReadAsStream(m_Cancel.Token).CopyTo(body);
                            m_Bytes = body.ToArray();
                        }
                        Dictionary<string, string> received = new Dictionary<string, string>();
                        received["STATUS"] = "HTTP/" + response.Version.ToString(2) + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                        foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers) received[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                        foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers) received[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                        m_ResponseHeaders = received;
                        if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                m_Error = e is OperationCanceledException ? "Aborted" : e.Message;
            }
            finally
            {
                m_Done = true;
            }
        }

        // Stops a request still running.
        public void Dispose()
        {
            if (!m_Done) m_Cancel.Cancel();
        }

        public static string UnEscapeURL(string s) { return WebUtility.UrlDecode(s); }
    }
}
