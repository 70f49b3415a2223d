// Stand-in for the studio's cloud user-data client (the per-user data the game shares between Facebook friends).
// There is no server here: the records live in memory for this run. post_user_data applies a post to its user's
// record and answers Success on the next frame; load_data answers, on the next frame, with the records of the user
// and the friends asked for (each as a Hashtable keyed by the requested UserDataTypes names: LastPlayedTime in unix
// seconds, FriendsInvited as an ArrayList, the app-request counts as Hashtables of request type -> count), and
// marks the loading user as played now. "Recent" counts are those of the last 24 hours (the stand-in's own window).
using System;
using System.Collections;
using System.Collections.Generic;

public static class GCCloudDataHandler
{
	#region Nested Types

	public enum UserDataTypes
	{
		FriendsInvited,
		TotalAppRequestsAccepted,
		TotalAppRequestsSent,
		RecentAppRequestsAccepted,
		RecentAppRequestsSent,
		LastPlayedTime,
	}

	internal class UserRecord
	{
		private class RequestCount
		{
			public string m_request_type;
			public int m_count;
			public DateTime m_time;
		}

		private List<RequestCount> m_requests_sent = new List<RequestCount>();
		private List<RequestCount> m_requests_accepted = new List<RequestCount>();
		private ArrayList m_friends_invited = new ArrayList();
		private DateTime m_last_played_time = DateTime.MinValue;

		public void set_last_played_time(DateTime time)
		{
			m_last_played_time = time;
		}

		public void add_requests_sent(string request_type, int count, DateTime time)
		{
			m_requests_sent.Add(new RequestCount { m_request_type = request_type, m_count = count, m_time = time });
		}

		public void add_requests_accepted(string request_type, int count, DateTime time)
		{
			m_requests_accepted.Add(new RequestCount { m_request_type = request_type, m_count = count, m_time = time });
		}

		public void add_friends_invited(List<string> friend_ids)
		{
			foreach (string friend_id in friend_ids) {
				if (!m_friends_invited.Contains(friend_id)) {
					m_friends_invited.Add(friend_id);
				}
			}
		}

		public Hashtable to_hashtable(List<UserDataTypes> data_types, DateTime now)
		{
			Hashtable user_data = new Hashtable();

			foreach (UserDataTypes data_type in data_types) {
				switch (data_type) {
					case UserDataTypes.FriendsInvited:
						user_data[data_type.ToString()] = new ArrayList(m_friends_invited);
						break;
					case UserDataTypes.TotalAppRequestsAccepted:
						user_data[data_type.ToString()] = sum_by_type(m_requests_accepted, DateTime.MinValue);
						break;
					case UserDataTypes.TotalAppRequestsSent:
						user_data[data_type.ToString()] = sum_by_type(m_requests_sent, DateTime.MinValue);
						break;
					case UserDataTypes.RecentAppRequestsAccepted:
						user_data[data_type.ToString()] = sum_by_type(m_requests_accepted, now - RECENT_WINDOW);
						break;
					case UserDataTypes.RecentAppRequestsSent:
						user_data[data_type.ToString()] = sum_by_type(m_requests_sent, now - RECENT_WINDOW);
						break;
					case UserDataTypes.LastPlayedTime:
						if (m_last_played_time != DateTime.MinValue) {
							user_data[data_type.ToString()] = (int)(m_last_played_time - UNIX_EPOCH).TotalSeconds;
						}
						break;
				}
			}

			return user_data;
		}

		private static Hashtable sum_by_type(List<RequestCount> counts, DateTime since)
		{
			Hashtable sums = new Hashtable();
			foreach (RequestCount count in counts) {
				if (count.m_time < since) {
					continue;
				}
				int sum = sums.ContainsKey(count.m_request_type) ? (int)sums[count.m_request_type] : 0;
				sums[count.m_request_type] = sum + count.m_count;
			}
			return sums;
		}
	}

	#endregion

	#region Member Variables

	private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
	private static readonly TimeSpan RECENT_WINDOW = TimeSpan.FromHours(24);

	private static List<UserDataTypes> s_requested_user_data_types = new List<UserDataTypes>();
	private static Dictionary<string, UserRecord> s_user_records = new Dictionary<string, UserRecord>();
	private static Hashtable s_loaded_user_data = null;

	#endregion

	#region Events

	public static event Action OnDataLoadedEvent;

	#endregion

	#region Properties

	// The ids whose data the last load asked for (the user, then the friends).
	internal static List<string> LoadedUserIds { get; private set; } = new List<string>();

	#endregion

	#region Interface

	// The SDK identified the device to its server by the advertiser id; there is no server here.
	public static void initialize(string advertiser_id)
	{
	}

	public static void add_requested_user_data_types(UserDataTypes[] data_types)
	{
		foreach (UserDataTypes data_type in data_types) {
			if (!s_requested_user_data_types.Contains(data_type)) {
				s_requested_user_data_types.Add(data_type);
			}
		}
	}

	// Facebook id -> Hashtable of the requested data, from the last load; null before any load.
	public static Hashtable get_user_data()
	{
		return s_loaded_user_data;
	}

	public static void load_data(string user_id, List<string> friend_ids)
	{
		DateTime now = DateTime.UtcNow;
		get_record(user_id).set_last_played_time(now);

		List<string> user_ids = new List<string>();
		user_ids.Add(user_id);
		if (friend_ids != null) {
			user_ids.AddRange(friend_ids);
		}

		Hashtable loaded_user_data = new Hashtable();
		foreach (string id in user_ids) {
			UserRecord record;
			if (!string.IsNullOrEmpty(id) && s_user_records.TryGetValue(id, out record)) {
				loaded_user_data[id] = record.to_hashtable(s_requested_user_data_types, now);
			}
		}

		PluginCallbackQueue.post(() => {
			LoadedUserIds = user_ids;
			s_loaded_user_data = loaded_user_data;

			if (OnDataLoadedEvent != null) {
				OnDataLoadedEvent();
			}
		});
	}

	public static void post_user_data(PostUserData post)
	{
		post.apply(get_record(post.UserId), DateTime.UtcNow);

		PluginCallbackQueue.post(() => { post.finish(ServerResponseCode.Success); });
	}

	public static void clear_user_data(List<string> user_ids)
	{
		foreach (string user_id in user_ids) {
			if (!string.IsNullOrEmpty(user_id)) {
				s_user_records.Remove(user_id);
			}
		}
	}

	#endregion

	#region Internal

	private static UserRecord get_record(string user_id)
	{
		UserRecord record;
		if (!s_user_records.TryGetValue(user_id, out record)) {
			record = new UserRecord();
			s_user_records[user_id] = record;
		}
		return record;
	}

	#endregion
}
