/// <summary>
/// Holds the game's tunable settings as static read-only objects and offers typed lookups over them
/// by key. Each object is built in the static constructor from a string key and a default value.
/// Because every field is static readonly, that constructor is the only place they can be assigned.
/// C# runs it once, before the first access to any static member of the class. initialize() forces
/// that construction early, and the get_* helpers go through find, which passes straight to
/// ABVariableBase.find, then narrow the result with an as-cast and fall back to a type default when
/// it does not match.
/// </summary>
public class ABVariables {
    /// <summary>
    /// Fields are grouped by feature, and the string key each one carries, set in the static
    /// constructor, often differs from the field name, so any by-name lookup that matches on those
    /// strings must use the key, not the field name.
    /// </summary>
    public static readonly ABVariableInt PLAYER_RESOURCE_LIVES_MAX;
    public static readonly ABVariableFloat PLAYER_RESOURCE_LIVES_REGEN_RATE;
    public static readonly ABVariableBool PLAYER_RESOURCE_LIVES_PRORATED_PRICE;
    public static readonly ABVariableInt PLAYER_RESOURCE_GEMS_STARTING_BALANCE;
    public static readonly ABVariableFloat PLAYER_RESOURCE_GEMS_SPAWN_RATE_MULTIPLIER;

    public static readonly ABVariableBool IAP_TWO_DOLLAR_GEM_PACKAGE_ACTIVE;
    /// <summary>
    /// Seven elements, indexes 0 to 6; reading index 7 or more throws IndexOutOfRangeException.
    /// </summary>
    public static readonly ABVariableInt[] IAP_EXTRA_GIFT_AMOUNTS;

    public static readonly ABVariableInt LIVES_MAX_IAP_RPI;
    public static readonly ABVariableInt LIVES_MAX_IAP_POPUP_COOLDOWN;
    public static readonly ABVariableString LIVES_MAX_IAP_VARIANT;

    public static readonly ABVariableString STARTER_PACK_CONTENTS;
    public static readonly ABVariableBool STARTER_PACK_TUTORIAL;
    public static readonly ABVariableInt STARTER_PACK_SESSION_MAX;
    public static readonly ABVariableInt STARTER_POPUP_CURRENCY_PREMIUM_RPI;
    public static readonly ABVariableInt STARTER_POPUP_STARTER_PACK_COOLDOWN;
    public static readonly ABVariableInt STARTER_POPUP_STARTER_PACK_RPI;
    public static readonly ABVariableInt STARTER_SCREEN_MAP_RPI;

    public static readonly ABVariableBool SALE_ACTIVATION_CURRENCY_PREMIUM;

    /// <summary>
    /// This array and PLAYER_RESOURCE_PRICES_LEVEL_BALL each hold a single element, so index 0 is
    /// the only valid index.
    /// </summary>
    public static readonly ABVariableInt[] PLAYER_RESOURCE_PRICES_LIVES;
    public static readonly ABVariableInt[] PLAYER_RESOURCE_PRICES_LEVEL_BALL;

    /// <summary>
    /// Each power-up price array holds three tiers, indexes 0 to 2, whose keys end in 1, 2 and 3.
    /// Only these six power-ups have price arrays; magic missile, multi ball and slow field appear
    /// only in the progression and incent groups.
    /// </summary>
    public static readonly ABVariableInt[] POWER_UP_PRICES_EXPLOSIVE_BARREL;
    public static readonly ABVariableInt[] POWER_UP_PRICES_FIREBALL;
    public static readonly ABVariableInt[] POWER_UP_PRICES_LIGHTNING_BALL;
    public static readonly ABVariableInt[] POWER_UP_PRICES_MAGNET_PADDLE;
    public static readonly ABVariableInt[] POWER_UP_PRICES_METEOR_STORM;
    public static readonly ABVariableInt[] POWER_UP_PRICES_LEVEL_BALLS;

    public static readonly ABVariableBool FACEBOOK_LEADERBOARD_AVAILABILITY;
    public static readonly ABVariableBool FACEBOOK_INVITE_AVAILABILITY;
    public static readonly ABVariableInt FACEBOOK_INVITE_LIMIT_PER_DAY;
    public static readonly ABVariableInt FACEBOOK_REQUEST_LIMIT_PER_DAY;
    public static readonly ABVariableInt FACEBOOK_INVITE_POPUP_RPI;
    public static readonly ABVariableFloat FACEBOOK_SOCIAL_SCORE_PRESELECTION;

    public static readonly ABVariableInt NOTIFICATIONS_MIN_HOURS_BETWEEN;
    public static readonly ABVariableInt NOTIFICATIONS_MAX_PER_DAY;

    public static readonly ABVariableInt INTERSTITIALS_UNLOCK_LEVEL;
    public static readonly ABVariableInt INTERSTITIAL_LEVEL_COOLDOWN;
    public static readonly ABVariableFloat INTERSTITIAL_GLOBAL_COOLDOWN_SECONDS;
    public static readonly ABVariableFloat INTERSTITIAL_IDLE_TIMER;


    public static readonly ABVariableBool INTERSTITIAL_CACHING_ENABLED;

    public static readonly ABVariableBool INTERSTITIAL_AVAILABILITY;
    public static readonly ABVariableBool INTERSTITIAL_PLACEMENT_AVAILABILITY_GAME_START;
    public static readonly ABVariableBool INTERSTITIAL_PLACEMENT_AVAILABILITY_IDLE;
    public static readonly ABVariableBool INTERSTITIAL_PLACEMENT_AVAILABILITY_ON_QUIT_GAME;
    public static readonly ABVariableBool INTERSTITIAL_PLACEMENT_AVAILABILITY_LEVEL_ATTEMPT;
    public static readonly ABVariableBool INTERSTITIAL_PLACEMENT_AVAILABILITY_LEVEL_COMPLETE;

    public static readonly ABVariableString INTERSTITIAL_GAME_START_MOPUB_ID;
    public static readonly ABVariableString INTERSTITIAL_QUIT_GAME_MOPUB_ID;
    public static readonly ABVariableString INTERSTITIAL_LEVEL_COMPLETE_MOPUB_ID;
    public static readonly ABVariableString INTERSTITIAL_LEVEL_ATTEMPT_MOPUB_ID;
    public static readonly ABVariableString INTERSTITIAL_IDLE_MOPUB_ID;

    public static readonly ABVariableBool VIDEO_AD_CACHING_ENABLED;
    public static readonly ABVariableInt VIDEO_CURRENCY_PREMIUM_REWARD_AMOUNT;

    public static readonly ABVariableString LEVEL_ORDER;

    public static readonly ABVariableFloat ROADBLOCK_TIME_TO_WAIT;

    public static readonly ABVariableFloat BALL_SPEED_MIN;
    public static readonly ABVariableFloat BALL_SPEED_MAX;
    public static readonly ABVariableFloat BALL_SPEED_TIMER_EASY;
    public static readonly ABVariableFloat BALL_SPEED_TIMER_HARD;
    public static readonly ABVariableInt BALL_SPEED_TIMER_ASSIST_POINTS;
    public static readonly ABVariableInt BALL_SPEED_TIMER_WEIGHT;

    public static readonly ABVariableInt ASSIST_POINTS_MIN_GAIN;
    public static readonly ABVariableInt ASSIST_POINTS_MAX_GAIN;
    public static readonly ABVariableFloat ASSIST_POINTS_MAX_PERCENT;
    public static readonly ABVariableFloat MAX_DEATH_MULTIPLIER;
    public static readonly ABVariableFloat DYNAMIC_EXPONENTIAL_BIAS;
    public static readonly ABVariableFloat VALUE_RESERVED;
    public static readonly ABVariableFloat WEIGHT_DECAY;
    public static readonly ABVariableFloat WEIGHT_DECAY_EXPONENT;
    public static readonly ABVariableFloat WEIGHT_GROWTH;

    public static readonly ABVariableInt POWER_UP_REQUIRED_PROGRESSION_INDEX_EXPLOSIVE_BARREL;
    public static readonly ABVariableInt POWER_UP_REQUIRED_PROGRESSION_INDEX_FIREBALL;
    public static readonly ABVariableInt POWER_UP_REQUIRED_PROGRESSION_INDEX_LEVEL_BALLS;
    public static readonly ABVariableInt POWER_UP_REQUIRED_PROGRESSION_INDEX_LIGHTNING_BALL;
    public static readonly ABVariableInt POWER_UP_REQUIRED_PROGRESSION_INDEX_MAGIC_MISSILE;
    public static readonly ABVariableInt POWER_UP_REQUIRED_PROGRESSION_INDEX_MAGNET_PADDLE;
    public static readonly ABVariableInt POWER_UP_REQUIRED_PROGRESSION_INDEX_METEOR_STORM;
    public static readonly ABVariableInt POWER_UP_REQUIRED_PROGRESSION_INDEX_MULTI_BALL;
    public static readonly ABVariableInt POWER_UP_REQUIRED_PROGRESSION_INDEX_SLOW_FIELD;

    public static readonly ABVariableInt TAPJOY_BUTTON_POPUP_CURRENCY_PREMIUM;
    public static readonly ABVariableInt TAPJOY_METHOD;
    public static readonly ABVariableInt TAPJOY_REQUIRED_PROGRESSION_INDEX;
    public static readonly ABVariableBool TAPJOY_POPUP_PENDING;
    public static readonly ABVariableBool TAPJOY_TUTORIAL;
    public static readonly ABVariableBool TAPJOY_IMPULSE_BUTTON_AVAILABILITY;

    public static readonly ABVariableString DAILY_GIFT_FIRST_REWARD;
    public static readonly ABVariableFloat DAILY_GIFT_COOLDOWN;
    public static readonly ABVariableBool DAILY_GIFT_TUTORIAL;
    public static readonly ABVariableInt DAILY_GIFT_RPI;
    public static readonly ABVariableInt DAILY_GIFT_WEIGHT_GEM_1;
    public static readonly ABVariableInt DAILY_GIFT_WEIGHT_GEM_3;
    public static readonly ABVariableInt DAILY_GIFT_WEIGHT_GEM_5;
    public static readonly ABVariableInt DAILY_GIFT_WEIGHT_EXPLOSIVE_BARREL;
    public static readonly ABVariableInt DAILY_GIFT_WEIGHT_FIREBALL;
    public static readonly ABVariableInt DAILY_GIFT_WEIGHT_LEVEL_BALLS;
    public static readonly ABVariableInt DAILY_GIFT_WEIGHT_LIGHTNING_BALL;
    public static readonly ABVariableInt DAILY_GIFT_WEIGHT_MAGNET_PADDLE;
    public static readonly ABVariableInt DAILY_GIFT_WEIGHT_METEOR_STORM;
    public static readonly ABVariableInt DAILY_GIFT_WEIGHT_LIFE_REFILL;

    public static readonly ABVariableString CROSS_PROMO_WATERFALL;
    public static readonly ABVariableInt CROSS_PROMO_RPI;
    public static readonly ABVariableInt CROSS_PROMO_BUTTON_VARIANT;
    public static readonly ABVariableInt CROSS_PROMO_POPUP_VARIANT;

    public static readonly ABVariableString INCENT_POWER_UP_BLACKLIST;
    public static readonly ABVariableString INCENT_POWER_UP_FIRST_REWARD;
    public static readonly ABVariableInt INCENT_POWER_UP_COOLDOWN_MIN;
    public static readonly ABVariableInt INCENT_POWER_UP_COOLDOWN_MAX;
    public static readonly ABVariableInt INCENT_POWER_UP_DAILY_CAP;
    public static readonly ABVariableInt INCENT_POWER_UP_RPI;
    public static readonly ABVariableInt INCENT_POWER_UP_EXPLOSIVE_BARREL;
    public static readonly ABVariableInt INCENT_POWER_UP_FIREBALL;
    public static readonly ABVariableInt INCENT_POWER_UP_LEVEL_BALLS;
    public static readonly ABVariableInt INCENT_POWER_UP_LIGHTNING_BALL;
    public static readonly ABVariableInt INCENT_POWER_UP_MAGIC_MISSILE;
    public static readonly ABVariableInt INCENT_POWER_UP_MAGNET_PADDLE;
    public static readonly ABVariableInt INCENT_POWER_UP_METEOR_STORM;
    public static readonly ABVariableInt INCENT_POWER_UP_MULTI_BALL;
    public static readonly ABVariableInt INCENT_POWER_UP_SLOW_FIELD;

    public static readonly ABVariableBool LEANPLUM_METRICS_ENABLED;
    public static readonly ABVariableString LEANPLUM_DISABLED_EVENTS;

    /// <summary>
    /// Starts false through its field initializer, which C# runs before the static constructor
    /// body, becomes true on the first initialize() call and is never reset.
    /// </summary>
    private static bool s_initialize_called = false;

    /// <summary>
    /// Runs once per application domain, triggered by the first access to any static member of
    /// ABVariables, including initialize, find and the get_* helpers. A direct call to
    /// ABVariableBase.find does not trigger it, so such a call made before this class is touched
    /// happens before any of these objects exist.
    /// </summary>
    static ABVariables()
    {
            // These two metrics settings are constructed before all the others; nothing below
            // reads them, so their position only fixes construction order.
            LEANPLUM_METRICS_ENABLED = new ABVariableBool("SendLeanplumMetrics", true);
            LEANPLUM_DISABLED_EVENTS = new ABVariableString("DisabledMetricEvents", string.Empty);

        PLAYER_RESOURCE_LIVES_MAX = new ABVariableInt("MaxLives", 5);
        PLAYER_RESOURCE_LIVES_REGEN_RATE = new ABVariableFloat("LivesRegenRate", 1800.0f);
        PLAYER_RESOURCE_LIVES_PRORATED_PRICE = new ABVariableBool("LifeRestoreProratedCost", false);
        PLAYER_RESOURCE_GEMS_STARTING_BALANCE = new ABVariableInt("StartingGemBalance", 0);
        PLAYER_RESOURCE_GEMS_SPAWN_RATE_MULTIPLIER = new ABVariableFloat("GemSpawnRateMultiplier", 1.0f);

        IAP_TWO_DOLLAR_GEM_PACKAGE_ACTIVE = new ABVariableBool("TwoDollarGemPackageActive", false);
        // Array order follows the key suffixes, so index i pairs with the (i + 1)th ordinal; for
        // example index 2 holds the "VariantThree" key. All seven default to 0.
        IAP_EXTRA_GIFT_AMOUNTS = new ABVariableInt[]
        {
            new ABVariableInt("IAPExtraGiftAmounts.CurrencyPremiumVariantOne", 0),
            new ABVariableInt("IAPExtraGiftAmounts.CurrencyPremiumVariantTwo", 0),
            new ABVariableInt("IAPExtraGiftAmounts.CurrencyPremiumVariantThree", 0),
            new ABVariableInt("IAPExtraGiftAmounts.CurrencyPremiumVariantFour", 0),
            new ABVariableInt("IAPExtraGiftAmounts.CurrencyPremiumVariantFive", 0),
            new ABVariableInt("IAPExtraGiftAmounts.CurrencyPremiumVariantSix", 0),
            new ABVariableInt("IAPExtraGiftAmounts.CurrencyPremiumVariantSeven", 0)
        };

        // 999 is far above every other RPI default in this class, which otherwise range from 5
        // (cross promo) to 20 (interstitials).
        LIVES_MAX_IAP_RPI = new ABVariableInt("MaxLivesIAPRPI", 999);
        LIVES_MAX_IAP_POPUP_COOLDOWN = new ABVariableInt("MaxLivesPopupCooldown", 8);
        LIVES_MAX_IAP_VARIANT = new ABVariableString("MaxLivesIAPVariant", "MaxLivesOne");

        // The default is four lines split by '\n': a bare package token first, then three lines of
        // token, space, count, such as "CurrencyPremium 100". Any replacement value must keep the
        // layout its reader expects; DAILY_GIFT_FIRST_REWARD below puts the count before the token
        // instead.
        STARTER_PACK_CONTENTS = new ABVariableString("StarterPackContents", "CurrencyPremiumPackOne\nCurrencyPremium 100\nPowerUpFireball 2\nPowerUpExplosiveBarrel 1");
        STARTER_PACK_TUTORIAL = new ABVariableBool("StarterPackTutorial", false);
        STARTER_PACK_SESSION_MAX = new ABVariableInt("StarterPackSessionMax", 100);
        STARTER_POPUP_CURRENCY_PREMIUM_RPI = new ABVariableInt("StarterPackGemShopRPI", 10);
        // 10800 is 3 × 60 × 60, while the three RPI settings around it default to 10 and the
        // session max to 100.
        STARTER_POPUP_STARTER_PACK_COOLDOWN = new ABVariableInt("StarterPackPopUpCooldown", 10800);
        STARTER_POPUP_STARTER_PACK_RPI = new ABVariableInt("StarterPackPopUpRPI", 10);
        STARTER_SCREEN_MAP_RPI = new ABVariableInt("StarterPackWorldMapRPI", 10);

        // SALE_ACTIVATION_CURRENCY_PREMIUM carries the key "GemSaleAvailability", so field name
        // and key do not match here.
        SALE_ACTIVATION_CURRENCY_PREMIUM = new ABVariableBool("GemSaleAvailability", false);

        // Both single-element price arrays default to 35, so PLAYER_RESOURCE_PRICES_LIVES[0] and
        // PLAYER_RESOURCE_PRICES_LEVEL_BALL[0] start out equal.
        PLAYER_RESOURCE_PRICES_LIVES = new ABVariableInt[]
        {
            new ABVariableInt("RestoreLivesGemCost", 35)
        };
        PLAYER_RESOURCE_PRICES_LEVEL_BALL = new ABVariableInt[]
        {
            new ABVariableInt("LevelBallGemCost", 35)
        };

        // Tier defaults rise with the index: for explosive barrel, indexes 0, 1 and 2 give 25, 65
        // and 150, and level balls below uses the same three numbers.
        POWER_UP_PRICES_EXPLOSIVE_BARREL = new ABVariableInt[]
        {
            new ABVariableInt("PowerUpPrices.ExplosiveBarrel1", 25),
            new ABVariableInt("PowerUpPrices.ExplosiveBarrel2", 65),
            new ABVariableInt("PowerUpPrices.ExplosiveBarrel3", 150)
        };
        // Fireball and lightning ball share identical defaults of 95, 225 and 385, a step of 130
        // from tier 1 to tier 2 and 160 from tier 2 to tier 3.
        POWER_UP_PRICES_FIREBALL = new ABVariableInt[]
        {
            new ABVariableInt("PowerUpPrices.Fireball1", 95),
            new ABVariableInt("PowerUpPrices.Fireball2", 225),
            new ABVariableInt("PowerUpPrices.Fireball3", 385)
        };
        POWER_UP_PRICES_LIGHTNING_BALL = new ABVariableInt[]
        {
            new ABVariableInt("PowerUpPrices.LightningBall1", 95),
            new ABVariableInt("PowerUpPrices.LightningBall2", 225),
            new ABVariableInt("PowerUpPrices.LightningBall3", 385)
        };
        // Magnet paddle's tiers are 65, 150 and 250, and meteor storm's below are 35, 100 and 225,
        // so no two arrays agree on a first-tier price except the 25 pair and the 95 pair.
        POWER_UP_PRICES_MAGNET_PADDLE = new ABVariableInt[]
        {
            new ABVariableInt("PowerUpPrices.MagnetPaddle1", 65),
            new ABVariableInt("PowerUpPrices.MagnetPaddle2", 150),
            new ABVariableInt("PowerUpPrices.MagnetPaddle3", 250)
        };
        POWER_UP_PRICES_METEOR_STORM = new ABVariableInt[]
        {
            new ABVariableInt("PowerUpPrices.MeteorStorm1", 35),
            new ABVariableInt("PowerUpPrices.MeteorStorm2", 100),
            new ABVariableInt("PowerUpPrices.MeteorStorm3", 225)
        };
        POWER_UP_PRICES_LEVEL_BALLS = new ABVariableInt[]
        {
            new ABVariableInt("PowerUpPrices.LevelBalls1", 25),
            new ABVariableInt("PowerUpPrices.LevelBalls2", 65),
            new ABVariableInt("PowerUpPrices.LevelBalls3", 150)
        };

        // The leaderboard key has no dotted prefix, unlike the five social keys that follow it.
        FACEBOOK_LEADERBOARD_AVAILABILITY = new ABVariableBool("LeaderboardAvailability", false);
        FACEBOOK_INVITE_AVAILABILITY = new ABVariableBool("Facebook.InviteAvailability", true);
        FACEBOOK_INVITE_LIMIT_PER_DAY = new ABVariableInt("Facebook.InviteLimitPerDay", 5);
        FACEBOOK_REQUEST_LIMIT_PER_DAY = new ABVariableInt("Facebook.RequestLimitPerDay", 5);
        FACEBOOK_INVITE_POPUP_RPI = new ABVariableInt("Facebook.InvitePopupRPI", 7);
        FACEBOOK_SOCIAL_SCORE_PRESELECTION = new ABVariableFloat("Facebook.SocialScorePreselection", 4.0f);

        NOTIFICATIONS_MIN_HOURS_BETWEEN = new ABVariableInt("Notifications.MinHoursBetween", 6);
        NOTIFICATIONS_MAX_PER_DAY = new ABVariableInt("Notifications.MaxPerDay", 2);

        // INTERSTITIALS_UNLOCK_LEVEL carries the key "Interstitials.InterstitialsRPI", and the
        // level cooldown is an int while the global cooldown and idle timer are floats.
        INTERSTITIALS_UNLOCK_LEVEL = new ABVariableInt("Interstitials.InterstitialsRPI", 20);
        INTERSTITIAL_LEVEL_COOLDOWN = new ABVariableInt("Interstitials.LevelInterstitialCooldown", 10);
        INTERSTITIAL_GLOBAL_COOLDOWN_SECONDS = new ABVariableFloat("Interstitials.GlobalInterstitialCooldown", 30.0f);
        INTERSTITIAL_IDLE_TIMER = new ABVariableFloat("Interstitials.IdleInterstitialTimer", 60.0f);

        // Caching and overall availability default to true while each of the five placement flags
        // below defaults to false, so with defaults none of the placement flags reads true.
        INTERSTITIAL_CACHING_ENABLED = new ABVariableBool("Interstitials.CachingEnabled", true);
        INTERSTITIAL_AVAILABILITY = new ABVariableBool("Interstitials.Availability", true);
        INTERSTITIAL_PLACEMENT_AVAILABILITY_GAME_START = new ABVariableBool("Interstitials.DisplayIntroInterstitial", false);
        INTERSTITIAL_PLACEMENT_AVAILABILITY_IDLE = new ABVariableBool("Interstitials.DisplayIdleInterstitial", false);
        INTERSTITIAL_PLACEMENT_AVAILABILITY_ON_QUIT_GAME = new ABVariableBool("Interstitials.DisplayExitInterstitial", false);
        INTERSTITIAL_PLACEMENT_AVAILABILITY_LEVEL_ATTEMPT = new ABVariableBool("Interstitials.DisplayLevelAttemptInterstitial", false);
        INTERSTITIAL_PLACEMENT_AVAILABILITY_LEVEL_COMPLETE = new ABVariableBool("Interstitials.DisplayLevelCompleteInterstitial", false);

        // One ID string per placement flag above; the game-start and quit fields use keys
        // containing "Intro" and "Exit" rather than words from the field names.
        INTERSTITIAL_GAME_START_MOPUB_ID = new ABVariableString("Interstitials.IntroInterstitialMoPubID", "games_intro");
        INTERSTITIAL_QUIT_GAME_MOPUB_ID = new ABVariableString("Interstitials.ExitInterstitialMoPubID", "games_exit");
        INTERSTITIAL_LEVEL_COMPLETE_MOPUB_ID = new ABVariableString("Interstitials.LevelCompleteInterstitialMoPubID", "level_complete");
        INTERSTITIAL_LEVEL_ATTEMPT_MOPUB_ID = new ABVariableString("Interstitials.LevelAttemptInterstitialMoPubID", "level_attempt");
        INTERSTITIAL_IDLE_MOPUB_ID = new ABVariableString("Interstitials.IdleInterstitialMoPubID", "idle");

        VIDEO_AD_CACHING_ENABLED = new ABVariableBool("VideoAd.CachingEnabled", true);
        VIDEO_CURRENCY_PREMIUM_REWARD_AMOUNT = new ABVariableInt("VideoAd.CurrencyRewardAmount", 5);

        // Defaults to string.Empty, which get_string also returns for a missing or mistyped key,
        // so a reader going through get_string cannot tell an unset order from a failed lookup.
        LEVEL_ORDER = new ABVariableString("LevelOrder", string.Empty);

        // The product 60 × 60 × 24 = 86400 is a constant float expression evaluated at compile
        // time; DAILY_GIFT_COOLDOWN below holds the same 86400 written as a literal.
        ROADBLOCK_TIME_TO_WAIT = new ABVariableFloat("RoadblockTimeToWait", (60.0f * 60.0f * 24.0f));

        // Defaults keep BALL_SPEED_MIN (6.5) below BALL_SPEED_MAX (19), a spread of 12.5, and the
        // easy timer (110) above the hard one (75).
        BALL_SPEED_MIN = new ABVariableFloat("MinBallSpeed", 6.5f);
        BALL_SPEED_MAX = new ABVariableFloat("MaxBallSpeed", 19.0f);
        BALL_SPEED_TIMER_EASY = new ABVariableFloat("BallSpeedTimerEasy", 110.0f);
        BALL_SPEED_TIMER_HARD = new ABVariableFloat("BallSpeedTimerHard", 75.0f);
        BALL_SPEED_TIMER_ASSIST_POINTS = new ABVariableInt("BallSpeedTimerAssistPoints", 14000);
        BALL_SPEED_TIMER_WEIGHT = new ABVariableInt("BallSpeedTimerWeight", 150);

        // The max gain 6400 is 25.6 times the min gain 250. ASSIST_POINTS_MAX_PERCENT is stored as
        // a fraction, 0.70, not as 70.
        ASSIST_POINTS_MIN_GAIN = new ABVariableInt("AssistPointsMinGain", 250);
        ASSIST_POINTS_MAX_GAIN = new ABVariableInt("AssistPointsMaxGain", 6400);
        ASSIST_POINTS_MAX_PERCENT = new ABVariableFloat("AssistPointsMaxPercent", 0.70f);
        MAX_DEATH_MULTIPLIER = new ABVariableFloat("MaxDeathMultiplier", 6.25f);
        DYNAMIC_EXPONENTIAL_BIAS = new ABVariableFloat("DynamicExponentialBias", 3.2f);
        VALUE_RESERVED = new ABVariableFloat("ValueReserved", 1f);
        WEIGHT_DECAY = new ABVariableFloat("WeightDecay", 0.01f);
        WEIGHT_DECAY_EXPONENT = new ABVariableFloat("WeightDecayExponent", 1.24f);
        // WEIGHT_GROWTH is the only negative default in this block, -0.04, against +0.01 for
        // WEIGHT_DECAY, so an override must keep the intended sign as well as the size.
        WEIGHT_GROWTH = new ABVariableFloat("WeightGrowth", -0.04f);

        // Sorted by default index, the nine power-ups run slow field 4, magic missile 5, fireball
        // 6, explosive barrel 8, meteor storm 11, level balls 13, lightning ball 15, magnet paddle
        // 22 and multi ball 38. The statements themselves are in alphabetical order, not in this
        // order.
        POWER_UP_REQUIRED_PROGRESSION_INDEX_EXPLOSIVE_BARREL = new ABVariableInt("PowerUpRequiredProgressionIndex.ExplosiveBarrel", 8);
        POWER_UP_REQUIRED_PROGRESSION_INDEX_FIREBALL = new ABVariableInt("PowerUpRequiredProgressionIndex.Fireball", 6);
        POWER_UP_REQUIRED_PROGRESSION_INDEX_LEVEL_BALLS = new ABVariableInt("PowerUpRequiredProgressionIndex.LevelBalls", 13);
        POWER_UP_REQUIRED_PROGRESSION_INDEX_LIGHTNING_BALL = new ABVariableInt("PowerUpRequiredProgressionIndex.LightningBall", 15);
        POWER_UP_REQUIRED_PROGRESSION_INDEX_MAGIC_MISSILE = new ABVariableInt("PowerUpRequiredProgressionIndex.MagicMissile", 5);
        POWER_UP_REQUIRED_PROGRESSION_INDEX_MAGNET_PADDLE = new ABVariableInt("PowerUpRequiredProgressionIndex.MagnetPaddle", 22);
        POWER_UP_REQUIRED_PROGRESSION_INDEX_METEOR_STORM = new ABVariableInt("PowerUpRequiredProgressionIndex.MeteorStorm", 11);
        POWER_UP_REQUIRED_PROGRESSION_INDEX_MULTI_BALL = new ABVariableInt("PowerUpRequiredProgressionIndex.MultiBall", 38);
        POWER_UP_REQUIRED_PROGRESSION_INDEX_SLOW_FIELD = new ABVariableInt("PowerUpRequiredProgressionIndex.SlowField", 4);


        // The three integer settings in this group all default to 1; among the booleans, only the
        // pending-popup flag defaults to true.
        TAPJOY_BUTTON_POPUP_CURRENCY_PREMIUM = new ABVariableInt("TapJoyShopButton", 1);
        TAPJOY_METHOD = new ABVariableInt("TapJoyMethod", 1);
        TAPJOY_REQUIRED_PROGRESSION_INDEX = new ABVariableInt("TapJoyRequiredProgressionIndex", 1);
        TAPJOY_POPUP_PENDING = new ABVariableBool("TapJoyPendingPopUp", true);
        TAPJOY_TUTORIAL = new ABVariableBool("TapJoyTutorial", false);
        TAPJOY_IMPULSE_BUTTON_AVAILABILITY = new ABVariableBool("TapJoyImpulseButtonAvailability", false);

        // The count comes before the token here, "5 CurrencyPremium", the reverse of the
        // token-then-count lines in STARTER_PACK_CONTENTS.
        DAILY_GIFT_FIRST_REWARD = new ABVariableString("DailyGiftFirstReward", "5 CurrencyPremium");
        DAILY_GIFT_COOLDOWN = new ABVariableFloat("DailyGiftCooldown", 86400.0f);
        DAILY_GIFT_TUTORIAL = new ABVariableBool("DailyGiftTutorial", false);
        DAILY_GIFT_RPI = new ABVariableInt("DailyGiftRPI", 10);
        // The ten weight defaults sum to 17799, of which the first, 10000, is about 56%. The
        // explosive barrel and level balls values share 400, fireball and lightning ball share
        // 316, and meteor storm and life refill share 286.
        DAILY_GIFT_WEIGHT_GEM_1 = new ABVariableInt("DailyGiftSpawnWeights.DailyGiftGem1", 10000);
        DAILY_GIFT_WEIGHT_GEM_3 = new ABVariableInt("DailyGiftSpawnWeights.DailyGiftGem3", 3333);
        DAILY_GIFT_WEIGHT_GEM_5 = new ABVariableInt("DailyGiftSpawnWeights.DailyGiftGem5", 2000);
        DAILY_GIFT_WEIGHT_EXPLOSIVE_BARREL = new ABVariableInt("DailyGiftSpawnWeights.DailyGiftExplosiveBarrel", 400);
        DAILY_GIFT_WEIGHT_FIREBALL = new ABVariableInt("DailyGiftSpawnWeights.DailyGiftFireball", 316);
        DAILY_GIFT_WEIGHT_LEVEL_BALLS = new ABVariableInt("DailyGiftSpawnWeights.DailyGiftLevelBalls", 400);
        DAILY_GIFT_WEIGHT_LIGHTNING_BALL = new ABVariableInt("DailyGiftSpawnWeights.DailyGiftLightningBall", 316);
        DAILY_GIFT_WEIGHT_MAGNET_PADDLE = new ABVariableInt("DailyGiftSpawnWeights.DailyGiftMagnetPaddle", 462);
        DAILY_GIFT_WEIGHT_METEOR_STORM = new ABVariableInt("DailyGiftSpawnWeights.DailyGiftMeteorStorm", 286);
        DAILY_GIFT_WEIGHT_LIFE_REFILL = new ABVariableInt("DailyGiftSpawnWeights.DailyGiftLifeRefill", 286);

        // The default waterfall is a single entry with no separator.
        CROSS_PROMO_WATERFALL = new ABVariableString("CrossPromoWaterfall", "com.leftover.CoinDozer");
        CROSS_PROMO_RPI = new ABVariableInt("CrossPromoRPI", 5);
        CROSS_PROMO_BUTTON_VARIANT = new ABVariableInt("CrossPromoButtonVariant", 0);
        CROSS_PROMO_POPUP_VARIANT = new ABVariableInt("CrossPromoPopupVariant", 0);

        INCENT_POWER_UP_BLACKLIST = new ABVariableString("IncentPowerUpBlacklist", "15, 30");        //Comma separated list of progression ids where IP's are not allowed to trigger
        INCENT_POWER_UP_FIRST_REWARD = new ABVariableString("IncentPowerUpFirstReward", "PowerUpFireball");
        // Defaults keep the minimum cooldown (3) below the maximum (6), and the daily cap matches
        // the maximum at 6. Nothing in this class checks that ordering for other values.
        INCENT_POWER_UP_COOLDOWN_MIN = new ABVariableInt("IncentPowerUpCooldownMin", 3);
        INCENT_POWER_UP_COOLDOWN_MAX = new ABVariableInt("IncentPowerUpCooldownMax", 6);
        INCENT_POWER_UP_DAILY_CAP = new ABVariableInt("IncentPowerUpDailyCap", 6);
        INCENT_POWER_UP_RPI = new ABVariableInt("IncentPowerUpRPI", 7);
        // All nine incent power-up entries default to 1000. The multi ball key below is spelled
        // "IncentPowerUpMultiball" with a lower-case b, unlike "MultiBall" in the progression key.
        INCENT_POWER_UP_EXPLOSIVE_BARREL = new ABVariableInt("IncentPowerUpExplosiveBarrel", 1000);
        INCENT_POWER_UP_FIREBALL = new ABVariableInt("IncentPowerUpFireball", 1000);
        INCENT_POWER_UP_LEVEL_BALLS = new ABVariableInt("IncentPowerUpLevelBalls", 1000);
        INCENT_POWER_UP_LIGHTNING_BALL = new ABVariableInt("IncentPowerUpLightningBall", 1000);
        INCENT_POWER_UP_MAGIC_MISSILE = new ABVariableInt("IncentPowerUpMagicMissile", 1000);
        INCENT_POWER_UP_MAGNET_PADDLE = new ABVariableInt("IncentPowerUpMagnetPaddle", 1000);
        INCENT_POWER_UP_METEOR_STORM = new ABVariableInt("IncentPowerUpMeteorStorm", 1000);
        INCENT_POWER_UP_MULTI_BALL = new ABVariableInt("IncentPowerUpMultiball", 1000);
        INCENT_POWER_UP_SLOW_FIELD = new ABVariableInt("IncentPowerUpSlowField", 1000);
    }

    /// <summary>
    /// Calling this forces the static constructor to run if it has not already, so every variable
    /// exists once it returns. The flag makes the second and later calls return at once, and
    /// setting it is the only other effect.
    /// </summary>
    public static void initialize()
    {
	    if (s_initialize_called) {
            return;
        }
        s_initialize_called = true;
    }

    /// <summary>
    /// Passes the name straight to ABVariableBase.find. Calling through this class rather than the
    /// base guarantees the static constructor above has already run.
    /// </summary>
    public static ABVariableBase find(string name)
    {
        return ABVariableBase.find(name);
    }

    /// <summary>
    /// The as-cast gives null both when find returns null and when it returns an object of another
    /// type, so either case yields false. For example, if find returns the ABVariableInt built with
    /// "MaxLives", get_bool("MaxLives") returns false.
    /// </summary>
    public static bool get_bool(string name)
    {
        ABVariableBool var = (find(name) as ABVariableBool);
        if (var == null)
        {
            return false;
        }
        return var.Value;
    }

    /// <summary>
    /// Uses the same pattern with 0 as the fallback. That is also the real default of several ints
    /// here, such as StartingGemBalance and the extra gift amounts, so a 0 result does not prove
    /// the lookup succeeded.
    /// </summary>
    public static int get_int(string name)
    {
        ABVariableInt var = (find(name) as ABVariableInt);
        if (var == null)
        {
            return 0;
        }
        return var.Value;
    }

    /// <summary>
    /// The int literal 0 converts implicitly to 0f. No conversion happens between numeric variable
    /// types, so an ABVariableInt found under the name fails the cast and returns 0 rather than its
    /// value.
    /// </summary>
    public static float get_float(string name)
    {
        ABVariableFloat var = (find(name) as ABVariableFloat);
        if (var == null)
        {
            return 0;
        }
        return var.Value;
    }

    /// <summary>
    /// Falls back to string.Empty; a matched variable's Value is returned as is, and for LevelOrder
    /// and DisabledMetricEvents the default Value is also empty.
    /// </summary>
    public static string get_string(string name)
    {
        ABVariableString var = (find(name) as ABVariableString);
        if (var == null)
        {
            return string.Empty;
        }
        return var.Value;
    }
}
