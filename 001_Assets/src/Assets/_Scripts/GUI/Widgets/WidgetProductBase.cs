/*
 * Shows a store product as a scrollable list row. populate casts the data to ProductBase and hides
 * the widget if the cast fails. Otherwise it attaches the product's widget, finds the parent
 * UIBase, fills the title and badge displays, then calls refresh, which here only writes the price
 * text. Subclasses decide what a click does through on_purchase_click. confirm_purchase passes
 * purchase to a confirmation popup as its callback, and purchase calls finalize_purchase on the
 * held data.
 */
using UnityEngine;

public abstract class WidgetProductBase : WidgetScrollable
{
	#region Exposed to Inspector
	[SerializeField] protected Transform m_widget_attach 		= null;
	[SerializeField] protected GameObject m_display_best_deal 	= null;
	[SerializeField] protected GameObject m_display_most_popular= null;
	[SerializeField] protected GameObject m_display_sale 		= null;
	[SerializeField] protected UILabel m_label_title 			= null;
	[SerializeField] protected UILabel m_label_price 			= null;
	[SerializeField] protected UILabel m_label_amount 			= null;
	[SerializeField] protected UIButton m_button_purchase 		= null;
	#endregion

	#region Member Variables
	protected UIBase m_parent_ui = null;
	private ProductBase m_data = null;
	#endregion

	#region Properties
	public override ISortable Data
	{
		get { return m_data; }
	}

	public Transform TransformPurchase
	{
		get { return m_button_purchase.transform; }
	}
	#endregion

	#region Interface
	public override void populate(object data)
	{
		// Any data that isn't a ProductBase, including null, yields null and hides the widget.
		m_data = data as ProductBase;
		
		if(m_data == null)
		{
			NGUITools.SetActive(gameObject, false);
			return;
		}
		
		NGUITools.SetActive(gameObject, true);
		
		UIHelper.attach_widget(m_data.WidgetID, m_widget_attach);
		m_parent_ui = NGUITools.FindInParents<UIBase>(gameObject);
		
		if(m_label_title != null)
		{
			// GetComponentsInChildren includes the title label itself, so it and every label below
			// it get the name.
			UILabel[] labels = m_label_title.GetComponentsInChildren<UILabel>();
			
			foreach(UILabel label in labels)
			{
				label.text = m_data.DisplayName;
			}
		}

		NGUITools.SetActive(m_display_best_deal, m_data.BestDeal);
		NGUITools.SetActive(m_display_most_popular, m_data.MostPopular);
		
		// Runs last so that overrides of refresh read the newly set data.
		refresh();
	}
	
	public override void refresh()
	{
		set_price_text();
	}
	
	public abstract void on_purchase_click();
	#endregion

	#region Virtuals		
	protected virtual void purchase()
	{
		m_data.finalize_purchase();
	}
	
	protected virtual void confirm_purchase(PlayerResourceChangeData price)
	{
		string message = string.Format("Purchase {0} for {1}?", m_data.DisplayName, StringDefinitions.build_string(price));
		MonoBehaviourSingleton<PopupManager>.Instance.get<PopupConfirmation>().show("Purchase", message, purchase);
	}
	#endregion

	#region Internal Logic
	protected virtual void set_price_text()
	{
		// Other ProductBase kinds leave the price label as it was.
		ProductStandard product = m_data as ProductStandard;
		
		if(product == null)
		{
			return;
		}
		
		// N0 groups thousands and drops decimals, so 1500 shows as 1,500 under an en-US culture.
		m_label_price.text = product.Price.ChangeAmount.ToString("N0");
	}
	#endregion
}
