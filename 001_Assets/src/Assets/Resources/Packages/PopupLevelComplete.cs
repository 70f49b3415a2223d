/*
 * Level-complete popup. On show it sets the title, resets every star to inactive and the score to
 * 0, disables input and refreshes the leaderboard. Once the show tweens finish, it works out the
 * score tier. A coroutine then lights the stars one by one, m_delay apart, while the score label
 * counts up. Input returns after the last star, and dismissing quits the level and opens the map.
 */
using System.Collections;

using UnityEngine;

public class PopupLevelComplete : PopupLevelLeaderboards
{
	[SerializeField]
	private UILabel m_score       = null;
	[SerializeField]
	private float   m_delay;
	[SerializeField]
	private float   m_frame_delta;

	public void on_continue_click()
	{
		dismiss();
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		m_label_title.text = MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevelDefinition.DisplayName;

		for (int i = 0; i < m_displays_star_active.Length; i++)
		{
			NGUITools.SetActive(m_displays_star_active[i],   false);
			NGUITools.SetActive(m_displays_star_inactive[i], true);
		}

		m_score.text = "0";

		// Waits for the show tweens to finish, so the animations start once the popup is fully
		// shown.
		GameHelper.wait_to_call(this, play_animations, UIHelper.get_tween_duration(m_show_tweens));

		disable_input(this);

		refresh_leaderboard(MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevelDefinition);
	}

	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();

		MonoBehaviourSingleton<LevelManager>.Instance.quit_level(LevelQuitSource.LevelComplete);

		MonoBehaviourSingleton<ScreenManager>.Instance.get<ScreenMap>().show();
	}

	private void play_animations()
	{
		int score = MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.LevelScore);
		
		ScoreTier score_tier = MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevel.ScoreDefinition.get_score_tier(score);

		StartCoroutine(animation_coroutine(score_tier));

		// Counts the label from 0 up to the level score in steps of m_frame_delta.
		StartCoroutine(UIHelper.incrememnt_text_coroutine(m_score, 0.0f, (float)score, m_frame_delta));
	}
	
	private IEnumerator animation_coroutine(ScoreTier score_tier)
	{
		for (int i = 0; i < m_displays_star_active.Length; i++)
		{
			yield return new WaitForSeconds(m_delay);
			
			// Star i lights when tier minus 1 is at least i: tier 3 lights stars 0 to 2, tier 1
			// lights only star 0. m_displays_star_inactive needs at least as many entries as the
			// active array.
			NGUITools.SetActive(m_displays_star_active[i],   ((int)score_tier - 1) >= i);
			// Each inactive star mirrors its active counterpart.
			NGUITools.SetActive(m_displays_star_inactive[i], !m_displays_star_active[i].activeSelf);
		}

		enable_input(this);
	}
}
