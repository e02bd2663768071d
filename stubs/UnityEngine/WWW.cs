// Stand-in for Unity's legacy UnityEngine.WWW and WWWForm: real HTTP through HttpClient (a body makes a POST,
// else a GET; headers such as X-HTTP-Method-Override go through as given). The request runs on a task; a
// coroutine that yields the WWW waits for isDone. WWW.AddressMap rewrites addresses (host-facing).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        /// <summary>Address prefix -> replacement, applied to every request (the longest matching prefix wins).</summary>
        public static readonly Dictionary<string, string> AddressMap = new Dictionary<string, string>();

        static readonly HttpClient client = new HttpClient();
        readonly Task<(string error, byte[] bytes)> request;

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            string best = null;
            foreach (var prefix in AddressMap.Keys)
                if (url.StartsWith(prefix, StringComparison.Ordinal) && (best == null || prefix.Length > best.Length)) best = prefix;
            if (best != null) url = AddressMap[best] + url.Substring(best.Length);

            var message = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            string contentType = "application/x-www-form-urlencoded";
            if (headers != null)
                foreach (var h in headers)
                {
                    if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
                    else message.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            if (postData != null)
            {
                message.Content = new ByteArrayContent(postData);
                message.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
            }
            request = Send(message);
        }

        static async Task<(string, byte[])> Send(HttpRequestMessage message)
        {
            try
            {
                using (var response = await client.SendAsync(message).ConfigureAwait(false))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    string error = response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase;
                    return (error, body);
                }
            }
            catch (Exception e)
            {
                return (e.GetBaseException().Message, new byte[0]);
            }
        }

        public bool isDone { get { return request.IsCompleted; } }
        public string error { get { return isDone ? request.Result.error : null; } }
        public byte[] bytes { get { return isDone ? request.Result.bytes : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
    }

    public class WWWForm
    {
        readonly StringBuilder body = new StringBuilder();

        /// <summary>
        /// Only string fields exist here, unlike Unity's WWWForm, which also takes int fields and
        /// binary data, and which switches to a multipart body once binary data is added.
        /// </summary>
        public void AddField(string fieldName, string value)
        {
            if (body.Length > 0) body.Append('&');
            body.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? ""));
        }

        /// <summary>The fields, url-encoded.</summary>
        public byte[] data { get { return Encoding.UTF8.GetBytes(body.ToString()); } }
    }
}
