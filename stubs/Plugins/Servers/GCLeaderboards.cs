// Stand-in for the studio's Facebook-friends leaderboard client. There is no leaderboard server here: posted
// scores are kept in memory for this run (the best score per user and level) and answered back. The leaderboard
// data is loaded along with the cloud user data: when GCCloudDataHandler has loaded a user and their friends,
// the levels any of them has a score for become the loaded levels and s_leaderboard_data_loaded_event is raised.
// A post answers s_post_score_success_event on the next frame.
using System;
using System.Collections.Generic;
using System.Linq;

public static class GCLeaderboards
{
	#region Nested Types

	public struct LevelUserScorePair
	{
		public string ID { get; private set; }
		public int Score { get; private set; }

		public LevelUserScorePair(string id, int score)
		{
			ID = id;
			Score = score;
		}
	}

	#endregion

	#region Member Variables

	// Level unique id -> user id -> best posted score.
	private static Dictionary<string, Dictionary<string, int>> s_scores = new Dictionary<string, Dictionary<string, int>>();
	private static List<string> s_loaded_user_ids = new List<string>();

	#endregion

	#region Events

	public static event Action s_leaderboard_data_loaded_event;
	public static event Action<string> s_post_score_failed_event;
	public static event Action s_post_score_success_event;

	#endregion

	#region Properties

	// The levels with a score from the loaded users.
	public static List<string> loaded_level_ids
	{
		get {
			return s_scores.Where(x => x.Value.Keys.Any(user_id => s_loaded_user_ids.Contains(user_id))).Select(x => x.Key).ToList();
		}
	}

	#endregion

	#region Interface

	public static void initialize()
	{
		GCCloudDataHandler.OnDataLoadedEvent -= on_data_loaded_listener;
		GCCloudDataHandler.OnDataLoadedEvent += on_data_loaded_listener;
	}

	public static void post_score(string user_id, Dictionary<string, int> level_scores)
	{
		foreach (KeyValuePair<string, int> level_score in level_scores) {
			Dictionary<string, int> user_scores;
			if (!s_scores.TryGetValue(level_score.Key, out user_scores)) {
				user_scores = new Dictionary<string, int>();
				s_scores[level_score.Key] = user_scores;
			}

			int best_score;
			if (!user_scores.TryGetValue(user_id, out best_score) || level_score.Value > best_score) {
				user_scores[user_id] = level_score.Value;
			}
		}

		PluginCallbackQueue.post(() => {
			if (s_post_score_success_event != null) {
				s_post_score_success_event();
			}
		});
	}

	// The loaded users' scores for the level, best first; null when the level has no loaded score.
	public static List<LevelUserScorePair> get_level_leaderboard(string level_uid)
	{
		Dictionary<string, int> user_scores;
		if (string.IsNullOrEmpty(level_uid) || !s_scores.TryGetValue(level_uid, out user_scores)) {
			return null;
		}

		List<LevelUserScorePair> leaderboard = user_scores
			.Where(x => s_loaded_user_ids.Contains(x.Key))
			.OrderByDescending(x => x.Value)
			.Select(x => new LevelUserScorePair(x.Key, x.Value))
			.ToList();

		return (leaderboard.Count > 0) ? leaderboard : null;
	}

	public static int get_user_num_levels_completed(string user_id)
	{
		return s_scores.Values.Count(x => x.ContainsKey(user_id));
	}

	#endregion

	#region Listeners

	private static void on_data_loaded_listener()
	{
		s_loaded_user_ids = new List<string>(GCCloudDataHandler.LoadedUserIds);

		if (s_leaderboard_data_loaded_event != null) {
			s_leaderboard_data_loaded_event();
		}
	}

	#endregion
}
