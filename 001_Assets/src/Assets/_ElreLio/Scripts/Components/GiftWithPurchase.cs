/*
 * Holds a serialized list of resource grants bundled with a purchase. It values the bundle at
 * premium-currency prices and, on activation, hands every grant to the player resource manager.
 * Types numbered above 100 count as power-ups.
 */
using System.Collections.Generic;
using UnityEngine;

public class GiftWithPurchase : MonoBehaviour {
	[SerializeField] System.Collections.Generic.List<PlayerResourceChangeData> m_resources;

    public List<PlayerResourceChangeData> PowerUps {
        get { return m_resources.FindAll(x => (int)x.PlayerResourceType > 100); }
    }

	public void add_amount(PlayerResourceType resource_type, int amount) {
		m_resources.Add(new PlayerResourceChangeData(resource_type, amount));
	}

	/// <summary>
	/// Sums every entry of the type, so repeated entries add up; returns 0 when none match.
	/// </summary>
	public int get_amount(PlayerResourceType resource_type) {
		int amount = 0;
		foreach( PlayerResourceChangeData data in m_resources ) {
			if( data.PlayerResourceType == resource_type ) {
				amount += data.ChangeAmount;
			}
		}
		return amount;
	}

	/// <summary>
	/// Premium entries count at the per-unit premium price, power-ups at their first product's
	/// price times that rate, and other types add nothing.
	/// </summary>
	public float appraise() {
		float amount = 0;
        float premium_cost = ProductManager.Instance.calculate_price_per_currency_premium();
		foreach(PlayerResourceChangeData resource in m_resources) {
			if( resource.PlayerResourceType == PlayerResourceType.CurrencyPremium ) {
                amount += resource.ChangeAmount * premium_cost;
            } else if( (int)resource.PlayerResourceType > 100 ) {
                var pu = PowerUpManager.Instance.get_power_up(resource.PlayerResourceType);
                amount += ProductManager.Instance.get_products(pu)[0].Price.ChangeAmount * premium_cost;
			}
		}
		return amount;
	}

	public void activate() {
		foreach(PlayerResourceChangeData data in m_resources) {
			PlayerResourceManager.Instance.add_amount(data, PlayerResourceSource.IAP);
		}
	}
}
