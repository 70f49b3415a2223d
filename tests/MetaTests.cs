/*
 * Covers state that outlives a single level: one-time tutorials, popups waiting for their turn,
 * saving and loading, cloud save restores, and statistics and metrics counts. Each test resets and
 * boots the scene itself. The persistence tests share one sequence: change some state, send
 * OnApplicationPause(true) through pause_app, then Scene.restart and Scene.boot, and read the
 * values back. win_level plays a level to the end, closes PopupLevelComplete and runs 30 frames so
 * that Main can save and post before the next step.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 35, 36, 37 and 39: one-time tutorials, pending popups, saving and loading, statistics and metrics.
public class MetaTests
{
	static ScreenManager Screens { get { return MonoBehaviourSingleton<ScreenManager>.Instance; } }
	static PopupManager Popups { get { return MonoBehaviourSingleton<PopupManager>.Instance; } }
	static TutorialManager Tutorials { get { return MonoBehaviourSingleton<TutorialManager>.Instance; } }

	// The app goes to the background: the game saves.
	static void pause_app()
	{
		PlayerLoop.SendToAll("OnApplicationPause", true);
	}

	[Fact]
	public void the_first_level_tutorials_show_once_after_the_objective_a_launch_ends_them_and_their_completion_is_saved()
	{
		Scene.reset();
		Scene.boot();

		Host.start_level(0);
		// Fails unless the objective tutorial becomes active within 600 frames of the level
		// starting.
		Assert.True(PlayerLoop.RunUntil(() => Tutorials.is_active<TutorialLevelTypeDestroyAll>(), 600));
		// A tutorial that is showing does not yet count as completed.
		Assert.False(Tutorials.has_completed_tutorial<TutorialLevelTypeDestroyAll>());
		Object.FindObjectOfType<TutorialLevelTypeDestroyAll>().dismiss();

		// Once the objective's tutorial is read, the gesture tutorial follows.
		Assert.True(PlayerLoop.RunUntil(() => Tutorials.is_active<TutorialInputGesture>(), 60));
		// The objective tutorial counts as completed by the time the gesture tutorial is active.
		Assert.True(Tutorials.has_completed_tutorial<TutorialLevelTypeDestroyAll>());
		// The gesture tutorial leaves the world running: the player launches the ball, and the tutorial goes.
		Assert.True(PlayerLoop.RunUntil(() => MonoBehaviourSingleton<BallManager>.Instance.BallState == BallState.PendingLaunch, 60));
		GameplayTests.launch_ball(Vector2.up);
		Assert.Equal(BallState.InPlay, MonoBehaviourSingleton<BallManager>.Instance.BallState);
		Assert.False(Tutorials.is_active<TutorialInputGesture>());

		// Asking to show a tutorial that is already completed must leave it inactive.
		Tutorials.show_tutorial<TutorialLevelTypeDestroyAll>();
		PlayerLoop.Run(2);
		Assert.False(Tutorials.is_active<TutorialLevelTypeDestroyAll>());

		// The pause saves the completion flags, and the restart then has to load both of them.
		pause_app();
		Scene.restart();
		Scene.boot();
		Assert.True(Tutorials.has_completed_tutorial<TutorialLevelTypeDestroyAll>());
		Assert.True(Tutorials.has_completed_tutorial<TutorialInputGesture>());
	}

	// The objective's tutorial counts as read only with the gesture tutorial: read alone, it shows again on the next start.
	[Fact]
	public void the_objective_tutorial_read_without_the_gesture_tutorial_shows_again()
	{
		Scene.reset();
		Scene.boot();
		// Skipped here without the gesture tutorial, so after the save and restart the flag must
		// read as not completed.
		Tutorials.skip_tutorial<TutorialLevelTypeDestroyAll>();
		pause_app();

		Scene.restart();
		Scene.boot();

		Assert.False(Tutorials.has_completed_tutorial<TutorialLevelTypeDestroyAll>());
	}

	[Fact]
	public void a_pending_popup_waits_for_the_shown_one_and_shows_when_it_is_dismissed()
	{
		Scene.reset();
		Scene.boot();
		Scene.open_map();
		PopupStoryProgression story = Popups.get<PopupStoryProgression>();
		Assert.True(story.IsShowing);

		// Marks the unlock popup pending while the story popup is still up; show_pending_popups
		// must keep it waiting.
		PopupUnlockLevelComplete.Pending = true;
		Popups.show_pending_popups();
		PlayerLoop.Run(2);
		Assert.False(Popups.is_active<PopupUnlockLevelComplete>());

		// Two clicks on Next page through the story and close it.
		story.on_next_click();
		story.on_next_click();
		PlayerLoop.Run(3);
		Assert.False(story.IsShowing);
		Assert.True(Popups.get<PopupUnlockLevelComplete>().IsShowing);
		// Once the pending popup is shown, its Pending flag is cleared.
		Assert.False(PopupUnlockLevelComplete.Pending);
	}

	[Fact]
	public void the_story_read_once_is_not_pending_again()
	{
		Scene.reset();
		Scene.boot();
		Scene.open_map();
		PopupStoryProgression story = Popups.get<PopupStoryProgression>();
		story.dismiss();
		PlayerLoop.Run(3);

		// show_if_pending returns false because the dismissed story is no longer pending.
		Assert.False(PopupStoryProgression.show_if_pending());
		Assert.False(story.IsShowing);
	}

	[Fact]
	public void progress_saved_when_the_app_pauses_is_loaded_on_the_next_start()
	{
		Scene.reset();
		Scene.boot();
		int gems = PlayerResourceManager.Instance.get_amount(PlayerResourceType.CurrencyPremium);
		PlayerResourceManager.Instance.add_amount(PlayerResourceType.CurrencyPremium, 25, PlayerResourceSource.DebugMenu);
		SoundManager.Instance.MuteMusic = true;
		Main.VibrationOn = false;

		pause_app();
		Scene.restart();
		Scene.boot();

		// The session counter reads 2 after one save and restart.
		Assert.Equal(2, Main.Session);
		Assert.Equal(gems + 25, PlayerResourceManager.Instance.get_amount(PlayerResourceType.CurrencyPremium));
		Assert.True(SoundManager.Instance.MuteMusic);
		Assert.False(Main.VibrationOn);
	}

	// A level won, then the map again: Main saves and posts the state to the cloud.
	static void win_level(int index)
	{
		Host.start_level(index);
		MonoBehaviourSingleton<BallManager>.Instance.debug_launch_ball(Vector2.up);
		LevelEndTests.destroy_all_bricks();
		// Waits up to 3000 frames for PopupLevelComplete to be active and accepting input, because
		// a click made earlier could be lost.
		PlayerLoop.RunUntil(() => Popups.is_active<PopupLevelComplete>() && !Popups.get<PopupLevelComplete>().InputDisabled, 3000);
		Popups.get<PopupLevelComplete>().on_continue_click();
		PlayerLoop.Run(30);
	}

	// A state posted after level 1, restored from the debug menu after level 2, brings its progression back; Main reloads the
	// managers from it unless a newer version of the app wrote it.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void a_cloud_save_restored_from_the_debug_menu_is_applied_unless_a_newer_version_wrote_it(bool newer)
	{
		// Signs in so that states are posted to the cloud; the finally block signs out again so
		// later tests run signed out.
		FB.sign_in_for_test("1301", "token");
		Scene.reset();
		Scene.boot_tutorials_read();
		try
		{
			win_level(0);
			if (newer)
			{
				// Writes a version one above the app's own into the saved state, so the state
				// posted next looks as if a newer app wrote it.
				SaveSystem.set_float("Main::Version", AppInfo.Instance.Version + 1.0f);
				Popups.get<PopupFacebookInfo>().show();
				PlayerLoop.Run(2);
				Popups.get<PopupFacebookInfo>().dismiss();
			}
			// Id of the last BoASave state posted, which is the state written after level 1.
			int posted = GCCloudSaveManager.header["BoASave"].Last();
			win_level(1);
			// Both the progression and the completed-level count read 2 after two wins.
			Assert.Equal(2, LevelManager.Instance.CurrentProgressionIndex);
			Assert.Equal(2, AdManager.Instance.LevelsCompleted);

			WidgetDebug widget = DebugToolTests.open_menu();
			DebugToolTests.pick(widget, "Cloud Save...", "Save Type: BoASave");
			// Matches the item starting with "ID: <posted> ", and the trailing space keeps id 12
			// from also matching 123.
			DebugToolTests.pick(widget, DebugToolTests.menu_items(widget).Single(item => item.StartsWith("ID: " + posted + " ")));

			Assert.Equal(1, LevelManager.Instance.CurrentProgressionIndex);
			// The progression returns to 1 in both cases, but the count returns to 1 only when the
			// app's own version wrote the state; a newer state leaves it at 2.
			Assert.Equal(newer ? 2 : 1, AdManager.Instance.LevelsCompleted);
		}
		finally
		{
			FB.sign_in_for_test(null, null);
		}
	}

	[Fact]
	public void statistics_count_resources_gained_and_spent_and_metrics_receive_the_game_events()
	{
		Scene.reset();
		Scene.boot();
		PlayerResourceManager.Instance.add_amount(PlayerResourceType.CurrencyPremium, 30, PlayerResourceSource.DebugMenu);
		PlayerResourceManager.Instance.remove_amount(PlayerResourceType.CurrencyPremium, 12, PlayerResourceSource.DebugMenu);

		Assert.Equal(30, Statistics.get_num_acquired(PlayerResourceType.CurrencyPremium));
		Assert.Equal(12, Statistics.get_num_spent(PlayerResourceType.CurrencyPremium));

		// Counts the events already tracked, so that only events fired after this point are
		// searched.
		int tracked = Metrics.get_tracked_events().Count;
		Screens.get<ScreenLogin>().on_settings_click();
		PlayerLoop.Run(2);
		Popups.get<PopupSettings>().on_feedback_click();
		Assert.Contains(Metrics.get_tracked_events().Skip(tracked), e => e.Data.EventName == "ContactUs");
	}
}
