/*
 * Base for popups that list store products. On each show it collects the product widgets under a
 * parent, asks the subclass for products, and pairs widgets with products by index. The Tapjoy
 * button either redirects straight to Tapjoy or shows PopupTapjoyPending first.
 */
using System;
using UnityEngine;

public abstract class PopupProducts : PopupBase
{
	// Delegates
	public static event Action<PopupBase> on_tapjoy_clicked_event;

	// Methods
	public virtual void on_tapjoy_click()
	{
		// The reminder popup is skipped once the player has suppressed it or the A/B flag is off.
		if (PopupTapjoyPending.IsSuppressed || !ABVariables.TAPJOY_POPUP_PENDING.Value)
		{
			MonoBehaviourSingleton<PopupManager>.Instance.web_redirect(this, WebRedirectDestination.Tapjoy, WebRedirectSource.FreeCurrencyPremium);
		}
		else
		{
			MonoBehaviourSingleton<PopupManager>.Instance.get<PopupTapjoyPending>().show();
		}

		if (on_tapjoy_clicked_event != null)
		{
			on_tapjoy_clicked_event(this);
		}
	}

	protected virtual void fetch_widgets_product()
	{
		// Widgets come from the parent's direct children in sorted order, and that order decides
		// which product each widget shows.
		m_widgets_product = GameHelper.get_sorted_components_in_direct_children<WidgetProductBase>(m_widget_product_parent);
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		fetch_widgets_product();
		fetch_products();

		// Example: four widgets and three products fill widgets 0 to 2 and hide widget 3, while
		// products past the widget count are not shown.
		for (int i = 0; i < m_widgets_product.Length; i++)
		{
			if (GameHelper.is_index_valid(m_products, i))
			{
				m_widgets_product[i].populate(m_products[i]);
			}
			else
			{
				NGUITools.SetActive(m_widgets_product[i], false);
			}
		}
	}

	protected abstract void fetch_products();

	// Variables
	[SerializeField] private Transform m_widget_product_parent;
	protected ProductBase[] m_products;
	private WidgetProductBase[] m_widgets_product;
}
