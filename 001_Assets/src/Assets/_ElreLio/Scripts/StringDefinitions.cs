/*
 * Central table of player-facing text: constant messages, format templates, per-resource
 * dictionaries, and helpers that turn quantities, timers, objectives and level types into display
 * strings. The helpers build on each other: build_string appends the name chosen by
 * build_plurality, and build_timer(float) hands short spans to the TimeSpan overload. Constants
 * containing {0} or {1} are templates for string.Format. The only mutable state is the index of
 * the last loading tip, which stops a tip from repeating on consecutive calls.
 */
using System;
using System.Collections.Generic;

public static class StringDefinitions {
	// Debug
	public const string DEBUG_TITLE_OFFER_WALL = "Offer Wall";
	public const string DEBUG_TITLE_VIDEO_AD = "Video Ad";
	public const string DEBUG_TITLE_OFFER_LOOP_SUPPRESSED = "Offer Loop Suppressed";

	public const string DEBUG_DESCRIPTION_NETWORK_CONNECTED = "Connected to Internet";
	public const string DEBUG_DESCRIPTION_NETWORK_LOST = "Lost Internet Connection";

	/// <summary>
	/// The embedded \n splits each prompt across two lines.
	/// </summary>
	public const string DEBUG_DESCRIPTION_OFFER_WALL = "Did you complete\nan offer?";
	public const string DEBUG_DESCRIPTION_VIDEO_AD = "Did you watch\nthe video ad?";

	// Errors
	public const string ERROR_BILLING_NOT_AVAILABLE = "Billing is not yet available.";
	/// <summary>
	/// Format template where {0} takes the offending data; the blank line separates it from the
	/// heading.
	/// </summary>
	public const string ERROR_INVALID_DATA = "Invalid data:\n\n{0}";
	public const string ERROR_CLOUD_SAVE_HEADER = "Problem with Cloud Save Header.";
	public const string ERROR_CLOUD_SAVE_STATE = "Problem with Cloud Save State";
	public const string ERROR_FACEBOOK_CANNOT_LOGIN = "Problem logging into Facebook.\n\nPlease try again later.";
	public const string ERROR_NO_INTERNET = "Internet Connection Required";
	public const string ERROR_NOT_ENOUGH_CURRENCY_PREMIUM = "You don't have enough Crystals!\n\nBuy some more!";
	/// <summary>
	/// build_description returns ERROR_TODO for an unhandled level type, and ERROR_TODO_FORMAT
	/// carries the type name of an unhandled objective.
	/// </summary>
	public const string ERROR_TODO = "TODO";
	public const string ERROR_TODO_FORMAT = "TODO: {0}";
	public const string ERROR_TODO_PREFIX = "TODO: ";

	// Facebook
	public const string FACEBOOK_FEED_NAME_LOGIN_REWARD = "Loyalty Bonus";
	/// <summary>
	/// Format template with one placeholder for the collected amount text.
	/// </summary>
	public const string FACEBOOK_DESCRIPTION_LOGIN_REWARD = "I collected {0} for playing today!";

	public const string TITLE_CONGRATULATIONS = "Congratulations!";
	public const string TITLE_ERROR = "Error";
	public const string TITLE_FACEBOOK_APP_INVITE = "Come play BoA with me!";
	public const string TITLE_FACEBOOK_APP_REQUEST = "Help me in BoA!";
	public const string TITLE_FACEBOOK = "Facebook";
	public const string TITLE_FACEBOOK_SHARE = "Share with Friends";
	public const string TITLE_MISSIONS = "Missions";
	/// <summary>
	/// Titles containing {0} are format templates and must go through string.Format before display.
	/// </summary>
	public const string TITLE_NOT_ENOUGH = "Not Enough {0}!";
	public const string TITLE_PLAYER_RESOURCE_OFFER = "Want more {0}?";
	public const string TITLE_PURCHASE = "Purchase";
	public const string TITLE_SELECT_SAVED_GAME = "Select Saved Game";
	public const string TITLE_SELL = "Sell";

	public const string LABEL_ASK_FRIENDS = "ask friends";
	public const string LABEL_CONNECTING = "Connecting...";
	public const string LABEL_FACEBOOK_INVITE_FRIENDS = "Invite Friends";
	public const string LABEL_FACEBOOK_LOGIN = "connect";
	public const string LABEL_FACEBOOK_LOGOUT = "logout";
	/// <summary>
	/// LABEL_MINUTE and LABEL_MINUTES are singular and plural forms; the caller picks one by count.
	/// </summary>
	public const string LABEL_LEVEL = "Level {0}";
	public const string LABEL_MINUTE = "{0} Minute";
	public const string LABEL_MINUTES = "{0} Minutes";

	public const string DESCRIPTION_AD_REMOVAL = "Any purchase of {0} removes ads forever!";
	public const string DESCRIPTION_COMPLETE = "Complete";
	public const string DESCRIPTION_CONFIRM_PURCHASE = "Purchase {0} for {1}?";
	public const string DESCRIPTION_CONFIRM_SELL = "Sell {0} for {1}?";
	public const string DESCRIPTION_CURRENCY_OFFER_INCOMPLETE = "Completed offers may take some time to process.";
	public const string DESCRIPTION_CURRENCY_OFFER_SUCCESS = "Complete more offers to earn more!";
	/// <summary>
	/// Singular and plural pairs such as this one and the YOU_WON pair below are picked by the
	/// caller; only the singular form supplies the article.
	/// </summary>
	public const string DESCRIPTION_EARNED = "You earned a {0}!";
	public const string DESCRIPTION_EARNED_PLURAL = "You earned {0}!";
	public const string DESCRIPTION_FACEBOOK_APP_INVITE = "Come play BoA with me!";
	public const string DESCRIPTION_FACEBOOK_INVITE_MAXED = "You've reached the Max Coin Bonus from friends!";
	public const string DESCRIPTION_FACEBOOK_LOGIN = "Connect to Facebook for perks from your friends!";
	public const string DESCRIPTION_FACEBOOK_LOGIN_REWARD = "Connect to Facebook for an instant reward and perks as your friends join too!";
	public const string DESCRIPTION_FACEBOOK_LOGOUT = "Disconnect from Facebook?\n\nYou'll miss out on great bonuses from your friends!";
	/// <summary>
	/// The singular text hardcodes one friend, while the _PLURAL variant takes the count in {0}.
	/// </summary>
	public const string DESCRIPTION_FACEBOOK_NEXT_REWARD = "Next upgrade with 1 new friend!";
	public const string DESCRIPTION_FACEBOOK_NEXT_REWARD_PLURAL = "Next upgrade with {0} new friends!";
	public const string DESCRIPTION_FREE_CURRENCY_LOCKED = "You can earn more {0} for FREE once you reach level {1}!";
	public const string DESCRIPTION_INCOMPLETE = "Incomplete";
	public const string DESCRIPTION_LEVEL_CAP = "You have reached the MAX level! Go outside and stretch your legs, you've earned it!";
	public const string DESCRIPTION_LEVEL_COMPLETE = "{0} Completed!";
	public const string DESCRIPTION_LIFE_REFILL = "Life Refill";
	public const string DESCRIPTION_LOGIN_REWARD = "{0}\nShare your achievement with your friends!";
	public const string DESCRIPTION_MAX_LIVES_IAP = "Double Your Max Lives From {0} to {1}!";
	public const string DESCRIPTION_MAX_POWER_UP = "You may have {0} active Power Ups.";
	public const string DESCRIPTION_NUM_POWER_UPS = "{0} Power Ups";
	/// <summary>
	/// Same singular and plural split as the friend reward text: one fixed text for a single video,
	/// a {0} count otherwise.
	/// </summary>
	public const string DESCRIPTION_ONE_VIDEO_TO_GO = "1 video to go!";
	public const string DESCRIPTION_NUM_VIDEOS_TO_GO = "{0} videos to go!";
	public const string DESCRIPTION_POWER_UP_UNLOCKED = "You unlocked {0}!";
	public const string DESCRIPTION_PLAYER_RESOURCE_OVERFLOW = "You've maxed your resource!\n\n{0}";
	public const string DESCRIPTION_YOU_WON = "You won a {0}!";
	public const string DESCRIPTION_YOU_WON_PLURAL = "You won {0}!";
	public const string DESCRIPTION_UNLOCK_LEVEL = "Unlocks at Level {0}";
	public const string DESCRIPTION_WATCH_MORE_VIDEOS = "Watch more videos and earn more {0}!";
	public const string DESCRIPTION_WATCH_VIDEOS_CANCELLED = "You must finish watching the video to earn {0}.";

	/// <summary>
	/// Singular display names keyed by resource type; build_plurality reads this for quantities of
	/// exactly 1 or -1, and a type missing here makes the lookup throw KeyNotFoundException.
	/// </summary>
	public static Dictionary<PlayerResourceType, string> DISPLAY_NAMES_PLAYER_RESOURCE = new Dictionary<PlayerResourceType, string>() {
		{ PlayerResourceType.CurrencyPremium, "Gem" },
		{ PlayerResourceType.LevelBalls, "Ball" },
		{ PlayerResourceType.LevelScore, "Score" },
		{ PlayerResourceType.Lives, "Life" },
		{ PlayerResourceType.UnlockLevel, "Unlock Level" },
		{ PlayerResourceType.PowerUpExplosiveBarrel, "Explosive Barrel" },
		{ PlayerResourceType.PowerUpFireball, "Fireball" },
		{ PlayerResourceType.PowerUpMultiBall, "Multi-Ball" },
		{ PlayerResourceType.PowerUpLightningBall, "Lightning Ball" },
		{ PlayerResourceType.PowerUpMagnetPaddle, "Magnet Paddle" },
		{ PlayerResourceType.PowerUpMeteorStorm, "Meteor Storm" },
		{ PlayerResourceType.PowerUpMagicMissile, "Magic Missile" },
		{ PlayerResourceType.PowerUpLevelBalls, "Extra Ball" },
		{ PlayerResourceType.PowerUpSlowField, "Slow Field" }
	};

	/// <summary>
	/// Plural counterpart with the same fourteen keys; LevelScore and UnlockLevel keep identical
	/// text in both forms.
	/// </summary>
	public static Dictionary<PlayerResourceType, string> DISPLAY_NAMES_PLAYER_RESOURCE_PLURAL = new Dictionary<PlayerResourceType, string>() {
		{ PlayerResourceType.CurrencyPremium, "Gems" },
		{ PlayerResourceType.LevelBalls, "Balls" },
		{ PlayerResourceType.LevelScore, "Score" },
		{ PlayerResourceType.Lives, "Lives" },
		{ PlayerResourceType.UnlockLevel, "Unlock Level" },
		{ PlayerResourceType.PowerUpExplosiveBarrel, "Explosive Barrels" },
		{ PlayerResourceType.PowerUpFireball, "Fireballs" },
		{ PlayerResourceType.PowerUpMultiBall, "Multi-Balls" },
		{ PlayerResourceType.PowerUpLightningBall, "Lightning Balls" },
		{ PlayerResourceType.PowerUpMagnetPaddle, "Magnet Paddles" },
		{ PlayerResourceType.PowerUpMeteorStorm, "Meteor Storms" },
		{ PlayerResourceType.PowerUpMagicMissile, "Magic Missiles" },
		{ PlayerResourceType.PowerUpLevelBalls, "Extra Balls" },
		{ PlayerResourceType.PowerUpSlowField, "Slow Fields" }
	};

	/// <summary>
	/// One short explanation per resource type, covering the same fourteen keys as the name tables.
	/// </summary>
	public static Dictionary<PlayerResourceType, string> DESCRIPTIONS_PLAYER_RESOURCE = new Dictionary<PlayerResourceType, string>() {
		{ PlayerResourceType.CurrencyPremium, "Used to buy power ups and lives" },
		{ PlayerResourceType.LevelBalls, "Used to play the game" },
		{ PlayerResourceType.LevelScore, "Rates how good you are at the game" },
		{ PlayerResourceType.Lives, "Needed to play a level" },

		{ PlayerResourceType.UnlockLevel, "Friends Help Unlock Roadblocks!" },
		{ PlayerResourceType.PowerUpExplosiveBarrel, "Transforms items into Explosive Barrels!" },
		{ PlayerResourceType.PowerUpFireball, "Turn your enemies to ash with the power of fire!" },
		{ PlayerResourceType.PowerUpMultiBall, "Suddenly Balls" },
		{ PlayerResourceType.PowerUpLightningBall, "Zap nearby items with this shocking power!" },
		{ PlayerResourceType.PowerUpMagnetPaddle, "Balls stick to the Hero's Paddle" },
		{ PlayerResourceType.PowerUpMeteorStorm, "Summon a cascade of meteors!" },
		{ PlayerResourceType.PowerUpMagicMissile, "Magic Missiles to slay your foes" },
		{ PlayerResourceType.PowerUpLevelBalls, "Because four balls are better than three!" },
		{ PlayerResourceType.PowerUpSlowField, "Slow down everything near the paddle" }
	};

	/// <summary>
	/// Messages where {0} is filled with whoever sent the resource, one per resource type.
	/// </summary>
	public static Dictionary<PlayerResourceType, string> AGREEMENTS_PLAYER_RESOURCE = new Dictionary<PlayerResourceType, string>() {
		{ PlayerResourceType.CurrencyPremium, "{0} gave you a Gem in BoA!" },
		{ PlayerResourceType.LevelBalls, "{0} gave you a Ball in BoA!" },
		{ PlayerResourceType.LevelScore, "{0} gave you a higher Score in BoA!" },
		{ PlayerResourceType.Lives, "{0} gave you an extra Life in BoA!" },
		{ PlayerResourceType.UnlockLevel, "{0} helped you unlock a level in BoA!" },
		{ PlayerResourceType.PowerUpExplosiveBarrel, "{0} gave you an Explosive Barrel in BoA!" },
		{ PlayerResourceType.PowerUpFireball, "{0} gave you a Fireball in BoA!" },
		{ PlayerResourceType.PowerUpMultiBall, "{0} gave you a Multi-Ball in BoA!" },
		{ PlayerResourceType.PowerUpLightningBall, "{0} gave you a Lightning Ball in BoA!" },
		{ PlayerResourceType.PowerUpMagnetPaddle, "{0} gave you a Magnet Paddle in BoA!" },
		{ PlayerResourceType.PowerUpMeteorStorm, "{0} gave you a Meteor Storm in BoA!" },
		{ PlayerResourceType.PowerUpMagicMissile, "{0} gave you a Magic Missile in BoA!" },
		{ PlayerResourceType.PowerUpLevelBalls, "{0} gave you an Extra Ball in BoA!" },
		{ PlayerResourceType.PowerUpSlowField, "{0} gave you a Slow Field in BoA!" }
	};

	/// <summary>
	/// Request counterpart of the table above, where {0} takes whoever is asking for the resource.
	/// </summary>
	public static Dictionary<PlayerResourceType, string> REQUESTS_PLAYER_RESOURCE = new Dictionary<PlayerResourceType, string>() {
		{ PlayerResourceType.CurrencyPremium, "{0} needs some Gems in BoA!" },
		{ PlayerResourceType.LevelBalls, "{0} needs some Balls in BoA!" },
		{ PlayerResourceType.LevelScore, "{0} needs a higher Score in BoA!" },
		{ PlayerResourceType.Lives, "{0} needs an extra Life in BoA!" },
		{ PlayerResourceType.UnlockLevel, "{0} needs to unlock a level in BoA!" },
		{ PlayerResourceType.PowerUpExplosiveBarrel, "{0} needs some Explosive Barrels in BoA!" },
		{ PlayerResourceType.PowerUpFireball, "{0} needs some Fireballs in BoA!" },
		{ PlayerResourceType.PowerUpMultiBall, "{0} needs some Multi-Balls in BoA!" },
		{ PlayerResourceType.PowerUpLightningBall, "{0} needs some Lightning Balls in BoA!" },
		{ PlayerResourceType.PowerUpMagnetPaddle, "{0} needs a Magnet Paddle in BoA!" },
		{ PlayerResourceType.PowerUpMeteorStorm, "{0} needs a Meteor Storm in BoA!" },
		{ PlayerResourceType.PowerUpMagicMissile, "{0} needs some Magic Missles in BoA!" },
		{ PlayerResourceType.PowerUpLevelBalls, "{0} needs some Extra Balls in BoA!" },
		{ PlayerResourceType.PowerUpSlowField, "{0} needs a Slow Field in BoA!" }
	};

	/// <summary>
	/// Starts at -1 so the first call accepts any index; afterwards it holds the index last
	/// returned.
	/// </summary>
	static int s_loading_string_last_index = -1;
	/// <summary>
	/// get_loading_screen_string needs at least two entries here, or its reroll loop can never
	/// finish.
	/// </summary>
	static readonly List<string> LOADING_TEXT = new List<string>() {
		"Slow Field makes dodging projectiles and juggling Multi-Ball easy!",
		"Watch out for angry penguins!",
		"Desert egg sacs contain spiderlings that you must dodge.",
		"Fire and Lightning make a powerful combination with enhanced abilities!",
		"Combine spells for awesome effects!",
		"The ball moves faster over time.",
		"Meteor Storm can hit Explosive Barrels.",
		"Fireball deals double damage!",
		"Fireballs pass through weak bricks without bouncing!",
		"The Lightning power-up has long range attacks!",
		"The Magnet power-up allows you to carefully control your aim.",
		"Tentacles can only strike the ball from the front.",
		"The puffer fish can rebound the ball at high speed!",
		"Most treasure chests contain random loot.",
		"You can shake free of status effects like stun and slow.",
		"Launch the ball like a slingshot OR simply tap where to launch it.",
		"Move the hero by dragging anywhere on the screen.",
		"Fireball, Lightning, and Magnet power-ups last until you lose the ball.",
		"Meteor Storm can devastate any level before you even start playing!",
		"Spare balls give you bonus points at the end of a level.",
		"Get a perfect bonus by beating a level without losing any balls!",
		"The Slime King heals by absorbing smaller slimes.",
		"Watch out for the Spider Queen's shadow when she leaps into the air!",
		"The Tundra Yeti gets faster and more difficult when he's low on health.",
		"You can also tap to move the hero.",
		"Catch falling stars for extra points!",
		"Air Jets can push the ball off course.",
		"The ball can destroy enemy projectiles.",
		"The second fight with each boss is much harder!",
		"The ball reflects in different directions based on where it hits the shield."
	};

	/// <summary>
	/// Rerolls until the index differs from the previous call, so no tip shows twice in a row.
	/// Random.Range with ints excludes the upper bound, giving indices 0 to Count-1.
	/// </summary>
	public static string get_loading_screen_string() {
		int index = 0;
		do {
			index = UnityEngine.Random.Range(0, LOADING_TEXT.Count);
		} while( index == s_loading_string_last_index );
		s_loading_string_last_index = index;
		return LOADING_TEXT[index];
	}

	/// <summary>
	/// Overload that unpacks the change data into type and amount.
	/// </summary>
	public static string build_string(PlayerResourceChangeData data, int sign = 0) {
		return build_string(data.PlayerResourceType, data.ChangeAmount, sign);
	}

	/// <summary>
	/// N0 formats with the culture's group separators and no decimals. A positive sign adds + and a
	/// negative sign adds -, but only when quantity is above zero; negative quantities already
	/// carry - from N0, and zero never gets a sign. Example: 1500 with sign 1 for CurrencyPremium
	/// gives +1,500 Gems under an en-US culture.
	/// </summary>
	public static string build_string(PlayerResourceType resource_type, int quantity, int sign = 0) {
		string output = quantity.ToString("N0");
		if( quantity > 0 && sign != 0 ) {
			output = (sign < 0 ? "-" : "+") + output;
		}
		output += " " + build_plurality(resource_type, quantity);
		return output;
	}

	/// <summary>
	/// The bracketed prefix is prepended unchanged; the quantity gets N0 formatting and the name
	/// follows the same plural rule as build_plurality.
	/// </summary>
	public static string build_bonus_string(PlayerResourceType resource_type, int quantity) {
		return string.Format("[12ff00]+ {0} Bonus {1}", quantity.ToString("N0"), build_plurality(resource_type, quantity));
	}

	/// <summary>
	/// Only 1 and -1 are singular; 0 and every other count take the plural name. Example: -1 Lives
	/// gives Life, while 0 gives Lives.
	/// </summary>
	public static string build_plurality(PlayerResourceType resource_type, int quantity) {
		bool is_plural = (UnityEngine.Mathf.Abs(quantity) != 1);
		return is_plural ? DISPLAY_NAMES_PLAYER_RESOURCE_PLURAL[resource_type] : DISPLAY_NAMES_PLAYER_RESOURCE[resource_type];
	}

	/// <summary>
	/// Boss and minion levels vary by kingdom and fall back to generic text for unlisted kingdoms;
	/// any level type not listed returns ERROR_TODO.
	/// </summary>
	public static string build_description(LevelType level_type, KingdomType kingdom_type) {
		switch( level_type ) {
			case LevelType.DestroyAll:
				return "Clear everything!";
			case LevelType.DestroyTargets:
				return "Destroy the targets!";
			case LevelType.RescueTargets:
				return "Save the villagers!";
			case LevelType.UnlockLevel:
				return "Unlock level";
			case LevelType.DestroyMinions:
				switch( kingdom_type ) {
					case KingdomType.Desert:
						return "Destroy the Egg Sacs!";
					default:
						return "Defeat all enemies!";
				}
			case LevelType.DestroyBoss:
				switch( kingdom_type ) {
					case KingdomType.Meadow:
						return "Defeat the Minotaur!";
					case KingdomType.Mushroom:
						return "Defeat the Slime King!";
					case KingdomType.Desert:
						return "Defeat the Spider Queen!";
					case KingdomType.Tundra:
						return "Defeat the Yeti!";
					default:
						return "Defeat the Boss!";
				}
		}
		return ERROR_TODO;
	}

	public static string build_description(ObjectiveBase objective) {
		if( objective is ObjectiveDestroyAll ) {
			return "Destroy All Objects";
		} else if( objective is ObjectiveDestroyTargets ) {
			return "Destroy Specific Object(s)";
		} else if( objective is ObjectiveDestroyType ) {
			return "Destroy Specific Object(s)";
		} else if( objective is ObjectiveActivate ) {
			return "Activate Specific Object(s)";
		}
		return string.Format(ERROR_TODO_FORMAT, objective.GetType().ToString());
	}

	/// <summary>
	/// Concatenates the descriptions with no separator; an empty list gives an empty string.
	/// </summary>
	public static string build_description(List<ObjectiveBase> objectives) {
		string result = string.Empty;
		objectives.ForEach(x => result += build_description(x));
		return result;
	}

	/// <summary>
	/// Where the objective type exposes counts, shows done/total with done computed as total minus
	/// remaining; for example, 10 targets with 3 left shows 7/10. Type tests run in order, so the
	/// first matching branch decides the format.
	/// </summary>
	public static string build_progress(ObjectiveBase objective) {
		if( objective is ObjectiveWorldObject ) {
			ObjectiveWorldObject woo = objective as ObjectiveWorldObject;
            return string.Format("{0}/{1}", woo.TotalTargetCount - woo.Targets.Count, woo.TotalTargetCount);
		} else if( objective is ObjectiveDestroyAll ) {
			ObjectiveDestroyAll da = objective as ObjectiveDestroyAll;
            // Remaining here is the manager's count of spawned objects with Vitality.One, so this
            // figure follows live scene state rather than the objective's own list.
            return string.Format("{0}/{1}", da.TotalTargetCount - MonoBehaviourSingleton<WorldObjectManager>.Instance.get_spawned_object_count(Vitality.One), da.TotalTargetCount);
		} else if( objective is ObjectiveDestroyType ) {
			ObjectiveDestroyType dt = objective as ObjectiveDestroyType;
            return string.Format("{0}/{1}", dt.TotalTargetCount - dt.TargetsRemaining, dt.TotalTargetCount);
		}
		// Other objectives report only Complete or Incomplete, and only an exact Progress of 1
		// counts as complete.
		return objective.Progress == 1f ? DESCRIPTION_COMPLETE : DESCRIPTION_INCOMPLETE;
	}

	/// <summary>
	/// Floors rather than rounds and pads to two digits: 0.255 gives 25%, and 0.075 gives 07%.
	/// </summary>
	public static string build_percent_free(float percent) {
		return UnityEngine.Mathf.FloorToInt(percent * 100).ToString("00") + "%\nFREE!";
	}

	/// <summary>
	/// Negative input clamps to zero. Days round up, so 8.2 days counts as 9 and shows 9 Days. Over
	/// 365 days shows whole years by integer division, so 400 days gives 1 years. Over 1000 days
	/// returns an empty string, and 7 days or fewer go to the TimeSpan overload.
	/// </summary>
	public static string build_timer(float seconds) {
		var span = TimeSpan.FromSeconds(UnityEngine.Mathf.Max(0, seconds));
		int days = UnityEngine.Mathf.CeilToInt((float)span.TotalDays);
		if( days > 1000 ) {
			return string.Empty;
		} else if( days > 365 ) {
			return string.Format("{0} years", days / 365);
		} else if( days > 7 ) {
			return string.Format("{0} Days", days);
		}
		return build_timer(span);
	}

	/// <summary>
	/// Above one hour, days fold into the hour field, so 2 days 3:04:05 shows 51:04:05. Otherwise
	/// only minutes and seconds appear; for example, 95 seconds gives 1:35.
	/// </summary>
	public static string build_timer(TimeSpan span) {
		if( span.TotalHours > 1 ) {
			return string.Format("{0:D1}:{1:D2}:{2:D2}", span.Days * 24 + span.Hours, span.Minutes, span.Seconds);
		}
		return string.Format("{0:D1}:{1:D2}", span.Minutes, span.Seconds);
	}

	/// <summary>
	/// Puts each character on its own line, turning abc into a\nb\nc; null or empty input returns
	/// an empty string.
	/// </summary>
	public static string build_vertical(string source) {
		if( string.IsNullOrEmpty(source) ) {
			return string.Empty;
		}
		char[] chars = source.ToCharArray();
		string output = string.Empty + chars[0];
		for( int i = 1; i < chars.Length; ++i ) {
			if( i < chars.Length ) {
				output += "\n";
			}
			output += chars[i];
		}
		return output;
	}

	/// <summary>
	/// Version always shows one decimal; for example, Version 1.2 with Revision 7 gives Version:
	/// 1.2.7.
	/// </summary>
	public static string build_version_number() {
		return "Version: " + AppInfo.Instance.Version.ToString("0.0") + "." + AppInfo.Instance.Revision.ToString("0");
	}
}
