// Stand-in for the Facebook SDK's FB class: sign-in over a small in-memory social graph (users,
// friendships, app requests) read from Facebook/graph.json beside the assemblies. Login signs in
// as the graph's first user, or as the user the FB_STANDIN_USER environment variable names; API
// answers the Graph paths the game asks from the graph; AppRequest stores requests for their
// recipients; Feed records the post in Posts. Answers arrive on the next frame. The graph reloads
// from the file, signed out, on StandInPlayer.Resetting. As a device keeps its session and the
// server its requests, the signed-in id and the requests are kept in facebook.json under
// StandInPlayer.PersistentDataPath, and Init starts from it. WWW gets a graph user's picture
// (the blank placeholder) from here instead of the network.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Facebook;

/// <summary>
/// Keeps the graph, the session and the request store in static fields that every call shares,
/// where the SDK asks Facebook's servers. Load resets them all, and Save writes the session and the
/// requests after each change to either. Every answer, success or error, reaches its callback
/// through Answer as JSON text in an FBResult.
/// </summary>
public static class FB
{
	private static string s_appId;
	private static string s_userId = "";
	private static int s_nextId;
	private static readonly List<string> s_userIds = new List<string>();
	private static readonly Dictionary<string, string> s_names = new Dictionary<string, string>();
	private static readonly Dictionary<string, List<string>> s_friends = new Dictionary<string, List<string>>();
	// One entry per recipient: id, from, to, message, data.
	private static readonly List<Dictionary<string, string>> s_requests = new List<Dictionary<string, string>>();
	private static readonly List<Dictionary<string, string>> s_posts = new List<Dictionary<string, string>>();

	/// <summary>For tests: the posts Feed made, keys id, from, to, link, name, caption,
	/// description, picture.</summary>
	public static readonly ReadOnlyCollection<Dictionary<string, string>> Posts = s_posts.AsReadOnly();

	static FB()
	{
		Load();
		UnityEngine.StandInPlayer.Resetting += Load;
		UnityEngine.WWW.s_standIns["graph.facebook.com"] = Picture;
	}

	public static bool IsLoggedIn { get { return s_userId != ""; } }
	public static string UserId { get { return s_userId; } }
	public static string AppId { get { return s_appId; } }

	public static void Init(InitDelegate onInitComplete)
	{
		if (File.Exists(SavePath()))
		{
			Saved saved = JsonSerializer.Deserialize<Saved>(File.ReadAllText(SavePath()));
			s_userId = saved.userId;
			s_nextId = saved.nextId;
			s_requests.Clear();
			s_requests.AddRange(saved.requests);
		}
		StandInNextFrame.Run(() => { if (onInitComplete != null) onInitComplete(); });
	}

	public static void Login(string scope, FacebookDelegate callback)
	{
		// The scope argument is ignored: no permissions are asked for or checked here, while the
		// SDK asks the user to grant the ones it names.
		string id = Environment.GetEnvironmentVariable("FB_STANDIN_USER");
		if (string.IsNullOrEmpty(id))
			id = s_userIds.Count > 0 ? s_userIds[0] : "";
		StandInNextFrame.Run(() =>
		{
			s_userId = s_names.ContainsKey(id) ? id : "";
			Save();
			if (IsLoggedIn)
				Answer(callback, new Dictionary<string, object> { { "is_logged_in", true }, { "user_id", id } }, null);
			else
				Answer(callback, null, "Login failed: unknown user '" + id + "'");
		});
	}

	public static void Logout()
	{
		s_userId = "";
		Save();
	}

	/// <summary>Sends a request to the named ids, or to every friend when to is null.</summary>
	public static void AppRequest(string message, string[] to, List<object> filters, string[] excludeIds, int? maxRecipients, string data, string title, FacebookDelegate callback)
	{
		// No dialog opens, and filters, excludeIds, maxRecipients and title are ignored; the SDK
		// passes them to the request dialog, in which the user picks the recipients and sends.
		StandInNextFrame.Run(() =>
		{
			if (!IsLoggedIn)
			{
				Answer(callback, null, "Not logged in");
				return;
			}
			List<string> recipients = new List<string>();
			foreach (string id in to != null ? (IEnumerable<string>)to : s_friends[s_userId])
			{
				if (!s_names.ContainsKey(id))
				{
					Answer(callback, null, "Unknown user '" + id + "'");
					return;
				}
				recipients.Add(id);
			}
			if (recipients.Count == 0)
			{
				Answer(callback, null, "No recipients");
				return;
			}
			string requestId = (s_nextId++).ToString();
			foreach (string id in recipients)
			{
				s_requests.Add(new Dictionary<string, string> {
					{ "id", requestId + "_" + id }, { "from", s_userId }, { "to", id }, { "message", message }, { "data", data ?? "" } });
			}
			Save();
			Answer(callback, new Dictionary<string, object> { { "request", requestId }, { "to", recipients } }, null);
		});
	}

	public static void Feed(string toId, string link, string linkName, string linkCaption, string linkDescription, string picture, string mediaSource, string actionName, string actionLink, string reference, Dictionary<string, string[]> properties, FacebookDelegate callback)
	{
		// No share dialog opens and only the link fields are kept; mediaSource, actionName,
		// actionLink, reference and properties are ignored, unlike in the SDK's Feed.
		StandInNextFrame.Run(() =>
		{
			if (!IsLoggedIn)
			{
				Answer(callback, null, "Not logged in");
				return;
			}
			string wall = string.IsNullOrEmpty(toId) ? s_userId : toId;
			string postId = wall + "_" + (s_nextId++);
			s_posts.Add(new Dictionary<string, string> {
				{ "id", postId }, { "from", s_userId }, { "to", wall }, { "link", link }, { "name", linkName },
				{ "caption", linkCaption }, { "description", linkDescription }, { "picture", picture } });
			Answer(callback, new Dictionary<string, object> { { "id", postId } }, null);
		});
	}

	public static void API(string query, HttpMethod method, FacebookDelegate callback)
	{
		StandInNextFrame.Run(() =>
		{
			string error;
			object answer = Graph(query, method, out error);
			Answer(callback, answer, error);
		});
	}

	private static object Graph(string query, HttpMethod method, out string error)
	{
		error = null;
		if (!IsLoggedIn)
		{
			error = "An active access token must be used";
			return null;
		}
		int q = query.IndexOf('?');
		string[] parts = (q < 0 ? query : query.Substring(0, q)).Trim('/').Split('/');
		string fields = "id,name";
		if (q >= 0)
		{
			foreach (string param in query.Substring(q + 1).Split('&'))
			{
				if (param.StartsWith("fields="))
					fields = param.Substring(7);
			}
		}
		bool me = parts[0] == "me" || parts[0] == s_userId;
		if (method == HttpMethod.GET && me && parts.Length == 1)
			return Profile(fields);
		if (method == HttpMethod.GET && me && parts.Length == 2 && parts[1] == "friends")
			return Data(Friends(int.MaxValue));
		if (method == HttpMethod.GET && me && parts.Length == 2 && parts[1] == "apprequests")
		{
			List<object> list = new List<object>();
			foreach (Dictionary<string, string> r in s_requests)
			{
				if (r["to"] == s_userId)
				{
					list.Add(new Dictionary<string, object> {
						{ "id", r["id"] }, { "message", r["message"] }, { "data", r["data"] },
						{ "from", new Dictionary<string, object> { { "id", r["from"] }, { "name", s_names[r["from"]] } } } });
				}
			}
			return Data(list);
		}
		if (method == HttpMethod.DELETE && parts.Length == 1)
		{
			// Only a request addressed to the signed-in user can be deleted.
			int i = s_requests.FindIndex(r => r["id"] == parts[0] && r["to"] == s_userId);
			if (i >= 0)
			{
				s_requests.RemoveAt(i);
				Save();
				return new Dictionary<string, object> { { "success", true } };
			}
			error = "Unknown request '" + parts[0] + "'";
			return null;
		}
		// Only the paths tested above are answered; any other path or method ends here with an
		// error, where the Graph API would answer it.
		error = "Unsupported request: " + method + " " + query;
		return null;
	}

	/// <summary>The fields asked for, e.g. "id,name,friends.limit(100).fields(name,id)".</summary>
	private static Dictionary<string, object> Profile(string fields)
	{
		Dictionary<string, object> profile = new Dictionary<string, object>();
		foreach (Match field in Regex.Matches(fields, @"[a-z_]+(\.[a-z_]+\([^)]*\))*"))
		{
			if (field.Value == "id")
				profile["id"] = s_userId;
			else if (field.Value == "name")
				profile["name"] = s_names[s_userId];
			else if (field.Value.StartsWith("friends"))
			{
				Match limit = Regex.Match(field.Value, @"\.limit\((\d+)\)");
				profile["friends"] = Data(Friends(limit.Success ? int.Parse(limit.Groups[1].Value) : int.MaxValue));
			}
		}
		return profile;
	}

	private static List<object> Friends(int limit)
	{
		List<object> list = new List<object>();
		foreach (string id in s_friends[s_userId])
		{
			if (list.Count < limit)
				list.Add(new Dictionary<string, object> { { "id", id }, { "name", s_names[id] } });
		}
		return list;
	}

	private static Dictionary<string, object> Data(List<object> list)
	{
		return new Dictionary<string, object> { { "data", list } };
	}

	private static void Answer(FacebookDelegate callback, object answer, string error)
	{
		if (callback != null)
			callback(new FBResult(error == null ? JsonSerializer.Serialize(answer) : null, error));
	}

	/// <summary>WWW's answer for graph.facebook.com: "/<id>/picture" of a user of the graph.</summary>
	private static Task<byte[]> Picture(Uri url)
	{
		string[] parts = url.AbsolutePath.Trim('/').Split('/');
		if (parts.Length != 2 || parts[1] != "picture" || !s_names.ContainsKey(parts[0]))
			return Task.FromException<byte[]>(new IOException("Unknown picture " + url.AbsolutePath));
		return Task.FromResult(File.ReadAllBytes(Path.Combine(UnityEngine.StandInPlayer.ResourcesPath, "sprites", "blank.png")));
	}

	/// <summary>What facebook.json holds.</summary>
	private class Saved
	{
		public string userId { get; set; }
		public int nextId { get; set; }
		public List<Dictionary<string, string>> requests { get; set; }
	}

	private static string SavePath()
	{
		return Path.Combine(UnityEngine.StandInPlayer.PersistentDataPath, "facebook.json");
	}

	private static void Save()
	{
		Directory.CreateDirectory(UnityEngine.StandInPlayer.PersistentDataPath);
		File.WriteAllText(SavePath(), JsonSerializer.Serialize(new Saved { userId = s_userId, nextId = s_nextId, requests = s_requests }));
	}

	private static void Load()
	{
		s_userId = "";
		s_nextId = 1;
		s_userIds.Clear();
		s_names.Clear();
		s_friends.Clear();
		s_requests.Clear();
		s_posts.Clear();
		string path = Path.Combine(AppContext.BaseDirectory, "Facebook", "graph.json");
		using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
		{
			JsonElement root = doc.RootElement;
			s_appId = root.GetProperty("appId").GetString();
			foreach (JsonElement user in root.GetProperty("users").EnumerateArray())
			{
				string id = user.GetProperty("id").GetString();
				s_userIds.Add(id);
				s_names[id] = user.GetProperty("name").GetString();
				s_friends[id] = new List<string>();
			}
			foreach (JsonElement pair in root.GetProperty("friends").EnumerateArray())
			{
				s_friends[pair[0].GetString()].Add(pair[1].GetString());
				s_friends[pair[1].GetString()].Add(pair[0].GetString());
			}
			foreach (JsonElement request in root.GetProperty("requests").EnumerateArray())
			{
				Dictionary<string, string> r = new Dictionary<string, string>();
				foreach (JsonProperty p in request.EnumerateObject())
					r[p.Name] = p.Value.GetString();
				s_requests.Add(r);
			}
		}
	}
}
