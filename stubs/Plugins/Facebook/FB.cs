// Stand-in for the Facebook Unity SDK (6.x): the static FB facade GCFacebookManager and WidgetDebug call.
// There is no Facebook here. Init succeeds and calls back; nobody is signed in, and Login answers with an error.
// Only a test's own call, FB.sign_in_for_test, signs a user in. While someone is signed in, the graph calls are
// answered from what this stand-in keeps in memory: the user's own id, name and default picture, no friends (unless a
// test's own call, FB.add_friend_for_test, made some known), the app requests sent through
// AppRequest (addressed to their recipients until deleted) and a count of feed posts. While nobody is signed in,
// API, Feed and AppRequest answer with an error. Every answer arrives on the next frame, as the SDK's did.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using Facebook;

public sealed class FB
{
	#region Member Variables

	private const string ERROR_NOT_SIGNED_IN = "No Facebook user is signed in.";
	private const string ERROR_SIGN_IN_UNAVAILABLE = "Facebook sign-in is not available here.";

	private class AppRequestRecord
	{
		public string m_id;
		public string m_from_id;
		public string m_to_id;
		public string m_message;
		public string m_data;
		public DateTime m_created_time;
	}

	private static string s_user_id = string.Empty;
	private static string s_user_name = string.Empty;
	private static string s_access_token = string.Empty;
	private static int s_next_request_id = 1;
	private static int s_num_feed_posts = 0;
	private static List<AppRequestRecord> s_app_requests = new List<AppRequestRecord>();
	private static List<Dictionary<string, object>> s_friends = new List<Dictionary<string, object>>();
	private static JsonSerializerOptions s_json_options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	#endregion

	#region Properties

	// No Facebook app is configured in this build.
	public static string AppId { get { return string.Empty; } }

	public static bool IsLoggedIn { get { return !string.IsNullOrEmpty(s_user_id); } }
	public static string UserId { get { return s_user_id; } }
	public static string AccessToken { get { return s_access_token; } }

	#endregion

	#region Test Entry

	// Test-only: signs a user in under this name, as a completed Facebook login would. Nothing in the game calls this.
	public static void sign_in_for_test(string user_id, string access_token, string name = null)
	{
		s_user_id = user_id ?? string.Empty;
		s_user_name = name ?? string.Empty;
		s_access_token = access_token ?? string.Empty;
	}

	// Test-only: makes a friend who plays the game known to the signed-in user, as /me/friends would list them.
	// Nothing in the game calls this; a null id forgets every friend made known.
	public static void add_friend_for_test(string user_id, string name)
	{
		if (user_id == null) {
			s_friends.Clear();
			return;
		}

		Dictionary<string, object> friend = new Dictionary<string, object>();
		friend["id"] = user_id;
		friend["name"] = name ?? string.Empty;
		s_friends.Add(friend);
	}

	#endregion

	#region SDK Interface

	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
	{
		if (onInitComplete != null) {
			PluginCallbackQueue.post(() => { onInitComplete(); });
		}
	}

	public static void Login(string scope = "", FacebookDelegate callback = null)
	{
		// Sign-in needs Facebook's own dialog, which does not exist here: only a user a test signed in gets through.
		if (!IsLoggedIn) {
			answer(callback, null, ERROR_SIGN_IN_UNAVAILABLE);
			return;
		}

		Dictionary<string, object> login = new Dictionary<string, object>();
		login["is_logged_in"] = true;
		login["user_id"] = s_user_id;
		login["access_token"] = s_access_token;
		login["granted_scopes"] = scope ?? string.Empty;
		answer(callback, JsonSerializer.Serialize(login, s_json_options), null);
	}

	public static void Logout()
	{
		s_user_id = string.Empty;
		s_access_token = string.Empty;
	}

	// Logs an app activation to Facebook's app events; there is nowhere to send it here.
	public static void ActivateApp()
	{
	}

	public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
	{
		if (!IsLoggedIn) {
			answer(callback, null, ERROR_NOT_SIGNED_IN);
			return;
		}

		string path = graph_path(query);

		if (method == HttpMethod.GET) {
			if (path == "me") {
				Dictionary<string, object> me = new Dictionary<string, object>();
				me["id"] = s_user_id;
				me["name"] = s_user_name;
				// No picture is kept here: the user has Facebook's default one.
				me["picture"] = new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "is_silhouette", true } } } };
				answer(callback, JsonSerializer.Serialize(me, s_json_options), null);
				return;
			}

			if (path == "me/friends") {
				// No friends are known to this stand-in but those a test made known.
				Dictionary<string, object> summary = new Dictionary<string, object>();
				summary["total_count"] = s_friends.Count;
				Dictionary<string, object> friends = new Dictionary<string, object>();
				friends["data"] = new List<object>(s_friends);
				friends["summary"] = summary;
				answer(callback, JsonSerializer.Serialize(friends, s_json_options), null);
				return;
			}

			if (path == "me/apprequests") {
				List<object> requests = new List<object>();
				foreach (AppRequestRecord record in s_app_requests) {
					if (record.m_to_id == s_user_id) {
						requests.Add(request_to_json_object(record));
					}
				}
				Dictionary<string, object> request_list = new Dictionary<string, object>();
				request_list["data"] = requests;
				answer(callback, JsonSerializer.Serialize(request_list, s_json_options), null);
				return;
			}
		} else if (method == HttpMethod.DELETE) {
			AppRequestRecord record = s_app_requests.Find(x => x.m_id == path && x.m_to_id == s_user_id);
			if (record != null) {
				s_app_requests.Remove(record);
				Dictionary<string, object> deleted = new Dictionary<string, object>();
				deleted["success"] = true;
				answer(callback, JsonSerializer.Serialize(deleted, s_json_options), null);
				return;
			}
		}

		answer(callback, null, string.Format("Unsupported {0} request: {1}", method, query));
	}

	public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "",
	                        string picture = "", string mediaSource = "", string actionName = "", string actionLink = "", string reference = "",
	                        Dictionary<string, string[]> properties = null, FacebookDelegate callback = null)
	{
		if (!IsLoggedIn) {
			answer(callback, null, ERROR_NOT_SIGNED_IN);
			return;
		}

		++s_num_feed_posts;

		Dictionary<string, object> post = new Dictionary<string, object>();
		post["id"] = s_user_id + "_" + s_num_feed_posts.ToString(CultureInfo.InvariantCulture);
		answer(callback, JsonSerializer.Serialize(post, s_json_options), null);
	}

	// The request dialog with recipients picked by the game.
	public static void AppRequest(string message, object actionType, string objectId, string[] to, string data = "", string title = "", FacebookDelegate callback = null)
	{
		if (!IsLoggedIn) {
			answer(callback, null, ERROR_NOT_SIGNED_IN);
			return;
		}

		if (to == null || to.Length == 0) {
			answer(callback, cancelled_json(), null);
			return;
		}

		string request_id = (s_next_request_id++).ToString(CultureInfo.InvariantCulture);
		List<object> recipients = new List<object>();
		foreach (string to_id in to) {
			AppRequestRecord record = new AppRequestRecord();
			record.m_id = request_id + "_" + to_id;
			record.m_from_id = s_user_id;
			record.m_to_id = to_id;
			record.m_message = message;
			record.m_data = data;
			record.m_created_time = DateTime.UtcNow;
			s_app_requests.Add(record);
			recipients.Add(to_id);
		}

		Dictionary<string, object> sent = new Dictionary<string, object>();
		sent["request"] = request_id;
		sent["to"] = recipients;
		answer(callback, JsonSerializer.Serialize(sent, s_json_options), null);
	}

	// The request dialog where the user picks friends matching the filters: with no friends known here,
	// there is nobody to pick and the dialog closes cancelled.
	public static void AppRequest(string message, object actionType, string objectId, List<object> filters = null, string[] excludeIds = null,
	                              int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
	{
		if (!IsLoggedIn) {
			answer(callback, null, ERROR_NOT_SIGNED_IN);
			return;
		}

		answer(callback, cancelled_json(), null);
	}

	#endregion

	#region Internal

	private static void answer(FacebookDelegate callback, string text, string error)
	{
		if (callback == null) {
			return;
		}

		FBResult result = new FBResult(text, error);
		PluginCallbackQueue.post(() => { callback(result); });
	}

	// "/v2.2/me?fields=id,name" -> "me"
	private static string graph_path(string query)
	{
		string path = query ?? string.Empty;

		int query_start = path.IndexOf('?');
		if (query_start >= 0) {
			path = path.Substring(0, query_start);
		}

		path = path.Trim('/');
		if (path.StartsWith("v") && path.IndexOf('/') > 0 && char.IsDigit(path, 1)) {
			path = path.Substring(path.IndexOf('/') + 1);
		}

		return path;
	}

	private static Dictionary<string, object> request_to_json_object(AppRequestRecord record)
	{
		Dictionary<string, object> from = new Dictionary<string, object>();
		from["id"] = record.m_from_id;

		Dictionary<string, object> request = new Dictionary<string, object>();
		request["id"] = record.m_id;
		request["message"] = record.m_message;
		request["data"] = record.m_data;
		request["from"] = from;
		request["created_time"] = record.m_created_time.ToString("yyyy-MM-dd'T'HH:mm:ss+0000", CultureInfo.InvariantCulture);
		return request;
	}

	private static string cancelled_json()
	{
		Dictionary<string, object> cancelled = new Dictionary<string, object>();
		cancelled["cancelled"] = true;
		return JsonSerializer.Serialize(cancelled, s_json_options);
	}

	#endregion
}
