/*
 * Runs the top HUD: the player resource widgets found among its children, the switch between
 * global and in-level displays, the add-lives button, loot flyoffs and the lives timer.
 * refresh_displays is the shared update path, called from screen, level, lives, cloud-load and
 * lifecycle events, and it does nothing while the HUD is not showing. A coroutine started in
 * OnEnable polls at growing intervals. It raises the HUD to UIUpper while the global display is up
 * and a products or purchase-successful popup is active, and returns it to UILower otherwise.
 * Popup and screen events reset the poll index so the next check comes soon.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

public class HUDTop : UIBase
{
	/// <summary>
	/// Seconds to wait before each layer check, indexed by m_poll_index. The index climbs to the
	/// last entry and stays there, so after a reset the checks come 0, 0.5, 1, 2, 2 and 4 s apart,
	/// then every 5 s.
	/// </summary>
	static float[] 			POLL_RATES = { 0f, 0.5f, 1f, 2f, 2f, 4f, 5f };

	#region Events
	/// <summary>
	/// Raised after the matching popup is shown; the null checks in the click handlers allow no
	/// subscribers.
	/// </summary>
	public static Action			on_add_currency_premium_click_event		= null;
	public static Action			on_add_lives_click_event				= null;
	#endregion
	
	#region Inspector
	[SerializeField] WidgetObjectiveBoss	m_widget_objective_boss;
	[SerializeField] GameObject				m_display_global;
	[SerializeField] GameObject				m_display_in_level;
	[SerializeField] UIButton				m_button_add_lives;
	#endregion
	
	#region Member Variables
	/// <summary>
	/// Keyed by each child widget's ResourceType; when two widgets share a type, the later one
	/// found in Awake wins.
	/// </summary>
	Dictionary<PlayerResourceType, WidgetPlayerResource>	m_resource_widgets;
	/// <summary>
	/// Index into POLL_RATES; setting it to 0 makes the following waits short again.
	/// </summary>
	int														m_poll_index;
	#endregion
	
	#region Inspector Callbacks
	public void on_add_currency_premium_click()
	{
		MonoBehaviourSingleton<PopupManager>.Instance.get<PopupCurrencyPremium>().show();
		
		if(on_add_currency_premium_click_event != null)
			on_add_currency_premium_click_event();
	}

	public void on_add_lives_click()
	{
		MonoBehaviourSingleton<PopupManager>.Instance.get<PopupLives>().show();
		
		if(on_add_lives_click_event != null)
			on_add_lives_click_event();
	}
	#endregion

	#region API
	public void pause_all_widgets()
	{
		foreach(KeyValuePair<PlayerResourceType, WidgetPlayerResource> kvp in m_resource_widgets)
			kvp.Value.pause();
	}
	
	public void unpause_all_widgets()
	{
		foreach(KeyValuePair<PlayerResourceType, WidgetPlayerResource> kvp in m_resource_widgets)
			kvp.Value.unpause();
	}
	
	/// <summary>
	/// Returns null both for a type with no widget and for a widget inactive in the hierarchy.
	/// </summary>
	public WidgetPlayerResource get_widget(PlayerResourceType resource_type)
	{
		WidgetPlayerResource widget = null;
		
		if(!m_resource_widgets.TryGetValue(resource_type, out widget) || !widget.gameObject.activeInHierarchy)
			return null;

		return widget;
	}
	#endregion
	
	#region Virtuals
	protected sealed override bool verify_tombstone_request(MonoBehaviour requester)
	{
		return (requester is UIManager);
	}

	/// <summary>
	/// The base timer value is 0 when lives are at maximum, otherwise the seconds until the next
	/// life.
	/// </summary>
	protected override void fetch_seconds()
	{
		if(MonoBehaviourSingleton<PlayerResourceManager>.Instance.is_amount_maxed(PlayerResourceType.Lives))
		{
			m_seconds = 0f;
			return;
		}
		
		m_seconds = MonoBehaviourSingleton<PlayerResourceManager>.Instance.SecondsUntilLifeReady;
	}

	protected override void setup_listeners()
	{
		base.setup_listeners();
		BoACloudSaveManager.on_load_complete_event						+= on_load_complete_listener;
		LevelManager.on_level_setup_complete_event						+= on_level_setup_complete_listener;
		LootBase.on_loot_acquired_event 								+= on_loot_acquired_listener;
		PlayerResource.on_lives_changed_event 							+= on_player_resource_lives_changed_listener;
		PopupBase.on_popup_show_event		 							+= on_popup_show_listener;
		PopupBase.on_popup_dismiss_event 								+= on_popup_dismiss_listener;
		ScreenBase.on_screen_dismiss_event 								+= on_screen_dismiss_listener;
		ScreenBase.on_screen_show_event		 							+= on_screen_show_listener;
	}
	#endregion
	#region Main
	/// <summary>
	/// When not showing, nothing is updated and no timer coroutine starts. Each call that passes
	/// this check starts timer_coroutine.
	/// </summary>
	void refresh_displays()
	{
		if(!IsShowing)
			return;

		NGUITools.SetActive(m_display_global, LevelManager.Instance.CurrentLevel == null);
		NGUITools.SetActive(m_display_in_level, LevelManager.Instance.CurrentLevel != null);
		// The add-lives button shows only while lives are below their maximum.
		NGUITools.SetActive(m_button_add_lives, !MonoBehaviourSingleton<PlayerResourceManager>.Instance.is_amount_maxed(PlayerResourceType.Lives));
		StartCoroutine(timer_coroutine());
	}
	#endregion

	#region Callbacks
	IEnumerator verify_layer_coroutine()
	{
		while(true)
		{
			yield return new WaitForSeconds(POLL_RATES[m_poll_index]);

			// The layer is set only when it differs, which avoids walking the hierarchy with
			// NGUITools.SetLayer on every poll.
			if(m_display_global.activeSelf && (MonoBehaviourSingleton<PopupManager>.Instance.is_active<PopupProducts>() || MonoBehaviourSingleton<PopupManager>.Instance.is_active<PopupPurchaseSuccessful>()))
			{
				if(gameObject.layer != LayerDefinitions.UIUpper)
					NGUITools.SetLayer(gameObject, LayerDefinitions.UIUpper);
			}
			else if(gameObject.layer != LayerDefinitions.UILower)
				NGUITools.SetLayer(gameObject, LayerDefinitions.UILower);
			
			if(m_poll_index < POLL_RATES.Length - 1)
				m_poll_index++;
		}
	}
	
	/// <summary>
	/// Only products and purchase-successful popups reset the schedule, and only while the global
	/// display is active; the show listener below does the same.
	/// </summary>
	void on_popup_dismiss_listener(PopupBase popup)
	{
		if(!m_display_global.activeSelf)
			return;
		
		if(popup is PopupProducts || popup is PopupPurchaseSuccessful)
			m_poll_index = 0;
	}
	
	void on_popup_show_listener(PopupBase popup)
	{
		if(!m_display_global.activeSelf)
			return;
		
		if(popup is PopupProducts || popup is PopupPurchaseSuccessful)
			m_poll_index = 0;
	}
	
	/// <summary>
	/// A screen change can swap the global and in-level displays, so both screen listeners refresh
	/// and restart the fast poll schedule.
	/// </summary>
	void on_screen_dismiss_listener(ScreenBase screen)
	{
		refresh_displays();
		m_poll_index = 0;
	}
	
	void on_screen_show_listener(ScreenBase screen)
	{
		refresh_displays();
		m_poll_index = 0;
	}

	void on_level_setup_complete_listener()
	{
		refresh_displays();

		// The boss objective widget is initialised only for DestroyBoss levels and is hidden for
		// every other type.
		if(LevelManager.Instance.CurrentLevelDefinition.LevelType == LevelType.DestroyBoss)
			m_widget_objective_boss.init();
		else
			NGUITools.SetActive(m_widget_objective_boss, false);
	}
	
	void on_loot_acquired_listener(LootEventData loot_event_data)
	{
		// Shows one flyoff per resource change, starting from the paddle's launch centre. Resource
		// types ordered after Lives show their display name. Lives and earlier types show the
		// score points, for example 1500 as "+1,500" with N0 in the current culture.
		foreach(PlayerResourceChangeData prcd in loot_event_data.PlayerResources)
		{
			string str_flyoff = string.Empty;
			
			if(prcd.PlayerResourceType > PlayerResourceType.Lives)
				str_flyoff = StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE[prcd.PlayerResourceType];
			else
			{
				int points = MonoBehaviourSingleton<ScoreManager>.Instance.get_points(prcd);
				str_flyoff = "+" + points.ToString("N0");
			}
			
			Choreography.Options cop = new Choreography.Options()
			{
				ChoreographyOrigin = Paddle.Instance.LaunchTransformCenter,
				Text = str_flyoff,
			};
			
			MonoBehaviourSingleton<FlyoffManager>.Instance.show_flyoff<FlyoffTextDownPaddle>(cop);
		}
	}

	void on_player_resource_lives_changed_listener(int amount, int delta, PlayerResourceSource source)
	{
		refresh_displays();
	}

	void on_load_complete_listener(bool has_index_changed)
	{
		refresh_displays();
	}
	#endregion
	
	#region MonoBehaviour
	void OnEnable()
	{
		// Each enable resets the schedule, starts a new layer coroutine and refreshes the
		// displays.
		m_poll_index = 0;
		StartCoroutine(verify_layer_coroutine());
		refresh_displays();
	}

	protected override void Awake()
	{
		base.Awake();
		
		m_resource_widgets = new Dictionary<PlayerResourceType, WidgetPlayerResource>();
		
		// Passing true includes inactive children, so hidden widgets are registered too;
		// get_widget filters them out later.
		WidgetPlayerResource[] widgets = GetComponentsInChildren<WidgetPlayerResource>(true);
		
		foreach(WidgetPlayerResource widget in widgets)
			m_resource_widgets[widget.ResourceType] = widget;
		
		refresh_displays();
	}
	#endregion
}
