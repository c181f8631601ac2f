// Stands in for the engine's legacy WWW: a real HTTP GET started on construction and polled through isDone.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        private static readonly HttpClient Client = new HttpClient();
        private static int _inFlight;
        private readonly Task _load;
        private bool _polled;

        public WWW(string url)
        {
            this.url = url;
            System.Threading.Interlocked.Increment(ref _inFlight);
            _load = Load();
        }

        // Host: requests not answered yet.
        public static int InFlight { get { return _inFlight; } }

        public string url { get; private set; }

        // As in the engine, a request is never done when first asked, so its answer comes in a later frame.
        public bool isDone
        {
            get
            {
                var done = _polled && _load.IsCompleted;
                _polled = true;
                return done;
            }
        }
        public string error { get; private set; }
        public byte[] bytes { get; private set; } = new byte[0];
        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        // Header names in upper case, as the engine gives them.
        public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();

        public static string EscapeURL(string s)
        {
            return Uri.EscapeDataString(s).Replace("%20", "+");
        }

        private async Task Load()
        {
            try
            {
                using (var response = await Client.GetAsync(url))
                {
                    var headers = new Dictionary<string, string>();
                    foreach (var h in response.Headers)
                        headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    foreach (var h in response.Content.Headers)
                        headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    responseHeaders = headers;
                    bytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode)
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            finally
            {
                System.Threading.Interlocked.Decrement(ref _inFlight);
            }
        }
    }
}
