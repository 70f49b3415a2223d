/*
 * Offers a purchase that doubles maximum lives and decides when to offer it. The persisted
 * LevelAttempts value is the total-attempts count at which the offer may return. check_status sets
 * Pending once that count is reached. show_if_pending then shows the popup and pushes the
 * threshold forward by a cooldown.
 */
using UnityEngine;
using System.Diagnostics;
using System;

public class PopupLivesMaxIAP : PopupProducts
{
	private const string LEVEL_ATTEMPTS_SAVE_KEY = "PopupLivesMaxIAP::LevelsAttempted";

	[SerializeField]
	private UILabel m_lives_max_label_description;

	[SerializeField]
	private UILabel m_lives_max_label_current;

	[SerializeField]
	private UILabel m_lives_max_label_new;

	public static bool Pending
	{
		get;
		set;
	}

	public static int LevelAttempts
	{
		get
		{
			return SaveSystem.get_int("PopupLivesMaxIAP::LevelsAttempted", 0);
		}
		private set
		{
			SaveSystem.set_int("PopupLivesMaxIAP::LevelsAttempted", value);
		}
	}

	/// <summary>
	/// Calls are compiled in only when UNITY_EDITOR or DEBUG is defined.
	/// </summary>
	[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
	public static void debug_auto_show_early()
	{
		PopupLivesMaxIAP.Pending = true;
		MonoBehaviourSingleton<PopupManager>.Instance.show_pending_popups();
	}

	public static void check_status()
	{
		// With no saved threshold the stored default is 0, so the first check passes whenever the
		// IAP is available.
		PopupLivesMaxIAP.Pending = (LivesMaxIAP.IsAvailable && Statistics.TotalAttempts >= PopupLivesMaxIAP.LevelAttempts);
	}

	public static bool show_if_pending()
	{
		if (!LivesMaxIAP.IsAvailable)
		{
			PopupLivesMaxIAP.Pending = false;
			return false;
		}
		// While a tutorial is active this returns false but leaves Pending set, so a later call
		// can still show it.
		if (!PopupLivesMaxIAP.Pending || MonoBehaviourSingleton<TutorialManager>.Instance.is_any_active())
		{
			return false;
		}
		// With a total of 12 attempts and a cooldown of 5, the next offer waits until 17.
		PopupLivesMaxIAP.LevelAttempts = Statistics.TotalAttempts + ABVariables.LIVES_MAX_IAP_POPUP_COOLDOWN.Value;
		MonoBehaviourSingleton<PopupManager>.Instance.get<PopupLivesMaxIAP>().show();
		PopupLivesMaxIAP.Pending = false;
		return true;
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		m_lives_max_label_current.text = ABVariables.PLAYER_RESOURCE_LIVES_MAX.Value.ToString();
		// The new maximum is twice the current one: a maximum of 5 shows as 10.
		m_lives_max_label_new.text = (ABVariables.PLAYER_RESOURCE_LIVES_MAX.Value * 2).ToString();
		m_lives_max_label_description.text = string.Format("Double Your Max Lives From {0} to {1}!", m_lives_max_label_current.text, m_lives_max_label_new.text);
	}

	protected override void fetch_products()
	{
		m_products = new ProductBase[1] { LivesMaxIAP.Product };
	}

	protected override void setup_listeners()
	{
		base.setup_listeners();
		PlayerResource.on_lives_changed_event += on_player_resource_lives_changed_listener;
	}

	private void on_player_resource_lives_changed_listener(int amount, int delta, PlayerResourceSource source)
	{
		if (IsShowing)
		{
			dismiss();
		}
	}
}
