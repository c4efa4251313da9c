// Stand-in for the engine's WWW download. file:// URLs are read in the constructor (done at once);
// http(s):// URLs are fetched on a background task through one shared HttpClient (default handler,
// so the http_proxy / https_proxy variables apply). error is null on success, else a message
// (also for non-2xx answers). texture is built from PNG bytes (null if the body is not a PNG).
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        readonly string address;
        volatile bool finished;
        string err;
        byte[] data = new byte[0];

        public WWW(string url)
        {
            address = url;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                ReadFile(url);
                finished = true;
            }
            else if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                Task.Run(Fetch);
            else
            {
                err = "Unsupported URL: " + url;
                finished = true;
            }
        }

        void ReadFile(string url)
        {
            string path;
            try { path = new Uri(url).LocalPath; }
            catch (UriFormatException) { path = url.Substring("file://".Length); }
            try
            {
                data = File.ReadAllBytes(Path.GetFullPath(path));
            }
            catch (Exception e)
            {
                err = "Couldn't open file " + path + ": " + e.Message;
            }
        }

        async Task Fetch()
        {
            try
            {
                using (HttpResponseMessage response = await client.GetAsync(address))
                {
                    data = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode)
                        err = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                err = e.Message;
            }
            finished = true;
        }

        public bool isDone { get { return finished; } }
        public string error { get { return finished ? err : null; } }
        // UTF-8, without a leading byte-order mark.
        public string text
        {
            get
            {
                if (!finished) return "";
                int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }

        public Texture2D texture
        {
            get { return finished ? Texture2D.FromPng(data) : null; }
        }
    }
}
