/*
 * Shows the premium currency toast when a purchase starts, when premium currency is looted, or
 * while store-related popups are open. Popup dismissals shorten its remaining wait, and a wait
 * coroutine runs after the show tweens.
 */
using UnityEngine;

public class ToastCurrencyPremium : ToastBase
{
    public ToastCurrencyPremium()
    {

    }

    /*****************************************
     * PUBLIC METHODS
     *****************************************/
    public void show(float wait_duration = -1.0f)
    {
        StopAllCoroutines();
        // A wait of 0 or less falls back to the base duration, so the default −1 uses
        // m_wait_duration. Active coroutines are stopped first so an earlier wait cannot end the
        // new showing.
        m_remaining_wait = wait_duration > 0.0f ? wait_duration : base.m_wait_duration;

        play_tweens();
    }

    /*****************************************
     * PUBLIC EVENT LISTENERS
     *****************************************/
    public override void setup_listeners()
    {
        base.setup_listeners();
        IAPHelper.on_purchase_initiated_event += on_purchase_initiated_listener;
        LootBase.on_loot_acquired_event += on_loot_acquired_listener;
        PopupBase.on_popup_show_event += on_popup_show_listener;
        PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
    }

    /*****************************************
     * PROTECTED
     *****************************************/
    protected override void on_show_tweens_finished()
    {
        base.on_show_tweens_finished();
        StartCoroutine(waiting_coroutine());
    }

    /*****************************************
     * LISTENERS
     *****************************************/
    private void on_purchase_initiated_listener(string sku)
    {
        show(-1.0f);
    }

    private void on_popup_show_listener(PopupBase popup)
    {
        // Popup events are ignored while any screen is active.
        if (ScreenManager.Instance.is_any_active())
        {
            return;
        }

        if (popup is PopupCurrencyPremium)
        {
            dismiss();
        }
        else if (popup is PopupProducts || popup is PopupPurchaseSuccessful || popup is PopupTapjoySuccess)
        {
            // float.MaxValue keeps the toast up while the store popup is open.
            // on_popup_dismiss_listener then cuts the wait to 1 second.
            show(float.MaxValue);
        }
    }

    private void on_popup_dismiss_listener(PopupBase popup)
    {
        // Only a visible toast with at least 1 second left is shortened. For example, a wait of
        // 3.5 becomes 1.0, while a wait of 0.4 stays as it is.
        if (!gameObject.activeSelf || m_remaining_wait < 1.0f)
        {
            return;
        }

        m_remaining_wait = 1.0f;
    }

    private void on_loot_acquired_listener(LootEventData loot_event_data)
    {
        int num_currency_premium = 0;
        // The premium change amounts are summed. For example, entries of +5 premium, +10 of
        // another type and +3 premium give 8. A net of zero shows nothing.
        loot_event_data.PlayerResources.ForEach(delegate(PlayerResourceChangeData x)
        {
            num_currency_premium += x.PlayerResourceType == PlayerResourceType.CurrencyPremium ? x.ChangeAmount : 0;
        });

        if (num_currency_premium == 0)
        {
            return;
        }

        FlyoffManager.Instance.show_resource_flyoffs<FlyoffScreenCurrencyPremium>(num_currency_premium, 0.0f, loot_event_data.ScreenPosition, false);
        show();
    }
}
