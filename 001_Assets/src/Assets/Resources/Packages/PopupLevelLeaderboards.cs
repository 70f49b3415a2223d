/*
 * Base for level result popups, supplying the title, the star arrays and a Facebook area.
 * refresh_leaderboard hides everything, then shows either the login prompt or the friend
 * leaderboard. The leaderboard appears only once it has loaded and the level has at least one
 * score. Scores come sorted from highest to lowest, and for levels already passed the user's own
 * saved score is added when absent.
 */
using System.Collections.Generic;
using System;

using UnityEngine;

public class PopupLevelLeaderboards : PopupBase
{
	[SerializeField]
	protected UILabel m_label_title = null;
	[SerializeField]
	protected UITweener m_tween_display_facebook = null;
	[SerializeField]
	protected GameObject m_display_facebook_login = null;
	[SerializeField]
	protected GameObject m_display_leaderboard = null;

	[SerializeField]
	protected GameObject[] m_displays_star_active   = null;
	[SerializeField]
	protected GameObject[] m_displays_star_inactive = null;

	/// <summary>
	/// Filled in Awake from the leaderboard display; the array order gives the ranking slots.
	/// </summary>
	private WidgetFacebookFriend[] m_widgets_friend = null;

	public void on_facebook_click()
	{
		if (!NetworkStateManager.isConnected)
		{
			MonoBehaviourSingleton<PopupManager>.Instance.get<PopupNoInternet>().show();

			return;
		}

		if (!GCFacebookManager.Instance.IsInitialized)
		{
			return;
		}

		MonoBehaviourSingleton<PopupManager>.Instance.get<PopupFacebookConnecting>().show();
	}

	protected void refresh_leaderboard(LevelDefinition level_definition)
	{
		// Everything is hidden first, so each early return leaves nothing stale on screen.
		NGUITools.SetActive(m_display_facebook_login, false);
		NGUITools.SetActive(m_display_leaderboard, false);

		NGUITools.SetActive(m_tween_display_facebook, false);

		if (!GCFacebookManager.Instance.IsLoggedIn)
		{
			NGUITools.SetActive(m_display_facebook_login, true);

			NGUITools.SetActive(m_tween_display_facebook, true);

			UIHelper.play_tween(m_tween_display_facebook, true, play_children: true);

			return;
		}

		// While the leaderboard is unloaded or empty, both displays stay hidden.
		if (!MonoBehaviourSingleton<SocialManager>.Instance.IsLeaderboardLoaded)
		{
			return;
		}

		var user_scores = fetch_user_scores(level_definition);
		
		if (user_scores.Count == 0)
		{
			return;
		}

		NGUITools.SetActive(m_display_leaderboard, true);

		NGUITools.SetActive(m_tween_display_facebook, true);

		UIHelper.play_tween(m_tween_display_facebook, true, play_children: true);

		// i is the widget slot and j the score index. A score whose friend is not found is skipped
		// without using up a slot. Once the scores run out, the remaining slots get populate(null,
		// 0). For example, with 3 widgets and scores A, B, C where B is unknown, the slots show A,
		// C and then empty. Scores beyond the widget count are ignored.
		for (int i = 0, j = 0; i < m_widgets_friend.Length; )
		{
			if (j >= user_scores.Count)
			{
				m_widgets_friend[i++].populate(null, 0);
			}
			else
			{
				// get the next valid user facebook friend data
				// remember not to increment i in the for loop
				// we want i to always represent the index of a valid friend in the friends array
				GCLeaderboards.LevelUserScorePair pair = user_scores[j++];
				
				GCFacebookFriend friend_data = GCFacebookManager.Instance.get_friend(pair.ID);
				
				// we only want to include friends that have played the game
				if (friend_data == null)
				{
					continue;
				}
				
				m_widgets_friend[i++].populate(friend_data, pair.Score);
			}
		}
	}

	private List<GCLeaderboards.LevelUserScorePair> fetch_user_scores(LevelDefinition level_definition)
	{
		List<GCLeaderboards.LevelUserScorePair> user_scores = GCLeaderboards.get_level_leaderboard(level_definition.UniqueID);
		
		if (user_scores == null)
		{
			// A null leaderboard is treated as empty.
			user_scores = new List<GCLeaderboards.LevelUserScorePair>(1);
		}
		
		// Only for levels below the current progression index is the user's stored level score
		// added, and only when the user has no entry yet.
		if (level_definition.Index < MonoBehaviourSingleton<LevelManager>.Instance.CurrentProgressionIndex)
		{
			int user_index = user_scores.FindIndex(x => x.ID == GCFacebookManager.Instance.CurrentUser.Id);

			if(user_index < 0)
			{
				user_scores.Add(new GCLeaderboards.LevelUserScorePair(GCFacebookManager.Instance.CurrentUser.Id, level_definition.Score));
			}
		}

		// Comparing y to x sorts the scores from highest to lowest.
		user_scores.Sort((x, y) => y.Score.CompareTo(x.Score));
		
		return user_scores;
	}

	protected override void Awake()
	{
		base.Awake();

		// Must run before any refresh_leaderboard call, which indexes this array.
		m_widgets_friend = GameHelper.get_sorted_component_list<WidgetFacebookFriend>(m_display_leaderboard);
	}
}
