// Stand-in for UnityEngine.WWW and WWWForm (Unity engine): real HTTP through HttpClient, to the address the caller gives.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    /// <summary>A GET, or a POST of the form; a coroutine that yields it waits until the response has arrived.</summary>
    public class WWW : CustomYieldInstruction
    {
        private volatile bool done;
        private string errorText;

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            Task.Run(async () =>
            {
                try
                {
                    HttpContent content = form?.Content();
                    using (HttpResponseMessage response = content == null
                        ? await UnityWebRequest.Client.GetAsync(url).ConfigureAwait(false)
                        : await UnityWebRequest.Client.PostAsync(url, content).ConfigureAwait(false))
                    {
                        // The body is read and dropped: unlike Unity's WWW, this stub offers no
                        // text, bytes or headers of the response, only whether it is done and its
                        // error.
                        await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        if (!response.IsSuccessStatusCode)
                        {
                            errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                    }
                }
                catch (Exception e)
                {
                    errorText = e.GetBaseException().Message;
                }
                done = true;
            });
        }

        public bool isDone
        {
            get { return done; }
        }

        public string error
        {
            get { return done ? errorText : null; }
        }

        public override bool keepWaiting
        {
            get { return !done; }
        }

        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }
    }

    /// <summary>Fields and files: sent as multipart/form-data when it holds a file, else url-encoded.</summary>
    public sealed class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        private readonly List<Tuple<string, byte[], string, string>> files = new List<Tuple<string, byte[], string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
        }

        /// <summary>
        /// Unity puts in defaults for a null file name and mime type; here they stay null and reach
        /// MultipartFormDataContent and MediaTypeHeaderValue unchanged.
        /// </summary>
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            files.Add(Tuple.Create(fieldName, contents ?? new byte[0], fileName, mimeType));
        }

        internal HttpContent Content()
        {
            if (files.Count == 0)
            {
                return new FormUrlEncodedContent(fields);
            }
            MultipartFormDataContent content = new MultipartFormDataContent();
            foreach (KeyValuePair<string, string> field in fields)
            {
                content.Add(new StringContent(field.Value), field.Key);
            }
            foreach (Tuple<string, byte[], string, string> file in files)
            {
                ByteArrayContent part = new ByteArrayContent(file.Item2);
                part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(file.Item4);
                content.Add(part, file.Item1, file.Item3);
            }
            return content;
        }
    }
}
