/*
 * Asks the player to rate the game at fixed progression indices. check_status sets Pending when
 * the current index is in LEVELS and not yet suppressed. show_if_pending opens the popup when the
 * screen is free and the device is online, and closing the popup saves a suppress flag for that
 * index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PopupRateUs : PopupBase
{
	// XSEC
	private const string SUPPRESS_SAVE_KEY = "PopupRateUs::Suppress{0}";
	/// <summary>
	/// Example: progression 31 sets Pending to true, and progression 32 sets it to false.
	/// </summary>
	private static readonly List<int> LEVELS = new List<int> {
		16, 31, 46, 63, 78, 95, 110, 127, 142, 159, 174, 189,
	};

	// Delegates
	public static event Action on_rate_us_clicked_event = null;

	// Properties
	public static bool Pending { get; set; }

	// Methods
	public static void check_status()
	{
		int progressionIndex = MonoBehaviourSingleton<LevelManager>.Instance.CurrentProgressionIndex;

		// Returns without touching Pending, so a flag that is already set stays set.
		if (SaveSystem.get_bool(string.Format(SUPPRESS_SAVE_KEY, progressionIndex.ToString()), false))
		{
			return;
		}

		Pending = LEVELS.Contains(progressionIndex);
	}

	public static bool show_if_pending()
	{
		if (!Pending || MonoBehaviourSingleton<PopupManager>.Instance.is_any_active() || MonoBehaviourSingleton<TutorialManager>.Instance.is_any_active())
		{
			return false;
		}

		// Suppression is checked again for the index that is current when the popup would show.
		if (SaveSystem.get_bool(string.Format(SUPPRESS_SAVE_KEY, MonoBehaviourSingleton<LevelManager>.Instance.CurrentProgressionIndex.ToString()), false))
		{
			return false;
		}

		if (!NetworkStateManager.isConnected)
		{
			return false;
		}

		MonoBehaviourSingleton<PopupManager>.Instance.get<PopupRateUs>().show();
		Pending = false;
		return true;
	}
	
	public void on_rate_us_click()
	{
		this.dismiss();
		if (PopupRateUs.on_rate_us_clicked_event != null)
			PopupRateUs.on_rate_us_clicked_event();
		// Opens Main.MarketURL after the popup starts closing and the event has fired.
		MonoBehaviourSingleton<UIManager>.Instance.open_url(Main.MarketURL);
	}
	
	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();
		// Any close, including the rate button, suppresses this progression index.
		SaveSystem.set_bool(string.Format(SUPPRESS_SAVE_KEY, MonoBehaviourSingleton<LevelManager>.Instance.CurrentProgressionIndex.ToString()), true);
	}
}
