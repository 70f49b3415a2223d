using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// Sound: the settings buttons mute music and sound effects, and the choice is saved with the game.
public class SoundTests : IDisposable
{
	const string SAVE_FILE = "BoASave";

	readonly List<HUDBottom> m_huds = new List<HUDBottom>();

	public void Dispose()
	{
		PlayerLoop.Reset();
		SaveSystem.delete_all(SAVE_FILE);
	}

	// A new run of the app: the scene is rebuilt, and the save state is read again from its file.
	void restart_app()
	{
		m_huds.Clear();
		Scene.restart();
	}

	// The scene's SoundManager, set up and loaded as Main's boot does.
	static SoundManager boot_sound_manager()
	{
		SoundManager sound_manager = Scene.create<SoundManager>("SoundManager");
		sound_manager.setup();
		sound_manager.load();
		return sound_manager;
	}

	// The HUD's settings panel, with its music and sound "off" marks.
	HUDBottom create_hud(out UISprite music_off, out UISprite sfx_off)
	{
		GameObject hud_object = new GameObject("HUDBottom");
		hud_object.SetActive(false);
		music_off = Scene.create<UISprite>("MusicOff", null, hud_object.transform);
		sfx_off = Scene.create<UISprite>("SFXOff", null, hud_object.transform);
		HUDBottom hud = Scene.add<HUDBottom>(hud_object,
			"{\"m_music_off\":[" + Host.reference(music_off) + "],\"m_sfx_off\":[" + Host.reference(sfx_off) + "]}");
		hud_object.SetActive(true);
		m_huds.Add(hud);
		return hud;
	}

	static AudioSource[] audio_sources(SoundManager sound_manager)
	{
		return sound_manager.GetComponents<AudioSource>();
	}

	[Fact]
	public void muting_is_saved_and_loaded_on_the_next_run()
	{
		Scene.reset();
		restart_app();
		SaveSystem.delete_all(SAVE_FILE);

		SoundManager sound_manager = boot_sound_manager();
		Assert.False(sound_manager.MuteMusic);
		Assert.False(sound_manager.MuteSFX);

		HUDBottom hud = create_hud(out UISprite music_off, out UISprite sfx_off);
		hud.on_music_click();
		hud.on_sfx_click();

		Assert.True(sound_manager.MuteMusic);
		Assert.True(sound_manager.MuteSFX);
		Assert.True(music_off.gameObject.activeSelf);
		Assert.True(sfx_off.gameObject.activeSelf);

		// Main saves the managers, then the state to its file.
		sound_manager.save();
		SaveSystem.save_game_state(SAVE_FILE);

		restart_app();
		sound_manager = boot_sound_manager();

		Assert.True(sound_manager.MuteMusic);
		Assert.True(sound_manager.MuteSFX);
		Assert.All(audio_sources(sound_manager), x => Assert.True(x.mute));

		// Muted sound effects do not play; muted music plays on, unheard.
		sound_manager.play_sound(SoundType.ButtonAccept00);
		sound_manager.play_music(SoundType.MusicOverworld00, false);
		PlayerLoop.Step();
		Assert.Single(audio_sources(sound_manager), x => x.isPlaying);
	}

	[Fact]
	public void unmuting_is_saved_too()
	{
		Scene.reset();
		restart_app();
		SaveSystem.delete_all(SAVE_FILE);

		SoundManager sound_manager = boot_sound_manager();
		HUDBottom hud = create_hud(out UISprite music_off, out UISprite sfx_off);
		hud.on_music_click();
		hud.on_music_click();

		Assert.False(sound_manager.MuteMusic);
		Assert.False(music_off.gameObject.activeSelf);

		sound_manager.save();
		SaveSystem.save_game_state(SAVE_FILE);

		restart_app();
		sound_manager = boot_sound_manager();

		Assert.False(sound_manager.MuteMusic);
		Assert.All(audio_sources(sound_manager), x => Assert.False(x.mute));
	}
}
