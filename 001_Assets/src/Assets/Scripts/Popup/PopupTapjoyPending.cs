/*
 * A reminder shown before sending the player to Tapjoy. show_if_pending consumes a static Pending
 * flag, and the button redirects to Tapjoy. Closing the popup with the toggle checked saves a flag
 * that stops the reminder.
 */
using UnityEngine;

public class PopupTapjoyPending : PopupBase
{
	// XSEC
	private const string SUPPRESSED_SAVE_KEY = "PopupTapjoyPending::Suppressed";

	// Properties
	public static bool Pending { get; set; }

	public static bool IsSuppressed
	{
		get { return SaveSystem.get_bool(SUPPRESSED_SAVE_KEY, false); }
		private set { SaveSystem.set_bool(SUPPRESSED_SAVE_KEY, value); }
	}

	// Methods
	public static bool show_if_pending()
	{
		if (!Pending || MonoBehaviourSingleton<PopupManager>.Instance.is_any_active() || MonoBehaviourSingleton<TutorialManager>.Instance.is_any_active())
		{
			return false;
		}

		// Pending is cleared before the suppress check, so a suppressed request is dropped.
		Pending = false;

		if (IsSuppressed)
		{
			return false;
		}

		MonoBehaviourSingleton<PopupManager>.Instance.get<PopupTapjoyPending>().show();
		return true;
	}

	public void on_tapjoy_click()
	{
		dismiss();
		MonoBehaviourSingleton<PopupManager>.Instance.web_redirect(this, WebRedirectDestination.Tapjoy, WebRedirectSource.FreeCurrencyPremium);
	}

	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();

		// This only ever sets the flag; nothing in this class clears it once saved.
		if (m_toggle.value)
		{
			IsSuppressed = true;
		}
	}

	// Variables
	[SerializeField] private UIToggle m_toggle;
}
