/*
 * Drives the bottom HUD's settings panel and the in-level pause state that goes with it. The
 * settings click toggles between show_settings and dismiss_settings. show_settings picks a button
 * set, syncs the mute and logout icons and plays the show tweens; inside a level it also swaps
 * pause for play, ducks music, raises the HUD layer and pauses the world. dismiss_settings
 * disables input, plays the dismiss tweens and, after their duration, calls
 * on_settings_dismiss_complete, which hides the panel, re-enables input and undoes the pause.
 * Static events from the input, level, popup, session and Facebook code feed the callbacks that
 * keep buttons and icons in step.
 */
using UnityEngine;


public class HUDBottom : UIBase
{
	#region Inspector
	[SerializeField] UITweener		m_tween_fade_background_show;
	[SerializeField] UITweener		m_tween_fade_background_dismiss;
	[SerializeField] UIButton		m_button_pause;
	[SerializeField] UIButton		m_button_play;
	[SerializeField] UIButton		m_button_settings;
	[SerializeField] UILabel		m_label_level_name;
	[SerializeField] UILabel		m_label_version;
	[SerializeField] GameObject		m_buttons_debug;
	[SerializeField] GameObject		m_buttons_release;
	[SerializeField] GameObject		m_buttons_release_facebook;
	[SerializeField] BoxCollider2D	m_collider_pause;
	[SerializeField] GameObject		m_display_paused;
	[SerializeField] GameObject		m_display_paused_debug;
	[SerializeField] GameObject		m_display_settings;
	[SerializeField] TweenAlpha		m_tween_buttton_pause;
	[SerializeField] UITweener[]	m_tween_settings_show;
	[SerializeField] UITweener[]	m_tween_settings_dismiss;
	[SerializeField] UISprite[]		m_facebook_logout;
	[SerializeField] UISprite[]		m_music_off;
	[SerializeField] UISprite[]		m_sfx_off;
	
	/// <summary>
	/// Only closes the settings panel; dismiss_settings returns at once when the panel is not
	/// showing.
	/// </summary>
	public void on_debug_click()
	{ 
		dismiss_settings(); 
	}

	/// <summary>
	/// Checks run in order. With no network the no-internet popup opens. If Facebook is not
	/// initialised, nothing happens. Otherwise the info popup opens when logged in, and the
	/// connecting popup when not.
	/// </summary>
	public void on_facebook_click()
	{
		if(!NetworkStateManager.isConnected)
		{
			MonoBehaviourSingleton<PopupManager>.Instance.get<PopupNoInternet>().show();
			return;
		}
		
		if(!GCFacebookManager.Instance.IsInitialized)
			return;
		
		if(GCFacebookManager.Instance.IsLoggedIn)
			MonoBehaviourSingleton<PopupManager>.Instance.get<PopupFacebookInfo>().show();
		else
			MonoBehaviourSingleton<PopupManager>.Instance.get<PopupFacebookConnecting>().show();
	}
	
	/// <summary>
	/// Ignored while input is disabled, which includes the span between dismiss_settings and its
	/// completion callback, so a click cannot start showing the panel mid-dismiss.
	/// </summary>
	public void on_settings_click()
	{ 
		if(InputDisabled)
			return;
		
		if(m_display_settings.activeSelf)
			dismiss_settings();
		else
			show_settings();
	}

	/// <summary>
	/// Flips the mute flag, then reads it back so the "off" sprites are visible exactly when music
	/// is muted; on_sfx_click does the same for sound effects.
	/// </summary>
	public void on_music_click()
	{
		SoundManager.Instance.MuteMusic = !SoundManager.Instance.MuteMusic;
		NGUITools.SetActive(m_music_off, SoundManager.Instance.MuteMusic);
	}

	public void on_sfx_click()
	{
		SoundManager.Instance.MuteSFX = !SoundManager.Instance.MuteSFX;
		NGUITools.SetActive(m_sfx_off, SoundManager.Instance.MuteSFX);
	}

	/// <summary>
	/// Asks UIManager to navigate back first, then closes the settings panel if it is open.
	/// </summary>
	public void on_quit_click()
	{ 
		UIManager.Instance.navigate_backwards();
		dismiss_settings();
	}
	#endregion
	
	/// <summary>
	/// Returns false while any input-disable request remains after validation. Otherwise, when the
	/// HUD is active and a level is loaded, it opens the quit-level popup and reports the press as
	/// handled. Outside a level it returns false.
	/// </summary>
	public override bool navigate_backwards()
	{
		validate_disable_input_requests();
		if(m_disable_input_requests.Count > 0) return false;
		
		if(gameObject.activeSelf && LevelManager.Instance.CurrentLevel != null)
		{
			MonoBehaviourSingleton<PopupManager>.Instance.get<PopupQuitLevel>().show();
			return true;
		}
		
		return false;
	}
	
	#region Virtuals
	/// <summary>
	/// Only UIManager may tombstone this HUD; any other requester is refused.
	/// </summary>
	protected sealed override bool verify_tombstone_request(MonoBehaviour requester)
	{
		return (requester is UIManager);
	}

	/// <summary>
	/// Facebook login, failure and logout events all refresh the logout sprites; loot events go to
	/// on_loot_acquired_listener.
	/// </summary>
	protected override void setup_listeners()
	{
		base.setup_listeners();
		GCFacebookManager.on_login_complete_event += on_login_complete_listener;
		GCFacebookManager.on_login_failed_event += on_login_failed_listener;
		GCFacebookManager.on_logout_complete_event += on_logout_complete_listener;
		LootBase.on_loot_acquired_event += on_loot_acquired_listener;
	}
	#endregion
	 
	#region Main
	void show_settings()
	{
		// Returns when the panel is already open or a level celebration is playing, so repeated
		// calls cannot replay the tweens or pause the world twice.
		if(m_display_settings.activeSelf || LevelCelebration.IsPlaying)
			return;

		// A debug build always shows the debug buttons. A release build shows the Facebook set on
		// the login screen and the release set when logged in. When neither branch matches, the
		// groups keep whatever state they had, such as the one set in Awake.
		if(Debug.isDebugBuild)
		{
			NGUITools.SetActive(m_buttons_debug, true);
			NGUITools.SetActive(m_buttons_release_facebook, false);
			NGUITools.SetActive(m_buttons_release, false);
		}
		else if(ScreenManager.Instance.is_active<ScreenLogin>())
		{
			NGUITools.SetActive(m_buttons_debug, false);
			NGUITools.SetActive(m_buttons_release_facebook, true);
			NGUITools.SetActive(m_buttons_release, false);
		}
		else if(GCFacebookManager.Instance.IsLoggedIn)
		{
			NGUITools.SetActive(m_buttons_debug, false);
			NGUITools.SetActive(m_buttons_release_facebook, false);
			NGUITools.SetActive(m_buttons_release, true);
		}

		NGUITools.SetActive(m_facebook_logout, GCFacebookManager.Instance.IsLoggedIn);
		NGUITools.SetActive(m_music_off, SoundManager.Instance.MuteMusic);
		NGUITools.SetActive(m_sfx_off, SoundManager.Instance.MuteSFX);
		NGUITools.SetActive(m_display_settings, true);

		UIHelper.play_tweens(m_tween_settings_show, true, true);

		// Outside a level the panel only fades the background in and stops here; the pause
		// handling below runs only inside a level.
		if(LevelManager.Instance.CurrentLevel == null)
		{
			UIHelper.play_tween(m_tween_fade_background_show, true, true);
			return;
		}
		
		NGUITools.SetActive(m_button_pause, false);
		NGUITools.SetActive(m_button_play, true);
		NGUITools.SetActive(m_display_paused, true);
		NGUITools.SetActive(m_display_paused_debug, Debug.isDebugBuild);

		m_label_level_name.text	= LevelManager.Instance.CurrentLevelDefinition.DisplayName;
		m_label_version.text	= StringDefinitions.build_version_number();
		SoundManager.Instance.duck_music();
		
		// Stays on UIUpper while paused; unpause_world sets the layer back to UILower and removes
		// the faded background requested with the same argument.
		NGUITools.SetLayer(gameObject, LayerDefinitions.UIUpper);
		UIManager.Instance.enable_faded_background(this);
		Main.pause_world(this);
	}

	void dismiss_settings()
	{
		// Returns when the panel is hidden, so the debug, quit and popup-show paths can call it
		// unconditionally.
		if(!m_display_settings.activeSelf)
			return;

		// Input stays disabled for the whole dismiss animation and is re-enabled in
		// on_settings_dismiss_complete, directly or after the background fade.
		disable_input(this);

		// The duration is read from the dismiss tweens so completion runs as they end; for a 0.4 s
		// dismiss, the callback fires 0.4 s later.
		float duration = UIHelper.get_tween_duration(m_tween_settings_dismiss);
		UIHelper.play_tweens(m_tween_settings_dismiss, true, true);
		GameHelper.wait_to_call(this, on_settings_dismiss_complete, duration);
	}
	
	/// <summary>
	/// Reverses the in-level changes made by show_settings: pause button back, play button and
	/// paused displays hidden, faded background removed, layer lowered and world unpaused.
	/// </summary>
	void unpause_world()
	{
		NGUITools.SetActive(m_button_pause, true);
		NGUITools.SetActive(m_button_play, false);
		NGUITools.SetActive(m_display_paused, false);
		NGUITools.SetActive(m_display_paused_debug, false);
		
		UIManager.Instance.disable_faded_background(this);
		NGUITools.SetLayer(gameObject, LayerDefinitions.UILower);
		Main.unpause_world(this);
	}
	#endregion
	
	#region Callbacks
	void on_settings_dismiss_complete()
	{
		NGUITools.SetActive(m_display_settings, false);

		// Outside a level the world was never paused, so only the background fade is reversed.
		// Input returns after that tween's delay plus duration, for example 0.1 + 0.3 = 0.4 s.
		if(LevelManager.Instance.CurrentLevel == null)
		{
			UIHelper.play_tween(m_tween_fade_background_dismiss, true, true);
			GameHelper.wait_to_call(this, () => enable_input(this), m_tween_fade_background_dismiss.delay + m_tween_fade_background_dismiss.duration);
			return;
		}
		
		enable_input(this);
		unpause_world();
		SoundManager.Instance.lift_music();
	}

	/// <summary>
	/// Acts only while the pause button is visible, and resets the alpha range to 1 to 0.5 on each
	/// call. Leaving the Game state disables the pause collider and plays the tween with both flags
	/// true. Entering Game re-enables the collider and plays it with both flags false. Other
	/// transitions change nothing else.
	/// </summary>
	void on_input_changed_listener(InputState previous, InputState current)
	{
		if(!m_button_pause.gameObject.activeSelf)
			return;

		m_tween_buttton_pause.from = 1f;
		m_tween_buttton_pause.to = 0.5f;

		if(previous == InputState.Game)
		{
			m_collider_pause.enabled = false;
			UIHelper.play_tween(m_tween_buttton_pause, true, true);
		}
		else if(current == InputState.Game)
		{
			m_collider_pause.enabled = true;
			UIHelper.play_tween(m_tween_buttton_pause, false, false);
		}
	}

	void on_loot_acquired_listener(LootEventData loot_event_data)
	{
		if(!IsShowing)
			return;
	}
	
	/// <summary>
	/// On quitting a level, the pause and play buttons are hidden, the settings button is shown,
	/// and the panel is switched off directly without the dismiss tweens.
	/// </summary>
	void on_level_quit_listener(LevelQuitSource source)
	{
		SoundManager.Instance.lift_music();

		unpause_world();
		NGUITools.SetActive(m_button_pause, false);
		NGUITools.SetActive(m_button_play, false);
		NGUITools.SetActive(m_button_settings, true);
		NGUITools.SetActive(m_display_settings, false);
	}

	/// <summary>
	/// When a level starts, only the pause button is shown and the settings panel is forced off.
	/// </summary>
	void on_level_setup_complete_listener()
	{
		unpause_world();
		NGUITools.SetActive(m_button_pause, true);
		NGUITools.SetActive(m_button_play, false);
		NGUITools.SetActive(m_button_settings, false);
		NGUITools.SetActive(m_display_settings, false);
	}

	/// <summary>
	/// Each Facebook listener rereads IsLoggedIn instead of assuming the outcome, so a failed login
	/// still leaves the logout sprites matching the real state.
	/// </summary>
	void on_login_complete_listener()
	{
		NGUITools.SetActive(m_facebook_logout, GCFacebookManager.Instance.IsLoggedIn);
	}
	
	void on_login_failed_listener(string message)
	{
		NGUITools.SetActive(m_facebook_logout, GCFacebookManager.Instance.IsLoggedIn);
	}
	
	void on_logout_complete_listener()
	{
		NGUITools.SetActive(m_facebook_logout, GCFacebookManager.Instance.IsLoggedIn);
	}

	/// <summary>
	/// Any popup appearing closes the settings panel through the normal dismiss path.
	/// </summary>
	void on_popup_show_listener(PopupBase popup)
	{
		dismiss_settings();
	}
	
	/// <summary>
	/// On resume during an unpaused level, with input enabled, it opens settings, which also pauses
	/// the world.
	/// </summary>
	void on_application_resume_listener(bool is_new_session_on_return)
	{
		if(!Main.IsWorldPaused && LevelManager.Instance.CurrentLevel != null && !InputDisabled)
			show_settings();
	}
	#endregion
	
	#region MonoBehaviour
	/// <summary>
	/// Sets the starting button set: debug buttons in debug builds, the Facebook set in release
	/// builds. The release set and the panel stay hidden until show_settings chooses.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		NGUITools.SetActive(m_buttons_debug, Debug.isDebugBuild);
		NGUITools.SetActive(m_buttons_release_facebook, !Debug.isDebugBuild);
		NGUITools.SetActive(m_buttons_release, false);
		NGUITools.SetActive(m_display_settings, false);
		
		// These static subscriptions are made in Awake, apart from the ones added in
		// setup_listeners.
		InputHandler.on_input_changed_event += on_input_changed_listener;
		LevelManager.on_level_quit_event += on_level_quit_listener;
		LevelManager.on_level_setup_complete_event += on_level_setup_complete_listener;
		PopupBase.on_popup_show_event += on_popup_show_listener;
		SessionManager.OnApplicationResumeEvent += on_application_resume_listener;
	}
	#endregion
}
