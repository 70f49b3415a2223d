/*
 * Offers store products for one power-up. show(PowerUpBase) stores the power-up, fetch_products
 * asks ProductManager for its products, and on_show_start fills the title, description and widget
 * from its resource type. While the popup is showing, any change to a power-up resource closes it,
 * and a gain also toggles that power-up.
 */
using UnityEngine;

public class PopupPowerUpProduct : PopupProducts
{
	// Methods
	public void show(PowerUpBase power_up)
	{
		m_power_up = power_up;
		show();
	}

	protected override void fetch_products()
	{
		// m_power_up must be set through show(PowerUpBase) before the base on_show_start calls
		// this.
		m_products = MonoBehaviourSingleton<ProductManager>.Instance.get_products(m_power_up);
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		if (m_label_title != null)
		{
			m_label_title.text = StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE[m_power_up.PlayerResourceType];
		}

		if (m_label_description != null)
		{
			m_label_description.text = StringDefinitions.DESCRIPTIONS_PLAYER_RESOURCE[m_power_up.PlayerResourceType];
		}

		UIHelper.attach_widget(m_power_up, m_widget_attach);

		// Example: with a required index of 5, progression 4 hides the Tapjoy display, and
		// progression 5 shows it if the availability flag is also true.
		bool active = (MonoBehaviourSingleton<LevelManager>.Instance.CurrentProgressionIndex >= ABVariables.TAPJOY_REQUIRED_PROGRESSION_INDEX.Value && ABVariables.TAPJOY_IMPULSE_BUTTON_AVAILABILITY.Value);
		NGUITools.SetActive(m_display_tapjoy, active);
	}

	protected override void setup_listeners()
	{
		base.setup_listeners();
		PlayerResource.on_power_up_changed_event += on_player_resource_power_up_changed_listener;
	}

	private void on_player_resource_power_up_changed_listener(PlayerResourceType player_resource_type, int amount, int delta, PlayerResourceSource source)
	{
		// Changes that arrive while the popup is hidden are ignored.
		if (!IsShowing)
		{
			return;
		}

		PowerUpBase powerUp = MonoBehaviourSingleton<PowerUpManager>.Instance.get_power_up(player_resource_type);

		// On a gain the power-up is toggled only when it is not already queued.
		if (delta > 0 && !MonoBehaviourSingleton<PowerUpManager>.Instance.is_queued(powerUp))
		{
			MonoBehaviourSingleton<PowerUpManager>.Instance.toggle_power_up(powerUp);
		}

		// Any change, whether a gain or a loss, closes the popup.
		dismiss();
	}

	// Variables
	[SerializeField] protected GameObject m_display_tapjoy;
	[SerializeField] protected UILabel m_label_title;
	[SerializeField] protected UILabel m_label_description;
	[SerializeField] protected Transform m_widget_attach;
	protected PowerUpBase m_power_up;
}
