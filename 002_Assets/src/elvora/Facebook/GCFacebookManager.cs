/*
 * Connects the game to the Facebook SDK through a singleton that creates itself on first use and
 * persists across scenes. initialize subscribes to app-resume and cloud-data events and starts
 * FB.Init; once a session exists, load_facebook_data fetches the current user and the friend list,
 * then starts a repeating poll for incoming app requests after friends load. SDK callbacks parse
 * the JSON replies into GCFacebookFriend and GCFacebookRequest objects, update the shared
 * m_current_user, m_friends and m_unprocessed_requests, and raise the static events. Sent and
 * accepted requests are posted to GCCloudDataHandler with a retry limit, and friend pictures
 * download through a queue capped at a fixed number of concurrent WWW calls.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using Facebook;

/**
 * @ingroup Facebook
 * @class GCFacebookManager
 * @brief Handles all facebook interations with game.
 * @details Do not attach this manager to a GameObject, it will find or load one
 *			on its own. To use this class create a GCFacebook.prefab and place it
 *			in the Assets/Resources folder.
 */
public class GCFacebookManager : MonoBehaviour {
	/// <summary>
	/// Used both as the GameObject.Find name and the Resources.Load name, and given to the
	/// instantiated object, so later lookups in Instance find the same object.
	/// </summary>
	public const string FACEBOOK_MANAGER_NAME = "GCFacebook";
	public const string FACEBOOK_MANAGER_ASSET_DIRECTORY = "Assets/Resources";
	/// <summary>
	/// Equals FACEBOOK_MANAGER_ASSET_DIRECTORY plus FACEBOOK_MANAGER_NAME with the prefab
	/// extension; Resources.Load in Instance only finds the prefab under a Resources folder.
	/// </summary>
	public const string FACEBOOK_MANAGER_ASSET_PATH = "Assets/Resources/GCFacebook.prefab";

	private const string PERMISSION_SAVE_KEY = "GCFace::PermissionRequested";
	private const string INVITES_REMAINING_SAVE_KEY = "GCFace::InvitesRemaining";
	/// <summary>
	/// Seeds m_current_free_calls, so at most this many picture downloads are in flight at once; a
	/// sixth request waits in m_picture_queue until a slot frees.
	/// </summary>
	private const int MAX_NUMBER_OF_WWW_CALLS = 5;
	/// <summary>
	/// Copied into MaxRetries on every sent and accepted data post handed to GCCloudDataHandler.
	/// </summary>
	private const int MAX_DATA_POST_RETRY_ATTEMPTS = 3;
	
	// JSON Keys
	private const string FRIENDS_KEY = "friends";
	private const string DATA_KEY = "data";
    /// <summary>
    /// total_count inside summary lets decode_json_and_extract_friends report zero friends, even
    /// when no data array comes back.
    /// </summary>
    private const string FRIEND_SUMMARY_KEY = "summary";
    private const string FRIEND_COUNT_KEY = "total_count";
    /// <summary>
    /// to, request and cancelled are keys of the SDK dialog result; parse_request_result also
    /// reuses error, request and to as the keys of the dictionary it returns.
    /// </summary>
    private const string TO_KEY = "to";
	private const string ID_KEY = "id";
	private const string REQUEST_KEY = "request";
	private const string ERROR_KEY = "error";
	private const string CANCELLED_KEY = "cancelled";

	/// <summary>
	/// form_data_json adds this key to the request payload unless the caller already set it.
	/// </summary>
	public const string APP_REQUEST_TYPE_KEY = "AppRequestType";
	public const string DEFAULT_APP_REQUEST_TYPE = "DefaultAppRequest";
	/// <summary>
	/// Fallback type for show_app_invite_request; DEFAULT_APP_REQUEST_TYPE is the fallback for both
	/// send_app_request overloads.
	/// </summary>
	public const string APP_INVITE_REQUEST_TYPE = "AppInvite";

	/// <summary>
	/// Specifies the setup parameters when user attempts login.
	/// </summary>
	readonly string[] PERMISSIONS = new string[] { "publish_actions, user_friends" };			

	/// <summary>
	/// Exposed through DefaultUserImage.
	/// </summary>
	[SerializeField]
	Texture2D m_default_user_picture;

	/// <summary>
	/// Seconds the polling coroutine waits between app-request calls once the first call has been
	/// made.
	/// </summary>
	[SerializeField]
	int m_request_check_time_secs = 120;
	/// <summary>
	/// When false, load_facebook_data never starts poll_app_requests_coroutine, so Requests stays
	/// empty unless filled by editor helpers.
	/// </summary>
	[SerializeField]
	bool m_load_app_requests = true;
	/// <summary>
	/// Gates the cloud posts made after a request or invite is sent and after requests are deleted
	/// as accepted.
	/// </summary>
	[SerializeField]
	bool m_post_app_request_data_to_cloud = true;						

    /// <summary>
    /// Replaced or refreshed by on_current_user_loaded and set to null by logout; get_friend and
    /// parse_data check it before searching m_friends.
    /// </summary>
    private GCFacebookFriend m_current_user = null;

	// Event objects
	public static event System.Action on_initialize_complete_event
	= delegate { };
																							
	/// <summary>
	/// Every event starts with an empty delegate, so it can be raised without a null check even
	/// when nobody subscribed. This one is raised after cloud user data has been merged into the
	/// friend objects.
	/// </summary>
	public static event System.Action on_fb_data_loaded_event
	= delegate { };

	/// <summary>
	/// Raised by on_hide_unity(false) right before a feed or request dialog opens, while the game
	/// is hidden behind the Facebook overlay.
	/// </summary>
	public static event System.Action on_fb_gaining_focus_event
	= delegate { };

	/// <summary>
	/// Raised by on_hide_unity(true) when a dialog callback returns control to the game.
	/// </summary>
	public static event System.Action on_fb_losing_focus_event
	= delegate { };
	
	/// <summary>
	/// Raised just before FB.Login is called.
	/// </summary>
	public static event System.Action on_login_attempt_event
	= delegate{};

	/// <summary>
	/// Raised from on_current_user_loaded, not when FB.Login returns, so it follows every
	/// successful user fetch: after login, after init with an existing session, and after each
	/// resume.
	/// </summary>
	public static event System.Action on_login_complete_event
	= delegate{};

	/// <summary>
	/// Carries result.Error from the login callback, which can be null or empty when the user backs
	/// out without an SDK error.
	/// </summary>
	public static event System.Action<string> on_login_failed_event
	= delegate{};

	/// <summary>
	/// Raised by poll_for_logout_coroutine once FB.IsLoggedIn turns false.
	/// </summary>
	public static event System.Action on_logout_complete_event
	= delegate{};

	/// <summary>
	/// Raised only for friends added to m_friends by on_friends_loaded.
	/// </summary>
	public static event System.Action<GCFacebookFriend> on_friend_loaded_event
	= delegate{};

	public static event System.Action on_friends_loaded_event
	= delegate{};

	/// <summary>
	/// Receives the live m_unprocessed_requests list itself, not a copy.
	/// </summary>
	public static event System.Action<List<GCFacebookRequest>> on_requests_loaded_event
	= delegate{};

    public static event System.Action<GCFacebookFriend> on_current_user_updated_event
    = delegate { };

    public static event Action on_feed_post_successful_event
	= delegate{};

	public static event System.Action<string> on_feed_post_failed_event
	= delegate{};

	/// <summary>
	/// Gets the recipient ids parsed from the dialog result and the request type used to build the
	/// payload.
	/// </summary>
	public static event System.Action<List<string>, string> on_app_request_completed_event
	= delegate{};

	public static event System.Action<string> on_app_request_failed_event
	= delegate{};

	public static event System.Action<List<string>, string> on_app_invite_completed_event
	= delegate{};

	public static event System.Action<string> on_app_invite_failed_event
	= delegate{};

	public static event System.Action on_app_requests_sent_data_post_success_event
	= delegate{};

	public static event System.Action<string> on_app_requests_sent_data_post_failed_event
	= delegate{};

	public static event System.Action on_app_requests_accepted_data_post_success_event
	= delegate{};

	public static event System.Action<string> on_app_requests_accepted_data_post_failed_event
	= delegate{};

	/// <summary>
	/// Raised by on_post_friends_invited_finished_listener from the server code of a
	/// PostAppRequestSentData.
	/// </summary>
	public static event System.Action on_friends_invited_data_post_success_event
	= delegate{};

	public static event System.Action<string> on_friends_invited_data_post_failed_event
	= delegate{};
																			
	public bool EnableLocalRequestForUpload { get; set; }
	
	
	/// <summary>
	/// Set by on_friends_loaded; poll_app_requests_coroutine waits on it before its first call.
	/// </summary>
	public bool FriendsLoaded { get; private set; }

	public bool IsInitialized
	{
		get{ return m_is_initialized; }
	}

	public bool IsLoggedIn
	{
		get{
			// Reads the SDK session state on every access rather than caching it.
			return FB.IsLoggedIn;
		}
	}

	public GCFacebookFriend CurrentUser
	{
		get{ return m_current_user; }
	}

    public List<GCFacebookFriend> Friends
    {
        get { return m_friends; }
    }

	public List<string> FriendIds
	{
		get{
			// Builds a new list on each access, in the order of m_friends.
			return Friends.Select (friend => friend.Id).ToList ();
		}
	}

	public bool AreRequestsPending
	{
		// True until delete_app_request removes every pending request.
		get{ return m_unprocessed_requests.Count != 0; }
	}

	public List<GCFacebookRequest> Requests
	{
        // Returns the internal list, so changes made through it affect AreRequestsPending and what
        // later polls report.
        get{ return m_unprocessed_requests; }
	}

	public string AccessToken
	{
		get { return FB.AccessToken; }
	}

	public Texture2D DefaultUserImage
	{
		get{ return m_default_user_picture; }
	}

	// We want only one instance of this object.
	private static GCFacebookManager s_instance = null;
	/// <summary>
	/// Lookup order is an existing scene object named FACEBOOK_MANAGER_NAME, then a prefab of that
	/// name loaded from Resources; in both cases the component is added if the object lacks one.
	/// </summary>
	public static GCFacebookManager Instance
	{
		get {
			if (s_instance == null) {
				// By convention we will store the Manager at the root of a prefab with the same name
				GameObject manager = GameObject.Find (FACEBOOK_MANAGER_NAME);
				if (manager == null) {
					// Resources.Load searches every Resources folder by name without extension.
					UnityEngine.Object gcFacebookPrefab = Resources.Load (FACEBOOK_MANAGER_NAME);
					manager = UnityEngine.Object.Instantiate (gcFacebookPrefab) as GameObject;
					// Instantiate appends "(Clone)" to the name; renaming it lets a later
					// GameObject.Find succeed if s_instance is lost.
					manager.name = FACEBOOK_MANAGER_NAME;
				}
				// Get the singleton instance
				s_instance = manager.GetComponent<GCFacebookManager> ();

				// If we did not add it yet to the prefab, then add it via script.
				if (s_instance == null) {
					s_instance = manager.AddComponent<GCFacebookManager> ();
				}
				// Keeps the manager, its coroutines' owner and its lists alive across scene loads.
				DontDestroyOnLoad (manager);
			}
			return s_instance;
		}
	}

	/// <summary>
	/// Friends by Facebook id; on_friends_loaded and create_friend both check the id first, so an
	/// id appears at most once.
	/// </summary>
	private List<GCFacebookFriend> m_friends = new List<GCFacebookFriend>();
	/// <summary>
	/// Used as a stack: load_next_friend_picture_coroutine takes the last entry, so the most
	/// recently requested picture downloads first.
	/// </summary>
	private List<GCFacebookFriend> m_picture_queue = new List<GCFacebookFriend>();


	// WWW call throttle
	private int m_current_free_calls = MAX_NUMBER_OF_WWW_CALLS;

	// For app request polling
	bool m_requests_call_pending = false;
	/// <summary>
	/// Stops load_facebook_data from starting a second polling coroutine on resume or re-init;
	/// logout clears it so the next login restarts polling.
	/// </summary>
	bool m_app_requests_started = false;
	List<GCFacebookRequest> m_unprocessed_requests = new List<GCFacebookRequest> ();
	/// <summary>
	/// Set only when FB.Init calls back; exposed as IsInitialized.
	/// </summary>
	bool m_is_initialized = false;

	/// <summary>
	/// Each call adds the resume and data-loaded listeners again, so calling it twice makes every
	/// handler run twice. Exceptions from FB.Init are swallowed, in which case on_init_complete
	/// never runs, IsInitialized stays false and on_initialize_complete_event is not raised.
	/// </summary>
	public void initialize()
	{
		// Save setup delegates
		SessionManager.OnApplicationResumeEvent += on_application_resume_listener;
				
		// Request specific user data.
		GCCloudDataHandler.add_requested_user_data_types (s_requested_user_data_types);
		// Cloud data can arrive before or after friends load; parse_data only fills in users that
		// already exist locally.
		GCCloudDataHandler.OnDataLoadedEvent += on_data_loaded_listener;

		try {
			// on_hide_unity is passed as the SDK's hide-Unity callback, so the same focus events
			// fire when the SDK hides or shows the game.
			FB.Init (on_init_complete, on_hide_unity); 
		} catch (Exception) {
		}
	}

	/// <summary>
	/// The user data types asked of GCCloudDataHandler in initialize; their values end up in
	/// GCFacebookFriend.load_user_data via parse_data.
	/// </summary>
	static GCCloudDataHandler.UserDataTypes[] s_requested_user_data_types = new GCCloudDataHandler.UserDataTypes[] {
		GCCloudDataHandler.UserDataTypes.FriendsInvited,
		GCCloudDataHandler.UserDataTypes.TotalAppRequestsAccepted,
		GCCloudDataHandler.UserDataTypes.TotalAppRequestsSent,
		GCCloudDataHandler.UserDataTypes.RecentAppRequestsAccepted,
		GCCloudDataHandler.UserDataTypes.RecentAppRequestsSent,
		GCCloudDataHandler.UserDataTypes.LastPlayedTime
	};

	/// <summary>
	/// Shared owner key for every coroutine this class starts through CoroutineManager, so
	/// stop_coroutine can address them by owner plus name.
	/// </summary>
	static System.Object s_coroutine_object = new System.Object();
	/// <summary>
	/// Appended to picture coroutine names so concurrent downloads never share a name; it only
	/// grows.
	/// </summary>
	static int s_coroutine_counter = 0;


	/// <summary>
	/// A null data table ends handling without raising on_fb_data_loaded_event.
	/// </summary>
	void on_data_loaded_listener()
	{
		System.Collections.Hashtable data_dict = GCCloudDataHandler.get_user_data ();
		if (data_dict == null) {
			return;
		}
				
		parse_data (data_dict);

		on_fb_data_loaded_event ();
	}

	// Parses and merges data into local user objects.
	void parse_data(System.Collections.Hashtable data)
	{
		// Keys are treated as Facebook ids; values that are not hashtables, and ids matching
		// neither the current user nor a known friend, are skipped, so data for friends not yet
		// loaded is dropped rather than held.
		foreach(string facebook_id in data.Keys)
		{
			System.Collections.Hashtable dict = data [facebook_id] as System.Collections.Hashtable;
			if(dict == null){ continue; }

			GCFacebookFriend friend = null;
			if (CurrentUser != null && CurrentUser.Id == facebook_id) {
				friend = CurrentUser;
			} else {
				friend = get_friend (facebook_id);
			}
			if(friend == null){ continue; }

			friend.load_user_data (dict);
		}
	}

	public void login()
	{
		// Stops a logout poll still running, so on_logout_complete_event cannot fire after the new
		// login has restored the session.
		CoroutineManager.Instance.stop_coroutine (s_coroutine_object, "gcfacebook_manager_poll_for_logout_coroutine");		
		
		// Joins the entries with commas and trims the last one: { "a", "b" } gives "a,b," and then
		// "a,b". An entry that already contains commas passes through unchanged.
		string permissions = string.Empty;
		foreach (string item in PERMISSIONS) {
			permissions += item + ",";
		}
		permissions = permissions.TrimEnd (',');
		on_login_attempt_event ();
		FB.Login (permissions, on_login_complete);
	}

	public void logout()
	{		
		// A logged-out call does nothing and raises no event.
		if(!IsLoggedIn){ return; }

		FB.Logout ();

		// Polling stops and the flag resets before the lists are cleared, so load_facebook_data
		// can restart polling on the next login.
		CoroutineManager.Instance.stop_coroutine (s_coroutine_object, "gcfacebook_manager_poll_app_requests_coroutine");
		m_app_requests_started = false;
		m_current_user = null;
		m_friends.Clear ();
		// FB.Logout may not update FB.IsLoggedIn immediately, so completion is reported by polling
		// instead of right here.
		CoroutineManager.Instance.start_coroutine (s_coroutine_object, "gcfacebook_manager_poll_for_logout_coroutine", poll_for_logout_coroutine ());
	}
	
	/// <summary>
	/// Null or empty ids return null; the current user wins over a friend with the same id.
	/// </summary>
	public GCFacebookFriend get_friend(string user_id)
	{
		if (string.IsNullOrEmpty (user_id)) {
			return null;
		}

		// If user is the current user, return the current user's data.
		if (m_current_user != null && user_id == m_current_user.Id) {
			return m_current_user;
		}

		GCFacebookFriend friend = m_friends.Find (item => item.Id == user_id);
		return friend;
	}

	/// <summary>
	/// Returns null for a missing table or a table whose parsed Id is empty. For an id already in
	/// m_friends the existing object is returned and the new table's values are discarded, not
	/// merged.
	/// </summary>
	public GCFacebookFriend create_friend(System.Collections.Hashtable dict)
	{
		if (dict == null) {
			return null;
		}

		GCFacebookFriend friend = new GCFacebookFriend (dict);
		if (string.IsNullOrEmpty (friend.Id)) {
			return null;
		}

		GCFacebookFriend return_val = m_friends.Find (item => item.Id == friend.Id);
		if (return_val != null) {
			return return_val;
		}

		m_friends.Add (friend);
		return friend;
	}

	public void delete_app_request(List<GCFacebookRequest> requests, bool discard_requests = false)
	{
		if (requests == null || requests.Count == 0) {
			return;
		}

		// Discarded requests and disabled cloud posting skip the accepted-data post; the requests
		// are still deleted below.
		if (!discard_requests && m_post_app_request_data_to_cloud) {
			List<string> request_types = new List<string>();
			foreach (GCFacebookRequest request in requests) {
				if(!request_types.Contains(request.RequestType)){
					request_types.Add(request.RequestType);
				}
			}

			// One post per distinct request type: types A, B, A give a post for A with the first
			// and third ids and a post for B with the second id.
			foreach (string request_type in request_types) {
				// The copy gives the Where lambda its own captured variable for each type.
				string temp_request_type = request_type;
				List<string> request_ids = requests.Where (x => x.RequestType == temp_request_type).Select (x => x.RequestId).ToList ();

				post_app_request_accepted_data (request_type, request_ids);
			}
		}						
		
		// Going backwards keeps i valid even when the caller passes Requests itself, since
		// removing from m_unprocessed_requests then shrinks the same list. Each DELETE is sent
		// with no callback, so its result is never seen here.
		for (int i = requests.Count - 1; i >= 0; --i) {
			FB.API (requests [i].RequestId, HttpMethod.DELETE, null);
			if (m_unprocessed_requests.IndexOf (requests [i]) >= 0) {
				m_unprocessed_requests.Remove (requests [i]);
			}
		}
	}

	public void post_to_feed(FacebookPostData feed_post)
	{
		// A null post or a logged-out user returns without raising either feed event.
		if (feed_post == null) {
			return;
		}
		if(!IsLoggedIn){ return; }

		// Raises the gaining-focus event before the dialog opens; on_post_to_feed_complete raises
		// the losing-focus event.
		on_hide_unity (false);
		// The lambda captures feed_post so the completion handler can put its fields into the
		// share metric.
		Facebook.FacebookDelegate callback = (FBResult result) => {
			on_post_to_feed_complete (result, feed_post);
		};
		FB.Feed (toId: string.Empty,
		         link: feed_post.PostURL,
		         linkName: feed_post.PostName,
		         linkCaption: feed_post.PostCaption,
		         linkDescription: feed_post.PostDescription,
		         picture: feed_post.PostPictureURL,
		         mediaSource: string.Empty,
		         actionName: string.Empty,
		         actionLink: string.Empty,
		         reference: string.Empty,
		         properties: null,
		         callback: callback);
	}

	/// <summary>
	/// The app_non_users filter limits the picker to people who do not use the app; a null or empty
	/// type falls back to APP_INVITE_REQUEST_TYPE.
	/// </summary>
	public void show_app_invite_request(string message, string title, string app_request_type, Dictionary<string, object> data)
	{
		if (string.IsNullOrEmpty (app_request_type)) {
			app_request_type = APP_INVITE_REQUEST_TYPE;
		}

		// The JSON is built once and passed both to the dialog and to the completion handler for
		// metrics.
		string json_data = form_data_json (app_request_type, data);

		List<object> filters = new List<object>();
		filters.Add("app_non_users");
		on_hide_unity (false);
		FB.AppRequest (message, null, string.Empty, filters, null, null, json_data, title, 
		                       (FBResult result) => {
							      on_app_invite_complete (result, app_request_type, json_data);
						       }
		              );
	}
		
	/// <summary>
	/// A null target_friends passes a null to list to FB.AppRequest.
	/// </summary>
	public void send_app_request(string message, string title, string app_request_type, Dictionary<string, object> data, List<string> target_friends)
	{
		if (string.IsNullOrEmpty (app_request_type)) {
			app_request_type = DEFAULT_APP_REQUEST_TYPE;
		}

		string[] to_value = null;
		if(target_friends != null){ to_value = target_friends.ToArray (); }
		string json_data = form_data_json (app_request_type, data);
		on_hide_unity (false);

		FB.AppRequest (message, null, null, to_value, json_data, title, 
		                       (FBResult result) => {
							      on_app_request_complete (result, app_request_type, json_data);
						       }
		              );
	}	
	
	/// <summary>
	/// Without explicit targets the app_users filter limits the picker to people who already use
	/// the app.
	/// </summary>
	public void send_app_request(string message, string title, string app_request_type, Dictionary<string, object> data)
	{
		if (string.IsNullOrEmpty (app_request_type)) {
			app_request_type = DEFAULT_APP_REQUEST_TYPE;
		}	
		
		string json_data = form_data_json (app_request_type, data);
		
		List<object> filters = new List<object>();
		filters.Add("app_users");
		on_hide_unity (false);
		FB.AppRequest (message, null, string.Empty, filters, null, null, json_data, title, 
		                       (FBResult result) => {
							      on_app_request_complete (result, app_request_type, json_data);
						       }
		              );
	}

	/// <summary>
	/// Writes into the caller's dictionary when one is given. With null data and type AppInvite the
	/// result is {"AppRequestType":"AppInvite"}; a caller-set AppRequestType is kept even when it
	/// differs from app_request_type, which callbacks still receive.
	/// </summary>
	string form_data_json(string app_request_type, Dictionary<string, object> data)
	{
		if (data == null) {
			data = new Dictionary<string, object>();
		}

		if (!data.ContainsKey (APP_REQUEST_TYPE_KEY)) {
			data.Add (APP_REQUEST_TYPE_KEY, app_request_type);
		}

		return MiniJsonExtensions.to_json (data);
	}

	// Loading
	void load_facebook_data()
	{
		// Called after init with an open session, after a successful login and on every resume, so
		// the user and friends are re-fetched each time while polling starts at most once per
		// login.
		load_current_user ();
		load_friends ();

		if (m_load_app_requests && !m_app_requests_started) {
			m_app_requests_started = true;
			CoroutineManager.Instance.start_coroutine (s_coroutine_object, "gcfacebook_manager_poll_app_requests_coroutine", poll_app_requests_coroutine ());
		}		
	}


	// Decode and Parsing Methods
    void load_current_user()
    {
		// The reply is a single object with an id, the case decode_json_and_extract_list returns
		// as a one-element list.
		FB.API ("/v2.2/me?fields=id,name,picture", HttpMethod.GET, on_current_user_loaded);
	}

	void load_friends()
	{
		// Only the data array of this one response is read; no further pages are requested.
		FB.API("/v2.2/me/friends?fields=id,name,picture", HttpMethod.GET, on_friends_loaded);
	}

	/// <summary>
	/// Accepts two shapes: an object containing id, returned as a one-element list, or an object
	/// whose data is an array, returned as its elements. Empty text, unparsable JSON, a missing
	/// data key or a non-array data all give an empty list.
	/// </summary>
	List<System.Collections.Hashtable> decode_json_and_extract_list(string json)
	{
		List<System.Collections.Hashtable> return_val = new List<System.Collections.Hashtable>();
		if (string.IsNullOrEmpty (json)) {
			return return_val;
		}
		
		System.Collections.Hashtable json_dict = MiniJsonExtensions.hash_table_from_json (json);
		if (json_dict == null) {
			return return_val;
		}
		
		// The id test comes first, so an object with both id and data is treated as a single
		// record.
		if (json_dict.ContainsKey (ID_KEY)) {
			return_val.Add (json_dict);
			return return_val;
		}		
		
		if (!json_dict.ContainsKey (DATA_KEY)) {
			return return_val;
		}
		
		if (!(json_dict [DATA_KEY] is System.Collections.ArrayList)) {
			return return_val;
		}

		return_val = this.list_from_arraylist (json_dict [DATA_KEY] as System.Collections.ArrayList);
		return return_val;
	}

	/// <summary>
	/// friend_count stays 0 unless summary.total_count is present, which the caller relies on to
	/// tell an empty friend list from a failed parse.
	/// </summary>
	List<System.Collections.Hashtable> decode_json_and_extract_friends(string json, out int friend_count)
	{
        friend_count = 0;
		List<System.Collections.Hashtable> return_val = new List<System.Collections.Hashtable>();
		if (string.IsNullOrEmpty (json)) {
			return return_val;
		}
		
		System.Collections.Hashtable json_dict = MiniJsonExtensions.hash_table_from_json (json);
		if (json_dict == null) {
			return return_val;
		}
		
		if (json_dict.ContainsKey (FRIEND_SUMMARY_KEY)) {
            System.Collections.Hashtable friend_summary = json_dict[FRIEND_SUMMARY_KEY] as System.Collections.Hashtable;
            if (friend_summary != null && friend_summary.ContainsKey(FRIEND_COUNT_KEY))
            {
                friend_count = System.Convert.ToInt32(friend_summary[FRIEND_COUNT_KEY]);
                // A total_count of 0 returns the empty list without looking at data.
                if (friend_count == 0)
                {
                    return return_val;
                }
            }			
		}		
		
		if (!json_dict.ContainsKey (DATA_KEY)) {
			return return_val;
		}
		
		if (!(json_dict [DATA_KEY] is System.Collections.ArrayList)) {
			return return_val;
		}
		
		return_val = this.list_from_arraylist (json_dict [DATA_KEY] as System.Collections.ArrayList);
		return return_val;
	}

	/// <summary>
	/// Each element is cast to Hashtable by the foreach, so an element of another type throws
	/// InvalidCastException, while null elements are added as null.
	/// </summary>
	List<System.Collections.Hashtable> list_from_arraylist (System.Collections.ArrayList array_list)
	{
		List<System.Collections.Hashtable> return_val = new List<System.Collections.Hashtable> (array_list.Count);
		foreach (System.Collections.Hashtable entry in array_list) {
			return_val.Add (entry);
		}
		return return_val;
	}

	/// <summary>
	/// Checks the SDK session once per fixed update and raises on_logout_complete_event a single
	/// time once it reads false.
	/// </summary>
	IEnumerator poll_for_logout_coroutine()
	{
		while(IsLoggedIn)
		{
			yield return new WaitForFixedUpdate ();
		}
		on_logout_complete_event ();

	}

	/// <summary>
	/// Only a friend still waiting in the queue can be cancelled: a download in progress or a
	/// loaded picture is left alone. A cancelled friend is notified through fail_picture_load.
	/// </summary>
	public void cancel_load_friend_picture_request(GCFacebookFriend friend)
	{
		if(friend.Loader != null){
			return;
		}
		if(friend.PictureLoaded){
			return;
		}
		if (m_picture_queue.Contains (friend)) {
			m_picture_queue.Remove (friend);
			friend.fail_picture_load("Load cancelled");
		}
	}
	
	/// <summary>
	/// No network or a null friend returns without notice; the later checks report their reason
	/// through fail_picture_load.
	/// </summary>
	public void load_friend_picture(GCFacebookFriend friend)
	{
		if(!NetworkStateManager.isConnected){
			return;
		}
		if(friend == null){
			return;
		}
		if(friend.Loader != null){
			return;
		}
		if(friend.HasDefaultPicture){ 
			friend.fail_picture_load("Friend picture is FB default");
			return; 
		}
		if(friend.PictureLoaded){
			friend.fail_picture_load("Picture Already Loaded");
			return; 
		}
		if(string.IsNullOrEmpty(friend.PictureURL)){ 
			friend.fail_picture_load("Friend has no Picture URL");
			return; 
		}

		// Removing and re-adding moves the friend to the end, so a repeated request makes it the
		// next one taken: queue [A, B], request A again gives [B, A].
		if (m_picture_queue.Contains (friend)) {
			m_picture_queue.Remove (friend);
		}
		m_picture_queue.Add (friend);
		
		// With no free slot the friend just waits in the queue; the next finishing download starts
		// a coroutine that takes it.
		if (m_current_free_calls > 0) {
			s_coroutine_counter ++;
			CoroutineManager.Instance.start_coroutine (s_coroutine_object, "gcfacebook_manager_load_next_friend_picture_coroutine_" + s_coroutine_counter, load_next_friend_picture_coroutine ());
		}
	}
	
	IEnumerator load_next_friend_picture_coroutine()
	{
		// Rechecked because the slot count can change between scheduling this coroutine and its
		// running.
		if (m_current_free_calls <= 0) {
			yield break;
		}
		if (m_picture_queue.Count == 0) {
			yield break;
		}
		m_current_free_calls--;
		// Taking the last entry makes the queue last-in first-out.
		GCFacebookFriend friend = m_picture_queue [m_picture_queue.Count - 1];
		m_picture_queue.RemoveAt (m_picture_queue.Count - 1);

		friend.Loader = new WWW (friend.PictureURL);
		// The coroutine resumes once the WWW request has finished, successfully or not.
		yield return friend.Loader;
		if(!string.IsNullOrEmpty(friend.Loader.error)){
			friend.fail_picture_load("WWW failed to load:" + friend.Loader.error);
		}else{
			friend.Picture = friend.Loader.texture;
		}
		// Loader is cleared before the slot is returned, so load_friend_picture and cancel accept
		// this friend again.
		friend.Loader = null;
		m_current_free_calls++;
		
		// Each finished download starts at most one successor, keeping the number of running
		// downloads at or under the slot count.
		if (m_picture_queue.Count > 0) {
			s_coroutine_counter ++;
			CoroutineManager.Instance.start_coroutine (s_coroutine_object, "gcfacebook_manager_load_next_friend_picture_coroutine_" + s_coroutine_counter, load_next_friend_picture_coroutine ());
		}
	}

	/// <summary>
	/// Waits in one-second steps until friends load, then calls /me/apprequests. The pending flag
	/// set after each call makes the next pass wait m_request_check_time_secs, so with the default
	/// 120 and callbacks arriving later, calls go out at about 0, 120 and 240 seconds. The loop
	/// ends only when logout stops the coroutine.
	/// </summary>
	IEnumerator poll_app_requests_coroutine()
	{
		while(!FriendsLoaded)
		{
			yield return new WaitForSeconds(1.0f);
		}

		while (true) {
			if (m_requests_call_pending) {
				yield return new WaitForSeconds (m_request_check_time_secs);
			}

			FB.API ("/me/apprequests", HttpMethod.GET, on_app_requests_processed);
			m_requests_call_pending = true;
		}
	}
	
	#region Facebook Delegate Methods
	void on_init_complete()
	{
		// Set before the session check, so listeners to the events raised during
		// load_facebook_data already see IsInitialized as true.
		m_is_initialized = true;
		
		// Reports an app activation to Facebook on every successful init.
		FB.ActivateApp ();

		if (IsLoggedIn) {
			load_facebook_data ();
		}

		on_initialize_complete_event ();
	}
	
	/// <summary>
	/// Success is judged by FB.IsLoggedIn rather than result.Error. On success no event is raised
	/// here; on_login_complete_event follows once on_current_user_loaded parses the profile.
	/// </summary>
	void on_login_complete(FBResult result)
	{
		if (!IsLoggedIn) {
			on_login_failed_event(result.Error);
		} else {
			load_facebook_data ();
			
		}
	}

	void on_current_user_loaded(FBResult result)
	{
		// SDK errors and empty replies end silently: no event and m_current_user unchanged.
		if (!string.IsNullOrEmpty (result.Error)) {
			return;
		}

		List<System.Collections.Hashtable> temp_val = decode_json_and_extract_list (result.Text);
		if (temp_val.Count == 0) {
			return;
		}
		GCFacebookFriend temp_friend = new GCFacebookFriend(temp_val[0]);
		
		// The same id refreshes the existing object, so references held by other code stay valid;
		// a different id replaces it.
		if (m_current_user!=null && temp_friend.Id == m_current_user.Id) {
			m_current_user.load_user(temp_val[0]);
		} else {
			m_current_user = temp_friend;
		}
				
		// Both events, and the Connect metric below, fire on every successful user reload, not
		// only after an explicit login.
		on_login_complete_event ();
		on_current_user_updated_event (m_current_user);

		Dictionary<string, string> temp_dict = new Dictionary<string, string>();
		temp_dict.Add ("UserId", m_current_user.Id);
				
		string action = "Connect";
		string category = "Social";
		string label = "Facebook";
		
		Metrics.track_event (new MetricEventData (action, category, label, 
		                                           new Dictionary<string, string>{{"AdditionalData", temp_dict.to_json()}})
		                    );
	}

	void on_friends_loaded(FBResult result)
	{
		if (!string.IsNullOrEmpty (result.Error)) {
			return;
		}

		int friendCount;
		List<System.Collections.Hashtable> temp_val = decode_json_and_extract_friends (result.Text, out friendCount);
        // Zero friends with no data still raises on_friends_loaded_event and sets FriendsLoaded so
        // polling can start. An empty list with a nonzero count returns without setting it,
        // leaving the poll waiting.
        if (friendCount == 0)
        {
            if (temp_val.Count == 0)
            {
                on_friends_loaded_event();
                FriendsLoaded = true;
                return;
            }
        }

		if (temp_val.Count == 0) {
			return;
		}
		
		foreach (System.Collections.Hashtable friend_dict in temp_val) {
			GCFacebookFriend friend = new GCFacebookFriend (friend_dict);
			// get_friend matches both the current user and friends already in m_friends, so ids
			// seen before are skipped: neither refreshed nor announced again.
			if (get_friend (friend.Id) != null) {
				continue;
			}
			GCFacebookFriend temp_old_friend = m_friends.Find (item => item.Id == friend.Id);
			if (temp_old_friend != null) {
				friend = temp_old_friend;
				friend.load_user (friend_dict);
			} else {
				m_friends.Add (friend);
			}
			on_friend_loaded_event (friend);
		}
		// FriendsLoaded becomes true only after the handlers of on_friends_loaded_event have run.
		on_friends_loaded_event ();
		FriendsLoaded = true;
	}

	void on_app_requests_processed(FBResult result)
	{
		// An error clears the pending flag without raising on_requests_loaded_event.
		if (!string.IsNullOrEmpty (result.Error)) {
			m_requests_call_pending = false;
			return;
		}
		
		List<System.Collections.Hashtable> temp_val = decode_json_and_extract_list (result.Text);
		if (temp_val.Count > 0) {
			foreach (System.Collections.Hashtable request in temp_val) {
				GCFacebookRequest newRequest = new GCFacebookRequest (request);
				// Requests are keyed by RequestId, so repeated polls add each request once and
				// record one RequestReceived metric for it.
				if(!m_unprocessed_requests.Exists(x => x.RequestId == newRequest.RequestId)) {
					m_unprocessed_requests.Add (newRequest);
					
					// send request received metric
					var app_request_data = new Dictionary<string, object>();
					app_request_data.Add("FriendId", newRequest.FriendUID);
					app_request_data.Add("RequestType", newRequest.RequestType);
					app_request_data.Add("RequestData", newRequest.Data.to_json());
					
					Metrics.track_event(new MetricEventData("RequestReceived",
					                                         "Social",
					                                         "Facebook",
					                                         new Dictionary<string,string>{{"AdditionalData",app_request_data.to_json()}}
					                                        )
					                   );														
				}				
			}						
		} else if (m_unprocessed_requests.Count <= 0) {
			// An empty reply with nothing pending raises no event.
			m_requests_call_pending = false;
			return;
		}

		// While anything is pending, every poll raises the event again with the whole list, even
		// when nothing new arrived.
		on_requests_loaded_event (m_unprocessed_requests);
		
		m_requests_call_pending = false;
	}

	void on_post_to_feed_complete(FBResult result, FacebookPostData post_data)
	{
		// Restores focus before checking the result, so listeners get the losing-focus event on
		// success and failure alike.
		on_hide_unity (true);
								
		if (!string.IsNullOrEmpty (result.Error)) {
			on_feed_post_failed_event (result.Error);		
			return;
		}
		
		on_feed_post_successful_event ();		
		
		// Send feed post complete metric
		var additional_data = new Dictionary<string, object>();
		additional_data.Add ("PostName", post_data.PostName);
		additional_data.Add ("PostURL", post_data.PostURL);
		additional_data.Add ("PostDescription", post_data.PostDescription);
		additional_data.Add ("PostCaption", post_data.PostCaption);
		
		string action = "Share";

		string category = "Social";
		string label = "Facebook";
		
		Metrics.track_event (new MetricEventData (action, category, label, 
		                                           new Dictionary<string, string>{{"AdditionalData", additional_data.to_json()}}));
	}

	void on_app_request_complete(FBResult result, string app_request_type, string json_data)
	{
		on_hide_unity (true);			
											
		// The parsed result holds either an error entry or the request id and recipient list,
		// never both.
		Dictionary<string, object> request_result = parse_request_result(result);
		object error;
		if(request_result.TryGetValue(ERROR_KEY, out error))
		{
		  	string message = error.ToString();
			on_app_request_failed_event(message);
			
			var data = new Dictionary<string, object>();
			data.Add("Error", message);
			
			Metrics.track_event(new MetricEventData("RequestFailed",
			                                               "Social",
			                                               "Facebook",
			                                               new Dictionary<string, string>{{"AdditionalData", data.to_json()}}
			                                               )
			                   );
			return;
		}
		
		// On success parse_request_result stores to as a List<string> and request as a string, so
		// these reads find their keys.
		List<string> friend_ids = request_result[TO_KEY] as List<string>;
		string request_id = request_result[REQUEST_KEY].ToString();
							
		// The cloud post runs before on_app_request_completed_event is raised.
		if (m_post_app_request_data_to_cloud) {
			post_app_requests_sent_data (app_request_type, request_id, friend_ids);
		}
				
		on_app_request_completed_event (friend_ids, app_request_type);
				
		// Send request post complete metric
		var app_request_data = new Dictionary<string, object>();
		app_request_data.Add("FriendIds", friend_ids);
		app_request_data.Add("RequestType", app_request_type);
		app_request_data.Add("RequestData", json_data);
		
		Metrics.track_event(new MetricEventData("RequestSent",
		                                         "Social",
		                                         "Facebook",
		                                         new Dictionary<string,string>{{"AdditionalData", app_request_data.to_json()}}
		                                        )
		                   );
	}

	/// <summary>
	/// Checks run in order and the first failure raises on_app_requests_sent_data_post_failed_event
	/// with its message and stops; one empty id among the friends aborts the whole post. An
	/// ArgumentException from the post constructor is reported the same way.
	/// </summary>
	void post_app_requests_sent_data(string request_type, string request_id, List<string> friend_ids)
	{
		if (string.IsNullOrEmpty (request_type)) {
			on_app_requests_sent_data_post_failed_event ("GCFacebookManager: Empty request type");
			return;
		}

		if (string.IsNullOrEmpty (request_id)) {
			on_app_requests_sent_data_post_failed_event ("GCFacebookManager: Empty request id");
			return;
		}

		if (friend_ids == null || friend_ids.Count == 0) {
			on_app_requests_sent_data_post_failed_event ("GCFacebookManager: Invalid friends");
			return;
		}
				
		foreach (string friend_id in friend_ids) {
			if(string.IsNullOrEmpty(friend_id))
			{
				on_app_requests_sent_data_post_failed_event ("GCFacebookManager: Invalid friend");
				return;	
			}
		}
					
		try {
			PostAppRequestSentData post = new PostAppRequestSentData(CurrentUser.Id, request_id, request_type, friend_ids);
			// The listener and retry count are set before the post is handed to
			// GCCloudDataHandler.
			post.OnFinished += on_post_requests_sent_finished_listener;
			post.MaxRetries = MAX_DATA_POST_RETRY_ATTEMPTS;
			GCCloudDataHandler.post_user_data(post);	
		}
		catch (ArgumentException e) {
			on_app_requests_sent_data_post_failed_event(e.Message);
		}
	}

	void on_post_requests_sent_finished_listener(System.Object obj)
	{
		// A finished object of another type is reported as a failure with a fixed message.
		PostAppRequestSentData post_requests_sent_data = obj as PostAppRequestSentData;
		if(post_requests_sent_data == null){
			on_app_requests_sent_data_post_failed_event("GCFacebookManager: PostPlayerScores not received from server");
			return;
		}
		
		if (post_requests_sent_data.ServerCode == ServerResponseCode.Success) {
			on_app_requests_sent_data_post_success_event ();
		} else {
			// The failure text is the ServerResponseCode as its number, a colon and its enum name.
			on_app_requests_sent_data_post_failed_event ((int)post_requests_sent_data.ServerCode + ":" + post_requests_sent_data.ServerCode.ToString ());
		}
	}

	/// <summary>
	/// Called once per request type by delete_app_request; an empty type, an empty id list or any
	/// empty id raises the failed event and posts nothing.
	/// </summary>
	void post_app_request_accepted_data(string request_type, List<string> request_ids)
	{
		if (string.IsNullOrEmpty (request_type)) {
			on_app_requests_accepted_data_post_failed_event ("GCFacebookManager: Empty request type");
			return;
		}

		if (request_ids.Count == 0) {
			on_app_requests_accepted_data_post_failed_event ("GCFacebookManager: Empty request ids");
			return;
		}

		foreach (string request_id in request_ids) {
			if(string.IsNullOrEmpty(request_id))
			{
				on_app_requests_accepted_data_post_failed_event ("GCFacebookManager: Empty request id");
				return;
			}
		}
						
		try {
			PostAppRequestAcceptedData post = new PostAppRequestAcceptedData(CurrentUser.Id, request_type, request_ids);
			post.OnFinished += on_post_requests_accepted_finished_listener;
			post.MaxRetries = MAX_DATA_POST_RETRY_ATTEMPTS;
			GCCloudDataHandler.post_user_data(post);	
		}
		catch (ArgumentException e) {
			on_app_requests_accepted_data_post_failed_event(e.Message);
		}
	}
		
	void on_post_requests_accepted_finished_listener(System.Object obj)
	{
		PostAppRequestAcceptedData post_requests_accepted_data = obj as PostAppRequestAcceptedData;
		if(post_requests_accepted_data == null){
			on_app_requests_accepted_data_post_failed_event("GCFacebookManager: PostPlayerScores not received from server");
			return;
		}
						
		// Only ServerResponseCode.Success counts as success; every other code is reported as
		// "number:name".
		if (post_requests_accepted_data.ServerCode == ServerResponseCode.Success) {
			on_app_requests_accepted_data_post_success_event ();
		} else {
			on_app_requests_accepted_data_post_failed_event ((int)post_requests_accepted_data.ServerCode + ":" + post_requests_accepted_data.ServerCode.ToString ());
		}
	}
		
	/// <summary>
	/// Mirrors on_app_request_complete with the invite events and metric names, but its cloud post
	/// still goes through post_app_requests_sent_data, so the outcome arrives on the requests-sent
	/// events.
	/// </summary>
	void on_app_invite_complete(FBResult result, string app_request_type, string json_data)
	{
		on_hide_unity (true);
		
		Dictionary<string, object> request_result = parse_request_result(result);
		object error;
		if(request_result.TryGetValue(ERROR_KEY, out error))
		{
			string message = error.ToString();
			on_app_invite_failed_event(message);
			
			var data = new Dictionary<string, object>();
			data.Add("Error", message);
			
			Metrics.track_event(new MetricEventData("InviteFailed",
			                                               "Social",
			                                               "Facebook",
			                                               new Dictionary<string, string>{{"AdditionalData", data.to_json()}}
			                                               )
			                   );
			return;
		}
		
		List<string> friend_ids = request_result[TO_KEY] as List<string>;
		string request_id = request_result[REQUEST_KEY].ToString();
		
		if (m_post_app_request_data_to_cloud) {
			post_app_requests_sent_data (app_request_type, request_id, friend_ids);
		}
		
		on_app_invite_completed_event (friend_ids, app_request_type);
		
		// Send request post complete metric
		var app_request_data = new Dictionary<string, object>();
		app_request_data.Add("FriendIds", friend_ids);
		app_request_data.Add("RequestType", app_request_type);
		app_request_data.Add ("RequestData", json_data);
		
		Metrics.track_event(new MetricEventData("InviteSent",
		                                         "Social",
		                                         "Facebook",
		                                         new Dictionary<string, string>{{"AdditionalData", app_request_data.to_json()}}
		                                         )
		                   );
	}

	/// <summary>
	/// Reports the server outcome of a PostAppRequestSentData on the friends-invited events, using
	/// the same number:name format for failures.
	/// </summary>
	void on_post_friends_invited_finished_listener(System.Object obj)
	{
		PostAppRequestSentData post_requests_sent_data = obj as PostAppRequestSentData;
		if(post_requests_sent_data == null){
			on_friends_invited_data_post_failed_event("GCFacebookManager: PostAppRequestSentData not received from server");
			return;
		}
		
		if (post_requests_sent_data.ServerCode == ServerResponseCode.Success) {
			on_friends_invited_data_post_success_event ();
		} else {
			on_friends_invited_data_post_failed_event ((int)post_requests_sent_data.ServerCode + ":" + post_requests_sent_data.ServerCode.ToString ());
		}
	}

	/// <summary>
	/// Checks run in order: SDK error, unparsable text, cancelled, missing request, missing to, to
	/// not an array. {"request":"123","to":["1","2"]} becomes {request:"123", to:["1","2"]}, while
	/// {"cancelled":true} becomes {error:"Cancelled"}.
	/// </summary>
	Dictionary<string, object> parse_request_result(FBResult result)
	{
		Dictionary<string, object> return_val = new Dictionary<string, object>();
		if (!string.IsNullOrEmpty (result.Error)) {
			return_val.Add (ERROR_KEY, result.Error);
			return return_val;
		}
		
		System.Collections.Hashtable received_data = JSONUtility.decode_json (result.Text) as System.Collections.Hashtable;
		if (received_data == null) {
			return_val.Add (ERROR_KEY, "Failed to parse FBResult.Text");
			return return_val;
		}
		
		if (received_data.ContainsKey (CANCELLED_KEY)) {
			return_val.Add (ERROR_KEY, "Cancelled");
			return return_val;
		}
		
		if (!received_data.ContainsKey (REQUEST_KEY)) {
			return_val.Add (ERROR_KEY, "Missing key: 'request'");
			return return_val;
		}
		
		if (!received_data.ContainsKey (TO_KEY)) {
			return_val.Add (ERROR_KEY, "Missing key: 'to'");
			return return_val;
		}
		
		System.Collections.ArrayList friend_id_data = received_data [TO_KEY] as System.Collections.ArrayList;
		if (friend_id_data == null) {
			return_val.Add (ERROR_KEY, "Failed to parse friend IDs ('to' key)");
			return return_val;
		}
		
		// The as-string cast leaves a null value here when request is not a string.
		return_val.Add (REQUEST_KEY, received_data [REQUEST_KEY] as string);
		
		List<string> friends_list = new List<string>();
		// The foreach casts each recipient to string, so a non-string entry throws
		// InvalidCastException.
		foreach (string str in friend_id_data) {
			friends_list.Add (str);
		}
		return_val.Add (TO_KEY, friends_list);
		
		return return_val;
	}

	void on_hide_unity(bool is_game_shown)
	{
		// true means the game is visible again, so Facebook loses focus; false means a Facebook
		// dialog is covering the game.
		if (is_game_shown) {
			on_fb_losing_focus_event ();
		} else {
			on_fb_gaining_focus_event ();
		}
	}
	
	void on_application_resume_listener(bool new_session)
	{
		// Reloads on every resume while logged in, whether or not new_session is set.
		if (IsLoggedIn) {
			load_facebook_data ();
		}
	}

    public List<GCFacebookFriend> get_friends_sorted_by_name()
    {
		// Both sorts return new lists; OrderBy is stable, so equal keys keep their m_friends
		// order.
		return Friends.OrderBy (x => x.Name).ToList ();
    }

    public List<GCFacebookFriend> get_friends_sorted_by_last_play_time()
    {
		return Friends.OrderBy (x => x.LastPlayedTime).ToList ();
    }

    #endregion

    /// <summary>
    /// Calls to this and the other Conditional methods are removed unless UNITY_EDITOR is defined.
    /// It registers one known friend, builds one request from it, adds it to the pending list and
    /// raises on_requests_loaded_event.
    /// </summary>
    [Conditional("UNITY_EDITOR")]
	void editor_load_uploaded_requests()
	{
	    System.Collections.Hashtable request_dict = null;
		System.Collections.Hashtable application_dict = null;

		// create a known friend
		request_dict = new System.Collections.Hashtable ();
		request_dict [ID_KEY] = "1234567890"; // friend id
		request_dict ["name"] = "DalraTec";
		create_friend (request_dict);

		DateTime startTime = DateTime.UtcNow;
		// The expiry written into the request data is one hour after the creation time.
		DateTime endTime = startTime + new TimeSpan (1, 0, 0);
		
		request_dict = new System.Collections.Hashtable ();
		string[] s = new string[]{};
		string filename = string.Empty;
		string requestId = string.Empty;
		// With s empty the three-part branch is skipped, so filename and requestId keep their
		// initial values.
		if (s.Length == 3) {
			filename = s [0] + "." + s [1];
			requestId = s [2] + "_" + s [0];
		}
    
		request_dict [ID_KEY] = requestId;
		request_dict ["message"] = "DalraTec has challenged you to solve thier puzzle.";
		request_dict ["created_time"] = startTime.ToString ("yyyy-MM-dd HH:mm:ss K");
		request_dict [DATA_KEY] = "{\"filename\":\"" + filename + "\",\"expires\":\"" + endTime.ToString ("yyyy-MM-dd HH:mm:ss K") + "\"}";
		
		application_dict = new System.Collections.Hashtable ();
		application_dict ["name"] = "What is it? The Game";
		application_dict ["namespace"] = "whatisitthegame";
		application_dict [ID_KEY] = "YOUR_FACEBOOK_APP_ID";
		request_dict ["application"] = application_dict;
		
		application_dict = new System.Collections.Hashtable ();
		application_dict [ID_KEY] = "1234567890"; // friend id
		application_dict ["name"] = "DalraTec";
		request_dict ["from"] = application_dict;

		// Added without the RequestId check that on_app_requests_processed applies, so each call
		// adds another copy.
		GCFacebookRequest request = new GCFacebookRequest (request_dict);
		m_unprocessed_requests.Add (request);

		on_requests_loaded_event (m_unprocessed_requests);
	}

	/// <summary>
	/// Builds five request dictionaries sharing one id and creation time, each expiring an hour
	/// later than the one before, then wraps the list under the data key.
	/// </summary>
	[Conditional("UNITY_EDITOR")]
	void editor_load_requests()
	{
		List<object> data_list = new List<object>();
		List<object> id_array = null;
		Dictionary<string, object> request_dict = null;
		Dictionary<string, object> application_dict = null;

		DateTime startTime = DateTime.UtcNow;
		DateTime endTime = startTime + new TimeSpan (1, 0, 0);
		request_dict = new Dictionary<string, object>();
		request_dict[ID_KEY] = "54635381411923_100000000000001";
		request_dict["message"] = "1 Alex Sample jas challenged you to solve thier puzzle.";
		request_dict["created_time"] = startTime.ToString ("yyyy-MM-dd HH:mm:ss K");
		request_dict["data"] = "{\"filename\":\"" + "100000000000099.3c4af7c85a834949640d405c4e7569f1" + "\",\"expires\":\"" + endTime.ToString ("yyyy-MM-dd HH:mm:ss K") + "\"}";
		application_dict = new Dictionary<string, object>();
		application_dict["name"] = "What is it? The Game";
		application_dict["namespace"] = "whatisitthegame";
		application_dict[ID_KEY] = "YOUR_FACEBOOK_APP_ID";
		request_dict["application"] = application_dict;
		application_dict = new Dictionary<string, object>();
		application_dict[ID_KEY] = "100000000000001";
		application_dict["name"] = "Alex Sample";
		id_array = new List<object>();
		id_array.Add(application_dict);
		request_dict["from"] = id_array;
		data_list.Add (request_dict);

		// The expiries step through 1, 2, 3, 4 and 5 hours after startTime.
		endTime += new TimeSpan (1, 0, 0);
		request_dict = new Dictionary<string, object>();
		request_dict[ID_KEY] = "54635381411923_100000000000001";
		request_dict["message"] = "2 Alex Sample jas challenged you to solve thier puzzle.";
		request_dict["created_time"] = startTime.ToString ("yyyy-MM-dd HH:mm:ss K");
		request_dict["data"] = "{\"filename\":\"" + "100000000000099.3c4af7c85a834949640d405c4e7569f1" + "\",\"expires\":\"" + endTime.ToString ("yyyy-MM-dd HH:mm:ss K") + "\"}";
		application_dict = new Dictionary<string, object>();
		application_dict["name"] = "What is it? The Game";
		application_dict["namespace"] = "whatisitthegame";
		application_dict[ID_KEY] = "YOUR_FACEBOOK_APP_ID";
		request_dict["application"] = application_dict;
		application_dict = new Dictionary<string, object>();
		application_dict[ID_KEY] = "100000000000001";
		application_dict["name"] = "Alex Sample";
		id_array = new List<object>();
		id_array.Add(application_dict);
		request_dict["from"] = id_array;
		data_list.Add (request_dict);

		endTime += new TimeSpan (1, 0, 0);
		request_dict = new Dictionary<string, object>();
		request_dict[ID_KEY] = "54635381411923_100000000000001";
		request_dict["message"] = "3 Alex Sample jas challenged you to solve thier puzzle.";
		request_dict["created_time"] = startTime.ToString ("yyyy-MM-dd HH:mm:ss K");
		request_dict["data"] = "{\"filename\":\"" + "100000000000099.3c4af7c85a834949640d405c4e7569f1" + "\",\"expires\":\"" + endTime.ToString ("yyyy-MM-dd HH:mm:ss K") + "\"}";
		application_dict = new Dictionary<string, object>();
		application_dict["name"] = "What is it? The Game";
		application_dict["namespace"] = "whatisitthegame";
		application_dict[ID_KEY] = "YOUR_FACEBOOK_APP_ID";
		request_dict["application"] = application_dict;
		application_dict = new Dictionary<string, object>();
		application_dict[ID_KEY] = "100000000000001";
		application_dict["name"] = "Alex Sample";
		id_array = new List<object>();
		id_array.Add(application_dict);
		request_dict["from"] = id_array;
		data_list.Add (request_dict);

		endTime += new TimeSpan (1, 0, 0);
		request_dict = new Dictionary<string, object>();
		request_dict[ID_KEY] = "54635381411923_100000000000001";
		request_dict["message"] = "4 Alex Sample jas challenged you to solve thier puzzle.";
		request_dict["created_time"] = startTime.ToString ("yyyy-MM-dd HH:mm:ss K");
		request_dict["data"] = "{\"filename\":\"" + "100000000000099.3c4af7c85a834949640d405c4e7569f1" + "\",\"expires\":\"" + endTime.ToString ("yyyy-MM-dd HH:mm:ss K") + "\"}";
		application_dict = new Dictionary<string, object>();
		application_dict["name"] = "What is it? The Game";
		application_dict["namespace"] = "whatisitthegame";
		application_dict[ID_KEY] = "YOUR_FACEBOOK_APP_ID";
		request_dict["application"] = application_dict;
		application_dict = new Dictionary<string, object>();
		application_dict[ID_KEY] = "100000000000001";
		application_dict["name"] = "Alex Sample";
		id_array = new List<object>();
		id_array.Add(application_dict);
		request_dict["from"] = id_array;
		data_list.Add (request_dict);

		endTime += new TimeSpan (1, 0, 0);
		request_dict = new Dictionary<string, object>();
		request_dict[ID_KEY] = "54635381411923_100000000000001";
		request_dict["message"] = "5 Alex Sample jas challenged you to solve thier puzzle.";
		request_dict["created_time"] = startTime.ToString ("yyyy-MM-dd HH:mm:ss K");
		request_dict["data"] = "{\"filename\":\"" + "100000000000099.3c4af7c85a834949640d405c4e7569f1" + "\",\"expires\":\"" + endTime.ToString ("yyyy-MM-dd HH:mm:ss K") + "\"}";
		application_dict = new Dictionary<string, object>();
		application_dict["name"] = "What is it? The Game";
		application_dict["namespace"] = "whatisitthegame";
		application_dict[ID_KEY] = "YOUR_FACEBOOK_APP_ID";
		request_dict["application"] = application_dict;
		application_dict = new Dictionary<string, object>();
		application_dict[ID_KEY] = "100000000000001";
		application_dict["name"] = "Alex Sample";
		id_array = new List<object>();
		id_array.Add(application_dict);
		request_dict["from"] = id_array;
		data_list.Add (request_dict);

		request_dict = new Dictionary<string, object>();
		request_dict[DATA_KEY] = data_list;
	}

	/// <summary>
	/// Builds 60 generated friend entries followed by 10 fixed ones, 70 in all, and wraps them
	/// under the data key.
	/// </summary>
	[Conditional("UNITY_EDITOR")]
	public void editor_load_friends()
	{
		Dictionary<string, object> friend_dict = new Dictionary<string, object>();
		List<object> friend_list = new List<object>();

	    for (int i = 0; i < 60; ++i)
	    {
	        friend_dict[ID_KEY] = i.ToString();
	        friend_dict["name"] = "fb friend #" + i.ToString();
	        // bool.ToString yields "True" or "False": i = 4 gives "True", i = 3 gives "False". The
	        // fixed entries use "1" instead.
	        friend_dict["is_app_user"] = ((i%2) == 0).ToString();
            friend_list.Add(friend_dict);
            // A fresh dictionary after each add keeps the entries from sharing one instance.
            friend_dict = new Dictionary<string, object>();
	    }

	    friend_dict = new Dictionary<string, object>();
		friend_dict[ID_KEY] = "100000000000002";
		friend_dict["name"] = "Casey Sample";
		friend_dict["is_app_user"] = "1";
		friend_list.Add(friend_dict);

		friend_dict = new Dictionary<string, object>();
		friend_dict[ID_KEY] = "100000000000003";
		friend_dict["name"] = "Drew Sample";
		friend_dict["is_app_user"] = "1";
		friend_list.Add(friend_dict);
		
		friend_dict = new Dictionary<string, object>();
		friend_dict[ID_KEY] = "100000000000004";
		friend_dict["name"] = "Evan Sample";
		friend_dict["is_app_user"] = "1";
		friend_list.Add(friend_dict);
		
		friend_dict = new Dictionary<string, object>();
		friend_dict[ID_KEY] = "100000000000005";
		friend_dict["name"] = "Finn Sample";
		friend_dict["is_app_user"] = "1";
		friend_list.Add(friend_dict);

		friend_dict = new Dictionary<string, object>();
		friend_dict[ID_KEY] = "100000000000006";
		friend_dict["name"] = "Gale Sample";
		friend_dict["is_app_user"] = "1";
		friend_list.Add(friend_dict);

		friend_dict = new Dictionary<string, object>();
		friend_dict[ID_KEY] = "100000000000007";
		friend_dict["name"] = "Harper Sample";
		friend_dict["is_app_user"] = "1";
		friend_list.Add(friend_dict);

		friend_dict = new Dictionary<string, object>();
		friend_dict[ID_KEY] = "100000000000008";
		friend_dict["name"] = "Indy Sample";
		friend_dict["is_app_user"] = "1";
		friend_list.Add(friend_dict);

		friend_dict = new Dictionary<string, object>();
		friend_dict[ID_KEY] = "100000000000009";
		friend_dict["name"] = "Jordan Sample";
		friend_dict["is_app_user"] = "1";
		friend_list.Add(friend_dict);

		friend_dict = new Dictionary<string, object>();
		friend_dict[ID_KEY] = "100000000000010";
		friend_dict["name"] = "Kai Sample";
		friend_dict["is_app_user"] = "1";
		friend_list.Add(friend_dict);

		friend_dict = new Dictionary<string, object>();
		friend_dict[ID_KEY] = "100000000000001";
		friend_dict["name"] = "Alex Sample";
		friend_dict["is_app_user"] = "1";
		friend_list.Add(friend_dict);

		friend_dict = new Dictionary<string, object>();
		friend_dict[DATA_KEY] = friend_list;
	}
}
