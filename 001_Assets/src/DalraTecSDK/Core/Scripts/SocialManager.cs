/*
 * Runs the game's Facebook social features: daily invite and request quotas, per-friend request
 * cooldowns, up to three friends who each grant an unlock-level resource, a one-time login reward,
 * and a map from levels completed to the friends at that point. setup must run first: it
 * subscribes the listeners below to Facebook, leaderboard and session events, then initializes the
 * Facebook manager and the leaderboards. Counters, dates and unlock-friend ids are kept in
 * SaveSystem under keys that share the "Social::" prefix, so they persist between sessions.
 * Several events start a cloud data load, and parsed leaderboard data fills the progression
 * buckets, sets IsLeaderboardLoaded and raises on_leaderboard_parse_complete_event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

public class SocialManager : MonoBehaviourSingleton<SocialManager>
{
	public const string FACEBOOK_URL_BASE = "http://cdn-p.studio.example/boa/facebook/";

	private const string FACEBOOK_LOGIN_REWARD_SAVE_KEY 			= "Social::LoginReward";
	private const string FACEBOOK_INVITE_DATE_SAVE_KEY 				= "Social::InviteDate";
	private const string FACEBOOK_INVITE_COUNT_SAVE_KEY 			= "Social::InviteCount";
	/// <summary>
	/// {0} is the request type and {1} the friend id, so type "Life" and friend "42" give
	/// "Social::RequestLifeFriendId42"; each friend therefore has a separate cooldown date for each
	/// request type.
	/// </summary>
	private const string FACEBOOK_REQUEST_SAVE_KEY 					= "Social::Request{0}FriendId{1}";
	private const string FACEBOOK_REQUEST_DATE_SAVE_KEY 			= "Social::RequestDate";
	private const string FACEBOOK_REQUEST_COUNT_SAVE_KEY 			= "Social::RequestCount";
	/// <summary>
	/// {0} is the slot index, 0 to 2, for the three unlock-friend slots.
	/// </summary>
	private const string FACEBOOK_UNLOCK_FRIEND_SAVE_KEY 			= "Social::UnlockFriend{0}";
	
	/// <summary>
	/// Raised only at the end of on_leaderboard_data_loaded_listener, after the progression buckets
	/// have been rebuilt.
	/// </summary>
	public static event Action on_leaderboard_parse_complete_event;

	[UnityEngine.SerializeField] private PlayerResourceChangeData m_facebook_login_reward;

	/// <summary>
	/// Slot i holds the ids of friends who completed i levels, with counts capped at the last slot;
	/// a slot stays null until some friend lands in it, and the whole list stays null until the
	/// first leaderboard parse.
	/// </summary>
	private List<List<string>> m_friends_at_progression_index;

	//=================================================================================================================
	//	Properties
	//=================================================================================================================
	public bool IsLeaderboardLoaded 				{ get; private set; }
	public PlayerResourceChangeData FacebookLoginReward 	{ get { return m_facebook_login_reward; } }

	public int NumInviteSent
	{
		// Reset to zero only by can_send_invites, once a day has passed since the last invite.
		get { return SaveSystem.get_int(FACEBOOK_INVITE_COUNT_SAVE_KEY, 0); }
		private set { SaveSystem.set_int(FACEBOOK_INVITE_COUNT_SAVE_KEY, value); }
	}

	public int NumRequestSent
	{
		get { return SaveSystem.get_int(FACEBOOK_REQUEST_COUNT_SAVE_KEY, 0); }
		private set { SaveSystem.set_int(FACEBOOK_REQUEST_COUNT_SAVE_KEY, value); }
	}

	public int NumRemainingInvites
	{
		// Clamped at zero, so a limit of 5 with 7 sent gives 0 and not -2.
		get { return UnityEngine.Mathf.Max(0, ABVariables.FACEBOOK_INVITE_LIMIT_PER_DAY.Value - NumInviteSent); }
	}

	public int NumRemainingRequests
	{
		get { return UnityEngine.Mathf.Max(0, ABVariables.FACEBOOK_REQUEST_LIMIT_PER_DAY.Value - NumRequestSent); }
	}

	public bool HasCollectedFacebookLoginReward 	
	{ 
		get { return SaveSystem.get_bool(FACEBOOK_LOGIN_REWARD_SAVE_KEY, false); }
		private set { SaveSystem.set_bool(FACEBOOK_LOGIN_REWARD_SAVE_KEY, value); }
	}

	//=================================================================================================================
	//	Functions
	//=================================================================================================================
	[Conditional("DEBUG"),
	 Conditional("UNITY_EDITOR")]
	public void debug_delete_save_data()
	{
		// Because of the Conditional attributes, calls to these debug methods compile only when
		// DEBUG or UNITY_EDITOR is defined; this one passes the prefix that every save key above
		// shares.
		SaveSystem.delete_matching_keys("Social::");
	}

	[Conditional("UNITY_EDITOR"),
	 Conditional("DEBUG")]
	public void debug_send_app_request(List<string> friend_ids, string app_request_type)
	{
		// Runs the same bookkeeping as a real completed request, updating the quota count and the
		// per-friend dates.
		on_app_request_completed_listener(friend_ids, app_request_type);
	}

	public void setup()
	{
		// Facebook Events
		GCFacebookManager.on_app_invite_completed_event += on_app_invite_completed_listener;
		GCFacebookManager.on_app_request_completed_event += on_app_request_completed_listener;
		GCFacebookManager.on_current_user_updated_event += on_current_user_updated_listener;
		GCFacebookManager.on_friends_loaded_event += on_friends_loaded_listener;
		GCFacebookManager.on_login_complete_event += on_login_complete_listener;
		GCFacebookManager.on_logout_complete_event += on_logout_complete_listener;

		// Leaderboard Events
		GCLeaderboards.s_leaderboard_data_loaded_event 	+= on_leaderboard_data_loaded_listener;
		GCLeaderboards.s_post_score_failed_event 		+= on_post_score_failed_listener;
		GCLeaderboards.s_post_score_success_event 		+= on_post_score_success_listener;

		// Main Events
		SessionManager.OnApplicationResumeEvent += on_application_resume_listener;

		GCFacebookManager.Instance.initialize();
		GCLeaderboards.initialize();
	}

	public void clean_up_requests()
	{
		// Collects requests whose type, with "Agreement" removed, maps to no player resource;
		// "LifeAgreement", for example, is looked up as "Life". Deletion happens after the loop,
		// so the list being read is not changed while it is walked.
		List<GCFacebookRequest> to_be_deleted_requests = new List<GCFacebookRequest>(GCFacebookManager.Instance.Requests.Count);

		for (int i = 0; i < GCFacebookManager.Instance.Requests.Count; ++i)
		{
			GCFacebookRequest request = GCFacebookManager.Instance.Requests[i];
			PlayerResourceType player_resource_type = MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_player_resource_type(request.RequestType.Replace("Agreement", string.Empty));
			
			if (player_resource_type == PlayerResourceType.Invalid)
			{
				to_be_deleted_requests.Add(request);
			}
		}

		GCFacebookManager.Instance.delete_app_request(to_be_deleted_requests, false);
	}

	public bool can_send_invites()
	{
		if (!GCFacebookManager.Instance.IsLoggedIn)
		{
			return false;
		}

		DateTime last_invite_date = SaveSystem.get_date(FACEBOOK_INVITE_DATE_SAVE_KEY);

		// Assumes 24 hours per day
		if ((Main.LastConfirmedDate - last_invite_date).TotalMinutes > GameTimer.MINUTES_PER_DAY)
		{
			NumInviteSent = 0;
		}

		return (NumRemainingInvites > 0);
	}

	public bool can_send_requests()
	{
		// Unlike can_send_invites, there is no login check here.
		DateTime last_request_date = SaveSystem.get_date(FACEBOOK_REQUEST_DATE_SAVE_KEY);

		// Assumes 24 hours per day
		if ((Main.LastConfirmedDate - last_request_date).TotalMinutes > GameTimer.MINUTES_PER_DAY)
		{
			NumRequestSent = 0;
		}

		return (NumRemainingRequests > 0);
	}

	public List<GCFacebookFriend> get_available_friends(string app_request_type)
	{
		List<GCFacebookFriend> available_friends = new List<GCFacebookFriend>(GCFacebookManager.Instance.Friends.Count);

		for (int i = 0; i < GCFacebookManager.Instance.Friends.Count; ++i)
		{
			string save_key = string.Format(FACEBOOK_REQUEST_SAVE_KEY, app_request_type, GCFacebookManager.Instance.Friends[i].Id);
			DateTime last_request_date = SaveSystem.get_date(save_key);

			// Assumes 24 hours per day
			double time_minutes = (Main.LastConfirmedDate - last_request_date).TotalMinutes;

			// A friend is offered only when their own date for this request type is at least one
			// day old; this test uses >=, while the quota resets use >.
			if (time_minutes >= GameTimer.MINUTES_PER_DAY)
			{
				available_friends.Add(GCFacebookManager.Instance.Friends[i]);
			}
		}       

		return available_friends;
	}

	public GCFacebookFriend get_friend_for_progression_index(int index)
	{
		// Returns null until a leaderboard parse has finished while logged in, and also for an
		// out-of-range or empty bucket. Otherwise it returns only the first id in the bucket.
		if (!IsLeaderboardLoaded || !GCFacebookManager.Instance.IsLoggedIn)
		{
			return null;
		}

		if (!GameHelper.is_index_valid(m_friends_at_progression_index, index))
		{
			return null;
		} 

		if (m_friends_at_progression_index[index] == null || m_friends_at_progression_index[index].Count == 0)
		{
			return null;
		}

		return GCFacebookManager.Instance.get_friend(m_friends_at_progression_index[index][0]);
	}

	public void add_unlock_friend(GCFacebookFriend friend)
	{
		// Slots are scanned in order. A friend already stored ends the call with no grant;
		// otherwise the first empty slot takes their id and grants one UnlockLevel. When all three
		// slots hold other friends, nothing happens.
		for (int i = 0; i < 3; ++i)
		{
			string key = string.Format(FACEBOOK_UNLOCK_FRIEND_SAVE_KEY, i);
			string id = SaveSystem.get_string(key);

			if (id == friend.Id)
			{
				return;
			}
			else if (string.IsNullOrEmpty(id))
			{
				MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.UnlockLevel, 1, PlayerResourceSource.Facebook);
				SaveSystem.set_string(key, friend.Id);
				break;
			}
		}
	}

	public void clear_unlock_friends()
	{
		// Removes every UnlockLevel that came from Facebook, then empties the slots so
		// add_unlock_friend can grant again.
		MonoBehaviourSingleton<PlayerResourceManager>.Instance.remove_all(PlayerResourceType.UnlockLevel, PlayerResourceSource.Facebook);

		for (int i = 0; i < 3; ++i)
		{
			string key = string.Format(FACEBOOK_UNLOCK_FRIEND_SAVE_KEY, i);
			SaveSystem.set_string(key, string.Empty);
		}
	}

	public GCFacebookFriend[] get_unlock_friends()
	{
		// Always has length 3, and each entry is whatever get_friend returns for that slot's saved
		// id, including an empty one.
		GCFacebookFriend[] unlock_friends = new GCFacebookFriend[3];

		for (int i = 0; i < 3; ++i)
		{
			unlock_friends[i] = get_unlock_friend(i);
		}

		return unlock_friends;
	}

	public GCFacebookFriend get_unlock_friend(int index)
	{
		string key = string.Format(FACEBOOK_UNLOCK_FRIEND_SAVE_KEY, index);
		string id = SaveSystem.get_string(key);

		return GCFacebookManager.Instance.get_friend(id);
	}

	private void on_app_invite_completed_listener(List<string> friend_ids, string request_id)
	{
		// Save Invite Date
		if (request_id == "AppInvite")
		{
			// Only the "AppInvite" id counts toward the invite quota, and the saved date moves
			// forward with each invite.
			SaveSystem.set_date(FACEBOOK_INVITE_DATE_SAVE_KEY, Main.LastConfirmedDate);
			NumInviteSent += friend_ids.Count;
		}
	}

	private void on_app_request_completed_listener(List<string> friend_ids, string app_request_type)
	{
		// Save Request date
		SaveSystem.set_date(FACEBOOK_REQUEST_DATE_SAVE_KEY, Main.LastConfirmedDate);
		NumRequestSent += friend_ids.Count;

		for (int i = 0; i < friend_ids.Count; ++i)
		{
			string save_key = string.Format(FACEBOOK_REQUEST_SAVE_KEY, app_request_type, friend_ids[i]);
			SaveSystem.set_date(save_key, Main.LastConfirmedDate);
		}
	}

	private void on_current_user_updated_listener(GCFacebookFriend current_user)
	{
		// A load needs both the current user and the friend ids. This listener and
		// on_friends_loaded_listener each wait for the other's data, so whichever event arrives
		// second starts the load, unless a leaderboard is already loaded.
		if (IsLeaderboardLoaded || GCFacebookManager.Instance.FriendIds == null || GCFacebookManager.Instance.FriendIds.Count == 0)
		{
			return;
		}

		GCCloudDataHandler.load_data(GCFacebookManager.Instance.CurrentUser.Id, GCFacebookManager.Instance.FriendIds);
	}

	private void on_friends_loaded_listener()
	{
		if (IsLeaderboardLoaded || GCFacebookManager.Instance.CurrentUser == null)
		{
			return;
		}

		GCCloudDataHandler.load_data(GCFacebookManager.Instance.CurrentUser.Id, GCFacebookManager.Instance.FriendIds);
	}

	private void on_login_complete_listener() // call this function when a user login for real
	{
		// The saved flag makes this a once-ever reward, and it is set before the grant. A reward
		// with a zero amount leaves the flag unset, so a nonzero reward configured later can still
		// be collected.
		if (HasCollectedFacebookLoginReward || m_facebook_login_reward.ChangeAmount == 0)
		{
			return;
		}

		HasCollectedFacebookLoginReward = true;
		MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(m_facebook_login_reward, PlayerResourceSource.Facebook);
	}

	private void on_logout_complete_listener()
	{
		// Only the flag is cleared; the buckets remain, but get_friend_for_progression_index
		// returns null until the next parse.
		IsLeaderboardLoaded = false;
	}

	private void on_leaderboard_data_loaded_listener()
	{
		if (GCFacebookManager.Instance.CurrentUser == null)
		{
			return;
		}

		// The first parse sizes the list to the level count and fills it with nulls. Later parses
		// clear the existing inner lists in place, so the size stays as first set.
		if (m_friends_at_progression_index == null)
		{
			int num_levels = MonoBehaviourSingleton<LevelManager>.Instance.LevelDefinitions.Count;
            m_friends_at_progression_index = new List<List<string>>(num_levels);

			for (int i = 0; i < num_levels; ++i)
			{
				m_friends_at_progression_index.Add(null);
			}
		}
		else
		{
			for (int i = 0; i < m_friends_at_progression_index.Count; ++i)
			{
				if (m_friends_at_progression_index[i] != null)
				{
					m_friends_at_progression_index[i].Clear();
				}
			}
		}
		
		string current_user_id = GCFacebookManager.Instance.CurrentUser.Id;
		List<string> loaded_level_ids = GCLeaderboards.loaded_level_ids;

		for (int i = 0; i < loaded_level_ids.Count; ++i)
		{
			List<GCLeaderboards.LevelUserScorePair> level_leaderboard = GCLeaderboards.get_level_leaderboard(loaded_level_ids[i]);

            for (int j = 0; j < level_leaderboard.Count; ++j)
			{
				string user_id = level_leaderboard[j].ID;

				// The current user is left out, so the buckets hold only friends.
				if (user_id == current_user_id)
				{
					continue;
				}

				// The count is capped at the last index, so with 10 levels a user who completed 12
				// goes into slot 9. A user listed on several loaded level leaderboards is added
				// once for each one.
				int num_levels_completed = UnityEngine.Mathf.Min(GCLeaderboards.get_user_num_levels_completed(user_id), m_friends_at_progression_index.Count - 1);

				if (m_friends_at_progression_index[num_levels_completed] == null)
				{
					m_friends_at_progression_index[num_levels_completed] = new List<string>(10);
				}

				m_friends_at_progression_index[num_levels_completed].Add(user_id);
            }
		}

		IsLeaderboardLoaded = true;

		if (on_leaderboard_parse_complete_event != null)
		{
			on_leaderboard_parse_complete_event();
		}
	}

	private void on_post_score_failed_listener(string error)
	{
	}

	private void on_post_score_success_listener()
	{
	}

	private void on_application_resume_listener(bool is_new_session_on_return)
	{
		// Unlike the user and friend listeners, this reloads cloud data on every resume, even when
		// a leaderboard is already loaded, provided the device is connected and logged in.
		if (NetworkStateManager.isConnected && 
			GCFacebookManager.Instance.IsInitialized && 
	        GCFacebookManager.Instance.IsLoggedIn && 
	        GCFacebookManager.Instance.CurrentUser != null)
		{
			GCCloudDataHandler.load_data(GCFacebookManager.Instance.CurrentUser.Id, GCFacebookManager.Instance.FriendIds);
		}
	}

	//=================================================================================================================
	//	MonoBehaviour
	//=================================================================================================================
	private void Awake()
	{
		// Sets the singleton instance that other code reaches through
		// MonoBehaviourSingleton<SocialManager>.Instance.
		Instance = this;
	}
}
