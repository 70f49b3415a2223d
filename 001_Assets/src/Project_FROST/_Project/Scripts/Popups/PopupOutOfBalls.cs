/*
 * Offers the level-ball products when the player runs out of balls. Declining or going back opens
 * the level-lose popup. Buying the first offered product activates the power-ups gifted with it
 * and closes this popup. Before the base class builds its product widgets, it picks either the
 * default display or the Tapjoy display.
 */
using UnityEngine;

public class PopupOutOfBalls : PopupProducts
{
	[SerializeField]
	private GameObject m_display_default;

	[SerializeField]
	private GameObject m_display_tapjoy;

	public void on_decline_click()
	{
		dismiss();
		decline_product();
	}

	public override bool navigate_backwards()
	{
		// The lose popup opens only when the base class accepts the back navigation; otherwise
		// this returns false and nothing else happens.
		if (!base.navigate_backwards())
		{
			return false;
		}
		decline_product();
		return true;
	}

	protected override void fetch_products()
	{
		m_products = MonoBehaviourSingleton<ProductManager>.Instance.get_products(PlayerResourceType.LevelBalls);
	}

	protected override void fetch_widgets_product()
	{
		// Tapjoy is shown only when progression has reached the A/B threshold, the A/B flag is on
		// and a Tapjoy display is assigned. For example, at progression index 3 with a threshold
		// of 5, the default display stays active.
		bool show_tapjoy = MonoBehaviourSingleton<LevelManager>.Instance.CurrentProgressionIndex >= ABVariables.TAPJOY_REQUIRED_PROGRESSION_INDEX.Value && ((ABVariable<bool>)ABVariables.TAPJOY_IMPULSE_BUTTON_AVAILABILITY).Value && m_display_tapjoy != null;
		NGUITools.SetActive(m_display_default, !show_tapjoy);
		NGUITools.SetActive(m_display_tapjoy, show_tapjoy);
		base.fetch_widgets_product();
	}

	protected override void setup_listeners()
	{
		base.setup_listeners();
		ProductBase.on_purchased_event += on_purchase_listener;
	}

	private void decline_product()
	{
		MonoBehaviourSingleton<PopupManager>.Instance.get<PopupLevelLose>().show();
	}

    private void on_purchase_listener(ProductBase product)
    {
        // Reacts only while this popup is showing and only to a purchase of the first fetched
        // product. Gifted power-ups that the manager cannot find are skipped.
        if (!(!IsShowing || product != m_products[0]))
        {
            foreach (GiftWithPurchase gift in product.Gifts)
            {
                foreach (PlayerResourceChangeData powerUp in gift.PowerUps)
                {
                    PowerUpBase powerUpBase = MonoBehaviourSingleton<PowerUpManager>.Instance.get_power_up(powerUp.PlayerResourceType);
                    if (powerUpBase != null)
                    {
                        powerUpBase.activate();
                    }
                }
            }
            dismiss();
        }
    }
}
