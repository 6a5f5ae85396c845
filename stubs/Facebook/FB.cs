// Stand-in for Facebook's SDK and Graph server: dialogs asked at the console, the Graph in memory, pictures through WWW.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Json = Facebook.MiniJSON.Json;
using Node = System.Collections.Generic.Dictionary<string, object>;

namespace Facebook.Unity;

public delegate void FacebookDelegate<T>(T result) where T : IResult;
public delegate void InitDelegate();
public delegate void HideUnityDelegate(bool isUnityShown);
public enum HttpMethod { GET, POST, DELETE }
public enum OGActionType { SEND, ASKFOR }

public interface IResult
{
    string Error { get; }
    bool Cancelled { get; }
    string RawResult { get; }
}
public interface ILoginResult : IResult { }
public interface IShareResult : IResult { }
public interface IAppRequestResult : IResult { }
public interface IGraphResult : IResult { }

class Result : ILoginResult, IShareResult, IAppRequestResult, IGraphResult
{
    public string Error { get; init; }
    public bool Cancelled { get; init; }
    public string RawResult { get; init; }
}

public class AccessToken
{
    public static AccessToken CurrentAccessToken { get; internal set; }
    public string UserId { get; internal set; }
    public IEnumerable<string> Permissions { get; internal set; }
}

public static class Utilities
{
    public static string ToCommaSeparateList(this IEnumerable<string> list) => string.Join(",", list);
}

public static class FB
{
    static bool initialized;
    static long lastId = 100000000000000;
    // The Graph: the people who logged in to the app (each a friend of the others), their scores, life objects, app requests.
    static readonly Dictionary<string, string> people = new();
    static readonly Dictionary<string, int> scores = new();
    static readonly Dictionary<string, string> objects = new();
    static readonly List<Node> requests = new();

    public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;
    static string Me => AccessToken.CurrentAccessToken.UserId;

    static FB()
    {
        var png = typeof(FB).Assembly.GetManifestResourceStream("picture.png");
        var picture = new BinaryReader(png).ReadBytes((int)png.Length);
        // Every known id gets the same bundled image here, whereas the Graph serves each user's
        // own profile picture.
        WWW.hosts["graph.facebook.com"] = path => path.Split('/') is [_, var id, "picture"] && people.ContainsKey(id) ? picture : null;
    }

    /// <summary>
    /// Here onInitComplete runs at once and onHideUnity is never called, unlike the SDK, which
    /// calls it when its dialogs cover or uncover the game.
    /// </summary>
    public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
    {
        initialized = true;
        onInitComplete();
    }

    public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) => LogIn(permissions, callback);
    public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) => LogIn(permissions, callback);

    // Asks who logs in or, when someone is logged in, whether they grant the new permissions.
    static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
    {
        if (Refused(callback, false))
            return;
        var token = AccessToken.CurrentAccessToken;
        string answer = Ask(token == null ? "Log in to Facebook as: ID NAME (blank cancels)" : $"Grant {people[Me]} {permissions.ToCommaSeparateList()}? (y/n)");
        if (token == null && answer != "")
        {
            var who = answer.Split(' ', 2);
            people[who[0]] = who.Length > 1 ? who[1] : people.GetValueOrDefault(who[0], who[0]);
            token = new AccessToken { UserId = who[0], Permissions = new string[0] };
        }
        else if (token == null || answer != "y")
        {
            callback(new Result { Cancelled = true });
            return;
        }
        token.Permissions = token.Permissions.Union(permissions).ToList();
        AccessToken.CurrentAccessToken = token;
        callback(new Result { RawResult = Json.Serialize(new Node { ["user_id"] = Me }) });
    }

    public static void LogOut() => AccessToken.CurrentAccessToken = null;

    /// <summary>
    /// linkCaption, linkDescription, picture and mediaSource are ignored here, whereas Facebook's
    /// feed dialog shows them with the post.
    /// </summary>
    public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription, Uri picture, string mediaSource, FacebookDelegate<IShareResult> callback)
    {
        if (Refused(callback, true))
            return;
        bool shared = Ask($"Share \"{linkName}\" {link} on the feed of {(toId == "" ? people[Me] : toId)}? (y/n)") == "y";
        callback(shared ? new Result { RawResult = Json.Serialize(new Node { ["id"] = NewId() }) } : new Result { Cancelled = true });
    }

    /// <summary>
    /// excludeIds, maxRecipients and data are dropped in this stub. Facebook's request dialog
    /// leaves out the excluded people, caps the number of recipients and attaches data to each
    /// request.
    /// </summary>
    public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback) =>
        Request(message, null, null, to, filters, title, callback);

    public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback) =>
        Request(message, actionType, objectId, null, filters, title, callback);

    public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<string> to, string data, string title, FacebookDelegate<IAppRequestResult> callback) =>
        Request(message, actionType, objectId, to, null, title, callback);

    // Sends to the ids given or, with a filter, to those the person picks from the people who fit it.
    static void Request(string message, OGActionType? actionType, string objectId, IEnumerable<string> to, IEnumerable<object> filters, string title, FacebookDelegate<IAppRequestResult> callback)
    {
        if (Refused(callback, true))
            return;
        if (actionType != null && !objects.ContainsKey(objectId))
        {
            callback(new Result { Error = "unknown object " + objectId });
            return;
        }
        if (to == null)
        {
            bool users = filters.Contains("app_users");
            Func<string, bool> fits = id => id != Me && people.ContainsKey(id) == users;
            string listed = string.Join(", ", people.Where(p => fits(p.Key)).Select(p => $"{p.Key} {p.Value}"));
            to = Ask($"{title}: \"{message}\" to: {listed} (ids, blank cancels)").Split(',', ' ').Where(id => id != "" && fits(id));
        }
        var sent = to.ToList();
        foreach (var id in sent)
            requests.Add(new() { ["id"] = NewId(), ["from"] = new Node { ["id"] = Me, ["name"] = people[Me] }, ["to"] = id, ["action_type"] = actionType?.ToString().ToLower(), ["object"] = objectId, ["message"] = message });
        callback(new Result { Cancelled = sent.Count == 0, RawResult = Json.Serialize(new Node { ["to"] = sent }) });
    }

    /// <summary>
    /// Only the six paths matched below are served, and anything else answers an "unknown path"
    /// error; the real Graph API serves many more.
    /// </summary>
    public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData = null)
    {
        if (Refused(callback, true))
            return;
        var parts = query.TrimStart('/').Split('?');
        var path = parts[0].Split('/').Select(p => p == "me" ? Me : p).ToArray();
        var fields = parts.Length > 1 ? parts[1].Replace("fields=", "").Split(',') : null;
        object answer = (method, path) switch
        {
            (HttpMethod.POST, [_, "objects", _]) => Kept(objects, NewId(), formData["object"]),
            (HttpMethod.GET, [var me, "apprequests"]) => Data(requests.Where(r => (string)r["to"] == me).Select(r => Pick(r, fields))),
            (HttpMethod.DELETE, [var id]) => requests.RemoveAll(r => (string)r["id"] == id) > 0 ? new Node { ["success"] = true } : null,
            (HttpMethod.GET, [var me, "friends"]) => Data(people.Keys.Where(id => id != me).Select(id => Pick(Friend(id), fields))),
            (HttpMethod.POST, [var me, "scores"]) => Kept(scores, me, int.Parse(formData["score"])),
            (HttpMethod.GET, [var id, "scores"]) => Scores(id),
            _ => null
        };
        callback(answer == null ? new Result { Error = $"{method} {query}: unknown path" } : new Result { RawResult = Json.Serialize(answer) });
    }

    // Keeps a value in the Graph and answers its key as the id.
    static Node Kept<T>(Dictionary<string, T> store, string key, T value)
    {
        store[key] = value;
        return new() { ["id"] = key };
    }

    static Node Friend(string id)
    {
        var friend = new Node { ["id"] = id, ["name"] = people[id] };
        if (scores.ContainsKey(id))
            friend["scores"] = Scores(id);
        return friend;
    }

    static Node Scores(string id) => Data(scores.Where(s => s.Key == id).Select(s => new Node { ["score"] = s.Value }));

    // The id, and the fields asked for when a query names them.
    static Node Pick(Node node, string[] fields) =>
        node.Where(f => fields == null || f.Key == "id" || fields.Contains(f.Key)).ToDictionary(f => f.Key, f => f.Value);

    static Node Data(IEnumerable<object> data) => new() { ["data"] = data.ToList() };

    static string NewId() => (++lastId).ToString();

    static bool Refused<T>(FacebookDelegate<T> callback, bool needsLogin) where T : IResult
    {
        string error = !initialized ? "FB.Init has not been called" : needsLogin && !IsLoggedIn ? "not logged in" : null;
        if (error != null)
            callback((T)(object)new Result { Error = error });
        return error != null;
    }

    static string Ask(string prompt)
    {
        Console.WriteLine(prompt);
        return Console.ReadLine()?.Trim() ?? "";
    }
}
