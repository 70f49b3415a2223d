/*
 * Drives the front-end screens and popups through their click handlers and the Escape key, then
 * checks which screen or popup is showing. back_key queues Escape and runs three frames so the key
 * press is handled before the next assertion. Each test resets and boots the scene first. The
 * level test boots with the tutorials already read and starts level 0 directly.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 2, 3 and 4: the world map, going back and quitting, the settings and the in-level pause.
public class NavigationTests
{
	static ScreenManager Screens { get { return MonoBehaviourSingleton<ScreenManager>.Instance; } }
	static PopupManager Popups { get { return MonoBehaviourSingleton<PopupManager>.Instance; } }

	static void back_key()
	{
		Input.QueueKey(KeyCode.Escape);
		PlayerLoop.Run(3);
	}

	[Fact]
	public void play_on_the_login_screen_opens_the_map_with_its_level_pins_and_polls_the_map_buttons()
	{
		Scene.reset();
		Scene.boot();

		ScreenMap map = Scene.open_map();

		Assert.True(map.IsShowing);
		Assert.False(Screens.get<ScreenLogin>().IsShowing);
		// Passing true includes inactive maps, and Single fails unless there is exactly one Meadow
		// map.
		WidgetMap meadow = map.GetComponentsInChildren<WidgetMap>(true).Single(m => m.KingdomType == KingdomType.Meadow);
		// Passing false counts only the active pips, which must equal the number of levels.
		Assert.Equal(Host.LEVEL_COUNT, meadow.GetComponentsInChildren<WidgetMapPip>(false).Length);
		// On a fresh profile only the first pin has its active button shown.
		Assert.True(meadow.get_pip(0).transform.Find("m_button_active").gameObject.activeSelf);
		Assert.False(meadow.get_pip(1).transform.Find("m_button_active").gameObject.activeSelf);

		// The story shows first; once it is read the map polls its buttons every second.
		Popups.get<PopupStoryProgression>().dismiss();
		int refreshes = 0;
		ScreenMap.on_button_refresh_event += () => refreshes++;
		PlayerLoop.Run(200);
		// About three seconds of frames give three or four polls, depending on where the first
		// poll lands.
		Assert.InRange(refreshes, 3, 4);
	}

	[Fact]
	public void the_back_key_on_the_login_screen_asks_to_quit_and_quitting_quits_the_app()
	{
		Scene.reset();
		Scene.boot();

		back_key();
		PopupQuitGame popup = Popups.get<PopupQuitGame>();
		Assert.True(popup.IsShowing);

		popup.on_quit_game_click();
		// Waits up to 60 frames for the quit to be requested.
		Assert.True(PlayerLoop.RunUntil(() => PlayerLoop.QuitRequested, 60));
	}

	[Fact]
	public void the_back_key_closes_the_top_popup_before_the_screen_beneath()
	{
		Scene.reset();
		Scene.boot();
		ScreenMap map = Scene.open_map();
		Popups.get<PopupStoryProgression>().dismiss();
		PlayerLoop.Run(2);
		Popups.get<PopupSettings>().show();
		PlayerLoop.Run(2);

		back_key();
		Assert.False(Popups.get<PopupSettings>().IsShowing);
		Assert.True(map.IsShowing);

		// A second Escape, with no popup left, closes the map and shows the login screen instead
		// of asking to quit.
		back_key();
		Assert.False(map.IsShowing);
		Assert.True(Screens.get<ScreenLogin>().IsShowing);
		Assert.False(PlayerLoop.QuitRequested);
	}

	[Fact]
	public void the_settings_toggle_notifications_and_vibration_and_open_the_links()
	{
		Scene.reset();
		Scene.boot();

		Screens.get<ScreenLogin>().on_settings_click();
		PlayerLoop.Run(2);
		PopupSettings settings = Popups.get<PopupSettings>();
		Assert.True(settings.IsShowing);

		settings.on_notifications_click();
		settings.on_vibration_click();
		// One click turns notifications off both in Main and in NotificationsManager.
		Assert.False(Main.NotificationsOn);
		Assert.False(NotificationsManager.Instance.NotificationsEnabled);
		Assert.False(Main.VibrationOn);
		// Vibration toggles, so a second click turns it back on.
		settings.on_vibration_click();
		Assert.True(Main.VibrationOn);

		settings.on_privacy_click();
		Assert.Equal(Host.PRIVACY_URL, Application.lastOpenedURL);

		settings.on_quit_click();
		PlayerLoop.Run(3);
		Assert.False(settings.IsShowing);
		Assert.True(Popups.get<PopupQuitGame>().IsShowing);
	}

	[Fact]
	public void the_settings_in_a_level_pause_the_world_mute_the_music_and_sound_until_closed()
	{
		Scene.reset();
		Scene.boot_tutorials_read();
		Host.start_level(0);
		Assert.False(Main.IsWorldPaused);
		HUDBottom hud = UIManager.HUDBottom;

		hud.on_settings_click();
		Assert.True(Main.IsWorldPaused);
		hud.on_music_click();
		hud.on_sfx_click();
		Assert.True(SoundManager.Instance.MuteMusic);
		Assert.True(SoundManager.Instance.MuteSFX);

		hud.on_settings_click();
		// The second click closes the settings, and the 60 frames let them close before the world
		// is checked as unpaused.
		PlayerLoop.Run(60);
		Assert.False(Main.IsWorldPaused);
		// The music mute set from the pause menu stays on after the menu closes.
		Assert.True(SoundManager.Instance.MuteMusic);
	}
}
