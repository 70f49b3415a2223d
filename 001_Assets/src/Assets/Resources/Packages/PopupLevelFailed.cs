/*
 * Level-failed popup that shows the level name, the objective text and the leaderboard. Quit and
 * back both end the level as failed and open the map. Retry, when a life is available, ends the
 * level as a retry, prepares PreviousLevelDefinition and shows PopupLevelReady. Music stops on
 * dismissal.
 */
using UnityEngine;

public class PopupLevelFailed : PopupLevelLeaderboards
{
	[SerializeField]
	private UILabel m_label_objective = null;

	public void on_quit_click()
	{
		dismiss();
		
		quit_level();
	}
	
	public override bool navigate_backwards()
	{
		// Quits the level only when the base class accepted the back navigation.
		if (!base.navigate_backwards())
		{
			return false;
		}
		
		quit_level();

		return true;
	}

	public void on_retry_click()
	{
		// Without a life this popup stays open. PopupLivesMaxIAP gets the first chance after
		// check_status, and PopupLives is shown otherwise.
		if (!MonoBehaviourSingleton<PlayerResourceManager>.Instance.has_amount(PlayerResourceType.Lives, 1))
		{
			PopupLivesMaxIAP.check_status();
			
			if (!PopupLivesMaxIAP.show_if_pending())
			{
				MonoBehaviourSingleton<PopupManager>.Instance.get<PopupLives>().show();
			}

			return;
		}
		
		dismiss();
		
		// The current level is quit before the previous definition is prepared and the ready popup
		// shown.
		MonoBehaviourSingleton<LevelManager>.Instance.quit_level(LevelQuitSource.LevelRetry);

		MonoBehaviourSingleton<LevelManager>.Instance.prep_level(MonoBehaviourSingleton<LevelManager>.Instance.PreviousLevelDefinition);
		
		MonoBehaviourSingleton<PopupManager>.Instance.get<PopupLevelReady>().show();
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		// set the title
		m_label_title.text = MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevelDefinition.DisplayName;

		// set the description
		m_label_objective.text = StringDefinitions.build_description(MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevelDefinition.LevelType, MonoBehaviourSingleton<KingdomManager>.Instance.get_kingdom_type(MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevelDefinition.Index));
		
		refresh_leaderboard(MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevelDefinition);
	}

	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();

		MonoBehaviourSingleton<SoundManager>.Instance.stop_music(true, 0.0f);
	}

	private void quit_level()
	{
		MonoBehaviourSingleton<LevelManager>.Instance.quit_level(LevelQuitSource.LevelFailed);
		
		MonoBehaviourSingleton<ScreenManager>.Instance.get<ScreenMap>().show();
	}
}
