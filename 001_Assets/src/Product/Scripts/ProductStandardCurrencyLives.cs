/*
 * Sells a player resource in exchange for the resource named in the price. setup chooses a price
 * table by resource type and takes the entry for the variant, with One mapping to index 0. For
 * lives, the amount becomes the lives maximum, and with prorated pricing the price is recomputed
 * when resources load and on every lives change. finalize_purchase deducts the price, grants the
 * amount, then defers to the base class.
 */
using UnityEngine;

public class ProductStandardPlayerResource : ProductStandard
{
	/// <summary>
	/// Values One to Five select price table entry value minus one, while Invalid leaves the price
	/// unadjusted.
	/// </summary>
	public enum Variant
	{
		Invalid = -1,
		One = 1,
		Two = 2,
		Three = 3,
		Four = 4,
		Five = 5,
	}
	
	[SerializeField]
	private PlayerResourceChangeData m_amount;
	[SerializeField]
	private Variant m_variant = Variant.Invalid;
	
	//////////
	/// PROPERTIES
	//////////
	public Variant ProductVariant{ get{ return m_variant; } }
	
	public PlayerResourceChangeData Amount{ get{ return m_amount; } }
	
	//////////
	/// OVERRIDDEN METHODS
	//////////
	public override void finalize_purchase()
	{
		// When removal fails, nothing is granted and the base purchase step is skipped.
		if(!MonoBehaviourSingleton<PlayerResourceManager>.Instance.remove_amount(this.Price, ProductBase.get_shop_source(this.Price))) return;
		
		MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(Amount, ProductBase.get_shop_source(this.Price));
		
		base.finalize_purchase();
	}

	public override void setup()
	{
		base.setup();
		
		ABVariableInt[] resource_amount_table = null;
		switch(m_amount.PlayerResourceType)
		{
		case PlayerResourceType.Lives:
			resource_amount_table = ABVariables.PLAYER_RESOURCE_PRICES_LIVES;
			// Lives purchases always grant the lives maximum, replacing the serialized amount.
			m_amount = new PlayerResourceChangeData(PlayerResourceType.Lives, ABVariables.PLAYER_RESOURCE_LIVES_MAX.Value);
			
			if(ABVariables.PLAYER_RESOURCE_LIVES_PRORATED_PRICE.Value)
			{
				PlayerResourceManager.on_player_resources_loaded_event += this.on_player_resources_loaded_listener;
				PlayerResource.on_lives_changed_event += this.on_lives_changed_listener;
			}
			break;
		case PlayerResourceType.LevelBalls:
			resource_amount_table = ABVariables.PLAYER_RESOURCE_PRICES_LEVEL_BALL;
			break;
		case PlayerResourceType.PowerUpExplosiveBarrel:
			resource_amount_table = ABVariables.POWER_UP_PRICES_EXPLOSIVE_BARREL;
			break;
		case PlayerResourceType.PowerUpFireball:
			resource_amount_table = ABVariables.POWER_UP_PRICES_FIREBALL;
			break;
		case PlayerResourceType.PowerUpLightningBall:
			resource_amount_table = ABVariables.POWER_UP_PRICES_LIGHTNING_BALL;
			break;
		case PlayerResourceType.PowerUpMagnetPaddle:
			resource_amount_table = ABVariables.POWER_UP_PRICES_MAGNET_PADDLE;
			break;
		case PlayerResourceType.PowerUpMeteorStorm:
			resource_amount_table = ABVariables.POWER_UP_PRICES_METEOR_STORM;
			break;
		case PlayerResourceType.PowerUpLevelBalls:
			resource_amount_table = ABVariables.POWER_UP_PRICES_LEVEL_BALLS;
			break;
		}
		
		// Invalid gives index -2, so it is rejected here, and so is any variant beyond the table
		// length.
		if(resource_amount_table == null || (int)(m_variant - 1) < 0 || (int)(m_variant - 1) >= resource_amount_table.Length) return;

		this.adjust_price(resource_amount_table[(int)(m_variant - 1)].Value);
	}
	
	private void adjust_price(int price)
	{
		if(m_amount.PlayerResourceType == PlayerResourceType.Lives && ABVariables.PLAYER_RESOURCE_LIVES_PRORATED_PRICE.Value)
		{
			float current = MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.Lives);
			float max = MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount_max(PlayerResourceType.Lives);
			// For example, with price 10, max 5 and current 2, the price is ceil(10 * 3 / 5) = 6,
			// and with full lives it is 0.
			price = Mathf.CeilToInt(price * (max - current) / max);
		}
		// Only the amount changes, and the price keeps its resource type.
		m_price = new PlayerResourceChangeData(m_price.PlayerResourceType, price);
	}
	
	//////////
	/// LISTENERS
	//////////
	private void on_player_resources_loaded_listener()
	{
		if(m_amount.PlayerResourceType == PlayerResourceType.Lives)
		{
			// The listeners use the first lives entry whatever the variant.
			this.adjust_price(ABVariables.PLAYER_RESOURCE_PRICES_LIVES[0].Value);
		}
	}
	
	private void on_lives_changed_listener(int amount, int delta, PlayerResourceSource source)
	{
		this.adjust_price(ABVariables.PLAYER_RESOURCE_PRICES_LIVES[0].Value);
	}
}
