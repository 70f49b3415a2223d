/*
 * Shows the daily gift reward. On show it picks a gift, grants that gift's resources, sets the
 * next gift-ready time from the cooldown and writes the label. After m_delay_reveal it swaps the
 * chest display for the gift display and plays the reveal tween and resource flyoffs. Input is
 * disabled at show start and re-enabled only once the reveal tween and flyoff time have passed.
 * The static Pending flag lets other code queue the popup, and show_if_pending shows it once no
 * popup or tutorial is active. While the collected-gift count is zero, the gift can come from an
 * A/B string; otherwise it is a weighted random pick from m_gifts.
 */
using UnityEngine;

public class PopupDailyGiftReward : PopupBase
{
#region Gift
	/// <summary>
	/// Invalid is -1 and is the default for serialized gifts; it falls to the default branch of
	/// Weight and gets weight 0.
	/// </summary>
	private enum GiftType
	{
		Invalid = -1,
		Gem1,
		Gem3,
		Gem5,
		ExplosiveBarrel,
		Fireball,
		LevelBalls,
		LifeRefill,
		LightningBall,
		MagnetPaddle,
		MeteorStorm
	}

	[System.Serializable]
	private class Gift : IWeightedObject
	{
		[SerializeField]
		private GameObject m_display = null;
		[SerializeField]
		private PlayerResourceChangeData m_player_resources = null;
		[SerializeField]
		private GiftType m_gift_type = GiftType.Invalid;

		public GiftType GiftType { get { return m_gift_type; } }
		public PlayerResourceChangeData PlayerResources { get { return m_player_resources; } }
		public GameObject Display { get { return m_display; } }

		/// <summary>
		/// Each type reads its weight from its own A/B variable. LifeRefill has its weight only
		/// while the player holds 3 lives or fewer, and 0 above that. Invalid gets 0.
		/// </summary>
		public int Weight
		{
			get
			{
				switch (m_gift_type)
				{
					case GiftType.Gem1: return ABVariables.DAILY_GIFT_WEIGHT_GEM_1.Value;
					case GiftType.Gem3: return ABVariables.DAILY_GIFT_WEIGHT_GEM_3.Value;
					case GiftType.Gem5: return ABVariables.DAILY_GIFT_WEIGHT_GEM_5.Value;

					case GiftType.ExplosiveBarrel: return ABVariables.DAILY_GIFT_WEIGHT_EXPLOSIVE_BARREL.Value;
					case GiftType.Fireball: return ABVariables.DAILY_GIFT_WEIGHT_FIREBALL.Value;
					case GiftType.LevelBalls: return ABVariables.DAILY_GIFT_WEIGHT_LEVEL_BALLS.Value;
					case GiftType.LightningBall: return ABVariables.DAILY_GIFT_WEIGHT_LIGHTNING_BALL.Value;
					case GiftType.MagnetPaddle: return ABVariables.DAILY_GIFT_WEIGHT_MAGNET_PADDLE.Value;
					case GiftType.MeteorStorm: return ABVariables.DAILY_GIFT_WEIGHT_METEOR_STORM.Value;

					case GiftType.LifeRefill:
						return MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.Lives) <= 3 ? ABVariables.DAILY_GIFT_WEIGHT_LIFE_REFILL.Value : 0;

					default: return 0;
				}
			}
		}

		/// <summary>
		/// Used by fetch_first_gift to pair a seed gift's type and display with an amount taken
		/// from the A/B string.
		/// </summary>
		public Gift(GiftType gift_type, PlayerResourceChangeData player_resources, GameObject display)
		{
			m_gift_type = gift_type;
			m_player_resources = player_resources;
			m_display = display;
		}
	}
#endregion // Gift

	[SerializeField]
	private UILabel m_label = null;
	[SerializeField]
	private GameObject m_display_chest = null;
	[SerializeField]
	private GameObject m_display_gift = null;
	[SerializeField]
	private UITweener m_tween_gift_reveal = null;
	[SerializeField]
	private float m_delay_reveal;
	[SerializeField]
	private Gift[] m_gifts = null;

	/// <summary>
	/// Stays true until show_if_pending actually shows the popup, so a call blocked by another
	/// popup or tutorial can succeed on a later retry.
	/// </summary>
	public static bool Pending { get; set; }

	/// <summary>
	/// Returns true only when it showed the popup; in that case it also clears Pending.
	/// </summary>
	public static bool show_if_pending()
	{
		if (!Pending || MonoBehaviourSingleton<PopupManager>.Instance.is_any_active() || MonoBehaviourSingleton<TutorialManager>.Instance.is_any_active())
		    return false;

		MonoBehaviourSingleton<PopupManager>.Instance.get<PopupDailyGiftReward>().show();

		Pending = false;

		return true;
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		var gift = fetch_gift();

		// With no gift the popup dismisses at once, granting nothing and leaving the gift-ready
		// date unchanged.
		if (gift == null)
		{
			dismiss();

			return;
		}

		// Re-enabled by the timer set in reveal_gift, after the reveal tween and flyoffs.
		disable_input(this);

		NGUITools.SetActive(m_display_chest, true );
		NGUITools.SetActive(m_display_gift,   false);

		// Matching is by Display reference, so a gift built in fetch_first_gift, which reuses its
		// seed's display, still lights the right object.
		System.Array.ForEach
		(
			m_gifts, x => NGUITools.SetActive(x.Display, x.Display == gift.Display)
		);

		// add in the rewards
		MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(gift.PlayerResources, PlayerResourceSource.DailyGift);

		// set the next time we can ask daily gifr
		PopupDailyGift.DateGiftReady = Main.LastConfirmedDate.AddSeconds(ABVariables.DAILY_GIFT_COOLDOWN.Value);

		// LifeRefill has a fixed name. Other gifts with amount 1 read "You won a <name>!", and
		// larger amounts use build_string for the whole change, for example an amount of 3.
		if (gift.GiftType == GiftType.LifeRefill)
		{
			m_label.text = string.Format("You won a {0}!", "Life Refill");
		}
		else
		{
			if (gift.PlayerResources.ChangeAmount == 1)
			{
				m_label.text = string.Format("You won a {0}!", StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE[gift.PlayerResources.PlayerResourceType]);
			}
			else
			{
				m_label.text = string.Format("You won {0}!", StringDefinitions.build_string(gift.PlayerResources));
			}
		}

		// The chosen gift is captured so the delayed reveal shows the same gift that was granted.
		GameHelper.wait_to_call(this, () => { reveal_gift(gift); }, m_delay_reveal);
	}

	private void reveal_gift(Gift gift)
	{
		NGUITools.SetActive(m_display_chest, false);
		NGUITools.SetActive(m_display_gift,  true );

		UIHelper.play_tween(m_tween_gift_reveal, forward: true, play_children: true);

		// The flyoffs start after the tween ends, and their returned duration is added, so input
		// is re-enabled only when both are done.
		var delay = m_tween_gift_reveal.duration + m_tween_gift_reveal.delay;

		delay += MonoBehaviourSingleton<FlyoffManager>.Instance.show_popup_resource_flyoffs(this, gift.PlayerResources.PlayerResourceType, gift.PlayerResources.ChangeAmount, delay);

		GameHelper.wait_to_call(this, () => { enable_input(this); }, delay);
	}

	/// <summary>
	/// The A/B first-gift path is tried only while the collected count is zero, and the weighted
	/// draw is used whenever that path yields null.
	/// </summary>
	private Gift fetch_gift()
	{
		Gift ret = null;

		// bias towards the first gift of the day being more exciting
		if (Statistics.NumDailyGiftCollected == 0)
		{
			ret = fetch_first_gift();
		}

		if (ret == null)
		{
			ret = WeightedObjectHelper.get_random_weighted_entry(m_gifts);
		}

		return (ret);
	}

	// we fetch a Gift structure that contains a format for the first gift of each day set by an A/B variable
	private Gift fetch_first_gift()
	{
		// there are times when the string can be empty
		var first_gift_split = ABVariables.DAILY_GIFT_FIRST_REWARD.Value.Split(' ');

		// The value needs at least two space-separated tokens: an amount, then a resource type
		// name. With fewer tokens the result is null and the caller falls back to the weighted
		// draw.
		if (first_gift_split.Length < 2)
		{
			return null;
		}

		var amount = 0;

		// A non-integer amount gives null.
		if (!int.TryParse(first_gift_split[0], out amount))
		{
			return (null);
		}

		var resource_type = MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_player_resource_type(first_gift_split[1]);

		// An unrecognised resource name gives null.
		if (resource_type == PlayerResourceType.Invalid)
		{
			return (null);
		}

		Gift seed = null;

		// handling a specific scenario where if the seeds psecified a CurrencyPremium then we need to discover the rarity type
		// of the gem by the amount
		if (resource_type == PlayerResourceType.CurrencyPremium)
		{
			// The gem display tier comes from the amount: 5 or more picks Gem5, 3 or 4 picks Gem3,
			// and anything lower picks Gem1. For example, amount 4 shows the Gem3 display but
			// still grants 4.
			if (amount >= 5)
			{
				seed = System.Array.Find(m_gifts, x => x.GiftType == GiftType.Gem5);
			}
			else if (amount >= 3)
			{
				seed = System.Array.Find(m_gifts, x => x.GiftType == GiftType.Gem3);
			}
			else
			{
				seed = System.Array.Find(m_gifts, x => x.GiftType == GiftType.Gem1);
			}
		}
		else
		{
			// Takes the first configured gift whose resource type matches.
			seed = System.Array.Find(m_gifts, x => x.PlayerResources.PlayerResourceType == resource_type);
		}

		// No matching configured gift gives null, so the weighted draw is used.
		if (seed == null)
		{
			return null;
		}

		// use the values for the seed and the gift type to make a Gift structure that contains the formatted gift
		return (new Gift(seed.GiftType, new PlayerResourceChangeData(resource_type, amount), seed.Display));
	}
}
