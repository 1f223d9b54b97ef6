// Stand-in for the Facebook SDK for Unity (Facebook.Unity) and its JSON helper (Facebook.MiniJSON).
// The host names the account that a login signs in as, with its friends; with none, a login is
// cancelled. Shares and app invites succeed. JSON goes through System.Text.Json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>
    /// Answers the game's Facebook calls from the loaded account alone, with no dialog or network
    /// request; each callback is posted to the engine and runs at the start of the next frame.
    /// </summary>
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }
    public interface ILoginResult : IResult { }
    public interface IShareResult : IResult { }
    public interface IAppInviteResult : IResult { }
    public interface IGraphResult : IResult { }

    class Result : ILoginResult, IShareResult, IAppInviteResult, IGraphResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string UserId { get; internal set; }
        public string TokenString { get; internal set; }
        public override string ToString() => "AccessToken(" + UserId + ")";
    }

    /// <summary>An account: {"id", "name", "photo", "friends": [{"id", "name"}]}.</summary>
    public class Account
    {
        public string id { get; set; }
        public string name { get; set; }
        public string photo { get; set; }
        public List<Account> friends { get; set; } = new List<Account>();
    }

    public static class FB
    {
        public static Account account;

        public static void LoadAccount(string jsonFile) =>
            account = JsonSerializer.Deserialize<Account>(File.ReadAllText(jsonFile));

        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity) => Engine.Post(() => onInitComplete());

        /// <summary>
        /// Permissions are ignored and no login dialog appears, unlike the SDK; the token is set
        /// before the callback runs.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            Console.WriteLine("facebook: login " + (account == null ? "cancelled" : "as " + account.name));
            if (account != null) AccessToken.CurrentAccessToken = new AccessToken { UserId = account.id, TokenString = "token-" + account.id };
            Engine.Post(() => callback(new Result { Cancelled = account == null }));
        }

        /// <summary>
        /// The title, description and photo are ignored, and no share dialog opens as the SDK's
        /// would.
        /// </summary>
        public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, Uri photoURL, FacebookDelegate<IShareResult> callback)
        {
            Console.WriteLine("facebook: share " + contentURL);
            Engine.Post(() => callback(new Result()));
        }

        /// <summary>"/me/friends" lists the account's friends under "data".</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            var result = new Result();
            if (!IsLoggedIn || account == null) result.Error = "not logged in";
            else if (query == "/me/friends")
                result.ResultDictionary["data"] = account.friends.Select(f => (object)new Dictionary<string, object> { ["id"] = f.id, ["name"] = f.name }).ToList();
            else result.Error = "unknown query " + query;
            Engine.Post(() => callback(result));
        }

        public static class Mobile
        {
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl, FacebookDelegate<IAppInviteResult> callback)
            {
                Console.WriteLine("facebook: app invite " + appLinkUrl);
                Engine.Post(() => callback(new Result()));
            }
        }
    }

    public static class Utilities
    {
        public static string ToJson(this IDictionary<string, object> dictionary) => JsonSerializer.Serialize(dictionary);
    }
}

namespace Facebook.MiniJSON
{
    public static class Json
    {
        /// <summary>Objects as Dictionary&lt;string, object&gt;, arrays as List&lt;object&gt;, whole numbers as long.</summary>
        public static object Deserialize(string json)
        {
            try
            {
                using var doc = JsonDocument.Parse(json);
                return Read(doc.RootElement);
            }
            catch (JsonException) { return null; }
        }

        static object Read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Read(p.Value));
                case JsonValueKind.Array: return e.EnumerateArray().Select(Read).ToList();
                case JsonValueKind.Number: return e.TryGetInt64(out var l) ? (object)l : e.GetDouble();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}
