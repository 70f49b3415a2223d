/// <summary>
/// Shows a product that grants a player resource and gates its purchase. refresh hides the widget
/// unless the data is a ProductStandardPlayerResource, writes the granted amount, then fills the
/// attached widget's labels. For PowerUpLevelBalls they show the power-up's ball count, or a blank
/// space while it is locked; for LevelBalls they show the granted amount. on_purchase_click refuses
/// when the grant would pass int.MaxValue: holding 2,147,483,600 with a grant of 100 exceeds
/// 2,147,483,547. It opens the premium currency popup when the price can't be paid, and otherwise
/// buys without confirmation.
/// </summary>
public class WidgetProductPlayerResource : WidgetProductBase
{
	#region Properties
	public ProductStandardPlayerResource Product
	{
		get
		{
			return Data as ProductStandardPlayerResource;
		}
	}
	#endregion

	#region Interface
	public override void refresh()
	{
		if(Product == null)
		{
			NGUITools.SetActive(gameObject, false);
			return;
		}
		
		if(m_label_amount != null)
		{
			m_label_amount.text = Product.Amount.ChangeAmount.ToString("N0");
		}

		if(m_widget_attach != null)
		{
			UILabel[] labels = m_widget_attach.GetComponentsInChildren<UILabel>();

			if(Product.Amount.PlayerResourceType == PlayerResourceType.PowerUpLevelBalls)
			{
				PowerUpLevelBalls power_up = MonoBehaviourSingleton<PowerUpManager>.Instance.get_power_up(PlayerResourceType.PowerUpLevelBalls) as PowerUpLevelBalls;
				UIHelper.set_text(labels, power_up.IsUnlocked ? power_up.NumBalls.ToString("N0") : " ");
			}
			else if(Product.Amount.PlayerResourceType == PlayerResourceType.LevelBalls)
			{
				UIHelper.set_text(labels, Product.Amount.ChangeAmount.ToString("N0"));
			}
		}

		base.refresh();
	}

	public override void on_purchase_click()
	{
		if(MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(Product.Amount.PlayerResourceType) > (int.MaxValue - Product.Amount.ChangeAmount))
		{
			string message = string.Format("You've maxed your resource!\n\n{0}", StringDefinitions.DESCRIPTIONS_PLAYER_RESOURCE[Product.Amount.PlayerResourceType]);
			MonoBehaviourSingleton<PopupManager>.Instance.get<PopupGenericMessage>().show("Error", message);
		}
		else if(!MonoBehaviourSingleton<PlayerResourceManager>.Instance.has_amount(Product.Price))
		{
			MonoBehaviourSingleton<PopupManager>.Instance.get<PopupCurrencyPremium>().show();
		}
		else
		{
			purchase();			
		}
	}
	#endregion
}
