// Stand-in for Unity's UnityEngine.WWW: a real HTTP request (HttpClient) made in the background; the
// reply is handed to the frame loop (Host.Post), where isDone flips and a coroutine yielding it resumes.
// No timeout of its own: the game keeps its own.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        private static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        private byte[] body;
        private string failure;
        private bool done;

        public WWW(string url) : this(url, null, null) { }

        /// <summary>A POST of the bytes as a form, as Unity sends them.</summary>
        public WWW(string url, byte[] postData) : this(url, postData, new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }) { }

        /// <summary>A POST when postData is given, else a GET; with these headers.</summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
            }
            foreach (KeyValuePair<string, string> header in headers ?? new Dictionary<string, string>())
            {
                if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    if (request.Content != null)
                    {
                        request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(header.Value);
                    }
                }
                else
                {
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            Task.Run(() => Send(request));
        }

        private async Task Send(HttpRequestMessage request)
        {
            byte[] reply = new byte[0];
            string error = null;
            try
            {
                using (HttpResponseMessage response = await client.SendAsync(request))
                {
                    reply = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                error = e.GetBaseException().Message;
            }
            Host.Post(() =>
            {
                body = reply;
                failure = error;
                done = true;
            });
        }

        public bool isDone { get { return done; } }

        public override bool keepWaiting { get { return !done; } }

        /// <summary>Null when the request succeeded; else "401 Unauthorized" or the connection's failure (the body is kept).</summary>
        public string error { get { return failure; } }

        public byte[] bytes { get { return done ? body : new byte[0]; } }

        public string text { get { return done ? Encoding.UTF8.GetString(body).TrimStart('\uFEFF') : ""; } }

        /// <summary>A new texture of the image in the reply each time, as in Unity.</summary>
        public Texture2D texture
        {
            get
            {
                Texture2D texture = new Texture2D(2, 2);
                texture.LoadImage(bytes);
                return texture;
            }
        }
    }
}
