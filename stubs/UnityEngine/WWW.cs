// Stand-in for Unity: WWW, fetching a URL (http(s) or file) in the background; a coroutine yielding it waits until done.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { UseProxy = false });
        readonly Task<byte[]> m_Task;

        /// <summary>The machine that every http(s) request goes to, whatever host the URL names: setting LORBEBEX_WWW_HOST, else this machine.</summary>
        public static string Host = Environment.GetEnvironmentVariable("LORBEBEX_WWW_HOST") ?? "127.0.0.1";

        public WWW(string url)
        {
            this.url = url;
            m_Task = url.StartsWith("file://") ? Task.Run(() => File.ReadAllBytes(new Uri(url).LocalPath)) : s_Client.GetByteArrayAsync(new UriBuilder(url) { Host = Host }.Uri);
        }

        public string url { get; private set; }

        public bool isDone
        {
            get { return m_Task.IsCompleted; }
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        public float progress
        {
            get { return isDone ? 1f : 0f; }
        }

        public string error
        {
            get
            {
                if (!m_Task.IsCompleted || !m_Task.IsFaulted)
                {
                    return null;
                }
                Exception e = m_Task.Exception.GetBaseException();
                return e is HttpRequestException h && h.StatusCode.HasValue ? (int)h.StatusCode.Value + " " + h.StatusCode.Value : e.Message;
            }
        }

        public byte[] bytes
        {
            get { return m_Task.IsCompleted && !m_Task.IsFaulted ? m_Task.Result : new byte[0]; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        /// <summary>Images are not decoded here: a texture named after the URL.</summary>
        public Texture2D texture
        {
            get { return new Texture2D(2, 2) { name = url }; }
        }

        public void Dispose()
        {
        }

        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }

        public static string UnEscapeURL(string s)
        {
            return WebUtility.UrlDecode(s);
        }
    }
}
