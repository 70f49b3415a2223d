/*
 * Reports premium currency earned through Tapjoy. PendingPoints holds the earned amount, and
 * show_if_pending shows it with a message and flyoffs. It then clears both the points and
 * PopupTapjoyPending's request, and the button sends the player back to Tapjoy.
 */
using UnityEngine;

public class PopupTapjoySuccess : PopupBase
{
	// Properties
	public static int PendingPoints { get; set; }

	// Methods
	public static bool show_if_pending()
	{
		if (PendingPoints == 0 || MonoBehaviourSingleton<PopupManager>.Instance.is_any_active() || MonoBehaviourSingleton<TutorialManager>.Instance.is_any_active())
		{
			return false;
		}

		PopupTapjoySuccess popup = MonoBehaviourSingleton<PopupManager>.Instance.get<PopupTapjoySuccess>();

		if (popup != null)
		{
			popup.show(PendingPoints);
		}

		PendingPoints = 0;
		// The Tapjoy reminder is no longer queued once a success has been shown.
		PopupTapjoyPending.Pending = false;
		return true;
	}

	public void on_tapjoy_click()
	{
		dismiss();
		MonoBehaviourSingleton<PopupManager>.Instance.web_redirect(this, WebRedirectDestination.Tapjoy, WebRedirectSource.FreeCurrencyPremium);
	}

	public void show(int points)
	{
		m_points = points;
		show();
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		// Example: 5 points uses "You earned {0}!", while 1 point uses the form with "a".
		string message = (m_points > 1) ? "You earned {0}!" : "You earned a {0}!";
		m_label_earned.text = string.Format(message, StringDefinitions.build_string(PlayerResourceType.CurrencyPremium, m_points));

		disable_input(this);
		// Flyoffs start with no delay, and input comes back after the returned threshold.
		float thresholdSeconds = MonoBehaviourSingleton<FlyoffManager>.Instance.show_popup_resource_flyoffs(this, PlayerResourceType.CurrencyPremium, m_points, 0f, m_flyoff_origin);
		enable_input(this, thresholdSeconds);
	}

	// Variables
	[SerializeField] private Transform m_flyoff_origin;
	[SerializeField] private UILabel m_label_earned;
	private int m_points;
}
