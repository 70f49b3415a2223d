/*
 * Turns game events into metric events and hands them to Metrics, adding level, resource and UI
 * context to each one. setup subscribes the listeners to game and UI events and seeds the global
 * event data that Metrics attaches to every event; later listeners keep that data current. Each
 * listener builds a string dictionary and passes it to track_event. track_event holds events in a
 * static queue until the advertiser id arrives and Metrics is initialized; the queue is then
 * drained in order. Level events combine live level statistics with difficulty values cached when
 * the level is set up.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Catch all singleton for recording and sending game metrics to the metrics manager.
/// We should be adding game data to this class so that the metrics manager is entirely decoupled
/// and can go from one project to the next, without needing to source edit.
///
/// The GameMetrics doesn't have to be the caller of the metrics manager.
/// Some classes may already log independently to the metrics mamager.
/// We still want all related event logging to come through GameMetrics for written record.
///
/// Conversely, the Metrics manager can only forward and expose, without detailed knowledge
/// of what's going on with each, unique event.
/// </summary>
public class GameMetrics : MonoBehaviourSingleton<GameMetrics>
{
	#region Constants

	// States

	private const string STATE_LEVEL = "Level";

	// Event subtypes

	private const string SUBTYPE_1_FACEBOOK       = "Facebook";
	private const string SUBTYPE_1_FREE_OFFERS    = "FreeOffers";
	private const string SUBTYPE_1_FEEDBACK       = "Feedback";
	private const string SUBTYPE_1_FUNNELS        = "Funnels";
	private const string SUBTYPE_1_RESOURCES      = "Resources";
	private const string SUBTYPE_1_MONETIZATION   = "Monetization";
	private const string SUBTYPE_1_UI             = "UI";
	private const string SUBTYPE_1_GAMEPLAY       = "Gameplay";
	private const string SUBTYPE_1_PROGRESSION    = "Progression";

	private const string SUBTYPE_2_CROSS_PROMO    = "CrossPromo";
	private const string SUBTYPE_2_DAILY_GIFT     = "DailyGift";
	private const string SUBTYPE_2_HUD            = "HUD";
	private const string SUBTYPE_2_MAX_LIVES      = "MaxLives";
	private const string SUBTYPE_2_NAVIGATION     = "Navigation";
	private const string SUBTYPE_2_POWER_UP_INCENT= "PowerUp";
	private const string SUBTYPE_2_SHOP           = "Shop";
	private const string SUBTYPE_2_STARTER_PACK   = "StarterPack";
	private const string SUBTYPE_2_TUTORIAL       = "Tutorial";

	// Additional data keys

	private const string DATA_KEY_AMOUNT              = "Amount";
	private const string DATA_KEY_LEVEL               = "Level";
	private const string DATA_KEY_LEVEL_INDEX         = "LevelIndex";
	private const string DATA_KEY_NAME                = "Name";
	private const string DATA_KEY_PACKAGE             = "Package";
	private const string DATA_KEY_PLAYER_RESOURCE     = "Resource";
	private const string DATA_KEY_SALE                = "Sale";
	private const string DATA_KEY_TIME                = "Time";

	// EOL metrics

	private const string DATA_KEY_BOUNCES             = "Bounces";
	private const string DATA_KEY_BALLS_LOST          = "BallsLost";
	private const string DATA_KEY_ATTEMPTED           = "Attempted";
	private const string DATA_KEY_COMPLETED           = "Completed";
	private const string DATA_KEY_LAUNCHES            = "Launches";
	private const string DATA_KEY_FAILS               = "Fails";
	private const string DATA_KEY_ASSIST_POINTS       = "AssistPoints";

	// Resource metrics

	private const string DATA_KEY_COST                = "Cost";

	// Daily gift

	private const string DATA_KEY_DAILY_AVAILABLE     = "Available";

	// Global event data

	private const string DATA_KEY_GEMS                = "Gems";
	private const string DATA_KEY_PROGRESSION_INDEX   = "ProgressionIndex";
	private const string DATA_KEY_PLAYER_RATING       = "PlayerRating";

	/// <summary>
	/// Maps resource types to the metric names used as key prefixes and data keys. Lookups with the
	/// indexer throw KeyNotFoundException for a type that is missing here, so any type passed to
	/// record_level_values, set_power_up_amount_global_data or on_resource_changed_listener must be
	/// listed.
	/// </summary>
	private static readonly Dictionary<PlayerResourceType, string> PLAYER_RESOURCE_NAME = new Dictionary<PlayerResourceType, string> {
			{ PlayerResourceType.CurrencyPremium, "CurrencyPremium" },
			{ PlayerResourceType.LevelBalls, "LevelBalls" },
			{ PlayerResourceType.LevelScore, "LevelScore" },
			{ PlayerResourceType.Lives, "Lives" },
			{ PlayerResourceType.UnlockLevel, "UnlockLevel" },
			{ PlayerResourceType.PowerUpExplosiveBarrel, "PowerUpExplosiveBarrel" },
			{ PlayerResourceType.PowerUpFireball, "PowerUpFireball" },
			{ PlayerResourceType.PowerUpMultiBall, "PowerUpMultiBall" },
			{ PlayerResourceType.PowerUpLightningBall, "PowerUpLightningBall" },
			{ PlayerResourceType.PowerUpMagnetPaddle, "PowerUpMagnetPaddle" },
			{ PlayerResourceType.PowerUpMeteorStorm, "PowerUpMeteorStorm" },
			{ PlayerResourceType.PowerUpMagicMissile, "PowerUpMagicMissile" },
			{ PlayerResourceType.PowerUpLevelBalls, "PowerUpLevelBalls" },
			{ PlayerResourceType.PowerUpSlowField, "PowerUpSlowField" }
		};

	/// <summary>
	/// Maps each resource change source to a metric string. Several entries reuse the subtype
	/// constants, so a source and its subtype always share the same text.
	/// </summary>
	private static readonly Dictionary<PlayerResourceSource, string> PLAYER_RESOURCE_CHANGE_SOURCE = new Dictionary<PlayerResourceSource, string> {
			{ PlayerResourceSource.AdOfferWall, "OfferWall" },
			{ PlayerResourceSource.AdVideo, "VideoAd" },
			{ PlayerResourceSource.BallLaunch, "BallLaunch" },
			{ PlayerResourceSource.CloudSaveResolution, "CloudSaveResolution" },
			{ PlayerResourceSource.DailyGift, SUBTYPE_2_DAILY_GIFT },
			{ PlayerResourceSource.DebugMenu, "DebugMenu" },
			{ PlayerResourceSource.Facebook, SUBTYPE_1_FACEBOOK },
			{ PlayerResourceSource.IAP, "IAP" },
			{ PlayerResourceSource.LevelSetup, "LevelSetup" },
			{ PlayerResourceSource.LevelAbandoned, "LevelAbandon" },
			{ PlayerResourceSource.LevelComplete, "LevelComplete" },
			{ PlayerResourceSource.LevelFailed, "LevelFailed" },
			{ PlayerResourceSource.LevelRetry, "LevelRetry" },
			{ PlayerResourceSource.LifeRegen, "LifeRegen" },
			{ PlayerResourceSource.Loot, "Loot" },
			{ PlayerResourceSource.Notifications, "Notifications" },
			{ PlayerResourceSource.Objective, "Objective" },
			{ PlayerResourceSource.OutOfBalls, "OutOfBalls" },
			{ PlayerResourceSource.PowerUpActivation, "PowerUpActivation" },
			{ PlayerResourceSource.Shop, SUBTYPE_2_SHOP },
			{ PlayerResourceSource.Tutorial, SUBTYPE_2_TUTORIAL },
			{ PlayerResourceSource.UnlockLevel, "UnlockLevel" },
			{ PlayerResourceSource.WorldObject, "WorldObject" }
		};

	// Tutorial events

	private static readonly Dictionary<Type, string> TUTORIAL_METRICS = new Dictionary<Type, string> {
			{ typeof(TutorialPowerUpExplosiveBarrel), "TutorialExplosiveBarrel" },
			{ typeof(TutorialPowerUpLevelBalls),      "TutorialLevelBalls" },
			{ typeof(TutorialPowerUpMeteorStorm),     "TutorialMeteorStorm" },
			{ typeof(TutorialPowerUpFireball),        "TutorialFireball" },
			{ typeof(TutorialPowerUpLightningBall),   "TutorialLightningBall" },
			{ typeof(TutorialPowerUpMagnetPaddle),    "TutorialMagnetPaddle" },
			{ typeof(TutorialPowerUpMagicMissile),    "TutorialMagicMissle" },
			{ typeof(TutorialPowerUpMultiBall),       "TutorialMultiball" },
			{ typeof(TutorialPowerUpSlowField),       "TutorialSlowField" },
			{ typeof(TutorialLevelTypeDestroyAll),    "TutorialDestroyAll" },
			{ typeof(TutorialLevelTypeDestroyBoss),   "TutorialDestroyBoss" },
			{ typeof(TutorialLevelTypeDestroyMinions),"TutorialDestroyMinions" },
			{ typeof(TutorialLevelTypeDestroyTargets),"TutorialDestroyTargets" },
			{ typeof(TutorialLevelTypeRescueTargets), "TutorialRescueTargets" },
			{ typeof(TutorialWorldObjectAirJet),      "TutorialAirJet" },
			{ typeof(TutorialWorldObjectAnisotropic), "TutorialAnisotropic" },
			{ typeof(TutorialWorldObjectElemental),   "TutorialElemental" },
			{ typeof(TutorialWorldObjectEnemyFishing1x2),"TutorialTentacle" },
			{ typeof(TutorialWorldObjectEnemyFishing2x2),"TutorialPufferFish" },
			{ typeof(TutorialWorldObjectEnemyLava2x2),"TutorialLavaMinion" },
			{ typeof(TutorialWorldObjectExplosive),   "TutorialExplosiveObject" },
			{ typeof(TutorialWorldObjectLock),        "TutorialLock" },
			{ typeof(TutorialWorldObjectSpawnerMushroom),"TutorialSpawnerMushroom" },
			{ typeof(TutorialWorldObjectSpawnerDesert),"TutorialSpawnerDesert" },
			{ typeof(TutorialWorldObjectSwitch),      "TutorialSwitch" },
			{ typeof(TutorialWorldObjectTurretDumbfire),"TutorialTurretDumbfire" },
			{ typeof(TutorialWorldObjectTurretHoming),"TutorialTurretHoming" },
			{ typeof(TutorialInputGesture),           "TutorialInputGesture" },
			{ typeof(TutorialDailyGift),              "TutorialDailyGift" },
			{ typeof(TutorialStarterPack),            "TutorialStarterPack" },
			{ typeof(TutorialTapjoy),                 "TutorialTapjoy" }
		};

	#endregion

	#region Fields

	/// <summary>
	/// Static, so events tracked before any instance exists are kept. Entries leave the queue in
	/// arrival order when send_queued_events drains it.
	/// </summary>
	private static Queue<MetricEventData> s_event_queue = new Queue<MetricEventData>();

	/// <summary>
	/// Keyed by the popup's type name, so only one open instance of each popup type is timed. A
	/// second show before the dismiss overwrites the start time. Entries are never removed, so a
	/// later show simply replaces the old value.
	/// </summary>
	private Dictionary<string, float> m_ui_show_time = new Dictionary<string, float>();

	/// <summary>
	/// Set only after Metrics.initialize succeeds in on_advertiser_id_obtained_listener. Until then
	/// track_event queues every event.
	/// </summary>
	private static bool s_metrics_initialized = false;
	/// <summary>
	/// When true, track_event keeps queueing even after initialization, and send_queued_events does
	/// nothing.
	/// </summary>
	private static bool s_is_queueing_events = false;

	// cached ddm values
	private int m_current_assist_points;
	/// <summary>
	/// These three values are captured by cache_ddm_values at level setup, not read live. They stay
	/// 0 until the first level setup completes.
	/// </summary>
	private int m_current_level_num_fails;
	private int m_current_level_num_launches;

	/// <summary>
	/// Set by on_lives_max_iap_purchase_click to say where the purchase started.
	/// on_product_purchased_listener reads it and then clears it, so a lives max purchase with no
	/// tracked click first logs an empty Name.
	/// </summary>
	private string m_lives_max_iap_source = string.Empty;

	#endregion

	#region Methods

	/// <summary>
	/// Need an initialize method since instance.awake() doesn't get called immediately for some singletons - specifically metricsmanager
	/// </summary>
	public void setup ()
	{
		// If the DeviceUtilities subscription throws, the exception is swallowed. No other code in
		// this class calls on_advertiser_id_obtained_listener, so in that case events stay queued.
		try {
			DeviceUtilities.OnAdvertiserIDObtained += on_advertiser_id_obtained_listener;
		} catch (Exception) {
			// Everything that references device utilities fails miserably if the bundle plugin is not there.
		}

		// Listeners
		AdSystem.OnRewardGrantedEvent += on_incentivized_award_points_listener;
		// Each subscription below routes one game or UI event to a listener in this class. None
		// are removed here, so calling setup twice would double every event.
		CrossPromo.on_cross_promo_download_event += on_cross_promo_download_listener;
		CrossPromo.on_cross_promo_decline_event += on_cross_promo_decline_listener;
		CrossPromo.on_cross_promo_installed_event += on_cross_promo_installed_listener;
		DynamicDifficultyManager.on_player_rating_changed_event += on_player_rating_changed_listener;
		GameNotificationManager.on_game_notification_processed_event += on_game_notification_processed_listener;
		GCFacebookManager.on_app_request_completed_event += on_app_request_completed_listener;
		HUDTop.on_add_currency_premium_click_event += on_add_currency_premium_click_listener;
		HUDTop.on_add_lives_click_event += on_add_lives_click_listener;
		LevelManager.on_level_setup_complete_event += on_level_setup_complete_listener;
		LevelManager.on_level_quiting_event += on_level_quiting_listener;
		LevelManager.on_level_progression_event += on_level_progression_listener;
		PlayerResource.on_currency_premium_changed_event += on_currency_premium_changed_listener;
		PlayerResource.on_power_up_changed_event += on_power_up_changed_listener;
		PlayerResource.on_resource_changed_event += on_resource_changed_listener;
		PopupBase.on_popup_show_event += on_popup_show_listener;
		PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
		PopupDailyGift.on_cancel_clicked_event += on_daily_gift_cancel_clicked;
		PopupDailyGift.on_collect_clicked_event += on_daily_gift_collect_clicked;
		PopupRateUs.on_rate_us_clicked_event += on_rate_us_clicked_listener;
		PopupPowerUpIncent.on_watch_click_event += on_power_up_incent_watch_listener;
		PopupProducts.on_tapjoy_clicked_event += on_popup_products_tapjoy_clicked_listener;
		PopupSettings.on_feedback_click_event += on_feedback_click_listener;
		PowerUpManager.on_incent_activated_event += on_power_up_incent_activated_listener;
		ProductBase.on_purchased_event += on_product_purchased_listener;
		ScreenMap.on_cross_promo_clicked_event += on_cross_promo_clicked_listener;
		ScreenMap.on_cross_promo_toggled_event += on_cross_promo_toggled_listener;
		ScreenMap.on_daily_gift_clicked_event += on_daily_gift_clicked_listener;
		ScreenMap.on_starter_pack_clicked_event += on_screen_map_starter_pack_click_listener;
		ScreenMap.on_tapjoy_clicked_event += on_screen_map_tapjoy_clicked_listener;
		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
		WidgetProductIAP.on_purchase_click_event += on_iap_purchase_click_listener;

		// Add to the global event list such that all events also record this information
		// Player status metrics

		// Level progression
		Metrics.add_global_event_data(DATA_KEY_PROGRESSION_INDEX, MonoBehaviourSingleton<LevelManager>.Instance.CurrentProgressionIndex.ToString());

		// Ddynamic difficulty rating
		Metrics.add_global_event_data(DATA_KEY_PLAYER_RATING, MonoBehaviourSingleton<DynamicDifficultyManager>.Instance.PlayerRating.ToString());

		// Currency premium
		Metrics.add_global_event_data(DATA_KEY_GEMS, MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.CurrencyPremium).ToString());

		// All player resource types get dumped accordingly
		// (but to save space - only power ups)
		foreach (PlayerResourceType resource_type in Enum.GetValues(typeof(PlayerResourceType))) {
			// Only enum values whose integer is above 100 are passed on. Of those,
			// set_power_up_amount_global_data records only the six types it lists and ignores the
			// rest.
			if ((int)resource_type > 100) {
				set_power_up_amount_global_data(resource_type);
			}
		}
	}

	//////////////////////////////// EVENTS ////////////////////////////////

	/// <summary>
	/// First use case: having game objects record metric events without permanent GameMetric / MetricsManager references
	/// </summary>
	public static void track_event(MetricEventData data)
	{
		// Forwards straight to Metrics only after initialization, and only while queueing is off.
		// Otherwise it enqueues, so calls made before the advertiser id arrives are delayed, not
		// lost.
		if (s_metrics_initialized && !s_is_queueing_events) {
			Metrics.track_event(data);
		} else {
			s_event_queue.Enqueue(data);
		}
	}

	/// <summary>
	/// Snapshots the per-level difficulty counters. record_level_values reports these copies, so
	/// fail, launch and assist values reflect the moment the level was set up.
	/// </summary>
	private void cache_ddm_values ()
	{
		m_current_assist_points = MonoBehaviourSingleton<DynamicDifficultyManager>.Instance.CurrentLevelAssistPoints;
		m_current_level_num_fails = MonoBehaviourSingleton<DynamicDifficultyManager>.Instance.CurrentLevelNumFails;
		m_current_level_num_launches = MonoBehaviourSingleton<DynamicDifficultyManager>.Instance.CurrentLevelNumLaunches;
	}

	/// <summary>
	/// Writes a global key formed from the resource name plus "Amount". For example,
	/// PowerUpFireball becomes "PowerUpFireballAmount" with the current count. Any type not in the
	/// case list returns without changing global data.
	/// </summary>
	private void set_power_up_amount_global_data (PlayerResourceType resource_type)
	{
		switch (resource_type) {
		case PlayerResourceType.PowerUpExplosiveBarrel:
		case PlayerResourceType.PowerUpFireball:
		case PlayerResourceType.PowerUpLightningBall:
		case PlayerResourceType.PowerUpMagnetPaddle:
		case PlayerResourceType.PowerUpMeteorStorm:
		case PlayerResourceType.PowerUpLevelBalls:
			Metrics.add_global_event_data(PLAYER_RESOURCE_NAME[resource_type] + DATA_KEY_AMOUNT, MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(resource_type).ToString());
			break;
		default:
			// Unhandled pr, stop.
			return;
		}
	}

	// Get the current end of level values and record them in a dictionary, per request.
	// This dict can then be added to the end_of_level or interstitial metric data
	// all of these values are only found in game metrics because they are cross-functional
	// and required for specific end state VS specific game functionality
	private void record_level_values (Dictionary<string, string> data, bool include_eol_values, bool include_ddm_values)
	{
		// These four keys are always written. Because assignment uses the indexer, calling this on
		// a dictionary that already has these keys overwrites them. Each read requires
		// LevelManager to have a current level definition.
		data[DATA_KEY_LEVEL] = MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevelDefinition.ObjectName;
		data[DATA_KEY_LEVEL_INDEX] = MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevelDefinition.Index.ToString();
		data[DATA_KEY_ATTEMPTED] = Statistics.get_times_attempted(MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevelDefinition).ToString();
		data[DATA_KEY_COMPLETED] = Statistics.get_times_completed(MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevelDefinition).ToString();

		// The end-of-level part adds lost balls, paddle bounces, level score and this level's
		// activation counts for six power-ups. It then adds loot counts through
		// record_collected_loot. The keys reuse the PLAYER_RESOURCE_NAME strings, for example
		// "LevelScore".
		if (include_eol_values) {
			// Ball metrics
			data[DATA_KEY_BALLS_LOST] = MonoBehaviourSingleton<BallManager>.Instance.LostBallCount.ToString();
			data[DATA_KEY_BOUNCES] = MonoBehaviourSingleton<Paddle>.Instance.BallBounces.ToString();

			data[PLAYER_RESOURCE_NAME[PlayerResourceType.LevelScore]] = MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.LevelScore).ToString();

			// Level loot (but only the temporary power ups that match up with powerup purchases)
			data[PLAYER_RESOURCE_NAME[PlayerResourceType.PowerUpExplosiveBarrel]] = Statistics.get_num_activated_current_level(PlayerResourceType.PowerUpExplosiveBarrel).ToString();
			data[PLAYER_RESOURCE_NAME[PlayerResourceType.PowerUpMeteorStorm]] = Statistics.get_num_activated_current_level(PlayerResourceType.PowerUpMeteorStorm).ToString();

			data[PLAYER_RESOURCE_NAME[PlayerResourceType.PowerUpLevelBalls]] = Statistics.get_num_activated_current_level(PlayerResourceType.PowerUpLevelBalls).ToString();

			data[PLAYER_RESOURCE_NAME[PlayerResourceType.PowerUpFireball]] = Statistics.get_num_activated_current_level(PlayerResourceType.PowerUpFireball).ToString();
			data[PLAYER_RESOURCE_NAME[PlayerResourceType.PowerUpLightningBall]] = Statistics.get_num_activated_current_level(PlayerResourceType.PowerUpLightningBall).ToString();
			data[PLAYER_RESOURCE_NAME[PlayerResourceType.PowerUpMagnetPaddle]] = Statistics.get_num_activated_current_level(PlayerResourceType.PowerUpMagnetPaddle).ToString();

			record_collected_loot(data);
		}

		// These come from the cached fields, not from DynamicDifficultyManager directly. Callers
		// decide when to include them, for example only while the current level is still being
		// played.
		if (include_ddm_values) {
			// ddm metrics
			data[DATA_KEY_FAILS] = m_current_level_num_fails.ToString();
			data[DATA_KEY_LAUNCHES] = m_current_level_num_launches.ToString();
			data[DATA_KEY_ASSIST_POINTS] = m_current_assist_points.ToString();
		}
	}

	/// <summary>
	/// Adds the amounts of premium currency and three in-level power-ups collected as loot this
	/// level. They go under their PLAYER_RESOURCE_NAME keys, alongside the activation counts.
	/// </summary>
	private void record_collected_loot (Dictionary<string, string> data)
	{
		data[PLAYER_RESOURCE_NAME[PlayerResourceType.CurrencyPremium]] = Statistics.get_num_loot_acquired_current_level(PlayerResourceType.CurrencyPremium).ToString();

		// Level power ups
		data[PLAYER_RESOURCE_NAME[PlayerResourceType.PowerUpMagicMissile]] = Statistics.get_num_loot_acquired_current_level(PlayerResourceType.PowerUpMagicMissile).ToString();
		data[PLAYER_RESOURCE_NAME[PlayerResourceType.PowerUpMultiBall]] = Statistics.get_num_loot_acquired_current_level(PlayerResourceType.PowerUpMultiBall).ToString();
		data[PLAYER_RESOURCE_NAME[PlayerResourceType.PowerUpSlowField]] = Statistics.get_num_loot_acquired_current_level(PlayerResourceType.PowerUpSlowField).ToString();
	}

	/// <summary>
	/// Can be used for debugging as the compile conditional ensures this never logs in production
	/// </summary>
	[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
	void log (MetricEventData data)
	{
		// Prefixes are added from tertiary outward, so the result reads
		// primary/secondary/tertiary/event. Example: primary "A", secondary "B", no tertiary,
		// event "E" with value 3 gives "GameMetrics: New Event - A/B/E: 3".
		String log_msg = data.EventName;
		if (data.HasEventValue) {
			log_msg += ": " + data.ValueToString;
		}
		if (!string.IsNullOrEmpty(data.TertiaryType)) {
			log_msg = data.TertiaryType + "/" + log_msg;
		}
		if (!string.IsNullOrEmpty(data.SecondaryType)) {
			log_msg = data.SecondaryType + "/" + log_msg;
		}
		if (!string.IsNullOrEmpty(data.PrimaryType)) {
			log_msg = data.PrimaryType + "/" + log_msg;
		}
		log_msg = "GameMetrics: New Event - " + log_msg;

		// Each additional data pair is appended as " {Key: Value} " inside square brackets.
		if (data.AdditionalData != null && data.AdditionalData.Count > 0) {
			log_msg += " [ ";
			foreach (KeyValuePair<string, string> pair in data.AdditionalData) {
				log_msg += " {" + pair.Key + ": " + pair.Value + "} ";
			}
			log_msg += " ]";
		}

		// In the editor the text is wrapped in a rich-text color tag so it stands out in the
		// console.
		if (UnityEngine.Application.isEditor) {
			log_msg = "<color=olive>" + log_msg + "</color>";
		}

		GC.Collect();
	}

	//////////////////////////////// EVENTS ////////////////////////////////

	private void on_popup_show_listener (PopupBase popup)
	{
		// Every popup is -
		// - potentially an ad
		// - a new navigation state
		on_ui_base_show(popup);

		// The type checks are separate ifs, not else-ifs. A popup matching more than one type
		// would emit each matching event after the ShowUI event.
		if (popup is PopupLevelFailed) {
			on_level_failed();
		}

		if (popup is PopupDailyGift) {
			// Available variable resolves P_Daily_Gift being requested [potentially] more than once during an individual call
			var new_data = new Dictionary<string, string>();
			// The availability flag is read once here and sent as "True" or "False".
			new_data[DATA_KEY_DAILY_AVAILABLE] = PopupDailyGift.IsAvailable.ToString();

			track_event(new MetricEventData("DailyGiftButtonTap", SUBTYPE_1_UI, SUBTYPE_2_DAILY_GIFT, new_data));
		}

		if (popup is PopupPowerUpIncent) {
			var new_data = new Dictionary<string, string>();
			// Name is the enum name of the power-up's resource type, not its PLAYER_RESOURCE_NAME
			// string.
			new_data[DATA_KEY_NAME] = ((PopupPowerUpIncent)popup).PowerUp.PlayerResourceType.ToString();

			track_event(new MetricEventData("IncentPowerUpDisplayed", SUBTYPE_1_UI, SUBTYPE_2_POWER_UP_INCENT, new_data));
		}
	}

	/// <summary>
	/// Pairs with on_popup_show_listener. The dismiss needs the start time that the show recorded
	/// under the same type name.
	/// </summary>
	private void on_popup_dismiss_listener (PopupBase popup)
	{
		on_ui_base_dismiss(popup);
	}

	private void on_popup_products_tapjoy_clicked_listener (PopupBase popup)
	{
		var new_data = new Dictionary<string, string>();
		// Uses the full type name of the popup that raised the click, so the event shows which
		// popup the tap came from.
		new_data[DATA_KEY_NAME] = popup.GetType().ToString();

		track_event(new MetricEventData("FreeGemsButtonTapped", SUBTYPE_1_UI, SUBTYPE_2_SHOP, new_data));	
	}

	/// <summary>
	/// Records the same availability flag as the daily gift popup's show event, so cancels can be
	/// compared with displays.
	/// </summary>
	private void on_daily_gift_cancel_clicked ()
	{
		// Available variable resolves P_Daily_Gift being requested [potentially] more than once during an individual call
		var new_data = new Dictionary<string, string>();
		new_data[DATA_KEY_DAILY_AVAILABLE] = PopupDailyGift.IsAvailable.ToString();

		track_event(new MetricEventData("DailyGiftCancelButtonTap", SUBTYPE_1_UI, SUBTYPE_2_DAILY_GIFT, new_data));	
	}

	private void on_daily_gift_collect_clicked ()
	{
		track_event(new MetricEventData("DailyGiftVideoButtonTap", SUBTYPE_1_UI, SUBTYPE_2_DAILY_GIFT));	
	}

	/// <summary>
	/// Records the show time for the dismiss duration, logs ShowUI, and moves the A/B test state to
	/// the popup's type name. When no current level exists, the Level key is an empty string.
	/// </summary>
	private void on_ui_base_show (UIBase ui_base)
	{
		var name = ui_base.GetType().ToString();
		m_ui_show_time[ui_base.GetType().ToString()] = Time.time;
		var new_data = new Dictionary<string, string>();
		new_data[DATA_KEY_NAME] = name;
		new_data[DATA_KEY_LEVEL] = MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevel == null ? string.Empty : MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevelDefinition.ObjectName;
			
		track_event(new MetricEventData("ShowUI", SUBTYPE_1_UI, SUBTYPE_2_NAVIGATION, new_data));	
		// The A/B state stays on this popup's name until a dismiss, level fail or level quit
		// resets it.
		Singleton<ABTestManager>.Instance.advance_to_state(name);
	}

	/// <summary>
	/// Precondition: a show for the same type name must have run first. Otherwise the dictionary
	/// indexer throws KeyNotFoundException before any event is sent.
	/// </summary>
	private void on_ui_base_dismiss (UIBase ui_base)
	{
		var name = ui_base.GetType().ToString();

		// need to cast to integer seconds at first, before converting to string
		// otherwise could have 4 decimal points precision on the end, unnecessary
		int time = (int)((Time.time - m_ui_show_time[name]));

		var new_data = new Dictionary<string, string>();
		new_data[DATA_KEY_NAME] = name;
		new_data[DATA_KEY_LEVEL] = MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevel == null ? string.Empty : MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevelDefinition.ObjectName;
		new_data[DATA_KEY_TIME] = time.ToString();
		
		track_event(new MetricEventData("DismissUI", SUBTYPE_1_UI, SUBTYPE_2_NAVIGATION, new_data));	
		// Dismissing any popup resets the A/B state to null, even if another popup is still open.
		Singleton<ABTestManager>.Instance.advance_to_state(null);
	}

	/// <summary>
	/// Triggered by a PopupLevelFailed being shown, not by a level event. The cached difficulty
	/// values are included only while LevelManager reports the current level as being played.
	/// </summary>
	private void on_level_failed ()
	{
		var new_data = new Dictionary<string, string>();
		record_level_values(new_data, true, MonoBehaviourSingleton<LevelManager>.Instance.IsPlayingCurrentLevel);

		track_event(new MetricEventData("LevelFailed", SUBTYPE_1_PROGRESSION, new_data));	
		Singleton<ABTestManager>.Instance.advance_to_state(null);
	}

	/// <summary>
	/// Logs LevelStarted with only the four base level keys. The ddm values are cached afterwards,
	/// so later fail, quit and complete events for this level report the counters from this point.
	/// </summary>
	private void on_level_setup_complete_listener ()
	{
		var new_data = new Dictionary<string, string>();
		record_level_values(new_data, false, false);

		track_event(new MetricEventData("LevelStarted", SUBTYPE_1_PROGRESSION, new_data));	
		Singleton<ABTestManager>.Instance.advance_to_state(STATE_LEVEL);
		// on fail or fire only ddm ints will be accurate really, so only cache dm values during level nav
		cache_ddm_values ();
	}

	/// <summary>
	/// Only LevelComplete and UserInteraction quits produce an event. Any other source only resets
	/// the A/B state.
	/// </summary>
	private void on_level_quiting_listener (LevelQuitSource source)
	{
		if (source == LevelQuitSource.LevelComplete) {
			var new_success_data = new Dictionary<string, string>();
			// Difficulty values are included only when the level's index is one below the
			// progression index. For example, index 4 with progression index 5 includes them,
			// while replaying index 2 does not.
			record_level_values(new_success_data, true, MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevelDefinition.Index == MonoBehaviourSingleton<LevelManager>.Instance.CurrentProgressionIndex - 1);
			track_event(new MetricEventData("LevelCompleted", SUBTYPE_1_PROGRESSION, new_success_data));	
		}

		if (source == LevelQuitSource.UserInteraction) {
			var new_data = new Dictionary<string, string>();
			record_level_values(new_data, true, MonoBehaviourSingleton<LevelManager>.Instance.IsPlayingCurrentLevel);
			track_event(new MetricEventData("LevelQuit", SUBTYPE_1_PROGRESSION, new_data));
		}

		// Leaving level always takes us to one of the non-level menus
		Singleton<ABTestManager>.Instance.advance_to_state(null);
	}

	/// <summary>
	/// Only the new index is kept as global data; the delta is not used.
	/// </summary>
	private void on_level_progression_listener (int current_index, int delta)
	{
		Metrics.add_global_event_data(DATA_KEY_PROGRESSION_INDEX, current_index.ToString());
	}

	/// <summary>
	/// Keeps the global Gems value equal to the newest balance after every change, whatever the
	/// source.
	/// </summary>
	private void on_currency_premium_changed_listener (int new_amount, int delta, PlayerResourceSource source)
	{
		Metrics.add_global_event_data(DATA_KEY_GEMS, new_amount.ToString());
	}

	/// <summary>
	/// Refreshes the global amount for the changed power-up. Types outside the six that
	/// set_power_up_amount_global_data handles are ignored.
	/// </summary>
	private void on_power_up_changed_listener (PlayerResourceType resource_type, int new_amount, int delta, PlayerResourceSource source)
	{
		set_power_up_amount_global_data(resource_type);
	}

	/// <summary>
	/// Only DailyGift changes produce an event; Amount is the delta, not the new total. The
	/// resource type must be a key of PLAYER_RESOURCE_NAME, or the indexer throws.
	/// </summary>
	private void on_resource_changed_listener (PlayerResourceType player_resource_type, int new_amount, int delta, PlayerResourceSource source)
	{
		if (source == PlayerResourceSource.DailyGift) {
			var new_daily_gift_data = new Dictionary<string, string>();
			new_daily_gift_data[DATA_KEY_PLAYER_RESOURCE] = PLAYER_RESOURCE_NAME[player_resource_type];
			new_daily_gift_data[DATA_KEY_AMOUNT] = delta.ToString();
			
			track_event(new MetricEventData("DailyGiftVideoCompleted", SUBTYPE_1_RESOURCES, SUBTYPE_2_DAILY_GIFT, new_daily_gift_data));
		}
	}

	// Using this instead of only watching the resource add function because we want to remove the LIFE_ ambiguity
	private void on_add_currency_premium_click_listener ()
	{
		// Amount is the balance at the time of the tap, before any purchase.
		var new_data = new Dictionary<string, string>();
		new_data[DATA_KEY_AMOUNT] = MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.CurrencyPremium).ToString();

		track_event(new MetricEventData("GemPlusButtonPressed", SUBTYPE_1_UI, SUBTYPE_2_HUD, new_data));
	}

	private void on_add_lives_click_listener ()
	{
		// Amount is the current number of lives when the button is tapped.
		var new_data = new Dictionary<string, string>();
		new_data[DATA_KEY_AMOUNT] = MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.Lives).ToString();

		track_event(new MetricEventData("LivesPlusButtonPressed", SUBTYPE_1_UI, SUBTYPE_2_HUD, new_data));
	}

	private void on_product_purchased_listener (ProductBase product)
	{
		// The same dictionary is reused by all three type checks below. A product matching more
		// than one type would carry keys set by earlier branches.
		var new_data = new Dictionary<string, string>();
	
		// If this is a lives purchase make a new metrics event.	
		var psp = product as ProductStandardPlayerResource;
		if (psp != null) {
			
			string player_resource_name = null;
			// TryGetValue is used here instead of the indexer, so an unlisted resource type ends
			// the method silently without throwing.
			if (!PLAYER_RESOURCE_NAME.TryGetValue(psp.Amount.PlayerResourceType, out player_resource_name)) {
				// If this is an unexpected player resource type, don't log anything.
				return;
			}
			
			// Package uses the integer value of the variant, for example "Tier2" for a variant
			// whose value is 2.
			new_data[DATA_KEY_PACKAGE] = "Tier" + ((int)psp.ProductVariant).ToString();
			// Amount is the current balance of the price resource plus the price's ChangeAmount.
			// For example, a balance of 50 and a ChangeAmount of -20 logs 30.
			new_data[DATA_KEY_AMOUNT] = (MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(psp.Price.PlayerResourceType) + psp.Price.ChangeAmount).ToString(); // amount in the wallet after purchased
			new_data[DATA_KEY_COST] = psp.Price.ChangeAmount.ToString();
			new_data[DATA_KEY_PLAYER_RESOURCE] = player_resource_name;
			new_data[DATA_KEY_LEVEL] = MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevel == null ? string.Empty : MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevelDefinition.ObjectName;
			new_data[DATA_KEY_LEVEL_INDEX] = MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevel == null ? string.Empty : MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevelDefinition.Index.ToString();
			
			track_event(new MetricEventData("Purchase", SUBTYPE_1_RESOURCES, new_data));
		}
		
		// currency premium, using currency premium
		var cp = product as ProductIAPCurrencyPremium;
		if (cp != null) {
			
			// Variants at or above 101 are logged as starter packs. Their Package text uses the
			// enum's name, while the regular branch uses its integer value.
			if ((int)cp.ProductVariant >= 101) {
				// Check if it was a starter pack.
				new_data[DATA_KEY_PACKAGE] = "Variant" + cp.ProductVariant;
				// Amount for starter packs is the A/B variable's contents string, not a number
				// read from the wallet.
				new_data[DATA_KEY_AMOUNT] = ABVariables.STARTER_PACK_CONTENTS.Value;
				
				track_event(new MetricEventData("PurchaseStarterPack", SUBTYPE_1_MONETIZATION, new_data));
			} else {
				// Otherwise its a regular IAP and should be logged.
				new_data[DATA_KEY_SALE] = cp.IsOnSale.ToString();
				new_data[DATA_KEY_PACKAGE] = "Variant" + ((int)cp.ProductVariant).ToString();
				// Amount here is the current premium balance minus the product's amount. For
				// example, a balance of 120 with a product amount of 100 logs 20.
				new_data[DATA_KEY_AMOUNT] = (MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.CurrencyPremium) - cp.Amount).ToString(); // amount in the wallet after purchased
				
				track_event(new MetricEventData("PurchaseGems", SUBTYPE_1_MONETIZATION, new_data));
			}			
		}
		
		// Lives max iap
		var lm = product as ProductIAPLivesMax;
		if (lm != null) {
			// Name carries the source recorded at click time; clearing it after use stops it
			// leaking into a later purchase.
			new_data[DATA_KEY_NAME] = m_lives_max_iap_source;
			track_event(new MetricEventData("MaxLivesPurchased", SUBTYPE_1_MONETIZATION, new_data));
			m_lives_max_iap_source = string.Empty;
		}
	}

	private void on_cross_promo_clicked_listener ()
	{
		var new_data = new Dictionary<string, string>();
		// Both cross promo map events read the package from CrossPromo's static PackageName at the
		// moment they fire.
		new_data[DATA_KEY_PACKAGE] = CrossPromo.PackageName;

		track_event(new MetricEventData("CrossPromoButtonTapped", SUBTYPE_1_UI, SUBTYPE_2_CROSS_PROMO, new_data));
	}

	private void on_cross_promo_toggled_listener ()
	{
		var new_data = new Dictionary<string, string>();
		new_data[DATA_KEY_PACKAGE] = CrossPromo.PackageName;
		
		track_event(new MetricEventData("CrossPromoButtonDisplayed", SUBTYPE_1_UI, SUBTYPE_2_CROSS_PROMO, new_data));
	}

	private void on_daily_gift_clicked_listener ()
	{
		// Logged under the HUD subtype, separate from the DailyGiftButtonTap event sent when the
		// popup itself shows.
		track_event(new MetricEventData("DailyGiftButtonTapped", SUBTYPE_1_UI, SUBTYPE_2_HUD));
	}

	private void on_screen_map_starter_pack_click_listener ()
	{
		track_event(new MetricEventData("MapStarterPackButtonTap", SUBTYPE_1_UI, SUBTYPE_2_STARTER_PACK));
	}

	private void on_screen_map_tapjoy_clicked_listener ()
	{
		// Uses the same event name as the popup's free gems tap but a HUD subtype and no Name, so
		// the two sources can be told apart.
		track_event(new MetricEventData("FreeGemsButtonTapped", SUBTYPE_1_UI, SUBTYPE_2_HUD));
	}

	private void on_tutorial_dismiss_listener (TutorialBase tutorial)
	{
		// The lookup uses the exact runtime type. A subclass of a listed tutorial type is not
		// found, and nothing is logged.
		string tertiary = null;
		if (!TUTORIAL_METRICS.TryGetValue(tutorial.GetType(), out tertiary)) {
			// If we don't support the current type, don't log anything.
			return;
		}

		var new_data = new Dictionary<string, string>();
		// Time is the total play time rounded up to whole seconds, for example 61.2 becomes "62".
		// The mapped tutorial name is used as the event name.
		new_data[DATA_KEY_TIME] = Mathf.CeilToInt(Main.PlayTimeSeconds).ToString();

		track_event(new MetricEventData(tertiary, SUBTYPE_1_FUNNELS, SUBTYPE_2_TUTORIAL, new_data));
	}

	private void on_iap_purchase_click_listener (WidgetProductIAP widget)
	{
		// The starter pack check comes first. A widget that is neither a starter pack nor a lives
		// max product logs nothing.
		if (widget is WidgetProductStarterPack) {
			on_starter_pack_purchase_click((WidgetProductStarterPack)widget);
			return;
		}

		if (widget.Product is ProductIAPLivesMax) {
			on_lives_max_iap_purchase_click(widget);
			return;
		}
	}

	private void on_lives_max_iap_purchase_click (WidgetProductIAP widget)
	{
		// Handle traffic from lives max purchase buttons.

		// Check if we're clicking this for the lives max popup or from the currency premium popup.
		if (NGUITools.FindInParents<PopupCurrencyPremium>(widget.gameObject) != null) {
			m_lives_max_iap_source = SUBTYPE_2_SHOP;
			track_event(new MetricEventData("MaxLivesShopTapped", SUBTYPE_1_UI, SUBTYPE_2_SHOP));
		} else if (NGUITools.FindInParents<PopupLivesMaxIAP>(widget.gameObject) != null) {
			m_lives_max_iap_source = "Popup";
			track_event(new MetricEventData("MaxLivesPopupTapped", SUBTYPE_1_UI));
		}
	}

	private void on_starter_pack_purchase_click (WidgetProductStarterPack widget)
	{
		// Check if it was from the currency premium shop.
		var source = string.Empty;
		// Source stays empty when the widget is under neither popup. The event is still sent, with
		// an empty Name.
		if (NGUITools.FindInParents<PopupCurrencyPremium>(widget.gameObject) != null) {
			source = "GemShop";
		} else if (NGUITools.FindInParents<PopupStarterPack>(widget.gameObject) != null) {
			source = "StarterPackPopup";
		}
		
		// Package uses the enum name of the variant, matching the PurchaseStarterPack event's
		// format.
		var data = widget.Data as ProductIAPCurrencyPremium;
		
		// Setup new data to log.
		var new_data = new Dictionary<string, string>();
		new_data[DATA_KEY_PACKAGE] = "Variant" + data.ProductVariant;
		new_data[DATA_KEY_AMOUNT] = ABVariables.STARTER_PACK_CONTENTS.Value;
		new_data[DATA_KEY_NAME] = source;
		
		track_event(new MetricEventData("StarterPackPurchaseButtonTap", SUBTYPE_1_UI, SUBTYPE_2_STARTER_PACK, new_data));
	}

	private void on_feedback_click_listener ()
	{
		track_event(new MetricEventData("ContactUs", SUBTYPE_1_FEEDBACK));
	}

	private void on_power_up_incent_watch_listener (PowerUpBase power_up)
	{
		var new_data = new Dictionary<string, string>();
		// Name is the resource type's enum name, the same format as the display event, so taps can
		// be matched to displays.
		new_data[DATA_KEY_NAME] = power_up.PlayerResourceType.ToString();

		track_event(new MetricEventData("IncentPowerUpTapped", SUBTYPE_1_UI, SUBTYPE_2_POWER_UP_INCENT, new_data));
	}

	private void on_power_up_incent_activated_listener (PowerUpBase power_up)
	{
		var new_data = new Dictionary<string, string>();
		// Sent when the power-up is actually granted, as opposed to the tap event above. It uses
		// the RESOURCES subtype.
		new_data[DATA_KEY_NAME] = power_up.PlayerResourceType.ToString();

		track_event (new MetricEventData ("IncentPowerUpGranted", SUBTYPE_1_RESOURCES, SUBTYPE_2_POWER_UP_INCENT, new_data));
	}

	private void on_rate_us_clicked_listener ()
	{
		track_event(new MetricEventData("RateGame", SUBTYPE_1_FEEDBACK));
	}

	private void on_player_rating_changed_listener (float player_rating)
	{
		// The rating is stored as global data only, so every later event carries it.
		Metrics.add_global_event_data(DATA_KEY_PLAYER_RATING, player_rating.ToString());
	}

	private void on_game_notification_processed_listener (GameNotificationBase notif)
	{
		// Defaults apply when the notification carries no positive amount. For example,
		// ChangeAmount 0 logs Resource "Null" and Amount "1".
		string player_resource_name = "Null";
		string amount_value = "1";
		if (notif.PlayerResource.ChangeAmount > 0) {
			// Possible for the game notif player resource to have no value.
			amount_value = notif.PlayerResource.ChangeAmount.ToString();
			// With a positive amount, an unlisted resource type drops the event entirely instead
			// of logging the defaults.
			if (!PLAYER_RESOURCE_NAME.TryGetValue(notif.PlayerResource.PlayerResourceType, out player_resource_name)) {
				return;
			}
		}

		var data = new Dictionary<string, string>();
		data[DATA_KEY_NAME] = notif.NotificationType.ToString();
		data[DATA_KEY_PLAYER_RESOURCE] = player_resource_name;
		data[DATA_KEY_AMOUNT] = amount_value;
		track_event(new MetricEventData("Local", "Notifications", data));
	}

	private void on_incentivized_award_points_listener (ref RewardGrantedInfo info)
	{
		// this event fires for noncurrency rewards as well
		if (info.m_reward_amount <= 0) {
			// Rewards with zero or negative amounts produce no event.
			return;
		}

		// provider name identifies points awarded from Tapjoy or app video
		if (info.m_provider_name.Contains("Tapjoy")) {
			// The check is a case-sensitive substring match on the provider name. Every other
			// provider is counted as a video reward.
			track_tapjoy_points_awarded(info.m_reward_amount);
		} else {
			track_video_points_awarded(info.m_reward_amount);
		}
	}

	private void on_cross_promo_download_listener (string package_name)
	{
		var data = new Dictionary<string, string>();
		data[DATA_KEY_PACKAGE] = package_name;
		track_event(new MetricEventData("CrossPromoDownloadButtonTapped", SUBTYPE_1_UI, SUBTYPE_2_CROSS_PROMO, data));
	}

	private void on_cross_promo_decline_listener (string package_name)
	{
		var data = new Dictionary<string, string>();
		data[DATA_KEY_PACKAGE] = package_name;
		track_event(new MetricEventData("CrossPromoPopupClosed", SUBTYPE_1_UI, SUBTYPE_2_CROSS_PROMO, data));
	}

	private void on_cross_promo_installed_listener (string package_name)
	{
		var data = new Dictionary<string, string>();
		data[DATA_KEY_PACKAGE] = package_name;
		track_event(new MetricEventData("CrossPromoInstall", SUBTYPE_1_UI, SUBTYPE_2_CROSS_PROMO, data));
	}

	private void track_video_points_awarded (int points)
	{
		var new_data = new Dictionary<string, string>();
		new_data[DATA_KEY_AMOUNT] = points.ToString();
		track_event(new MetricEventData("VideoCompleted", SUBTYPE_1_FREE_OFFERS, new_data));	
	}

	private void track_tapjoy_points_awarded (int points)
	{
		var new_data = new Dictionary<string, string>();
		new_data[DATA_KEY_AMOUNT] = points.ToString();
		track_event(new MetricEventData("OfferWallOfferCompleted", SUBTYPE_1_FREE_OFFERS, new_data));	
	}

	private void on_app_request_completed_listener (List<string> friends, string id)
	{
		var new_data = new Dictionary<string, string>();
		// Amount is the number of friends in the completed request.
		new_data[DATA_KEY_AMOUNT] = friends.Count.ToString();
		track_event(new MetricEventData("InvitesSent", SUBTYPE_1_FACEBOOK, new_data));	
	}

	private void on_advertiser_id_obtained_listener (string id)
	{
		// Metrics needs the advertiser id, so nothing can be sent before this runs. It also gets
		// the first-session and debug-build flags.
		Metrics.initialize(id, Main.IsFirstSession, UnityEngine.Debug.isDebugBuild);
		// The flag must be set before draining. Otherwise send_queued_events returns at once and
		// the events stay queued.
		s_metrics_initialized = true;

		send_queued_events();
	}

	void send_queued_events()
	{
		// Draining sends events through track_event. With the flags as checked here, each event
		// now goes straight to Metrics rather than back into the queue.
		if (!s_metrics_initialized || s_is_queueing_events) {
			return;
		}

		while (s_event_queue.Count > 0) {
			track_event(s_event_queue.Dequeue());
		}
	}

	void Awake ()
	{
		// Sets the singleton instance as soon as the component wakes, before setup or any listener
		// runs.
		Instance = this;

		// Developer alerts
		if (Enum.GetValues(typeof(PlayerResourceSource)).Length - 1 != PLAYER_RESOURCE_CHANGE_SOURCE.Count) {
			// Not all Player Resource Source types exist in the PLAYER_RESOURCE_CHANGE_SOURCE dictionary.
		}
	}

	#endregion
}
