// Stand-in for UnityEngine.Networking.UnityWebRequest (Unity engine): real HTTP through HttpClient, to the address the caller gives.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public sealed class UnityWebRequest
    {
        internal static readonly HttpClient Client = new HttpClient();

        private readonly string url;
        private readonly string method;
        private volatile bool done;
        private string errorText;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public DownloadHandler downloadHandler { get; set; }

        public bool isDone
        {
            get { return done; }
        }

        /// <summary>Null on success; the network failure, or the HTTP status line of an error status.</summary>
        public string error
        {
            get { return done ? errorText : null; }
        }

        /// <summary>Sends the request; the operation is done when the whole response has arrived or the request failed.</summary>
        public AsyncOperation SendWebRequest()
        {
            AsyncOperation operation = new AsyncOperation();
            // The request runs and completes its operation on a thread-pool thread, while Unity
            // finishes it on the main thread. A second call here sends the request again, while
            // Unity throws.
            Task.Run(async () =>
            {
                try
                {
                    using (HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), url))
                    using (HttpResponseMessage response = await Client.SendAsync(request).ConfigureAwait(false))
                    {
                        byte[] data = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        downloadHandler?.Receive(data);
                        if (!response.IsSuccessStatusCode)
                        {
                            errorText = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                    }
                }
                catch (Exception e)
                {
                    errorText = e.GetBaseException().Message;
                }
                done = true;
                operation.Complete();
            });
            return operation;
        }
    }

    public class DownloadHandler
    {
        private byte[] received = new byte[0];

        internal void Receive(byte[] data)
        {
            Volatile.Write(ref received, data);
        }

        public string text
        {
            get { return System.Text.Encoding.UTF8.GetString(Volatile.Read(ref received)); }
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }
}
