// Stand-in for Unity's WWW: does the real download (http, https or file://) on a worker thread;
// a coroutine that yields it resumes once isDone.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private readonly Task task;

        public WWW(string url)
        {
            task = Task.Run(() => Load(url));
        }

        public bool isDone => task.IsCompleted;

        public byte[] bytes { get; private set; } = new byte[0];

        /// <summary>
        /// Always decoded as UTF-8 here, whereas Unity's WWW takes the character set from the
        /// response headers when they give one.
        /// </summary>
        public string text => Encoding.UTF8.GetString(bytes);

        public string error { get; private set; }

        private async Task Load(string url)
        {
            try
            {
                Uri uri = new Uri(url);
                if (uri.IsFile)
                {
                    bytes = File.ReadAllBytes(uri.LocalPath);
                    return;
                }
                using (HttpResponseMessage response = await client.GetAsync(uri))
                {
                    if (!response.IsSuccessStatusCode)
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    else
                        bytes = await response.Content.ReadAsByteArrayAsync();
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }
    }
}
