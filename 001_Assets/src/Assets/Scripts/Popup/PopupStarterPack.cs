/*
 * Auto-shows the starter pack offer on the map screen, with a saved cooldown between shows.
 * show_if_pending checks availability, the active screen, a progression threshold and the saved
 * date. Showing pushes DateAutoShow forward by the cooldown and fires the shown event.
 */
using System;
using UnityEngine;

public class PopupStarterPack : PopupBase
{
	// Static variables
	public static Action on_popup_starter_pack_shown_from_pending_event = null;

	// XSEC
	private const string DATE_AUTO_SHOW_SAVE_KEY = "PopupStarterPack::DateAutoShow";

	// Properties
	public static bool Pending { get; set; }

	public static DateTime DateAutoShow
	{
		// With nothing saved this returns default(DateTime), so SecondsUntilAutoShow is not
		// positive and the first auto show is not held back.
		get { return SaveSystem.get_date(DATE_AUTO_SHOW_SAVE_KEY, default(DateTime)); }
		set { SaveSystem.set_date(DATE_AUTO_SHOW_SAVE_KEY, value); }
	}

	public static float SecondsUntilAutoShow
	{
		// Positive while the cooldown is running, and zero or less once it has passed.
		get { return (float)(DateAutoShow - Main.LastConfirmedDate).TotalSeconds; }
	}

	// Methods
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	[System.Diagnostics.Conditional("DEBUG")]
	public static void debug_auto_show_early(float seconds)
	{
		DateAutoShow = Main.LastConfirmedDate.AddSeconds(seconds);
		Pending = true;
		MonoBehaviourSingleton<PopupManager>.Instance.show_pending_popups();
	}

	public static bool show_if_pending()
	{
		// Pending is dropped when the starter pack is no longer available.
		if (!StarterPack.IsAvailable)
		{
			Pending = false;
		}

		if (!Pending || MonoBehaviourSingleton<PopupManager>.Instance.is_any_active() || MonoBehaviourSingleton<TutorialManager>.Instance.is_any_active())
		{
			return false;
		}

		// Pending stays set while the popup waits for the map screen or the progression threshold.
		if (!MonoBehaviourSingleton<ScreenManager>.Instance.is_active<ScreenMap>() || MonoBehaviourSingleton<LevelManager>.Instance.CurrentProgressionIndex < ABVariables.STARTER_POPUP_STARTER_PACK_RPI.Value)
		{
			return false;
		}

		if (SecondsUntilAutoShow > 0f)
		{
			return false;
		}

		MonoBehaviourSingleton<PopupManager>.Instance.get<PopupStarterPack>().show();
		// Example: a cooldown of 3600 sets the next auto show one hour after LastConfirmedDate.
		DateAutoShow = Main.LastConfirmedDate.AddSeconds(ABVariables.STARTER_POPUP_STARTER_PACK_COOLDOWN.Value);
		Pending = false;

		// Fired only on this automatic path, not for direct show() calls.
		if (on_popup_starter_pack_shown_from_pending_event != null)
		{
			on_popup_starter_pack_shown_from_pending_event();
		}

		return true;
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		m_widget_starter_pack.populate(StarterPack.Product);
	}

	// Variables
	[SerializeField] private WidgetProductStarterPack m_widget_starter_pack;
}
