// Stand-in for the engine's WWW and Ping (UnityEngine): a real, synchronous HTTP GET; a ping that never goes out.
using System;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        static readonly HttpClient local = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(30) };

        public string url { get; }
        public string text { get; } = "";
        public string error { get; }
        public bool isDone => true;

        /// <summary>
        /// Blocks until done; Unity's WWW downloads in the background.
        /// </summary>
        public WWW(string url)
        {
            this.url = url;
            try
            {
                var uri = new Uri(url);
                using var resp = (uri.IsLoopback ? local : client).GetAsync(uri).GetAwaiter().GetResult();
                text = Encoding.UTF8.GetString(resp.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult());
                if (!resp.IsSuccessStatusCode) error = $"{(int)resp.StatusCode} {resp.ReasonPhrase}";
            }
            catch (Exception ex) { error = ex.GetBaseException().Message; }
        }

        public static string EscapeURL(string s) => System.Net.WebUtility.UrlEncode(s);
    }

    /// <summary>
    /// Sends nothing: done at once, time -1; Unity's waits for a reply.
    /// </summary>
    public sealed class Ping
    {
        public Ping(string address) { }
        public bool isDone => true;
        public int time => -1;
    }
}
