using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Jobs 35, 36, 37 and 39: one-time tutorials, pending popups, saving and loading, statistics and metrics.
public class MetaTests
{
	static ScreenManager Screens { get { return MonoBehaviourSingleton<ScreenManager>.Instance; } }
	static PopupManager Popups { get { return MonoBehaviourSingleton<PopupManager>.Instance; } }
	static TutorialManager Tutorials { get { return MonoBehaviourSingleton<TutorialManager>.Instance; } }

	static void open_map()
	{
		Screens.get<ScreenLogin>().on_play_click();
		PlayerLoop.RunUntil(() => Screens.is_instantiated<ScreenMap>() && Screens.get<ScreenMap>().IsShowing && !ScreenMap.IsLoading, 600);
		PlayerLoop.Run(5);
	}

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
		Assert.True(PlayerLoop.RunUntil(() => Tutorials.is_active<TutorialLevelTypeDestroyAll>(), 600));
		Assert.False(Tutorials.has_completed_tutorial<TutorialLevelTypeDestroyAll>());
		Object.FindObjectOfType<TutorialLevelTypeDestroyAll>().dismiss();

		// Once the objective's tutorial is read, the gesture tutorial follows.
		Assert.True(PlayerLoop.RunUntil(() => Tutorials.is_active<TutorialInputGesture>(), 60));
		Assert.True(Tutorials.has_completed_tutorial<TutorialLevelTypeDestroyAll>());
		// The gesture tutorial leaves the world running: the player launches the ball, and the tutorial goes.
		Assert.True(PlayerLoop.RunUntil(() => MonoBehaviourSingleton<BallManager>.Instance.BallState == BallState.PendingLaunch, 60));
		GameplayTests.launch_ball(Vector2.up);
		Assert.Equal(BallState.InPlay, MonoBehaviourSingleton<BallManager>.Instance.BallState);
		Assert.False(Tutorials.is_active<TutorialInputGesture>());

		Tutorials.show_tutorial<TutorialLevelTypeDestroyAll>();
		PlayerLoop.Run(2);
		Assert.False(Tutorials.is_active<TutorialLevelTypeDestroyAll>());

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
		Host.ui_prefab<PopupUnlockLevelComplete>();
		open_map();
		PopupStoryProgression story = Popups.get<PopupStoryProgression>();
		Assert.True(story.IsShowing);

		PopupUnlockLevelComplete.Pending = true;
		Popups.show_pending_popups();
		PlayerLoop.Run(2);
		Assert.False(Popups.is_active<PopupUnlockLevelComplete>());

		story.on_next_click();
		story.on_next_click();
		PlayerLoop.Run(3);
		Assert.False(story.IsShowing);
		Assert.True(Popups.get<PopupUnlockLevelComplete>().IsShowing);
		Assert.False(PopupUnlockLevelComplete.Pending);
	}

	[Fact]
	public void the_story_read_once_is_not_pending_again()
	{
		Scene.reset();
		Scene.boot();
		open_map();
		PopupStoryProgression story = Popups.get<PopupStoryProgression>();
		story.dismiss();
		PlayerLoop.Run(3);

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

		Assert.Equal(2, Main.Session);
		Assert.Equal(gems + 25, PlayerResourceManager.Instance.get_amount(PlayerResourceType.CurrencyPremium));
		Assert.True(SoundManager.Instance.MuteMusic);
		Assert.False(Main.VibrationOn);
	}

	// A save state loaded again (as a cloud save is) replaces the managers' values, unless a newer version of the app wrote it.
	[Theory]
	[InlineData(0.0f, true)]
	[InlineData(99.0f, false)]
	public void a_reloaded_save_is_applied_unless_a_newer_version_wrote_it(float version_offset, bool applied)
	{
		Scene.reset();
		Scene.boot();
		PlayerResourceManager.Instance.add_amount(PlayerResourceType.CurrencyPremium, 25, PlayerResourceSource.DebugMenu);
		pause_app();
		int saved = PlayerResourceManager.Instance.get_amount(PlayerResourceType.CurrencyPremium);
		SaveSystem.set_float("Main::Version", AppInfo.Instance.Version + version_offset);
		SaveSystem.save_game_state("BoASave");
		PlayerResourceManager.Instance.add_amount(PlayerResourceType.CurrencyPremium, 10, PlayerResourceSource.DebugMenu);

		typeof(SaveSystem).GetField("s_is_loaded", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		SaveSystem.has_key("Main::Version");

		Assert.Equal(applied ? saved : saved + 10, PlayerResourceManager.Instance.get_amount(PlayerResourceType.CurrencyPremium));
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

		int tracked = Metrics.get_tracked_events().Count;
		Screens.get<ScreenLogin>().on_settings_click();
		PlayerLoop.Run(2);
		Popups.get<PopupSettings>().on_feedback_click();
		Assert.Contains(Metrics.get_tracked_events().Skip(tracked), e => e.Data.EventName == "ContactUs");
	}
}
