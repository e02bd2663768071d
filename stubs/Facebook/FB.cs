// Stands in for the Facebook SDK for Unity (7.x): init, sign-in that succeeds, and the graph's page-like query.
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET
    }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
    }

    public interface IShareResult : IResult
    {
    }

    class Result : ILoginResult, IGraphResult, IShareResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public string RawResult { get; set; }
    }

    public static class FB
    {
        // Test side: whether the graph reports the page as liked.
        public static bool PageLiked;
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get; private set; }

        static FB()
        {
            Engine.Resetting += () => PageLiked = IsInitialized = IsLoggedIn = false;
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            Engine.Later(() =>
            {
                IsInitialized = true;
                onInitComplete?.Invoke();
            });
        }

        /// <summary>
        /// Does nothing in this stub, whereas the SDK logs an app activation event.
        /// </summary>
        public static void ActivateApp()
        {
        }

        // The person signs in and grants what was asked.
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            // Always succeeds here and grants every requested permission, with no dialog, cancel
            // or error, unlike the SDK's sign-in.
            Engine.Later(() =>
            {
                IsLoggedIn = true;
                string raw = JsonSerializer.Serialize(new Dictionary<string, object> {
                    { "granted_permissions", new List<string>(permissions ?? new string[0]) } });
                callback?.Invoke(new Result { RawResult = raw });
            });
        }

        // Answers "/me/likes/PAGE" with the liked pages among that one: {"data":[...]}.
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            // Ignores method and formData and answers only /me/likes/ queries, where the SDK sends
            // any query to the Graph API.
            Engine.Later(() =>
            {
                var result = new Result();
                const string likes = "/me/likes/";
                if (!IsLoggedIn) result.Error = "not signed in";
                else if (query == null || !query.StartsWith(likes)) result.Error = "unsupported query: " + query;
                else
                {
                    var data = new List<object>();
                    if (PageLiked) data.Add(new Dictionary<string, string> { { "id", query.Substring(likes.Length) } });
                    result.RawResult = JsonSerializer.Serialize(new Dictionary<string, object> { { "data", data } });
                }
                callback?.Invoke(result);
            });
        }
    }
}
