/*
 * Singleton that coordinates global UI. It lazily creates the bottom and top HUD, the toaster and
 * a debug widget under fixed roots, and reference-counts requests for a faded background. It loads
 * and unloads per-kingdom atlases and routes back navigation through tutorials, popups, screens
 * and finally the bottom HUD. Listeners registered in Awake show a loading display when levels or
 * the map start loading; while it is up, the HUD and popups are dismissed and flyoff depths are
 * hidden, and it is removed when loading completes. Debug builds also route exceptions and error
 * logs to an on-screen error display.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

#pragma warning disable 0067

public class UIManager : MonoBehaviourSingleton<UIManager>
{
	public UIAtlas Atlas16Bit			  { get { return m_atlas_16_bit; } }
 	public UIAtlas Atlas32Bit 			  { get { return m_atlas_32_bit; } }
	public static Transform CacheRoot { get { return MonoBehaviourSingleton<UIManager>.Instance.m_cache_root; } }

	/// <summary>
	/// Created and parented under the HUD root on first access and cached statically; Unity's null
	/// check recreates it if the object has been destroyed.
	/// </summary>
	public static HUDBottom HUDBottom
	{
		get
		{
			if (s_hud_bottom == null)
			{
				s_hud_bottom = UIPrefabReferences.instantiate<HUDBottom>(true);
				GameHelper.add_child_to_parent(s_hud_bottom.transform, MonoBehaviourSingleton<UIManager>.Instance.m_hud_root, true);
			}
			return s_hud_bottom;
		}
	}


	public static HUDTop HUDTop
	{
		get
		{
			if (s_hud_top == null)
			{
				s_hud_top = UIPrefabReferences.instantiate<HUDTop>(true);
				GameHelper.add_child_to_parent(s_hud_top.transform, MonoBehaviourSingleton<UIManager>.Instance.m_hud_root, true);
			}
			return s_hud_top;
		}
	}

	public static Toaster Toaster
	{
		get
		{
			if (s_toaster == null)
			{
				s_toaster = UIPrefabReferences.instantiate<Toaster>(true);
				// The toaster is parented under its own root, not the HUD root.
				GameHelper.add_child_to_parent(s_toaster.transform, MonoBehaviourSingleton<UIManager>.Instance.m_toaster_root, true);
			}
			return s_toaster;
		}
	}

	public static WidgetDebug WidgetDebug
	{
		get
		{
			if (s_widget_debug == null)
			{
				s_widget_debug = UIPrefabReferences.instantiate<WidgetDebug>(true);
				GameHelper.add_child_to_parent(s_widget_debug.transform, MonoBehaviourSingleton<UIManager>.Instance.m_hud_root, true);
			}
			return s_widget_debug;
		}
	}

	private static HUDBottom s_hud_bottom					 = null;
	private static HUDTop s_hud_top							 = null;
	private static Toaster s_toaster						 = null;
	private static WidgetDebug s_widget_debug				 = null;

	/// <summary>
	/// After unload_atlas, an entry is set to null, and get_atlas treats that the same as a missing
	/// entry and reloads it.
	/// </summary>
	private Dictionary<KingdomType, UIAtlas> m_kingdom_atlases   = new Dictionary<KingdomType, UIAtlas>();
	/// <summary>
	/// Uses the same reference-counting scheme as UIBase's input requests, keyed by MonoBehaviour.
	/// </summary>
	private List<MonoBehaviour> m_faded_requests				 = new List<MonoBehaviour>();

	[SerializeField] private UIAtlas m_atlas_16_bit					  = null;
	[SerializeField] private UIAtlas m_atlas_32_bit					  = null;
	[SerializeField] private Transform m_cache_root					  = null;

	[SerializeField] private Transform m_hud_root					  = null;
	[SerializeField] private Transform m_toaster_root				  = null;

	[SerializeField] private GameObject m_error_display				  = null;
	[SerializeField] private UIButton m_error_button				  = null;
	[SerializeField] private UILabel m_error_label					  = null;

	[SerializeField] private GameObject m_loading_display			  = null;
	[SerializeField] private UILabel m_loading_label				  = null;
	[SerializeField] private UITweener m_tween_fade_background_show   = null;
	[SerializeField] private UITweener m_tween_fade_background_dismiss = null;

	/// <summary>
	/// UIBase.timer_coroutine uses this both as the decrement and as the wait, so the countdown
	/// follows real seconds.
	/// </summary>
	public const float TIMER_POLL_RATE 							 							  = 0.5f;
	public const int STARTING_RENDER_QUEUE  									  = 3000;
	
	public static Dictionary<PlayerResourceType, string> PLAYER_RESOURCE_SPRITE_NAMES = new Dictionary<PlayerResourceType, string>()
	{
		{ PlayerResourceType.CurrencyPremium, "GemIcon" },
		{ PlayerResourceType.Lives, "Lives" }
	};

	/// <summary>
	/// Only the first accepted requester plays the show tween; requesters that are null, inactive
	/// or already listed are ignored.
	/// </summary>
	public void enable_faded_background(MonoBehaviour requester)
	{
		if (requester == null || !requester.gameObject.activeSelf || m_faded_requests.Contains(requester))
		{
			return;
		}

		m_faded_requests.Add(requester);
		if (m_faded_requests.Count == 1)
		{
			toggle_faded_background(true);
		}
	}

	public void disable_faded_background(MonoBehaviour requester)
	{
		// Only the removal that empties the list plays the dismiss tween; a requester that has
		// gone inactive cannot remove itself here and is only dropped by validate_faded_requests.
		if (requester == null || !requester.gameObject.activeSelf || !m_faded_requests.Contains(requester))
		{
			return;
		}

		m_faded_requests.Remove(requester);
		if (m_faded_requests.Count == 0)
		{
			toggle_faded_background(false);
		}
	}

	public void setup()
	{
		MonoBehaviourSingleton<UIPrefabReferences>.Instance.setup();
	}

	public void show()
	{
		// Reading these properties creates the HUD pieces on first use, before they are shown.
		HUDBottom.show();
		HUDTop.show();
		Toaster.show();
		MonoBehaviourSingleton<ScreenManager>.Instance.get<ScreenLogin>().show();
	}

	/// <summary>
	/// Calls to this method compile away unless UNITY_EDITOR or DEBUG is defined.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEBUG")]
	public void debug_toggle_widget_debug()
	{
		// The first call creates the widget through the property and initializes it; later calls
		// toggle its visibility.
		if (s_widget_debug == null)
		{
			WidgetDebug.init();
		}
		else
		{
			WidgetDebug.toggle_visibility();
		}
	}

	public UIAtlas get_atlas(KingdomType kingdom_type)
	{
		UIAtlas kingdom_atlas = null;
		// A kingdom type named {name} loads "Atlases/AtlasKingdom{name}" and then puts
		// "Textures/Kingdoms/Kingdom{name}" into the atlas material before caching it.
		if (!m_kingdom_atlases.TryGetValue(kingdom_type, out kingdom_atlas) || kingdom_atlas == null)
		{
			kingdom_atlas = Resources.Load(string.Format("Atlases/AtlasKingdom{0}", kingdom_type.ToString()), typeof(UIAtlas)) as UIAtlas;
			kingdom_atlas.spriteMaterial.mainTexture = Resources.Load(string.Format("Textures/Kingdoms/Kingdom{0}", kingdom_type.ToString()), typeof(Texture2D)) as Texture2D;
			m_kingdom_atlases[kingdom_type] = kingdom_atlas;
		}
		return kingdom_atlas;
	}

	public void unload_atlas(KingdomType kingdom_type)
	{
		StartCoroutine(unload_atlas_coroutine(kingdom_type));
	}

	public void open_url(string url)
	{
		if (string.IsNullOrEmpty(url))
		{
			return;
		}

		if (NetworkStateManager.isConnected)
		{
			Application.OpenURL(url);
		}
		else
		{
			MonoBehaviourSingleton<PopupManager>.Instance.get<PopupNoInternet>().show();
		}
	}

	public void navigate_backwards()
	{
		// While the loading display is up, back navigation does nothing; otherwise the first
		// active layer takes it, in the order tutorial, popup, screen, then the bottom HUD.
		if (m_loading_display.activeSelf)
		{
			return;
		}

		if (MonoBehaviourSingleton<TutorialManager>.Instance.is_any_active())
		{
			MonoBehaviourSingleton<TutorialManager>.Instance.navigate_backwards();
		}
		else if (MonoBehaviourSingleton<PopupManager>.Instance.is_any_active())
		{
			MonoBehaviourSingleton<PopupManager>.Instance.navigate_backwards();
		}
		else if (MonoBehaviourSingleton<ScreenManager>.Instance.is_any_active())
		{
			MonoBehaviourSingleton<ScreenManager>.Instance.navigate_backwards();
		}
		else
		{
			HUDBottom.navigate_backwards();
		}
	}

	public UIBase debug_get_top_ui()
	{
		// Returns null outside debug builds and when no layer is active, using the same priority
		// as navigate_backwards.
		if (!Debug.isDebugBuild)
		{
			return null;
		}
		else if (MonoBehaviourSingleton<TutorialManager>.Instance.is_any_active())
		{
			return MonoBehaviourSingleton<TutorialManager>.Instance.debug_get_top_tutorial();
		}
		else if (MonoBehaviourSingleton<PopupManager>.Instance.is_any_active())
		{
			return MonoBehaviourSingleton<PopupManager>.Instance.debug_get_top_popup();
		}
		else if (MonoBehaviourSingleton<ScreenManager>.Instance.is_any_active())
		{
			return MonoBehaviourSingleton<ScreenManager>.Instance.debug_get_top_screen();
		}

		return null;
	}

	public bool is_active<T>(Transform root = null) where T : Component
	{
		if (root == null)
		{
			// With no root given, the search uses the HUD root.
			root = m_hud_root.transform;
		}

		if (root == null)
		{
			return false;
		}
		else if (typeof(T).IsSubclassOf(typeof(UIBase)))
		{
			foreach (UIBase ui in root.GetComponentsInChildren<T>(true) as UIBase[])
			{
				if (ui.IsShowing)
				{
					return true;
				}
			}
		}
		else
		{
			foreach (var component in root.GetComponentsInChildren<T>())
			{
				if (component.gameObject.activeSelf)
				{
					return true;
				}
			}
		}

		return false;
	}

	public void on_debug_error_click()
	{
		if (ExceptionWhitelist.is_whitelisted(m_error_label.text))
		{
			NGUITools.SetActive(m_error_display, false);
		}
	}

	private void validate_faded_requests()
	{
		if (m_faded_requests.Count == 0)
		{
			return;
		}

		// Same pruning as UIBase.validate_disable_input_requests; the background fades out only
		// when pruning empties the list.
		m_faded_requests.RemoveAll(x => x == null);
		m_faded_requests.RemoveAll(x => !x.gameObject.activeInHierarchy);

		if (m_faded_requests.Count == 0)
		{
			toggle_faded_background(false);
		}
	}

	private void debug_display_error(string error_message)
	{
		// Only the first error is shown while the display is up; later errors are dropped until it
		// closes. The close button is enabled only for whitelisted messages, and the editor
		// pauses.
		if (!Application.isPlaying || m_error_display.activeSelf)
		{
			return;
		}

		NGUITools.SetActive(m_error_display, true);
		m_error_button.IsAvailable = ExceptionWhitelist.is_whitelisted(error_message);
		m_error_label.text = error_message;

		if (Application.isEditor)
		{
			Debug.Break();
		}
	}

	private void show_loading_text()
	{
		// Calling it again while the display is up does nothing; HUD pieces are dismissed only if
		// they are currently active.
		if (m_loading_display.activeSelf)
		{
			return;
		}

		NGUITools.SetActive(m_loading_display, true);
		m_loading_label.text = StringDefinitions.get_loading_screen_string();


		if(is_active<HUDBottom>())
		{
			HUDBottom.dismiss();
		}

		if(is_active<HUDTop>())
		{
			HUDTop.dismiss();
		}

		if(is_active<Toaster>())
		{
			Toaster.dismiss();
		}

		MonoBehaviourSingleton<PopupManager>.Instance.dismiss_all();
		MonoBehaviourSingleton<FlyoffManager>.Instance.toggle_all_depths(false);
	}

	/// <summary>
	/// Shows the HUD pieces without checks; UIBase.show ignores a panel that is already showing or
	/// still dismissing.
	/// </summary>
	private void dismiss_loading_text()
	{
		NGUITools.SetActive(m_loading_display, false);
		HUDBottom.show();
		HUDTop.show();
		Toaster.show();
		MonoBehaviourSingleton<FlyoffManager>.Instance.toggle_all_depths(true);
	}

	private void toggle_faded_background(bool visible)
	{
		// Both tweens are disabled first, so the one not chosen stops wherever it is before the
		// other plays.
		m_tween_fade_background_show.enabled = false;
		m_tween_fade_background_dismiss.enabled = false;

		if (visible)
		{
			m_tween_fade_background_show.PlayForward();
		}
		else
		{
			m_tween_fade_background_dismiss.PlayForward();
		}
	}

	private IEnumerator unload_atlas_coroutine(KingdomType kingdom_type)
	{
		// The unload is deferred to the end of the current frame. Setting the entry to null makes
		// get_atlas reload the texture, and MarkAsChanged refreshes the widgets that use the
		// atlas.
		yield return new WaitForEndOfFrame();
		UIAtlas atlas = null;
		if (m_kingdom_atlases.TryGetValue(kingdom_type, out atlas) && atlas != null)
		{
			Texture texture = atlas.spriteMaterial.mainTexture;
			atlas.spriteMaterial.mainTexture = null;
			Resources.UnloadAsset(texture);
			m_kingdom_atlases[kingdom_type] = null;
			atlas.MarkAsChanged();
		}
	}

	private void on_android_menu_button_listener()
	{
		if (m_loading_display.activeSelf)
		{
			return;
		}

		MonoBehaviourSingleton<SoundManager>.Instance.play_sound(SoundType.ButtonDismiss00);

		// The menu button closes the settings popup if it is open; otherwise it opens it only when
		// the top HUD accepts input and no popup or tutorial is active.
		if (MonoBehaviourSingleton<PopupManager>.Instance.is_active<PopupSettings>())
		{
			MonoBehaviourSingleton<PopupManager>.Instance.get<PopupSettings>().dismiss();
			return;
		}
		else if (HUDTop.InputDisabled || MonoBehaviourSingleton<PopupManager>.Instance.is_any_active() || MonoBehaviourSingleton<TutorialManager>.Instance.is_any_active())
		{
			return;
		}

		MonoBehaviourSingleton<PopupManager>.Instance.get<PopupSettings>().show();
	}

	private void on_android_back_button_listener()
	{
		if (m_loading_display.activeSelf)
		{
			return;
		}
		MonoBehaviourSingleton<SoundManager>.Instance.play_sound(SoundType.ButtonDismiss00);
		navigate_backwards();
	}

	private void on_unavailable_button_listener()
	{
		if (UIButton.current == null)
		{
			return;
		}

		// Tapping an unavailable button prunes stale disable requests in its parent panel, so
		// buttons locked by a destroyed requester recover on that tap; the sound plays either way.
		UIBase ui_base = NGUITools.FindInParents<UIBase>(UIButton.current.transform);
		if (ui_base != null)
		{
			ui_base.validate_disable_input_requests();
		}

		MonoBehaviourSingleton<SoundManager>.Instance.play_sound(SoundType.ButtonUnavailable);
	}

	private void on_level_celebration_start_listener()
	{
		// This manager is the requester, so the enables in the completion listener release exactly
		// these requests.
		HUDBottom.disable_input(this);
		HUDTop.disable_input(this);
		Toaster.disable_input(this);
	}

	private void on_level_celebration_complete_listener()
	{
		HUDBottom.enable_input(this);
		HUDTop.enable_input(this);
		Toaster.enable_input(this);
	}

	private void on_level_quitting_listener(LevelQuitSource source)
	{
		// A retry skips the loading display.
		if (source != LevelQuitSource.LevelRetry)
		{
			show_loading_text();
		}
	}

	private void on_play_click_listener()
	{
		if (MonoBehaviourSingleton<ScreenManager>.Instance.is_active<ScreenMap>())
		{
			show_loading_text();
		}
	}

	private void on_screen_show_listener(ScreenBase screen)
	{
		if (is_active<HUDBottom>())
			MonoBehaviourSingleton<FlyoffManager>.Instance.toggle_depth(FlyoffDepth.World, false);
	}

	private void on_screen_dismiss_listener(ScreenBase screen)
	{
		// Special case 1: Tapping Login from Title -> ignore the listener call and display the loading display
		if (screen is ScreenLogin && !MonoBehaviourSingleton<ScreenManager>.Instance.is_instantiated<ScreenMap>() && MonoBehaviourSingleton<LevelManager>.Instance.PendingLevel == null)
		{
			show_loading_text();
			GameHelper.wait_to_call(this, () => { MonoBehaviourSingleton<ScreenManager>.Instance.get<ScreenMap>().show(); }, 0.1f, false);
			return;
		}
		else if(!MonoBehaviourSingleton<ScreenManager>.Instance.is_any_active())
		{
			MonoBehaviourSingleton<FlyoffManager>.Instance.toggle_depth(FlyoffDepth.World, true);
		}
	}

	private void on_kingdom_change_listener()
	{
		unload_atlas(MonoBehaviourSingleton<KingdomManager>.Instance.CurrentKingdomType);
	}

	private void on_level_setup_start_listener()
	{
		// Level setup shows the loading display only when it starts from an active screen.
		if (MonoBehaviourSingleton<ScreenManager>.Instance.is_any_active())
		{
			show_loading_text();
		}
	}

	private void on_level_setup_complete_listener()
	{
		dismiss_loading_text();
	}

	private void on_load_map_start_listener()
	{
		show_loading_text();
	}

	private void on_load_map_complete_listener()
	{
		dismiss_loading_text();
	}

	private void on_debug_log_listener(LogLevel log_level, string message)
	{
		if (log_level != LogLevel.EXCEPTION)
		{
			return;
		}

		debug_display_error(message);
	}

	private void handle_log(string message, string stack_trace, LogType log_type)
	{
		// Logs and warnings are ignored; errors, asserts and exceptions are shown together with
		// their stack trace.
		if (log_type == LogType.Log || log_type == LogType.Warning)
		{
			return;
		}

		debug_display_error(message + "\n\n" + stack_trace);
	}

	private void Awake()
	{
		// Registers the singleton and every event listener; log hooks are added only in debug
		// builds, and the error button starts unavailable.
		MonoBehaviourSingleton<UIManager>.Instance = this;
		m_error_button.IsAvailable = false;

		InputHandler.on_android_back_button_event += on_android_back_button_listener;
		InputHandler.on_android_menu_button_event += on_android_menu_button_listener;
		LevelCelebration.on_level_celebration_start_event += on_level_celebration_start_listener;
		LevelCelebration.on_level_celebration_complete_event += on_level_celebration_complete_listener;
		LevelManager.on_level_setup_start_event += on_level_setup_start_listener;
		LevelManager.on_level_setup_complete_event += on_level_setup_complete_listener;
		LevelManager.on_level_quiting_event += on_level_quitting_listener;
		PopupLevelReady.on_play_click_event += on_play_click_listener;
		ScreenBase.on_screen_show_event += on_screen_show_listener;
		ScreenBase.on_screen_dismiss_event += on_screen_dismiss_listener;
		ScreenMap.on_load_map_start_event += on_load_map_start_listener;
		ScreenMap.on_load_map_complete_event += on_load_map_complete_listener;
		UIButton.on_unavailable_button_click += on_unavailable_button_listener;

		if (Debug.isDebugBuild)
		{
			DebugManager.OnLogEvent += on_debug_log_listener;
			Application.RegisterLogCallback(handle_log);
		}
	}
}
