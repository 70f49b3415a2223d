using UnityEngine;
using Xunit;

// Sound: the settings buttons mute music and sound effects, and the choice is saved with the game.
public class SoundTests
{
	// The app goes to the background (Main saves the managers, then the state to its file), then starts again.
	static SoundManager restart_app()
	{
		// The pause message makes Main save. Without it the restart would load the state from
		// before the clicks.
		PlayerLoop.SendToAll("OnApplicationPause", true);
		Scene.restart();
		Scene.boot();
		return SoundManager.Instance;
	}

	static AudioSource[] audio_sources(SoundManager sound_manager)
	{
		return sound_manager.GetComponents<AudioSource>();
	}

	// The music and sound "off" marks of the HUD's settings panel.
	static GameObject mark(HUDBottom hud, string name)
	{
		return hud.transform.Find("m_display_settings/" + name).gameObject;
	}

	[Fact]
	public void muting_is_saved_and_loaded_on_the_next_run()
	{
		Scene.reset();
		Scene.boot();
		SoundManager sound_manager = SoundManager.Instance;
		Assert.False(sound_manager.MuteMusic);
		Assert.False(sound_manager.MuteSFX);

		HUDBottom hud = UIManager.HUDBottom;
		// Each click toggles, so one click mutes a sound that starts unmuted.
		hud.on_music_click();
		hud.on_sfx_click();

		Assert.True(sound_manager.MuteMusic);
		Assert.True(sound_manager.MuteSFX);
		Assert.True(mark(hud, "m_music_off").activeSelf);
		Assert.True(mark(hud, "m_sfx_off").activeSelf);

		sound_manager = restart_app();

		Assert.True(sound_manager.MuteMusic);
		Assert.True(sound_manager.MuteSFX);
		Assert.All(audio_sources(sound_manager), x => Assert.True(x.mute));

		// Muted sound effects do not play; muted music plays on, unheard.
		sound_manager.play_sound(SoundType.ButtonAccept00);
		sound_manager.play_music(SoundType.MusicOverworld00, false);
		// One frame lets both play calls take effect before the sources are checked.
		PlayerLoop.Step();
		// Only the music source plays. The muted sound effect never started.
		Assert.Single(audio_sources(sound_manager), x => x.isPlaying);
	}

	[Fact]
	public void unmuting_is_saved_too()
	{
		Scene.reset();
		Scene.boot();
		HUDBottom hud = UIManager.HUDBottom;
		hud.on_music_click();
		// A second click toggles the music back on, so the saved value is the unmuted one.
		hud.on_music_click();

		Assert.False(SoundManager.Instance.MuteMusic);
		Assert.False(mark(hud, "m_music_off").activeSelf);

		SoundManager sound_manager = restart_app();

		Assert.False(sound_manager.MuteMusic);
		Assert.All(audio_sources(sound_manager), x => Assert.False(x.mute));
	}
}
