/*
 * Pre-level popup for the pending level. On show it marks whether the level was already passed,
 * lights stars from its score tier, fills the title and objective, and gives each power-up widget
 * a pre-level power-up. Play dismisses, schedules the pending level to load and raises a static
 * event. Cancel dismisses, dequeues all power-ups and returns to the map. Awake must run before
 * showing, because it collects the widgets that show and lookup use.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PopupLevelReady : PopupLevelLeaderboards
{
	[SerializeField]
	private Transform m_widget_power_up_parent;

	[SerializeField]
	private UILabel[] m_label_objective;

	[SerializeField]
	private UITweener m_tween_button_play;

	[SerializeField]
	private GameObject m_display_complete;

	[SerializeField]
	private GameObject m_display_incomplete;

	private WidgetPowerUp[] m_widgets_power_up;

	/// <summary>
	/// Static, so listeners hear a play click from any instance and must unsubscribe themselves.
	/// </summary>
	public static event Action on_play_click_event;

	public void on_play_click()
	{
		dismiss();
		// The pending level is handed to GameHelper.wait_to_call with a 0.1 second delay rather
		// than loaded inline.
		GameHelper.wait_to_call(MonoBehaviourSingleton<LevelManager>.Instance, MonoBehaviourSingleton<LevelManager>.Instance.load_pending_level, 0.1f, false);
		if (PopupLevelReady.on_play_click_event != null)
		{
			PopupLevelReady.on_play_click_event();
		}
	}

	public void on_cancel_click()
	{
		dismiss();
		// Clears any power-ups queued while the popup was open, so backing out does not carry them
		// into a later level.
		MonoBehaviourSingleton<PowerUpManager>.Instance.dequeue_all();
		MonoBehaviourSingleton<ScreenManager>.Instance.get<ScreenMap>().show();
	}

	public Transform get_widget_transform(PlayerResourceType player_resource_type)
	{
		// Returns the first widget whose power-up uses the given resource type, or null when no
		// widget matches.
		WidgetPowerUp widgetPowerUp = Array.Find(m_widgets_power_up, (WidgetPowerUp x) => x.PowerUp.PlayerResourceType == player_resource_type);
		if (widgetPowerUp == null)
		{
			return null;
		}
		return widgetPowerUp.transform;
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		// Without a pending level there is nothing to describe, so the popup closes at once.
		if (MonoBehaviourSingleton<LevelManager>.Instance.PendingLevelDefinition == null)
		{
			dismiss();
			return;
		}
		// A pending index below the current progression index means the level was already passed.
		NGUITools.SetActive(m_display_complete, MonoBehaviourSingleton<LevelManager>.Instance.PendingLevelDefinition.Index < MonoBehaviourSingleton<LevelManager>.Instance.CurrentProgressionIndex);
		NGUITools.SetActive(m_display_incomplete, !m_display_complete.gameObject.activeSelf);
		ScoreTier scoreTier = MonoBehaviourSingleton<LevelManager>.Instance.PendingLevelDefinition.ScoreTier;
		for (int i = 0; i < m_displays_star_active.Length; i++)
		{
			// Stars up to the tier value minus one light up: a tier worth 2 lights indices 0 and
			// 1.
			NGUITools.SetActive(m_displays_star_active[i], (int)(scoreTier - 1) >= i);
			NGUITools.SetActive(m_displays_star_inactive[i], !m_displays_star_active[i].activeSelf);
		}
		m_label_title.text = MonoBehaviourSingleton<LevelManager>.Instance.PendingLevelDefinition.DisplayName;
		UIHelper.set_text(m_label_objective, StringDefinitions.build_description(MonoBehaviourSingleton<LevelManager>.Instance.PendingLevelDefinition.LevelType, MonoBehaviourSingleton<KingdomManager>.Instance.get_kingdom_type(MonoBehaviourSingleton<LevelManager>.Instance.PendingLevelDefinition.Index)));
		List<PowerUpBase> list = MonoBehaviourSingleton<PowerUpManager>.Instance.PowerUps.FindAll((PowerUpBase x) => x.PowerUpActivationType == PowerUpActivationType.PreLevel);
		// Sorted in ascending order of required progression, so widgets fill in unlock order.
		list.Sort((PowerUpBase x, PowerUpBase y) => x.RequiredProgressionIndex.CompareTo(y.RequiredProgressionIndex));
		for (int j = 0; j < m_widgets_power_up.Length; j++)
		{
			WidgetPowerUp widgetPowerUp = m_widgets_power_up[j];
			// The filtered list needs at least as many entries as there are widgets, or this index
			// is out of range.
			widgetPowerUp.populate(list[j]);
		}
		refresh_leaderboard(MonoBehaviourSingleton<LevelManager>.Instance.PendingLevelDefinition);
	}

	public override bool navigate_backwards()
	{
		if (!base.navigate_backwards())
		{
			return false;
		}
		MonoBehaviourSingleton<ScreenManager>.Instance.get<ScreenMap>().show();
		return true;
	}

	private void Update()
	{
		// Turns off the play button's tween while any tutorial is active.
		m_tween_button_play.enabled = !MonoBehaviourSingleton<TutorialManager>.Instance.is_any_active();
	}

	protected override void Awake()
	{
		base.Awake();
		m_widgets_power_up = GameHelper.get_components_in_direct_children<WidgetPowerUp>(m_widget_power_up_parent, true);
	}
}
