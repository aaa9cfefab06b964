// Stand-in for Unity's legacy WWW: real HTTP through HttpClient (HTTP_PROXY is honoured), file paths
// and file:// URLs read from disk; a coroutine that yields it waits until it is done.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        // HttpClient's default proxy is the one HTTP_PROXY (or http_proxy) names.
        static readonly HttpClient client = new HttpClient();

        readonly Task<(byte[] bytes, string error)> request;

        public WWW(string url)
        {
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) request = Task.FromResult(ReadFile(new Uri(url).LocalPath));
            else if (!url.Contains("://")) request = Task.FromResult(ReadFile(url));
            else request = Get(url);
        }

        static (byte[], string) ReadFile(string path)
        {
            try { return (File.ReadAllBytes(path), null); }
            catch (Exception e) { return (null, e.Message); }
        }

        static async Task<(byte[], string)> Get(string url)
        {
            try
            {
                using HttpResponseMessage r = await client.GetAsync(url).ConfigureAwait(false);
                byte[] body = await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                return (body, r.IsSuccessStatusCode ? null : (int)r.StatusCode + " " + r.ReasonPhrase);
            }
            catch (Exception e)
            {
                return (null, (e.InnerException ?? e).Message);
            }
        }

        public bool isDone => request.IsCompleted;
        public override bool keepWaiting => !isDone;

        // null while running or when it worked
        public string error => isDone ? request.Result.error : null;

        public string text
        {
            get
            {
                byte[] b = isDone ? request.Result.bytes : null;
                if (b == null) return "";
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }
    }
}
