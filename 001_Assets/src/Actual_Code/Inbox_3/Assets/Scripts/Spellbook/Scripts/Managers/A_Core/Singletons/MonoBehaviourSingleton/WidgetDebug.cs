/*
 * Runs an in-game debug widget: an NGUI popup list whose rows are labels mapped to actions,
 * grouped into nested menus that read and change game managers. Each menu is a FunctionMenu filled
 * by its own populate method, which then hands it to open_sub_menu; refreshing a menu just calls
 * that method again. A menu stack drives the back row, m_function_index pages long menus twenty
 * rows at a time, and Update handles scroll paging, timed refreshes and an info overlay built from
 * registered text functions. init must run first, since it finds the info background sprite and
 * subscribes to level, screen and resize events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Holds all widget state. The menu builders below are private and are reached through the public
/// click handlers, the event listeners and the actions stored in each FunctionMenu dictionary.
/// </summary>
public class WidgetDebug : MonoBehaviour
{
	/// <summary>
	/// Label of the back row. set_current_menu adds it as a dictionary key bound to go_back_a_menu,
	/// so on_menu_item_selected finds and runs it like any other item.
	/// </summary>
	private const    string   BACK_SELECTION = "...Go Back";
	private const    string   START_SALE    = "Start {0} sale";
	/// <summary>
	/// SaveSystem key that stores the primary anchor side. change_anchor writes it and init reads
	/// it back.
	/// </summary>
	private const    string   ANCHOR_SAVE_KEY = "DebugAnchor";
	/// <summary>
	/// NGUI color tag put in front of the labels of toggles that are on, so the label shows the
	/// state. Because the tag is part of the label text, it is also part of the dictionary key.
	/// </summary>
	private const    string   COLOR_ACTIVE      = "[92CD00]";
	/// <summary>
	/// Color tag for rows shown without an action, such as the level unlock entry when no level
	/// lock exists.
	/// </summary>
	private const    string   COLOR_UNAVAILABLE = "[515151]";
	/// <summary>
	/// Lower clamp bound for Time.timeScale. It is also the step of the ±0.1 time buttons and the
	/// delay close_popup_list waits before it closes the list.
	/// </summary>
	private const    float    TIME_SCALE_MIN = 0.1f;
	/// <summary>
	/// Upper clamp bound for Time.timeScale. The Max and Min buttons pass +10 and -10, so the clamp
	/// lands exactly on a bound from any starting scale.
	/// </summary>
	private const    float    TIME_SCALE_MAX = 10.0f;
	/// <summary>
	/// Page size. set_current_menu shows at most this many keys starting at m_function_index, plus
	/// a back row when the page does not already end with one.
	/// </summary>
	private const    int      NUM_ITEMS      = 20;
	
	/// <summary>
	/// Popup list that shows the current menu. Its value is the label of the selected row, and
	/// on_menu_item_selected looks that label up in the current FunctionMenu.
	/// </summary>
	[SerializeField] GCPopupList  m_popup_list;
	[SerializeField] UIPanel      m_panel;
	/// <summary>
	/// Paging arrows. on_up_click and on_down_click ignore clicks while these are inactive, and
	/// refresh_buttons places them beside the list's rows.
	/// </summary>
	[SerializeField] UISprite     m_button_down;
	[SerializeField] UISprite     m_button_up;
	/// <summary>
	/// Skip button; refresh_buttons hides it on every call.
	/// </summary>
	[SerializeField] GameObject   m_button_skip;
	/// <summary>
	/// Two anchors that swap between BottomLeft and BottomRight. The primary side decides which
	/// side the arrows line up on, and the secondary side decides where reposition_info puts the
	/// info label.
	/// </summary>
	[SerializeField] UIAnchor     m_anchor_primary;
	[SerializeField] UIAnchor     m_anchor_secondary;
	/// <summary>
	/// Overlay label. Update rebuilds its text every frame from m_info_functions while it is
	/// active.
	/// </summary>
	[SerializeField] UILabel      m_label_info;
	/// <summary>
	/// Click rate and start delay given to each OnClickRepeater that open_sub_menu adds in menus
	/// that allow click repeat.
	/// </summary>
	[SerializeField] float        m_repeater_click_rate;
	[SerializeField] float        m_repeater_delay;
	
	/// <summary>
	/// Menu whose rows are on screen now. A refresh replaces it with a newly built instance without
	/// touching the stack.
	/// </summary>
	private FunctionMenu                m_current_menu;
	/// <summary>
	/// Added and destroyed by toggle_fps_info; a non-null value means the three FPS lines are being
	/// tracked.
	/// </summary>
	private FPSCounter                  m_fps_counter;
	/// <summary>
	/// Sprite found under the info label in init. reposition_info reads its width, so init must run
	/// before Update.
	/// </summary>
	private UISprite                    m_background_info;
	/// <summary>
	/// Time.time of the last refresh_menu. Update compares it with the current menu's
	/// AutoRefreshInterval.
	/// </summary>
	private float                       m_last_refresh_time;
	/// <summary>
	/// Index of the first dictionary key on the current page; for example, 20 shows keys 20 to 39.
	/// It resets to 0 when a new menu is pushed and on going back.
	/// </summary>
	private int                         m_function_index;
	/// <summary>
	/// Menus opened for navigation, with the menu the back row leaves from on top. Each entry is
	/// the instance from that menu's first open, not from a later refresh.
	/// </summary>
	private Stack<FunctionMenu>         m_menu_stack = new Stack<FunctionMenu>();
	/// <summary>
	/// Text providers for the info overlay, shown in list order, one per line. Entries are
	/// delegates compared by target and method, which is why the toggles can find them with
	/// Contains.
	/// </summary>
	private List<Func<string>>          m_info_functions = new List<Func<string>>();
	
	public void init()
	{
		m_popup_list.value    = "Debug";
		// The background sprite is looked up once, here; reposition_info reads it on every call.
		m_background_info     = m_label_info.GetComponentInChildren<UISprite>();
		
		// The overlay starts hidden. add_info_tracking shows it when the first provider is
		// registered.
		NGUITools.SetActive(m_label_info.gameObject, false);
		
		// Reads the saved primary side. When nothing is saved, it falls back to the secondary
		// anchor's current side.
		UIAnchor.Side anchor_side = SaveSystem.get_enum(ANCHOR_SAVE_KEY, m_anchor_secondary.side);
		
		// A saved BottomRight moves the primary anchor there, puts the secondary on BottomLeft and
		// mirrors the popup's local x, the same end state change_anchor reaches. Any other saved
		// side leaves the scene setup as it is.
		if (anchor_side == UIAnchor.Side.BottomRight)
		{
			m_anchor_primary.side      = UIAnchor.Side.BottomRight;
			m_anchor_secondary.side    = UIAnchor.Side.BottomLeft;
			m_popup_list.transform.localPosition = new Vector3(-m_popup_list.transform.localPosition.x, m_popup_list.transform.localPosition.y, 0.0f);
		}
		
		// reposition_info depends on the sprite found above. With the list still closed,
		// refresh_buttons hides both arrows and the skip button.
		reposition_info();
		refresh_buttons();
		
		// The listeners back out of menus that become invalid when a level starts or quits,
		// rebuild the open menu when screens change, and re-enable the object on resize.
		LevelManager.on_level_setup_start_event 	+= on_level_setup_start_listener;
		LevelManager.on_level_quiting_event   		+= on_level_quitting_listener;
		ScreenBase.on_screen_show_event     		+= on_screen_show_listener;
		ScreenBase.on_screen_dismiss_event    		+= on_screen_dismiss_listener;
		UICamera.onScreenResize += on_screen_resize_listener;
	}
	
	//////////////////////////////////////////////////////////////////////////
	/// visibility functions
	//////////////////////////////////////////////////////////////////////////
	public void toggle_visibility()
	{
		// Hiding takes effect at once. Showing goes through show_if_available, which keeps the
		// panel hidden while any tutorial is active.
		if (m_panel.gameObject.activeSelf)
		{
			NGUITools.SetActive(m_panel, false);
		}
		else
		{
			show_if_available();
		}
	}
	
	//////////////////////////////////////////////////////////////////////////
	/// input
	//////////////////////////////////////////////////////////////////////////
	public void on_debug_click()
	{
		// The debug button cycles through three cases: an open list closes, the first press builds
		// the main menu, and each later press rebuilds the last shown menu by calling its populate
		// method.
		if (m_popup_list.isOpen)
		{
			m_popup_list.Close();
			refresh_buttons();
		}
		else if (m_current_menu == null)
		{
			create_main_menu();
		}
		else
		{
			refresh_menu();
		}
	}

	//////////
	public void on_skip_click()
	{
		// Re-runs refresh_buttons only, which hides the skip button and sets the arrows to match
		// whether the list is open.
		refresh_buttons();
	}
	
	//////////
	public void on_up_click()
	{
		// Makes a hidden arrow, or a scroll with nothing above, do nothing.
		if (!m_button_up.gameObject.activeSelf)
		{
			return;
		}
		
		// Steps back one page, clamped at 0: from 40 it goes to 20, and from 5 it goes to 0.
		m_function_index = Math.Max(0, m_function_index - NUM_ITEMS);
		refresh_menu();
	}
	
	//////////
	public void on_down_click()
	{
		// Makes a hidden arrow, or a scroll with nothing below, do nothing.
		if (!m_button_down.gameObject.activeSelf)
		{
			return;
		}
		
		// Steps forward one page but never past the start of the last full page. With 25 keys
		// (back row included) and index 0, min(max(0, 25 - 20), 0 + 20) = 5, so the next page
		// shows keys 5 to 24.
		m_function_index = Math.Min(Mathf.Max(0, m_current_menu.FunctionDictionary.Keys.Count - NUM_ITEMS), m_function_index + NUM_ITEMS);
		refresh_menu();
	}
	
	//////////
	public void on_menu_item_selected()
	{
		// Selections that arrive before any menu is built are ignored.
		if (m_current_menu == null)
		{
			return;
		}
		
		Action action;
		// The popup's value is the clicked label and serves as the dictionary key. Label-only rows
		// carry no_op, so clicking them still plays the sound and refreshes the menu.
		if (m_current_menu.FunctionDictionary.TryGetValue(m_popup_list.value, out action) && action != null)
		{
			MonoBehaviourSingleton<SoundManager>.Instance.play_sound(SoundType.ButtonAccept01, 0.0f);
			
			action();
			// Rebuilding updates labels that show values the action just changed. Click-repeat
			// menus skip this, so the open list and its repeater rows stay as they are.
			if (!m_current_menu.CanClickRepeat)
			{
				refresh_menu();
			}
		}
		
		// The value is cleared after every selection, whether or not a matching action was found.
		m_popup_list.value = null;
	}
	
	//////////////////////////////////////////////////////////////////////////
	/// Menu creators
	//////////////////////////////////////////////////////////////////////////
	private void create_main_menu()
	{
		// Passing this method itself as populate is what lets set_current_menu recognise the main
		// menu and leave the back row off it.
		FunctionMenu menu = new FunctionMenu(create_main_menu);
		
		// Level Manager is offered only outside a level, and Level and Loot only inside one. The
		// level listeners near the end back out of those menus when that state changes.
		if (LevelManager.Instance.CurrentLevel == null)
		{
			menu.insert_into_menu("Level Manager...", on_level_manager_menu);
		}
		else
		{
			menu.insert_into_menu("Level...",       on_level_menu);
			menu.insert_into_menu("Loot...",        on_loot_menu);
		}
		
		menu.insert_into_menu("AdManager...",       on_ad_manager_menu);
		menu.insert_into_menu("Automation...",      on_automation_menu);
		menu.insert_into_menu("Cloud Save...",      on_cloud_save_menu);
		menu.insert_into_menu("Cross Promo...",     on_cross_promo_menu);
		menu.insert_into_menu("Daily Gift...",      on_daily_gift_menu);
		menu.insert_into_menu("Dynamic-D...",       on_dynamic_difficulty_menu);
		menu.insert_into_menu("Facebook...",        on_facebook_menu);
		menu.insert_into_menu("Gem Sale...",        on_sale_currency_premium_menu);
		menu.insert_into_menu("Leanplum...",        on_leanplum_menu);
		menu.insert_into_menu("Resources...",       on_resource_menu);
		menu.insert_into_menu("Starter Pack...",    on_starter_pack_menu);
		menu.insert_into_menu("Statistics...",      on_statistics_menu);
		menu.insert_into_menu("System...",          on_system_menu);
		menu.insert_into_menu("UI...",              on_ui_menu);
		
		open_sub_menu(menu);
	}

	//////////
	private void on_level_manager_menu()
	{
		FunctionMenu menu = new FunctionMenu(on_level_manager_menu);
		
		// Label-only row. It shows the new index after each Index++ or Index-- because every
		// selection rebuilds this menu.
		menu.insert_into_menu("Current: " + LevelManager.Instance.CurrentProgressionIndex);
		
		menu.insert_into_menu("Index++",        () => {LevelManager.Instance.debug_set_current_progression_index(LevelManager.Instance.CurrentProgressionIndex + 1);});
		menu.insert_into_menu("Index--",        () => {LevelManager.Instance.debug_set_current_progression_index(LevelManager.Instance.CurrentProgressionIndex - 1);});
		// Unlock All jumps the progression index straight to KingdomManager's FinalLevelIndex.
		menu.insert_into_menu("Unlock All",     () => {LevelManager.Instance.debug_set_current_progression_index(KingdomManager.Instance.FinalLevelIndex);});
		menu.insert_into_menu("Load Level...",  on_level_specific_menu);
		menu.insert_into_menu("Set Index...",   on_level_progression_index_menu);
		
		// With no level lock, the row is still listed, greyed out and with no action, rather than
		// left out.
		if (LevelManager.Instance.LevelLock != null)
		{
			menu.insert_into_menu("Unlock Level...", on_level_unlock_menu);
		}
		else
		{
			menu.insert_into_menu(COLOR_UNAVAILABLE + "Unlock Level...");
		}
		
		open_sub_menu(menu);
	}
	
	//////////
	private void on_level_menu()
	{
		FunctionMenu menu = new FunctionMenu(on_level_menu);
		
		// Outside a level, the menu opens holding nothing but the back row that set_current_menu
		// adds.
		if (LevelManager.Instance.CurrentLevel == null)
		{
			open_sub_menu(menu);
			return;
		}
		
		menu.insert_into_menu(LevelManager.Instance.CurrentLevelDefinition.DisplayName);
		menu.insert_into_menu("Index: " + LevelManager.Instance.CurrentProgressionIndex);
		// The three star rows show the current level's required score for each tier.
		menu.insert_into_menu("1 Star: "  + LevelManager.Instance.CurrentLevel.ScoreDefinition.get_required_score(ScoreTier.One));
		menu.insert_into_menu("2 Stars: " + LevelManager.Instance.CurrentLevel.ScoreDefinition.get_required_score(ScoreTier.Two));
		menu.insert_into_menu("3 Stars: " + LevelManager.Instance.CurrentLevel.ScoreDefinition.get_required_score(ScoreTier.Three));
		
		menu.insert_into_menu("Tiger Blood",        tigers_blood);
		// Seppuku removes all LevelBalls with the DebugMenu source, then closes the list after the
		// short delay in close_popup_list.
		menu.insert_into_menu("Seppuku",            () => { MonoBehaviourSingleton<PlayerResourceManager>.Instance.remove_all(PlayerResourceType.LevelBalls, PlayerResourceSource.DebugMenu); close_popup_list(); });
		
		open_sub_menu(menu);
	}

	//////////
	private void on_level_specific_menu()
	{
		FunctionMenu menu = new FunctionMenu(on_level_specific_menu);
		
		// block player from switching mid-level for plumb
		if (LevelManager.Instance.CurrentLevel != null)
		{
			// Mid-level, an empty menu still opens, so its back row can return to the previous
			// menu.
			open_sub_menu(menu);
			return;
		}
		
		for (int i = 0; i < LevelManager.Instance.LevelDefinitions.Count; ++i)
		{
			LevelDefinition level_definition = LevelManager.Instance.LevelDefinitions[i];
			
			// Unlock-type levels and definitions with an invalid resource ID never get a row.
			if (level_definition.LevelType == LevelType.UnlockLevel)
			{
				continue;
			}
			
			if (!level_definition.ResourceID.IsValid)
			{
				continue;
			}
			
			// level_definition is declared inside the loop, so each lambda captures its own
			// definition. If two definitions share a DisplayName, only the first gets a row.
			menu.insert_into_menu(level_definition.DisplayName, () => {load_level(level_definition);});
		}

		open_sub_menu(menu);
	}
	
	//////////
	private void on_level_progression_index_menu()
	{
		FunctionMenu menu = new FunctionMenu(on_level_progression_index_menu);
		
		// block player from switching mid-level for plumb
		if (LevelManager.Instance.CurrentLevel != null)
		{
			open_sub_menu(menu);
			return;
		}
		
		// Walks indices 0 through FinalLevelIndex inclusive, so LevelDefinitions must hold at
		// least FinalLevelIndex + 1 entries.
		for (int i = 0; i <= KingdomManager.Instance.FinalLevelIndex; ++i)
		{
			LevelDefinition level_definition = LevelManager.Instance.LevelDefinitions[i];
			
			if (level_definition.LevelType == LevelType.UnlockLevel)
			{
				continue;
			}
			
			if (!level_definition.ResourceID.IsValid)
			{
				continue;
			}
			
			string display_index = level_definition.DisplayIndex.ToString("N0");
			string index         = level_definition.Index.ToString("N0");
			
			// The label shows the display index, then the internal index in brackets. For example,
			// 1200 and 1250 become "1,200   [ 1,250 ]", using the current culture's N0 grouping.
			menu.insert_into_menu(string.Format("{0}   [ {1} ]", display_index, index), () => {set_level_progression_index(level_definition);});
		}

		open_sub_menu(menu);
	}
	
	//////////
	private void on_level_unlock_menu()
	{
		// A 1-second AutoRefreshInterval keeps the countdown row current while the list stays
		// open.
		FunctionMenu menu = new FunctionMenu(on_level_unlock_menu, 1.0f);
		
		if (LevelManager.Instance.LevelLock != null)
		{
			menu.insert_into_menu("Remaining: " + StringDefinitions.build_timer(LevelManager.Instance.LevelLock.TimeRemainingSeconds));
			// The three end buttons pass the seconds that should remain: 300, 60 or 0.
			menu.insert_into_menu("End in 5:00",        () => {LevelManager.Instance.LevelLock.debug_end_early(300.0f);});
			menu.insert_into_menu("End in 1:00",        () => {LevelManager.Instance.LevelLock.debug_end_early(60.0f);});
			menu.insert_into_menu("End now",            () => {LevelManager.Instance.LevelLock.debug_end_early(0.0f);});
		}
		
		open_sub_menu(menu);
	}
	
	//////////
	private void on_loot_menu()
	{
		FunctionMenu menu = new FunctionMenu(on_loot_menu);
		
		if (LevelManager.Instance.CurrentLevel == null)
		{
			open_sub_menu(menu);
			return;
		}
		
		// Each row asks LootManager for one random drop of that resource type, placed by
		// spawn_loot near the top edge of the level.
		menu.insert_into_menu(StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE[PlayerResourceType.CurrencyPremium], () => {spawn_loot(PlayerResourceType.CurrencyPremium);});
		menu.insert_into_menu(StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE[PlayerResourceType.LevelScore],      () => {spawn_loot(PlayerResourceType.LevelScore);});
		
		menu.insert_into_menu(StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE[PlayerResourceType.PowerUpMagicMissile],  () => {spawn_loot(PlayerResourceType.PowerUpMagicMissile);});
		menu.insert_into_menu(StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE[PlayerResourceType.PowerUpMultiBall],     () => {spawn_loot(PlayerResourceType.PowerUpMultiBall);});
		menu.insert_into_menu(StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE[PlayerResourceType.PowerUpSlowField],     () => {spawn_loot(PlayerResourceType.PowerUpSlowField);});
		
		open_sub_menu(menu);
	}

	//////////
	private void on_dynamic_difficulty_menu()
	{
		FunctionMenu menu = new FunctionMenu(on_dynamic_difficulty_menu, 1.0f);
		
		// The rating row both shows the value and opens the rating submenu.
		menu.insert_into_menu("P-Rating: " + DynamicDifficultyManager.Instance.PlayerRating.ToString("0.000"), on_player_rating_menu);
		
		if (LevelManager.Instance.CurrentLevel != null)
		{
			// Per-level assist and attempt counters exist only while a level is loaded.
			menu.insert_into_menu("Current AP: " + DynamicDifficultyManager.Instance.CurrentLevelAssistPoints.ToString("N0"),	on_assist_points_menu);
			menu.insert_into_menu("Max AP: " + DynamicDifficultyManager.Instance.MaxAssistPoints.ToString("N0"));
			menu.insert_into_menu("Num Fails: " + DynamicDifficultyManager.Instance.CurrentLevelNumFails.ToString("N0"));
			menu.insert_into_menu("Num Launches: " + DynamicDifficultyManager.Instance.CurrentLevelNumLaunches.ToString("N0"));
		}
		
		// The label carries the active color tag when logging is on, for example the tag followed
		// by "Logging: True". The label text follows the state, and each click rebuilds the menu
		// to show it.
		menu.insert_into_menu(string.Format("{0}Logging: {1}", DynamicDifficultyManager.Instance.LogPointSpending ? COLOR_ACTIVE : string.Empty, DynamicDifficultyManager.Instance.LogPointSpending), () => {DynamicDifficultyManager.Instance.LogPointSpending = !DynamicDifficultyManager.Instance.LogPointSpending;});
		
		open_sub_menu(menu);
	}
	
	//////////
	private void on_player_rating_menu()
	{
		FunctionMenu menu = new FunctionMenu(on_player_rating_menu, 1.0f);
		
		menu.insert_into_menu("Player Rating: " + DynamicDifficultyManager.Instance.PlayerRating.ToString("0.000"));
		
		// Each row passes a signed change to debug_change_player_rating rather than a new value.
		menu.insert_into_menu("+ 1.0", () => {DynamicDifficultyManager.Instance.debug_change_player_rating(1.0f);});
		menu.insert_into_menu("- 1.0", () => {DynamicDifficultyManager.Instance.debug_change_player_rating(-1.0f);});
		
		menu.insert_into_menu("+ 0.1", () => {DynamicDifficultyManager.Instance.debug_change_player_rating(0.1f);});
		menu.insert_into_menu("- 0.1", () => {DynamicDifficultyManager.Instance.debug_change_player_rating(-0.1f);});

		open_sub_menu(menu);
	}
	
	//////////
	private void on_assist_points_menu()
	{
		FunctionMenu menu = new FunctionMenu(on_assist_points_menu, 1.0f);
		
		// The current value row reopens this same menu, so it acts as a manual refresh.
		menu.insert_into_menu("Current AP: " + DynamicDifficultyManager.Instance.CurrentLevelAssistPoints.ToString("N0"), on_assist_points_menu);
		
		// Max and Min pass the full MaxAssistPoints as a positive or negative change, not as an
		// absolute value.
		menu.insert_into_menu("Max", () => {DynamicDifficultyManager.Instance.debug_change_assist_points(DynamicDifficultyManager.Instance.MaxAssistPoints);});
		menu.insert_into_menu("Min", () => {DynamicDifficultyManager.Instance.debug_change_assist_points(-DynamicDifficultyManager.Instance.MaxAssistPoints);});
		
		menu.insert_into_menu("+ 1000.0", () => {DynamicDifficultyManager.Instance.debug_change_assist_points(1000.0f);});
		menu.insert_into_menu("- 1000.0", () => {DynamicDifficultyManager.Instance.debug_change_assist_points(-1000.0f);});
		
		menu.insert_into_menu("+ 100.0", () => {DynamicDifficultyManager.Instance.debug_change_assist_points(100.0f);});
		menu.insert_into_menu("- 100.0", () => {DynamicDifficultyManager.Instance.debug_change_assist_points(-100.0f);});

		open_sub_menu(menu);
	}

	//////////
	private void on_power_ups_incent_menu()
	{
		FunctionMenu menu = new FunctionMenu(on_power_ups_incent_menu, 1.0f);
		
		// Below the A/B required progression index, only that threshold is shown.
		if (LevelManager.Instance.CurrentProgressionIndex < ABVariables.INCENT_POWER_UP_RPI.Value)
		{
			menu.insert_into_menu("Required Index: " + ABVariables.INCENT_POWER_UP_RPI.Value.ToString("N0"));
		}
		else
		{
			// Remaining attempts are clamped at zero: with 10 required attempts and 12 made, 10 -
			// 12 = -2 is shown as 0.
			menu.insert_into_menu("Attempts Remaining: " + Mathf.Max(0, PowerUpManager.Instance.IncentLevelAttempts - Statistics.TotalAttempts).ToString("N0"));
			menu.insert_into_menu("Num Activated Total: " + Statistics.NumIncentPowerUpActivated.ToString("N0"));
			menu.insert_into_menu("Num Activated Today: " + PowerUpManager.Instance.NumIncentActivated.ToString("N0"));
			menu.insert_into_menu("Num Remaining Today: " + PowerUpManager.Instance.NumRemainingIncent.ToString("N0"));
			menu.insert_into_menu("Ready Early", () => {PowerUpManager.Instance.debug_ready_incent();});
		}
		
		open_sub_menu(menu);
	}
	
	//////////
	private void on_power_up_timed_menu(PowerUpTimed power_up)
	{
		// The populate lambda captures power_up, so each refresh rebuilds the menu for the same
		// object.
		FunctionMenu menu = new FunctionMenu(() => {on_power_up_timed_menu(power_up);}, 1.0f);
		
		// Uses Unity's boolean conversion of the object. A live power up gets its timer plus
		// Extend and Reset rows.
		if (power_up)
		{
			menu.insert_into_menu(StringDefinitions.build_timer(power_up.TimeRemaining));
			menu.insert_into_menu("Extend",     () => {power_up.activate();});
			menu.insert_into_menu("Reset",      () => {power_up.deactivate();});
		}
		else
		{
			menu.insert_into_menu("Activate",   () => {power_up.activate();});
		}
		
		open_sub_menu(menu);
	}
	
	//////////
	private void on_resource_menu()
	{
		FunctionMenu menu = new FunctionMenu(on_resource_menu);
		
		if (LevelManager.Instance.CurrentLevel != null)
		{
			// Score is listed only inside a level, since its submenu reads the current level's
			// score definition.
			menu.insert_into_menu("Score...", on_resource_score_menu);
		}
		
		menu.insert_into_menu(StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE_PLURAL[PlayerResourceType.CurrencyPremium] + "...",      () => {on_resource_sub_menu(PlayerResourceType.CurrencyPremium);});
		menu.insert_into_menu(StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE_PLURAL[PlayerResourceType.Lives] + "...",                () => {on_resource_sub_menu(PlayerResourceType.Lives);});
		menu.insert_into_menu("Power Ups...", on_resource_power_up_menu);
		
		// Reset All hands everything to PlayerResourceManager.debug_reset_all.
		menu.insert_into_menu("Reset All", () => {MonoBehaviourSingleton<PlayerResourceManager>.Instance.debug_reset_all();});

		open_sub_menu(menu);
	}
	
	//////////
	private void on_resource_power_up_menu()
	{
		FunctionMenu menu = new FunctionMenu(on_resource_power_up_menu);
		
		// Every enum member after _POWER_UP_START counts as a power up. This relies on the enum's
		// order and on each such member having a plural display name.
		foreach (PlayerResourceType type in Enum.GetValues(typeof(PlayerResourceType)))
		{
			if (type <= PlayerResourceType._POWER_UP_START)
			{
				continue;
			}

			// The loop value is copied into a local declared per iteration, so each lambda keeps
			// its own type.
			PlayerResourceType power_up_type = type;
			menu.insert_into_menu(StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE_PLURAL[type] + "...",      () => {on_resource_sub_menu(power_up_type);});
		}
		
		menu.insert_into_menu("Incent...",      on_power_ups_incent_menu);
		
		open_sub_menu(menu);
	}
	
	//////////
	private void on_resource_score_menu()
	{
		FunctionMenu menu = new FunctionMenu(on_resource_score_menu);
		
		// Reads CurrentLevel without a null check; on_resource_menu offers this menu only inside a
		// level.
		int score_tier_one   = LevelManager.Instance.CurrentLevel.ScoreDefinition.get_required_score(ScoreTier.One);
		int score_tier_two   = LevelManager.Instance.CurrentLevel.ScoreDefinition.get_required_score(ScoreTier.Two);
		int score_tier_three = LevelManager.Instance.CurrentLevel.ScoreDefinition.get_required_score(ScoreTier.Three);
		
		menu.insert_into_menu("Total: "    + LevelManager.Instance.CurrentLevel.ScoreDefinition.ScoreTotal.ToString("N0"));
		// Tier rows set the score to exactly that threshold, while the +100 and +1,000 rows add to
		// it.
		menu.insert_into_menu("1 Star: "   + score_tier_one.ToString("N0"),   () => {set_resource_amount(PlayerResourceType.LevelScore, score_tier_one);});
		menu.insert_into_menu("2 Star: "   + score_tier_two.ToString("N0"),   () => {set_resource_amount(PlayerResourceType.LevelScore, score_tier_two);});
		menu.insert_into_menu("3 Star: "   + score_tier_three.ToString("N0"), () => {set_resource_amount(PlayerResourceType.LevelScore, score_tier_three);});
		menu.insert_into_menu("+100",      () => {change_resource_amount(PlayerResourceType.LevelScore, 100);});
		menu.insert_into_menu("+1,000",    () => {change_resource_amount(PlayerResourceType.LevelScore, 1000);});

		open_sub_menu(menu);
	}
	
	//////////
	private void on_resource_sub_menu(PlayerResourceType resource_type)
	{
		// Populate is a lambda over resource_type, so every resource shares one menu Name.
		// open_sub_menu therefore treats back-to-back openings for different resources as a
		// refresh.
		FunctionMenu menu = new FunctionMenu(() => {on_resource_sub_menu(resource_type);});
		
		string resource_type_plural = StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE_PLURAL[resource_type];
		
		string amount_line = resource_type_plural + ": " + MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(resource_type).ToString("N0");
		menu.insert_into_menu(amount_line);

		// Lives get two extra submenus, one for the max-lives IAP and one for regeneration timing.
		if (resource_type == PlayerResourceType.Lives)
		{
			menu.insert_into_menu("Max IAP...",  on_max_lives_iap_menu);
			menu.insert_into_menu("Regen...",    on_regen_lives_menu);
		}
		
		menu.insert_into_menu("Add...",      () => {on_resource_add_menu(resource_type);});
		menu.insert_into_menu("Subtract...", () => {on_resource_subtract_menu(resource_type);});
		// The clear row has a color tag and removes the whole amount with the DebugMenu source.
		menu.insert_into_menu("[BB0000]Clear " + resource_type_plural, () => {MonoBehaviourSingleton<PlayerResourceManager>.Instance.remove_all(resource_type, PlayerResourceSource.DebugMenu);} );
		
		open_sub_menu(menu);
	}
	
	//////////
	private void on_max_lives_iap_menu()
	{
		FunctionMenu menu = new FunctionMenu(on_max_lives_iap_menu, 1.0f);
		
		// Three states are checked in order: no valid product, already purchased (with a reset
		// option), and otherwise the A/B unlock index and the attempts left before the popup.
		ProductIAP product = LivesMaxIAP.Product;
		
		if (product == null)
		{
			menu.insert_into_menu("Unavailable::No Valid Product");
		}
		else if (MonoBehaviourSingleton<ProductManager>.Instance.HasPurchasedMaxLivesIAP)
		{
			menu.insert_into_menu("Unavailable::Already Purchased");
			menu.insert_into_menu("Reset Purchase History",  () => {MonoBehaviourSingleton<ProductManager>.Instance.debug_reset_purchase_history();});
		}
		else
		{
			menu.insert_into_menu(string.Format("RPI: {0}", ABVariables.LIVES_MAX_IAP_RPI.Value));
			menu.insert_into_menu(string.Format("Remaining Attempts (Popup): {0}", PopupLivesMaxIAP.LevelAttempts - Statistics.TotalAttempts));
			menu.insert_into_menu("Ready now", () => {PopupLivesMaxIAP.debug_auto_show_early();});
		}
		
		open_sub_menu(menu);
	}
	
	//////////
	private void on_regen_lives_menu()
	{
		FunctionMenu menu = new FunctionMenu(on_regen_lives_menu, 1.0f);
		
		// At max there is no regeneration timer, so only the count is shown.
		if (MonoBehaviourSingleton<PlayerResourceManager>.Instance.is_amount_maxed(PlayerResourceType.Lives))
		{
			menu.insert_into_menu("At Max: " + MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.Lives));
		}
		else
		{
			// DateLifeReady is converted to local time for display.
			DateTime date_ready = MonoBehaviourSingleton<PlayerResourceManager>.Instance.DateLifeReady.ToLocalTime();
			
			menu.insert_into_menu(string.Format("Ready: {0} {1}", date_ready.ToShortDateString(), date_ready.ToLongTimeString()));
			menu.insert_into_menu("Remaining: " + StringDefinitions.build_timer(MonoBehaviourSingleton<PlayerResourceManager>.Instance.SecondsUntilLifeReady));
			menu.insert_into_menu("Ready in 5:00",  () => {MonoBehaviourSingleton<PlayerResourceManager>.Instance.debug_ready_life_early(300.0f);});
			menu.insert_into_menu("Ready in 1:00",  () => {MonoBehaviourSingleton<PlayerResourceManager>.Instance.debug_ready_life_early(60.0f);});
			menu.insert_into_menu("Ready now",      () => {MonoBehaviourSingleton<PlayerResourceManager>.Instance.debug_ready_life_early(0.0f);});
		}
		
		open_sub_menu(menu);
	}
	
	//////////
	private void on_resource_add_menu(PlayerResourceType resource_type)
	{
		FunctionMenu menu = new FunctionMenu(() => {on_resource_add_menu(resource_type);});
		
		string resource_type_plural = StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE_PLURAL[resource_type];
		
		// The heading row shows the plural resource name and does nothing when clicked.
		menu.insert_into_menu(resource_type_plural);
		menu.insert_into_menu("+1",  () => {change_resource_amount(resource_type, 1);});
		menu.insert_into_menu("+10", () => {change_resource_amount(resource_type, 10);});

		// The larger steps are offered only for premium currency.
		if (resource_type == PlayerResourceType.CurrencyPremium)
		{
			menu.insert_into_menu("+100",         () => {change_resource_amount(resource_type, 100);});
			menu.insert_into_menu("+1,000",       () => {change_resource_amount(resource_type, 1000);});
			menu.insert_into_menu("+10,000",      () => {change_resource_amount(resource_type, 10000);});
			menu.insert_into_menu("+100,000,000", () => {change_resource_amount(resource_type, 100000000);});
		}
		
		open_sub_menu(menu);
	}
	
	//////////
	private void on_resource_subtract_menu(PlayerResourceType resource_type)
	{
		FunctionMenu menu = new FunctionMenu(() => {on_resource_subtract_menu(resource_type);});
		
		string resource_type_plural = StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE_PLURAL[resource_type];
		
		menu.insert_into_menu(resource_type_plural);
		// Negative deltas go through change_resource_amount, which removes their absolute value.
		menu.insert_into_menu("-1",  () => {change_resource_amount(resource_type, -1);});
		menu.insert_into_menu("-10", () => {change_resource_amount(resource_type, -10);});

		if (resource_type == PlayerResourceType.CurrencyPremium)
		{
			menu.insert_into_menu("-100",         () => {change_resource_amount(resource_type, -100);});
			menu.insert_into_menu("-1,000",       () => {change_resource_amount(resource_type, -1000);});
			menu.insert_into_menu("-10,000",      () => {change_resource_amount(resource_type, -10000);});
			menu.insert_into_menu("-100,000,000", () => {change_resource_amount(resource_type, -100000000);});
		}
		
		open_sub_menu(menu);
	}
	
	//////////
	private void on_ui_menu()
	{
		FunctionMenu menu = new FunctionMenu(on_ui_menu);
		
		// The gem sale popup is offered only while a sale is active.
		if (IAPHelper.IsSaleActive)
		{
			menu.insert_into_menu("Gem Sale",	() => {show_popup<PopupSaleCurrencyPremium>();});
		}
		
		menu.insert_into_menu("Rate Us",                    () => {show_popup<PopupRateUs>();});
		menu.insert_into_menu("Complete All Tutorials",     () => {MonoBehaviourSingleton<TutorialManager>.Instance.debug_toggle_all_tutorials(true, false);});
		menu.insert_into_menu("Reset All Tutorials",        () => {MonoBehaviourSingleton<TutorialManager>.Instance.debug_toggle_all_tutorials(false, false);});
		
		// These two rows call methods of this widget instead of a game manager.
		menu.insert_into_menu("Change Debug Anchor",        change_anchor);
		menu.insert_into_menu("Hide Widget",                toggle_visibility);
		
		open_sub_menu(menu);
	}
	
	//////////
	private void show_popup<T>() where T : PopupBase
	{
		// The popup is looked up by type. If PopupManager returns null, nothing is shown and the
		// list stays open.
		PopupBase popup = MonoBehaviourSingleton<PopupManager>.Instance.get<T>();
		
		if (popup != null)
		{
			popup.show();
			close_popup_list();
		}
	}
	
	//////////
	private void on_automation_menu()
	{
		FunctionMenu menu = new FunctionMenu(on_automation_menu);
		
		// While automation runs, the row carries a color tag and selecting it stops automation;
		// otherwise selecting it only closes the list.
		if (GameplayAutomation.Instance.Active)
		{
			menu.insert_into_menu("[92CD00]Automate", () => {GameplayAutomation.Instance.stop();});
		}
		else
		{
			menu.insert_into_menu("Automate", close_popup_list);
		}
		
		// Each automation flag row shows the active color when its flag is on and flips the flag
		// on click.
		menu.insert_into_menu((GameplayAutomation.Instance.DismissUI 		? COLOR_ACTIVE : string.Empty) + "Dismiss UI",       		() => {GameplayAutomation.Instance.DismissUI = !GameplayAutomation.Instance.DismissUI;});
		menu.insert_into_menu((GameplayAutomation.Instance.UseMorannon 		? COLOR_ACTIVE : string.Empty) + "Morannon",         		() => {GameplayAutomation.Instance.UseMorannon = !GameplayAutomation.Instance.UseMorannon;});
		menu.insert_into_menu((GameplayAutomation.Instance.PurchaseBalls 	? COLOR_ACTIVE : string.Empty) + "Purchase Balls",         () => {GameplayAutomation.Instance.PurchaseBalls = !GameplayAutomation.Instance.PurchaseBalls;});
		menu.insert_into_menu((GameplayAutomation.Instance.UsePowerUps 		? COLOR_ACTIVE : string.Empty) + "Use Power Ups",           () => {GameplayAutomation.Instance.UsePowerUps = !GameplayAutomation.Instance.UsePowerUps;});
		menu.insert_into_menu((GameplayAutomation.Instance.UseTigersBlood 	? COLOR_ACTIVE : string.Empty) + "Use Tigers Blood",        () => {GameplayAutomation.Instance.UseTigersBlood = !GameplayAutomation.Instance.UseTigersBlood;});
		menu.insert_into_menu((GameplayAutomation.Instance.PerformSeppuku	? COLOR_ACTIVE : string.Empty) + "Perform Seppuku",      	() => {GameplayAutomation.Instance.PerformSeppuku = !GameplayAutomation.Instance.PerformSeppuku;});
		menu.insert_into_menu((GameplayAutomation.Instance.RepeatLevel 		? COLOR_ACTIVE : string.Empty) + "Repeat Level",      		() => {GameplayAutomation.Instance.RepeatLevel = !GameplayAutomation.Instance.RepeatLevel;});
		menu.insert_into_menu((GameplayAutomation.Instance.DebugSprites 	? COLOR_ACTIVE : string.Empty) + "Display Debug Sprites",  () => {GameplayAutomation.Instance.DebugSprites = !GameplayAutomation.Instance.DebugSprites;});
		
		menu.insert_into_menu("Time...",         on_time_menu);
		
		open_sub_menu(menu);
	}

	//////////
	private void on_statistics_menu()
	{
		FunctionMenu menu = new FunctionMenu(on_statistics_menu);
		
		// Read-only rows; each selection only rebuilds them with current values.
		menu.insert_into_menu("Total Level Attempts: " + Statistics.TotalAttempts.ToString("N0"));
		menu.insert_into_menu("Stars: " + LevelManager.Instance.ScoreTiersEarned.ToString("N0"));
		menu.insert_into_menu("Total Play Time: "      + StringDefinitions.build_timer(Statistics.TotalPlayTime));
		menu.insert_into_menu(StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE_PLURAL[PlayerResourceType.CurrencyPremium] + " Acquired: " + Statistics.get_num_acquired(PlayerResourceType.CurrencyPremium).ToString("N0"));
		menu.insert_into_menu("Daily Gifts Acquired: " + Statistics.NumDailyGiftCollected.ToString("N0"));
		menu.insert_into_menu("Incent Power Ups: "     + Statistics.NumIncentPowerUpActivated.ToString("N0"));
		menu.insert_into_menu("Loot Aquired: "         + Statistics.NumLootAquired.ToString("N0"));
		// P1 formats a ratio as a percentage with one decimal, so 0.256 shows as 25.6 % (spacing
		// depends on culture).
		menu.insert_into_menu("% Loot Aquired: "       + Statistics.PercentLootAquired.ToString("P1"));
		menu.insert_into_menu("% EoLC Loot Aquired: "  + Statistics.PercentLevelCelebrationLootAquired.ToString("P1"));
		menu.insert_into_menu("Total Power Up Time: "  + StringDefinitions.build_timer(Statistics.TotalPowerUpTime));
		menu.insert_into_menu("Balls Lost: "           + Statistics.NumBallsLost.ToString("N0"));
		menu.insert_into_menu("Avg Lost Ball Lifetime: " + Statistics.AverageLostBallLifetime.ToString("F1"));
		// The purchase count comes from the LevelBalls product, variant One.
		menu.insert_into_menu("Extra Balls Purchased: " + MonoBehaviourSingleton<ProductManager>.Instance.get_product(PlayerResourceType.LevelBalls, ProductStandardPlayerResource.Variant.One).NumPurchases.ToString("N0"));
		menu.insert_into_menu("Avg Paddle Hits / Ball: " + Statistics.AveragePaddleBouncesPerBall.ToString("F2"));
		menu.insert_into_menu("Avg Dmg / Normal Ball: " + Statistics.AverageDamagePerNormalBall.ToString("F2"));
		menu.insert_into_menu("Avg Dmg / Fireball: " + Statistics.AverageDamagePerFireBall.ToString("F2"));
		menu.insert_into_menu("Avg Dmg / Lightning Ball: " + Statistics.AverageDamagePerLightningBall.ToString("F2"));
		menu.insert_into_menu("Avg Dmg / Barrel: " + Statistics.AverageDamagePerExplosiveBarrel.ToString("F2"));
		
		menu.insert_into_menu("Power Ups...", on_power_up_statistics_menu);
		
		// Per-level statistics are offered only while a level is loaded.
		if (LevelManager.Instance.CurrentLevel != null)
		{
			menu.insert_into_menu("Level Statistics...",     	on_level_statistics_menu);
		}
		
		open_sub_menu(menu);
	}
	
	//////////
	private void on_level_statistics_menu()
	{
		FunctionMenu menu = new FunctionMenu(on_level_statistics_menu);
		
		// Every row reads CurrentLevelDefinition; on_statistics_menu offers this menu only inside
		// a level.
		menu.insert_into_menu("Times Completed: " + Statistics.get_times_completed(LevelManager.Instance.CurrentLevelDefinition));
		menu.insert_into_menu("Play Time: "       + StringDefinitions.build_timer(Statistics.get_play_time(LevelManager.Instance.CurrentLevelDefinition)));
		menu.insert_into_menu("High Score: "      + LevelManager.Instance.CurrentLevelDefinition.Score.ToString("N0"));
		menu.insert_into_menu("Balls Lost: "      + Statistics.get_num_balls_lost(LevelManager.Instance.CurrentLevelDefinition).ToString("N0"));
		menu.insert_into_menu("Assist Points: "   + Statistics.get_assist_points(LevelManager.Instance.CurrentLevelDefinition).ToString("N0"));
		
		open_sub_menu(menu);
	}
	
	//////////
	private void on_power_up_statistics_menu()
	{
		FunctionMenu menu = new FunctionMenu(on_power_up_statistics_menu);
		
		// Uses the same power-up range as on_resource_power_up_menu, showing each type's spent
		// count as its activations.
		foreach (PlayerResourceType type in Enum.GetValues(typeof(PlayerResourceType)))
		{
			if (type <= PlayerResourceType._POWER_UP_START)
			{
				continue;
			}

			menu.insert_into_menu(StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE_PLURAL[type] + " Activated: " + Statistics.get_num_spent(type).ToString("N0"));
		}
		
		open_sub_menu(menu);
	}
	
	//////////
	private void on_info_menu()
	{
		FunctionMenu menu = new FunctionMenu(on_info_menu);
		
		// Each toggle row has the active color when its provider is registered. FPS is checked by
		// get_fps_info, and Interstitials only by the placement provider, though its toggle also
		// handles the status provider.
		menu.insert_into_menu("Clear Info", clear_info);
		menu.insert_into_menu((m_info_functions.Contains(get_item_count_info)       ? COLOR_ACTIVE : string.Empty) + "Items Count", toggle_item_count_info);
		menu.insert_into_menu((m_info_functions.Contains(get_date_time_info)        ? COLOR_ACTIVE : string.Empty) + "DateTime",    toggle_date_time_info);
		menu.insert_into_menu((m_info_functions.Contains(get_fps_info)              ? COLOR_ACTIVE : string.Empty) + "FPS",         toggle_fps_info);
		menu.insert_into_menu((m_info_functions.Contains(get_interstitial_placement_info) ? COLOR_ACTIVE : string.Empty) + "Interstitials",  toggle_interstitial_info);
		
		open_sub_menu(menu);
	}
	
	//////////
	private void on_ad_manager_menu()
	{
		FunctionMenu menu = new FunctionMenu(on_ad_manager_menu, 1.0f);
		
		// Interstitial details are listed only when the A/B availability flag is on.
		if(ABVariables.INTERSTITIAL_AVAILABILITY.Value)
		{
			// Remaining cooldown is max(0, cooldown - elapsed): 60 and 45 give 15.0, and 60 and 90
			// give 0.0.
			float interstitial_cooldown = Mathf.Max(0.0f, AdManager.Instance.InterstitialCooldownSeconds - AdManager.Instance.SecondsSinceLastInterstitial);
			
			menu.insert_into_menu("Interstitial Cooldown: " + interstitial_cooldown.ToString("0.0"));
			menu.insert_into_menu("Idle Interstitial: " + AdManager.Instance.IdleInterstitialTimeRemainingSeconds.ToString("0.0"));
			menu.insert_into_menu("Last Placement: " + AdManager.Instance.LastPlacementName);
			menu.insert_into_menu("Last Status: " + AdManager.Instance.LastStatus);
			menu.insert_into_menu("Levels Attempted: " + AdManager.Instance.LevelsAttempted);
			menu.insert_into_menu("Levels Completed: " + AdManager.Instance.LevelsCompleted);
			menu.insert_into_menu("Skip Cooldown", () => {});
			// Requests a Debug-placement interstitial through AdManager, with the second argument
			// set to true.
			menu.insert_into_menu("Request Interstitial", () => {AdManager.Instance.request_interstitial(InterstitialPlacement.Debug, true);});
		}
		else
		{
			menu.insert_into_menu("Interstitials Not Available", () => {});
		}
		
		menu.insert_into_menu("Force Show Interstitial", () => {});
		
		open_sub_menu(menu);
	}

	//////////
	private void on_cloud_save_menu()
	{
		FunctionMenu menu = new FunctionMenu(on_cloud_save_menu);

		// One row per save type in GCCloudSaveManager.header. ids is declared inside the loop, so
		// each row captures its own list.
		Dictionary<string, List<int>> header = GCCloudSaveManager.header;

		foreach (var key in header.Keys)
		{
			var ids = header[key];

			menu.insert_into_menu("Save Type: " + key, () => {on_cloud_save_ids_menu(key, ids);});
		}

		menu.insert_into_menu("Post (Save)", () => {BoACloudSaveManager.post();});

		string last_facebook_id = BoACloudSaveManager.LastPostedFacebookId;

		// Last ID and Clear User Data appear only when LastPostedFacebookId is non-empty.
		if (!string.IsNullOrEmpty(last_facebook_id))
		{
			menu.insert_into_menu("Last ID: " + last_facebook_id);
			menu.insert_into_menu("Clear User Data", clear_user_data);
		}

		open_sub_menu(menu);
	}

	private void clear_user_data()
	{
		// Wraps the single last posted ID in a list for GCCloudDataHandler.clear_user_data.
		List<string> rmv_userids = new List<string>();

		rmv_userids.Add(BoACloudSaveManager.LastPostedFacebookId); 

		GCCloudDataHandler.clear_user_data(rmv_userids);
	}

	private void on_cloud_save_ids_menu(string save_type, List<int> ids)
	{
		FunctionMenu menu = new FunctionMenu(() => {on_cloud_save_ids_menu(save_type, ids);});

		// Each id is read as seconds after UNIX_EPOCH for its date label, so 86400 shows the date
		// one day after the epoch. Selecting a row loads that save for the current user.
		foreach (int id in ids)
		{
			menu.insert_into_menu(string.Format("ID: {0} Date: {1} ", id, DateTimeUtilities.UNIX_EPOCH.AddSeconds(id).ToLongDateString()), () => {GCCloudSaveManager.load_save_state(GCFacebookManager.Instance.CurrentUser.Id, save_type, id);});
		}

		open_sub_menu(menu);
	}

	//////////
	private void on_cross_promo_menu()
	{
		FunctionMenu menu = new FunctionMenu(on_cross_promo_menu);
		
		// Builds a URL prefix from a fixed host, the lowercased game name and a slash. The URL
		// rows below show only the part after that prefix.
		string url_header = string.Format("{0}{1}/", "http://crosspromo-s3.example/", CrossPromo.GameName.ToLower());

		// The package name row opens the list of alternatives.
		menu.insert_into_menu(CrossPromo.PackageName, on_cross_promo_package_name_menu);
		menu.insert_into_menu("http://crosspromo-s3.example/");
		menu.insert_into_menu(CrossPromo.ButtonURL.Replace(url_header, string.Empty));
		menu.insert_into_menu(CrossPromo.PopupURL.Replace(url_header, string.Empty));
		menu.insert_into_menu(CrossPromo.MarketFilename.Replace(url_header, string.Empty));
		menu.insert_into_menu(CrossPromo.MarketURL);
		
		open_sub_menu(menu);
	}
	
	//////////
	private void on_cross_promo_package_name_menu()
	{
		FunctionMenu menu = new FunctionMenu(on_cross_promo_package_name_menu);
		
		// Label-only rows; duplicate package names collapse into one row.
		for (int i = 0; i < CrossPromo.PackageNameList.Length; ++i)
		{
			string package_name = CrossPromo.PackageNameList[i];
			menu.insert_into_menu(package_name);
		}
		
		open_sub_menu(menu);
	}

	//////////
	private void on_daily_gift_menu()
	{
		FunctionMenu menu = new FunctionMenu(on_daily_gift_menu, 1.0f);

		// Ready time is shown in local time, and the 1-second refresh keeps the countdown moving.
		DateTime date_ready = PopupDailyGift.DateGiftReady.ToLocalTime();
		menu.insert_into_menu("Daily Gifts Acquired: " + Statistics.NumDailyGiftCollected.ToString("N0"));
		menu.insert_into_menu(string.Format("Ready: {0} {1}", date_ready.ToShortDateString(), date_ready.ToLongTimeString()));
		menu.insert_into_menu("Remaining: " + StringDefinitions.build_timer(PopupDailyGift.SecondsUntilGiftReady));
		// The buttons pass the seconds that should remain: 300, 60 or 0.
		menu.insert_into_menu("Ready in 5:00",  () => {PopupDailyGift.debug_ready_gift_early(300.0f);});
		menu.insert_into_menu("Ready in 1:00",  () => {PopupDailyGift.debug_ready_gift_early(60.0f);});
		menu.insert_into_menu("Ready now",      () => {PopupDailyGift.debug_ready_gift_early(0.0f);});
		
		open_sub_menu(menu);
	}
	
	//////////
	private void on_facebook_menu()
	{
		FunctionMenu menu = new FunctionMenu(on_facebook_menu, 1.0f);
		
		// Falls back to the text "Null" when there is no CurrentUser.
		string user_name = GCFacebookManager.Instance.CurrentUser != null ? GCFacebookManager.Instance.CurrentUser.Name : "Null";
		
		menu.insert_into_menu("Initialized: " + GCFacebookManager.Instance.IsInitialized.ToString());
		
		// Logged-in users get IDs, invite and request counters, and Logout; otherwise only Login
		// is offered.
		if (GCFacebookManager.Instance.IsLoggedIn)
		{
			menu.insert_into_menu("App ID: " + FB.AppId);
			menu.insert_into_menu("User ID: " + FB.UserId);
			menu.insert_into_menu("User: " + user_name);
			
			menu.insert_into_menu("Invites Sent: " + MonoBehaviourSingleton<SocialManager>.Instance.NumInviteSent);
			menu.insert_into_menu("Invites Remaining: " + MonoBehaviourSingleton<SocialManager>.Instance.NumRemainingInvites);
			
			menu.insert_into_menu("Requests Sent: " + MonoBehaviourSingleton<SocialManager>.Instance.NumRequestSent);
			menu.insert_into_menu("Requests Remaining: " + MonoBehaviourSingleton<SocialManager>.Instance.NumRemainingRequests);
			
			// The friends row appears only after the friends list has loaded, and its label
			// carries the friend count.
			if (GCFacebookManager.Instance.FriendsLoaded)
			{
				menu.insert_into_menu(string.Format("Friends ({0})...", GCFacebookManager.Instance.Friends.Count), on_friends_menu);
			}
			
			menu.insert_into_menu("Logout", () => {GCFacebookManager.Instance.logout();});
		}
		else
		{
			menu.insert_into_menu("Login", () => {GCFacebookManager.Instance.login();});
		}
		
		menu.insert_into_menu("Delete Saved Data", () => {MonoBehaviourSingleton<SocialManager>.Instance.debug_delete_save_data();});
		
		open_sub_menu(menu);
	}

	//////////
	private void on_leanplum_menu()
	{
		FunctionMenu menu = new FunctionMenu(on_leanplum_menu);

		List<ABTestManager.ABVariableData> variable_data = ABTestManager.all_ab_variable_data;

		// One row per A/B variable. variable is declared inside the loop, so each row opens its
		// own data.
		for (int i = 0; i < variable_data.Count; i++)
		{
			var variable = variable_data[i];

			menu.insert_into_menu(variable.LeanplumName, () => {on_leanplum_variable_menu(variable);});
		}

		open_sub_menu(menu);
	}

	//////////
	private void on_leanplum_variable_menu(ABTestManager.ABVariableData variable_data)
	{
		FunctionMenu menu = new FunctionMenu(() => {on_leanplum_variable_menu(variable_data);});

		// Shows the dashboard name and value, a colored divider, then the local name and value.
		// The different prefixes keep identical values in the two blocks from collapsing as
		// duplicate labels.
		menu.insert_into_menu("Dashboard:");
		menu.insert_into_menu(variable_data.LeanplumName);
		print_data(menu, variable_data.LeanplumValue, " => ");

		menu.insert_into_menu("[BB0000]-------");

		menu.insert_into_menu("Local:");
		menu.insert_into_menu(variable_data.LocalName);
		print_data(menu, variable_data.LocalValue, " -> ");

		open_sub_menu(menu);
	}

	//////////
	private void print_data(FunctionMenu menu, object raw_data, string prefix = "")
	{
		// A string becomes one row per line, an array one row per element, and anything else one
		// row via ToString. raw_data and array elements must be non-null, because a null skips
		// both type checks and reaches ToString. Repeated lines with the same prefix show once,
		// since duplicate labels are dropped.
		if (raw_data is string)
		{
			string data = raw_data as string;
			var lines = data.Split('\n');
			for (int i = 0; i < lines.Length; i++)
			{
				menu.insert_into_menu(prefix + lines[i]);
			}
		}
		else if (raw_data is object[])
		{
			object[] data = raw_data as object[];
			for (int i = 0; i < data.Length; i++)
			{
				menu.insert_into_menu(prefix + data[i].ToString());
			}
		}
		else
		{
			menu.insert_into_menu(prefix + raw_data.ToString());
		}
	}
	
	//////////
	private void on_friends_menu()
	{
		FunctionMenu menu = new FunctionMenu(on_friends_menu);
		
		// One label-only row per friend; friends with the same name share one row.
		foreach (GCFacebookFriend friend in GCFacebookManager.Instance.Friends)
		{
			menu.insert_into_menu(friend.Name);
		}
		
		open_sub_menu(menu);
	}
	
	//////////
	private void on_system_menu()
	{
		FunctionMenu menu = new FunctionMenu(on_system_menu);
		
		menu.insert_into_menu("Time...", on_time_menu);
		menu.insert_into_menu("Session...", on_session_menu);
		menu.insert_into_menu("IDs...", on_ids_menu);
		menu.insert_into_menu("Info...", on_info_menu);
		
		// The row has the active color while flushing is allowed, and each click flips
		// Main.IsFlushingAllowed.
		menu.insert_into_menu(string.Format("{0}Allow Flushing: {1}", Main.IsFlushingAllowed ? COLOR_ACTIVE : string.Empty, Main.IsFlushingAllowed), () => {Main.IsFlushingAllowed = !Main.IsFlushingAllowed;});
		// The method group binds to the ResourceManager instance found when the menu is built, not
		// when the row is clicked.
		menu.insert_into_menu("Flush Now!",         MonoBehaviourSingleton<ResourceManager>.Instance.flush);
		menu.insert_into_menu("Save",               () => {MonoBehaviourSingleton<Main>.Instance.debug_save();});
		
		// Creates a new GameObject carrying DebugDataWipe, which performs the work.
		menu.insert_into_menu("Delete Data & Quit", () => {(new GameObject()).AddComponent<DebugDataWipe>();});
		
		open_sub_menu(menu);
	}

	//////////
	private void on_time_menu()
	{
		FunctionMenu menu = new FunctionMenu(on_time_menu, 1.0f);
		
		menu.insert_into_menu("Time Scale: " + Time.timeScale.ToString("0.00"));
		// Default sets exactly 1.0 without the clamp. Max and Min reach the bounds: 1.0 + 10
		// clamps to 10, and 1.0 - 10 clamps to 0.1.
		menu.insert_into_menu("Default", () => {Time.timeScale = 1.0f;});
		menu.insert_into_menu("Max", () => {change_time_scale(TIME_SCALE_MAX);});
		menu.insert_into_menu("Min", () => {change_time_scale(-TIME_SCALE_MAX);});
		
		menu.insert_into_menu("+ 1.0", () => {change_time_scale(1.0f);});
		menu.insert_into_menu("- 1.0", () => {change_time_scale(-1.0f);});
		
		menu.insert_into_menu("+ 0.1", () => {change_time_scale(TIME_SCALE_MIN);});
		menu.insert_into_menu("- 0.1", () => {change_time_scale(-TIME_SCALE_MIN);});
		
		open_sub_menu(menu);
	}
	
	//////////
	private void on_session_menu()
	{
		FunctionMenu menu = new FunctionMenu(on_session_menu);
		
		menu.insert_into_menu("Session: " + Main.Session);
		
		// Add and Subtract open submenus of fixed steps; Clear passes the negated current Session
		// to debug_change_session.
		menu.insert_into_menu("Add...", () => {on_session_add_menu();});
		menu.insert_into_menu("Subtract...", () => {on_session_subtract_menu();});
		menu.insert_into_menu("[BB0000]Clear", () => {Main.debug_change_session(-Main.Session);});
		
		open_sub_menu(menu);
	}
	
	//////////
	private void on_session_add_menu()
	{
		FunctionMenu menu = new FunctionMenu(on_session_add_menu);
		
		menu.insert_into_menu("Session: " + Main.Session);
		menu.insert_into_menu("+1", () => {Main.debug_change_session(1);});
		menu.insert_into_menu("+10", () => {Main.debug_change_session(10);});
		menu.insert_into_menu("+100", () => {Main.debug_change_session(100);});
		menu.insert_into_menu("+1,000", () => {Main.debug_change_session(1000);});

		open_sub_menu(menu);
	}
	
	//////////
	private void on_session_subtract_menu()
	{
		FunctionMenu menu = new FunctionMenu(on_session_subtract_menu);
		
		menu.insert_into_menu("Session: " + Main.Session);
		menu.insert_into_menu("-1", () => {Main.debug_change_session(-1);});
		menu.insert_into_menu("-10", () => {Main.debug_change_session(-10);});
		menu.insert_into_menu("-100", () => {Main.debug_change_session(-100);});
		menu.insert_into_menu("-1,000", () => {Main.debug_change_session(-1000);});

		open_sub_menu(menu);
	}
	
	//////////
	private void on_ids_menu()
	{
		FunctionMenu menu = new FunctionMenu(on_ids_menu);
		
		// Label-only rows listing the advertiser, vendor and FB identifiers.
		menu.insert_into_menu("Advertiser ID: " + Main.AdvertiserID);
		menu.insert_into_menu("Vendor ID: " + DeviceUtilities.vendor_id);
		menu.insert_into_menu("FB App ID: " + FB.AppId);
		menu.insert_into_menu("FB User ID: " + FB.UserId);
		
		open_sub_menu(menu);
	}
	
	//////////
	private void on_sale_currency_premium_menu()
	{
		FunctionMenu menu = new FunctionMenu(on_sale_currency_premium_menu, 1.0f);
		
		// An active sale shows its countdown and end buttons. Otherwise the menu shows the gem
		// count against the activation threshold, for example "Gems Count: 120/500", and a button
		// to apply the conditions.
		if (IAPHelper.IsSaleActive)
		{
			menu.insert_into_menu("Remaining: " + StringDefinitions.build_timer(SaleCurrencyPremiumBase.TimeRemainingSeconds));
			menu.insert_into_menu("End in 5:00",        () => {SaleCurrencyPremiumBase.debug_end_early(300.0f);});
			menu.insert_into_menu("End in 1:00",        () => {SaleCurrencyPremiumBase.debug_end_early(60.0f);});
			menu.insert_into_menu("End now",            () => {SaleCurrencyPremiumBase.debug_end_early(0.0f);});
		}
		else
		{
			menu.insert_into_menu(string.Format("Gems Count: {0}/{1}", MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.CurrencyPremium), ABVariables.SALE_ACTIVATION_CURRENCY_PREMIUM.Value));
			menu.insert_into_menu("Apply Conditions", () => {SaleCurrencyPremiumBase.debug_apply_conditions();});
		}
		
		// Process Sales is listed in both states.
		menu.insert_into_menu("Process Sales", IAPHelper.process_sales);
		
		open_sub_menu(menu);
	}
	
	//////////
	private void on_starter_pack_menu()
	{
		FunctionMenu menu = new FunctionMenu(on_starter_pack_menu, 1.0f);
		
		int level_index = LevelManager.Instance.CurrentProgressionIndex;
		
		// The auto-show countdown appears only when the pack is available and the progression
		// index has reached the popup threshold. Otherwise the menu shows either the purchased
		// note or the three A/B thresholds.
		if (StarterPack.IsAvailable && level_index >= ABVariables.STARTER_POPUP_STARTER_PACK_RPI.Value)
		{
			DateTime date_ready = PopupStarterPack.DateAutoShow.ToLocalTime();
			
			menu.insert_into_menu(string.Format("Auto Show: {0} {1}", date_ready.ToShortDateString(), date_ready.ToLongTimeString()));
			menu.insert_into_menu("Remaining: " + StringDefinitions.build_timer(PopupStarterPack.SecondsUntilAutoShow));
			menu.insert_into_menu("Ready in 5:00",  () => {PopupStarterPack.debug_auto_show_early(300.0f);});
			menu.insert_into_menu("Ready in 1:00",  () => {PopupStarterPack.debug_auto_show_early(60.0f);});
			menu.insert_into_menu("Ready now",      () => {PopupStarterPack.debug_auto_show_early(0.0f);});
		}
		else if (MonoBehaviourSingleton<ProductManager>.Instance.HasPurchasedProductIAP)
		{
			menu.insert_into_menu("Unavailable::HasPurchasedProductIAP");
		}
		else
		{
			menu.insert_into_menu("Popup RPI: "         + ABVariables.STARTER_POPUP_STARTER_PACK_RPI.Value);
			menu.insert_into_menu("Map Button RPI: "    + ABVariables.STARTER_SCREEN_MAP_RPI.Value);
			menu.insert_into_menu("Shop RPI: "          + ABVariables.STARTER_POPUP_CURRENCY_PREMIUM_RPI.Value);
		}
		
		// Resetting the purchase history is offered in every state.
		menu.insert_into_menu("Reset Purchase History", () => {StarterPack.Product.debug_reset_purchase_history();});
		
		open_sub_menu(menu);
	}
	
	//////////
	private void change_time_scale(float delta)
	{
		// Clamped to 0.1..10, so time never stops: 0.1 - 0.1 = 0.0 becomes 0.1, and 9.5 + 1.0
		// becomes 10.
		Time.timeScale = Mathf.Clamp(Time.timeScale + delta, TIME_SCALE_MIN, TIME_SCALE_MAX);
	}
	
	//////////
	private void tigers_blood()
	{
		// Outside a level nothing happens; inside one, the list closes after the short delay.
		if (LevelManager.Instance.CurrentLevel == null)
		{
			return;
		}
		
		close_popup_list();
	}
	
	//////////
	private void spawn_loot(PlayerResourceType player_resource_type)
	{
		// Drops at EdgeTop's position, moved by a random x between -3 and 3 and down by 1. EdgeTop
		// belongs to the loaded level, and the loot menu exists only inside a level.
		Vector3 drop_position  = LevelManager.Instance.EdgeTop.transform.position + new Vector3(UnityEngine.Random.Range(-3.0f, 3.0f), -1.0f);
		
		LootManager.Instance.spawn_random(player_resource_type, drop_position, SpawnSource.Debug);
	}
	
	//////////
	private void change_resource_amount(PlayerResourceType resource_type, int delta)
	{
		// Positive deltas add. Zero and negative deltas go to remove_amount with their absolute
		// value, so 0 removes 0.
		if (delta > 0)
		{
			MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(resource_type, delta, PlayerResourceSource.DebugMenu);
		}
		else
		{
			MonoBehaviourSingleton<PlayerResourceManager>.Instance.remove_amount(resource_type, Mathf.Abs(delta), PlayerResourceSource.DebugMenu);
		}
		// After the change, PopupManager gets a chance to show any pending popups.
		MonoBehaviourSingleton<PopupManager>.Instance.show_pending_popups();
	}
	
	//////////
	private void set_resource_amount(PlayerResourceType resource_type, int amount)
	{
		// Sets an absolute amount, then shows pending popups the same way change_resource_amount
		// does.
		MonoBehaviourSingleton<PlayerResourceManager>.Instance.set_amount(resource_type, amount, PlayerResourceSource.DebugMenu);
		MonoBehaviourSingleton<PopupManager>.Instance.show_pending_popups();
	}
	
	//////////
	private void load_level(LevelDefinition level_definition)
	{
		// Loading needs at least one life. Without one, the max-lives IAP popup shows if it is
		// pending, otherwise the lives popup shows, and no level loads.
		if (!MonoBehaviourSingleton<PlayerResourceManager>.Instance.has_amount(PlayerResourceType.Lives, 1))
		{
			if (!PopupLivesMaxIAP.show_if_pending() )
			{
				MonoBehaviourSingleton<PopupManager>.Instance.get<PopupLives>().show();
			}
			
			return;
		}
		
		// A null PendingLevel after prep_level is treated as invalid data, and an error popup
		// shows the definition's ToString.
		MonoBehaviourSingleton<LevelManager>.Instance.prep_level(level_definition);
		
		if (MonoBehaviourSingleton<LevelManager>.Instance.PendingLevel == null)
		{
			MonoBehaviourSingleton<PopupManager>.Instance.get<PopupGenericMessage>().show("Error", string.Format("Invalid data:\n\n{0}", level_definition.ToString()));
			return;
		}
		
		// PopupLevelReady takes over from here, and show_popup also closes the list.
		show_popup<PopupLevelReady>();
	}
	
	//////////
	private void set_level_progression_index(LevelDefinition level_definition)
	{
		// Sets the progression index to the definition's internal Index, not its DisplayIndex.
		LevelManager.Instance.debug_set_current_progression_index(level_definition.Index);
	}

	//////////
	private void toggle_fps_info()
	{
		// Unity's null check reports a destroyed component as null, so after Destroy has taken
		// effect the next toggle adds a fresh counter.
		if (m_fps_counter == null)
		{
			m_fps_counter = gameObject.AddComponent<FPSCounter>();
			
			// The three FPS lines are added together, in this order, under the overlay's existing
			// lines.
			add_info_tracking(get_fps_info);
			add_info_tracking(get_average_fps_info);
			add_info_tracking(get_lowest_fps_info);
		}
		else
		{
			// The providers are removed before the counter is destroyed, so Update stops reading
			// it.
			remove_info_tracking(get_fps_info);
			remove_info_tracking(get_average_fps_info);
			remove_info_tracking(get_lowest_fps_info);
			
			GameObject.Destroy(m_fps_counter);
		}
	}
	
	//////////
	private string get_fps_info()
	{
		return "Fps: " + m_fps_counter.FPS.ToString("f2");
	}
	
	//////////
	private string get_average_fps_info()
	{
		return "Avg: " + m_fps_counter.AverageFPS.ToString("f2");
	}
	
	//////////
	private string get_lowest_fps_info()
	{
		// float.MaxValue is taken to mean no low sample yet, and shows as waiting.
		if (m_fps_counter.LowestFPS == float.MaxValue)
		{
			return "Low: Waiting";
		}
		
		return "Low: " + m_fps_counter.LowestFPS.ToString("f2");
	}
	
	//////////
	private void toggle_item_count_info()
	{
		if (m_info_functions.Contains(get_item_count_info))
		{
			remove_info_tracking(get_item_count_info);
		}
		else
		{
			add_info_tracking(get_item_count_info);
		}
	}

	//////////
	private string get_item_count_info()
	{
		// Counts WorldObjectManager's spawned objects for Vitality.Invulnerable.
		return "Items: " + MonoBehaviourSingleton<WorldObjectManager>.Instance.get_spawned_object_count(Vitality.Invulnerable);
	}
	
	//////////
	private void toggle_date_time_info()
	{
		if (m_info_functions.Contains(get_date_time_info))
		{
			remove_info_tracking(get_date_time_info);
		}
		else
		{
			add_info_tracking(get_date_time_info);
		}
	}
	
	//////////
	private string get_date_time_info()
	{
		// Main.LastConfirmedDate is converted to local time and split over two lines.
		DateTime dt = Main.LastConfirmedDate.ToLocalTime();
		
		return string.Format("Last Confirmed Date:\n{0} {1}", dt.ToShortDateString(), dt.ToLongTimeString());
	}
	
	//////////
	private void toggle_interstitial_info()
	{
		// Placement and status providers are switched together, keyed on whether the placement
		// provider is registered.
		if (m_info_functions.Contains(get_interstitial_placement_info))
		{
			remove_info_tracking(get_interstitial_placement_info);
			remove_info_tracking(get_interstitial_status_info);
		}
		else
		{
			add_info_tracking(get_interstitial_placement_info);
			add_info_tracking(get_interstitial_status_info);
		}
	}

	//////////
	private string get_interstitial_placement_info()
	{
		return "Last Placement: " + MonoBehaviourSingleton<AdManager>.Instance.LastPlacementName;
	}
	
	//////////
	private string get_interstitial_status_info()
	{
		return "Last Status: " + MonoBehaviourSingleton<AdManager>.Instance.LastStatus;
	}

	//////////////////////////////////////////////////////////////////////////
	/// help functions
	//////////////////////////////////////////////////////////////////////////
	private void change_anchor()
	{
		// The secondary anchor takes the old primary side, and the primary flips. From BottomLeft
		// the primary moves to BottomRight with the secondary on BottomLeft; from any other side
		// the primary goes to BottomLeft.
		m_anchor_secondary.side = m_anchor_primary.side;
		
		if (m_anchor_primary.side == UIAnchor.Side.BottomLeft)
		{
			m_anchor_primary.side = UIAnchor.Side.BottomRight;
		}
		else
		{
			m_anchor_primary.side = UIAnchor.Side.BottomLeft;
		}
				
		// The list is closed while its local x is mirrored, then reposition_info follows the new
		// secondary side.
		m_popup_list.Close();
		m_popup_list.transform.localPosition = new Vector3(-m_popup_list.transform.localPosition.x, m_popup_list.transform.localPosition.y, 0.0f);
		reposition_info();
		
		// Only the primary side is saved; init rebuilds the secondary side from it.
		SaveSystem.set_enum(ANCHOR_SAVE_KEY, m_anchor_primary.side);
	}
	
	//////////
	private void reposition_info()
	{
		// With the secondary anchor on BottomRight, x = -(background width + background local x),
		// so width 200 and x 10 give -210, pulling the label in from the right edge. Any other
		// side gives 0.
		m_label_info.transform.localPosition = new Vector3(m_anchor_secondary.side == UIAnchor.Side.BottomRight ? -m_background_info.width - m_background_info.transform.localPosition.x : 0.0f, 0.0f, 0.0f);
	}

	//////////
	private void close_popup_list()
	{
		// Waits TIME_SCALE_MIN (0.1) through GameHelper.wait_to_call, then hides both arrows and
		// closes the list.
		GameHelper.wait_to_call(this, () =>
		{
			NGUITools.SetActive(m_button_up, false);
			NGUITools.SetActive(m_button_down, false);
			m_popup_list.Close();
		}, TIME_SCALE_MIN, false);
	}
	
	//////////
	private void set_current_menu(FunctionMenu menu)
	{
		// The main menu is recognised by delegate equality between Populate and create_main_menu.
		m_current_menu = menu;
		
		// The back key is added only once. The ContainsKey guard matters because going back reuses
		// stored instances that already hold it.
		if (!m_current_menu.FunctionDictionary.ContainsKey(BACK_SELECTION) && m_current_menu.Populate != create_main_menu)
		{
			m_current_menu.insert_into_menu(BACK_SELECTION, go_back_a_menu);
		}

		// The visible items are rebuilt from scratch on every call from the current page position.
		m_popup_list.items = new List<string>();
		var function_names = new List<string>(m_current_menu.FunctionDictionary.Keys);
		
		// Copies at most NUM_ITEMS keys starting at m_function_index. With 25 keys, index 0 gives
		// keys 0 to 19, and index 5 gives keys 5 to 24.
		for (int i = m_function_index; i < function_names.Count && m_popup_list.items.Count < NUM_ITEMS; ++i)
		{
			m_popup_list.items.Add(function_names[i]);
		}
		
		// If the page's last row is not the back row, one is appended. With 25 keys at index 0 the
		// list shows 20 rows plus back; at index 5 the page already ends with back.
		if (GameHelper.last<string>(m_popup_list.items) != BACK_SELECTION && m_current_menu.Populate != create_main_menu)
		{
			m_popup_list.items.Add(BACK_SELECTION);
		}
	}
	
	//////////
	private void refresh_buttons()
	{
		// The skip button is hidden on every call.
		NGUITools.SetActive(m_button_skip, false);
		
		// With the list closed, both arrows are hidden and no positioning is attempted.
		if (!m_popup_list.isOpen)
		{
			NGUITools.SetActive(m_button_up, false);
			NGUITools.SetActive(m_button_down, false);
			return;
		}
		
		// Up shows when earlier keys exist, and down when keys remain past this page: 25 keys at
		// index 0 show down, while index 5 hides it.
		NGUITools.SetActive(m_button_up, m_function_index > 0);
		NGUITools.SetActive(m_button_down, m_current_menu.FunctionDictionary.Keys.Count > m_function_index + NUM_ITEMS);
		
		// On BottomLeft the arrows move right by the popup background's width minus 4; on the
		// other side they move by -4 only. Both are raised by 5.
		Vector3 x_offset = new Vector3((m_anchor_primary.side == UIAnchor.Side.BottomLeft ? m_popup_list.get_background_width() : 0.0f) - 4.0f, 5.0f, 0.0f);
		
		// The up arrow lines up with the first row and the down arrow with the second-to-last row.
		m_button_up.transform.position   = m_popup_list.get_label_position(0);
		m_button_down.transform.position = m_popup_list.get_label_position(m_popup_list.items.Count - 2);
		
		m_button_up.transform.localPosition   += x_offset;
		m_button_down.transform.localPosition += x_offset;
		
		// The pivot follows the primary side, so the arrows extend away from the list on either
		// side.
		m_button_up.pivot = m_button_down.pivot = m_anchor_primary.side == UIAnchor.Side.BottomLeft ? UIWidget.Pivot.TopLeft : UIWidget.Pivot.TopRight;
		
		// Colliders are resized after the moves and pivot change, so each click area matches its
		// arrow.
		m_button_up.ResizeCollider();
		m_button_down.ResizeCollider();
	}
	
	//////////
	private void open_sub_menu(FunctionMenu menu, bool add_to_stack = true)
	{
		// The list is closed first, so OnClick below reopens it with the new items.
		m_popup_list.Close();
		
		// A menu with the same Name as the stack top is treated as a refresh. It is not pushed,
		// and the page index is kept, which is how a Populate rebuilt after a selection stays on
		// the same page.
		if (m_menu_stack.Count > 0 && m_menu_stack.Peek().Name == menu.Name)
		{
			add_to_stack = false;
		}
		
		if (add_to_stack)
		{
			// A newly pushed menu always starts on its first page.
			m_function_index = 0;
			m_menu_stack.Push(menu);
		}
		
		set_current_menu(menu);
		
		// OnClick reopens the list. refresh_buttons must run after it, because it returns early
		// while the list is closed and needs the row positions.
		m_popup_list.OnClick();
		refresh_buttons();
		
		// In click-repeat menus, each dropdown row gets a repeater that resends "OnPress" at
		// m_repeater_click_rate after m_repeater_delay.
		if (menu.CanClickRepeat && m_popup_list.DropDownList != null)
		{
			foreach (Transform child in m_popup_list.DropDownList.transform)
			{
				OnClickRepeater repeater = child.gameObject.AddComponent<OnClickRepeater>();
				repeater.Message   = "OnPress";
				repeater.ClickRate = m_repeater_click_rate;
				repeater.Delay     = m_repeater_delay;
			}
		}
	}
	
	//////////
	private void refresh_menu()
	{
		// Populate builds a fresh instance and reopens it through open_sub_menu. The timestamp
		// restarts the auto-refresh timer in Update.
		if (m_current_menu == null)
		{
			return;
		}
		
		m_current_menu.Populate();
		m_last_refresh_time = Time.time;
	}
	
	//////////
	private void go_back_a_menu()
	{
		// The page index resets whether the menu goes back or closes.
		m_function_index = 0;
		
		// Pops the current menu and reopens the previous stored instance without pushing it again.
		// Its labels reflect the state from when it was first opened until the next refresh. With
		// one menu left, the list just closes.
		if (m_menu_stack.Count > 1)
		{
			m_menu_stack.Pop();
			open_sub_menu(m_menu_stack.Peek(), false);
		}
		else
		{
			m_popup_list.Close();
		}
	}
	
	//////////
	private void add_info_tracking(Func<string> info_func)
	{
		// The first provider also shows the label. After that, a provider that is already
		// registered is ignored, so each appears once.
		if (m_info_functions.Count == 0)
		{
			NGUITools.SetActive(m_label_info.gameObject, true);
		}
		else if (m_info_functions.Contains(info_func))
		{
			return;
		}
		
		m_info_functions.Add(info_func);
	}
	
	//////////
	private void remove_info_tracking(Func<string> info_func)
	{
		// Hides the label when the last provider goes. Removing an absent provider still runs the
		// empty check.
		m_info_functions.Remove(info_func);
		
		if (m_info_functions.Count == 0)
		{
			NGUITools.SetActive(m_label_info.gameObject, false);
		}
	}
	
	//////////
	private void clear_info()
	{
		// Drops every provider, including the FPS ones, and hides the label; m_fps_counter itself
		// is left in place.
		m_info_functions.Clear();
		NGUITools.SetActive(m_label_info.gameObject, false);
	}

	//////////////////////////////////////////////////////////////////////////
	/// invalid state response
	//////////////////////////////////////////////////////////////////////////
	private void on_level_setup_start_listener()
	{
		// Acts only while the list is open.
		if (!m_popup_list.isOpen)
		{
			return;
		}
		
		// Level Manager is offered only outside levels, so a level start steps back from it before
		// closing. The match uses the method name stored in FunctionMenu.Name.
		if (m_current_menu.Name == "on_level_manager_menu")
		{
			go_back_a_menu();
		}
		
		m_popup_list.Close();
	}
	
	//////////
	private void on_level_quitting_listener(LevelQuitSource quit_source)
	{
		if (!m_popup_list.isOpen)
		{
			return;
		}
		
		// The Level and Loot menus read the current level, so quitting steps back from them before
		// the list closes.
		if (m_current_menu.Name == "on_level_menu" || m_current_menu.Name == "on_loot_menu")
		{
			go_back_a_menu();
		}
		
		m_popup_list.Close();
	}
	
	//////////
	private void on_level_setup_complete_listener()
	{
		show_if_available();
	}
	
	//////////
	private void on_screen_show_listener(ScreenBase screen)
	{		
		if (!m_popup_list.isOpen)
		{
			return;
		}
		
		// Goes back while any menu in the stack is named "on_world_menu", then rebuilds the
		// current menu for the new screen.
		while (m_menu_stack.FirstOrDefault(x => x.Name == "on_world_menu") != null)
		{
			go_back_a_menu();
		}
		
		refresh_menu();
	}
	
	//////////
	private void on_screen_dismiss_listener(ScreenBase screen)
	{
		if (!m_popup_list.isOpen)
		{
			return;
		}
		
		// Rebuilds the open menu so its values reflect the dismissed screen.
		refresh_menu();
	}

	//////////
	private void on_screen_resize_listener()
	{
		// A resize re-enables the whole widget object.
		toggle_game_object();
	}
	
	//////////
	private void toggle_game_object()
	{
		// Runs only when the object is active. Deactivating and then reactivating it runs the
		// disable and enable callbacks of its components, then the open menu is rebuilt.
		if (gameObject.activeSelf)
		{
			gameObject.SetActive(false);
			gameObject.SetActive(true);

			if (m_popup_list.isOpen)
			{
				refresh_menu();
			}
		}
	}

	//////////
	private void show_if_available()
	{
		// Buttons are refreshed even when the tutorial check below keeps the panel hidden.
		refresh_buttons();
		
		if (MonoBehaviourSingleton<TutorialManager>.Instance.is_any_active())
		{
			return;
		}
		
		NGUITools.SetActive(m_panel, true);

		// An open list is rebuilt, since its values may have changed while the panel was hidden.
		if (m_popup_list.isOpen)
		{
			refresh_menu();
		}
	}

	//////////////////////////////////////////////////////////////////////////
	/// Update
	//////////////////////////////////////////////////////////////////////////
	private void Update()
	{
		// Joins each provider's text with newlines. With FPS tracking on, this gives three lines
		// starting "Fps:", "Avg:" and "Low:".
		if (m_label_info.gameObject.activeSelf && m_info_functions.Count > 0)
		{
			string info = m_info_functions[0]();
			
			for (int i = 1; i < m_info_functions.Count; ++i)
			{
				info += "\n" + m_info_functions[i]();
			}
			
			m_label_info.text = info;
			// reposition_info runs after each text update because it reads the background's
			// current width.
			reposition_info();
		}
		
		if (!m_popup_list.isOpen)
		{
			return;
		}
		
		// Scrolling up pages up and scrolling down pages down. Only in a frame with no scroll is
		// the auto-refresh interval checked.
		float scroll_wheel_input = Input.GetAxis("Mouse ScrollWheel");
		
		if (scroll_wheel_input > 0.0f)
		{
			on_up_click();
		}
		else if (scroll_wheel_input < 0.0f)
		{
			on_down_click();
		}
		else if (m_current_menu.AutoRefreshInterval > 0.0f && Time.time - m_last_refresh_time >= m_current_menu.AutoRefreshInterval)
		{
			refresh_menu();
		}
	}
	
	//////////////////////////////////////////////////////////////////////////
	/// class to contain a FunctionMenu
	//////////////////////////////////////////////////////////////////////////
	private class FunctionMenu
	{
		/// <summary>
		/// One menu: a label-to-action dictionary, the populate method that rebuilds it, an
		/// auto-refresh interval (0 turns it off), a click-repeat flag, and a Name that
		/// open_sub_menu and the listeners use to tell menus apart.
		/// </summary>
		public FunctionMenu(Action populate, float auto_refresh_interval = 0.0f, bool can_click_repeat = false)
		{
			Populate		    = populate;
			FunctionDictionary  = new Dictionary<string, Action>();
			AutoRefreshInterval = auto_refresh_interval;
			CanClickRepeat		= can_click_repeat;
			// When populate is a lambda, Name is that lambda's method, shared by every menu built
			// from it whatever values it captured.
			Name				= populate.Method.Name;
		}
		
		public Dictionary<string, Action>   FunctionDictionary  {get; private set;}
		public Action                       Populate            {get; private set;}
		public float                        AutoRefreshInterval {get; private set;}
		public string                       Name                {get; private set;}
		public bool                         CanClickRepeat      {get; private set;}
		
		
		public void insert_into_menu(string item_name)
		{
			// Label-only rows get no_op, because null actions are rejected; they are stored and
			// can be clicked with no effect.
			insert_into_menu(item_name, no_op);
		}
		
		public void insert_into_menu(string item_name, Action action_to_execute)
		{
			// A null action is dropped silently, so its label never appears.
			if (action_to_execute == null)
			{
				return;
			}
			
			// The first insertion of a label wins; later rows with the same text are ignored.
			if (FunctionDictionary.ContainsKey(item_name))
			{
				return;
			}
			
			FunctionDictionary.Add(item_name, action_to_execute);
		}
		
		private void no_op() {}
	}
}
