/*
 * Bootstraps the game as a singleton and owns its global session state. Awake registers the
 * instance and pauses the world, and Start bumps the session count, starts the network date query,
 * sets up and loads the managers, hooks listeners, shows the UI and lifts that pause. A static
 * list of requesters keeps the world paused while any live requester remains. State is written
 * through SaveSystem on level events, pauses, quits and premium currency changes, and the login
 * date from the network is extrapolated with Time.time to give LastConfirmedDate.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Prime31;
using Volatile;

public class Main : MonoBehaviourSingleton<Main> {
	/// <summary>
	/// Raised from on_date_set_listener after the network date has been stored.
	/// </summary>
	public static event Action on_login_event = null;

	/// <summary>
	/// Raised by check_for_new_date only when the check-in date differs from the saved one.
	/// </summary>
	public static event Action on_date_changed_event = null;

	/// <summary>
	/// Raised when the pause request list goes from empty to one entry.
	/// </summary>
	public static event Action on_world_pause_event = null;

	/// <summary>
	/// Raised when the last pause request is removed, either by unpause_world or by pruning.
	/// </summary>
	public static event Action on_world_unpause_event = null;

	public const string GAME_NAME = "BoA";

	public const float VIDEO_TIME_OUT = 15.0f;
	public const float LOAD_DELAY = 0.1f;
	public const int MINUTES_IN_DAY = 60 * 24;

	/// <summary>
	/// Null, so MarketURL and AppPageURL return null on iOS and Amazon.
	/// </summary>
	const string APP_URL_IOS = null;
	const string APP_URL_AMAZON = null;
	const string APP_URL_GOOGLE = "https://play.google.com/store/apps/details?id=com.dalratec.boa";
	const string MARKET_URL_GOOGLE = "https://play.google.com/store/apps/details?id=com.dalratec.boa";

	const string APP_VERSION_SAVE_KEY = "Main::Version";
	const string LAST_CHECK_IN_DATE_SAVE_KEY = "Main::LastCheckInDate";
	const string LOGIN_SAVE_KEY = "Main::LogInTime";
	const string LOGOUT_SAVE_KEY = "Main::LogOffTime";
	const string SESSION_SAVE_KEY = "Main::Session";
	const string PLAY_TIME_SECONDS_SAVE_KEY = "Main::PlayTimeSeconds";
	const string NOTIFICATIONS_SAVE_KEY = "Main::Notifications";
	const string VIBRATION_SAVE_KEY = "Main::Vibration";

	/// <summary>
	/// Distinct requesters; the world counts as paused while the list is non-empty.
	/// </summary>
	static List<MonoBehaviour> s_pause_requests = new List<MonoBehaviour>();

	public static WebRedirectDestination LastWebRedirectDestination = WebRedirectDestination.Invalid;
	public static WebRedirectSource LastWebRedirectSource = WebRedirectSource.Invalid;

	[SerializeField] Transform m_recycling_bin = null;

	/// <summary>
	/// Holds the saved logout date after loading and is replaced by the network date once it
	/// arrives.
	/// </summary>
	DateTime m_login_date = new DateTime();

	/// <summary>
	/// Time.time at which m_login_date was last set from the network; LastConfirmedDate measures
	/// from here.
	/// </summary>
	float m_time_date_aqcuired = 0.0f;

	/// <summary>
	/// Guards setup_network_required_plugins so its body runs at most once.
	/// </summary>
	bool m_network_required_plugins_setup = false;

	#region Properties

	public static Camera Camera { get; private set; }

	public static TimeSpan TimeSinceLastLogin { get; private set; }

	public static string AdvertiserID { get; private set; }

	public static bool IsLoginDateSet { get; private set; }	// Is our login date fetched?

	public static bool IsFlushingAllowed {	// Is flushing to disk allowed?
		set;
		get;
	}

	public static bool IsSavingEnabled {	// Is saving to disk allowed?
		set;
		get;
	}

	public static bool IsQuitting {	// Are we quitting the app?
		set;
		get;
	}

	public static float SaveSystemDataAppVersion {
		get { return SaveSystem.get_float(APP_VERSION_SAVE_KEY, 0.0f); }

		private set { SaveSystem.set_float(APP_VERSION_SAVE_KEY, value); }
	}

	public static int Session {
		get { return SaveSystem.get_int(SESSION_SAVE_KEY, 0); }

		private set { SaveSystem.set_int(SESSION_SAVE_KEY, value); }
	}

	public static bool IsFirstSession {
		get { return Session == 1; }
	}

	public static string MarketURL {
		get {
			if (Platforms.IsiOS) {
				return APP_URL_IOS;
			} else if (Platforms.IsAmazon) {
				return APP_URL_AMAZON;
			}
			
			return MARKET_URL_GOOGLE;
		}
	}

	public static string AppPageURL {
		get {
			if (Platforms.IsiOS) {
				return APP_URL_IOS;
			} else if (Platforms.IsAmazon) {
				return APP_URL_AMAZON;
			}
			
			return APP_URL_GOOGLE;
		}
	}

	/// <summary>
	/// Each read adds the Time.time elapsed since the previous read: with 100 stored, the last read
	/// at 5 and now 12, it returns 107 and moves the baseline to 12.
	/// </summary>
	public static float PlayTimeSeconds {
		get {
			s_play_time_seconds += Time.time - s_time_playtime_queried;
			s_time_playtime_queried = Time.time;
			
			return s_play_time_seconds;
		}

		// Setting also resets the baseline, so time before the set is not counted.
		private set {
			s_play_time_seconds = value;
			s_time_playtime_queried = Time.time;
		}
	}
	static float s_time_playtime_queried = 0.0f;
	static float s_play_time_seconds = 0.0f;

	public static bool NotificationsOn {
		get { return SaveSystem.get_bool(NOTIFICATIONS_SAVE_KEY, true); }
		set {
			SaveSystem.set_bool(NOTIFICATIONS_SAVE_KEY, value);

			// Exceptions from applying the setting are swallowed; the preference is already saved.
			try {
				NotificationsManager.Instance.NotificationsEnabled = value;
			} catch (Exception) {}
		}
	}

	public static bool VibrationOn {
		get { return SaveSystem.get_bool(VIBRATION_SAVE_KEY, true); }
		set { SaveSystem.set_bool(VIBRATION_SAVE_KEY, value); }
	}
	
	public static DateTime LastConfirmedDate {
		// Adds whole seconds since the network date was acquired, floored and clamped at zero:
		// acquired at 30 with Time.time 95.7 adds 65 seconds. Before any network date, this counts
		// from time 0 on the loaded logout date.
		get { return MonoBehaviourSingleton<Main>.Instance.m_login_date.Add(new TimeSpan(0, 0, Mathf.FloorToInt(Mathf.Max(0.0f, Time.time - MonoBehaviourSingleton<Main>.Instance.m_time_date_aqcuired)))); }
	}

	public static bool IsWorldPaused {
		get {
			// Prunes destroyed or inactive requesters first, which can raise the unpause event.
			validate_disable_input_requests();
			return (s_pause_requests.Count > 0);
		}
	}

	public Transform RecyclingBin {
		get { return m_recycling_bin; }
	}

	#endregion

	public static void pause_world(MonoBehaviour requester) {
		// Null and duplicate requesters are ignored, so each one is counted once.
		if ((requester == null) || s_pause_requests.Contains(requester)) {
			return;
		}

		// Forces a full garbage collection on every accepted pause request.
		GC.Collect();

		s_pause_requests.Add(requester);
		if ((s_pause_requests.Count == 1) && (on_world_pause_event != null)) {
			on_world_pause_event();
		}
	}

	public static void unpause_world(MonoBehaviour requester) {
		if ((requester == null) || !s_pause_requests.Contains(requester)) {
			return;
		}

		GC.Collect();

		s_pause_requests.Remove(requester);

		if ((s_pause_requests.Count == 0) && (on_world_unpause_event != null)) {
			on_world_unpause_event();
		}
	}

	public static void validate_disable_input_requests() {
		if (s_pause_requests.Count == 0) {
			return;
		}

		// Unity destroyed objects compare equal to null; they are removed first because the next
		// predicate reads gameObject.
		s_pause_requests.RemoveAll(x => x == null);			// Remove destroyed objects.
		s_pause_requests.RemoveAll(x => !x.gameObject.activeInHierarchy);		// Remove deactivated objects.

		// Fires only if pruning emptied a list that had entries.
		if ((s_pause_requests.Count == 0) && (on_world_unpause_event != null)) {
			on_world_unpause_event();
		}
	}

	/// <summary>
	/// Calls are compiled out unless UNITY_EDITOR or DEBUG is defined; the session is clamped at 0.
	/// </summary>
	[System.Diagnostics.ConditionalAttribute("UNITY_EDITOR")]
	[System.Diagnostics.ConditionalAttribute("DEBUG")]
	public static void debug_change_session(int delta) {
		Session = Mathf.Max(0, Session + delta);
	}


	#region Debug

	[System.Diagnostics.ConditionalAttribute("DEBUG")]
	[System.Diagnostics.ConditionalAttribute("UNITY_EDITOR")]
	public void debug_save() {
		save(true);
	}

	#endregion

	#region Internal

	void setup_network_required_plugins() {
		// Needs a connection; it is retried from on_connected_listener and on_date_set_listener
		// until it completes once.
		if (m_network_required_plugins_setup || !NetworkStateManager.isConnected) {
			return;
		}

		try {
			DeviceUtilities.OnAdvertiserIDObtained += on_advertiser_id_obtained_listener;
		} catch (Exception) {}

		IAPManager.Instance.initialize();
		
		// Requires managers to load.
		if (!Application.isEditor) {
			try {
				// Store name follows the platform; other platforms send an empty string.
				string store = string.Empty;
				if (Platforms.IsiOS) {
					store = "iOS";
				} else if (Platforms.platform == Platform.Android) {
					if (Platforms.IsAmazon) {
						store = "Amazon";
					} else {
						store = "GooglePlay";
					}
				}

				AdSystem.request_profile(store);
			} catch (Exception) {}
		}

		// Create the amazon IAP manager if it doesn't exist.
		if (Platforms.IsAmazon && (FindObjectOfType<AmazonIAPManager>() == null)) {
			GameObject iap_manager_go = new GameObject();
			iap_manager_go.AddComponent<AmazonIAPManager>();
		}

		// Configure Tapjoy.
		switch (ABVariables.TAPJOY_METHOD.Value) {
			case 1: {
				TapjoyAdapter.RewardMethod = TapjoyAdapter.Method.Automatic;
				break;
			}

			case 2: {
				TapjoyAdapter.RewardMethod = TapjoyAdapter.Method.Event;
				break;
			}

			case 3: {
				TapjoyAdapter.RewardMethod = TapjoyAdapter.Method.Combo;
				break;
			}
		}
		
		BoACloudSaveManager.setup();

		CrossPromo.setup();

		MonoBehaviourSingleton<SocialManager>.Instance.setup();

		// Set only after every step has run, so a call that throws part-way leaves it false and a
		// later call retries.
		m_network_required_plugins_setup = true;
	}

	void setup_listeners() {
		LevelManager.on_level_setup_start_event += on_level_setup_start_listener;
		LevelManager.on_level_progression_event += on_level_progression_listener;
		LevelManager.on_level_quit_event += on_level_quit_listener;

		SaveSystem.on_load_game_state_finished_event += on_load_game_state_finished_listener;

		SessionManager.OnApplicationPauseEvent += on_application_pause_listener;
		SessionManager.OnApplicationQuitEvent += on_application_quit_listener;
		SessionManager.OnApplicationResumeEvent += on_application_resume_listener;

		PlayerResource.on_currency_premium_changed_event += on_currency_premium_changed_listener;

		NetworkStateManager.OnConnectedEvent += on_connected_listener;
		
		PopupBase.on_popup_show_event += on_popup_show_listener;
	}

	void on_advertiser_id_obtained_listener(string id) {
		AdvertiserID = id;
		GCCloudDataHandler.initialize(id);

		// In the editor only the cloud data handler is initialized with the ID.
		if (!Application.isEditor) {
			AppsFlyer.initialize(id);
		}
	}

	void save(bool post_to_cloud = false) {
		// Nothing is written until a compatible load enables saving, or once quitting is flagged.
		if (!IsSavingEnabled || IsQuitting) {
			return;
		}

		SaveSystemDataAppVersion = AppInfo.Instance.Version;

		MonoBehaviourSingleton<PlayerResourceManager>.Instance.save();
		MonoBehaviourSingleton<AdManager>.Instance.save();
		MonoBehaviourSingleton<SoundManager>.Instance.save();

		SaveSystem.set_date(LOGIN_SAVE_KEY, m_login_date);
		// The logout date is read back on the next load as m_login_date and on login to compute
		// TimeSinceLastLogin.
		SaveSystem.set_date(LOGOUT_SAVE_KEY, LastConfirmedDate);
		SaveSystem.set_float(PLAY_TIME_SECONDS_SAVE_KEY, PlayTimeSeconds);
		SaveSystem.save_game_state("BoASave");
		GC.Collect();

		if (post_to_cloud) {
			BoACloudSaveManager.post();
		}
	}

	void on_level_setup_start_listener() {
		save();
	}

	void on_level_progression_listener(int current_index, int delta) {
 		// The save is deferred through wait_to_call and also posted to the cloud.
 		GameHelper.wait_to_call(this, () => { save(true); });
	}

	void on_level_quit_listener(LevelQuitSource source) {
		GameHelper.wait_to_call(this, () => { save(true); });
	}

	void on_network_connected_listener(bool is_connected) {
		if (is_connected) {
			// One-shot: unsubscribes itself, then retries the date query now that the device is
			// online.
			NetworkStateManager.OnConnectedEvent -= on_network_connected_listener;
			setup_date();
		}
	}

	void on_application_resume_listener(bool is_new_session_on_return) {
		// A new session clears the login flag and bumps Session before the date is fetched again.
		if (is_new_session_on_return) {
			IsLoginDateSet = false;
			++Session;
		}
		
		setup_date();
	}

	void on_application_pause_listener(bool is_new_session_on_return) {
		NetworkStateManager.stop();
		save();
	}

	void on_application_quit_listener() {
		StopAllCoroutines();
		NetworkStateManager.stop();
		save();
	}

	void on_currency_premium_changed_listener(int amount, int delta, PlayerResourceSource source) {
		// A change that came from resolving a cloud save is saved locally without being posted
		// back to the cloud.
		GameHelper.wait_to_call(this, () => { save(source != PlayerResourceSource.CloudSaveResolution); });
	}

	void on_popup_show_listener(PopupBase popup) {
		if (popup is PopupQuitGame) {
			save();
		}
	}

	// The login time is unreliable if we're currently offline.
	void setup_date() {
		// The -= before += keeps a single subscription however often this runs; TimeSinceLastLogin
		// is zero while offline.
		if (!NetworkStateManager.isConnected) {
			NetworkStateManager.OnConnectedEvent -= on_network_connected_listener;
			NetworkStateManager.OnConnectedEvent += on_network_connected_listener;
			TimeSinceLastLogin = new TimeSpan();
			return;
		}
		
		NetworkStateManager.on_date_set_event -= on_date_set_listener;
		NetworkStateManager.on_date_set_event += on_date_set_listener;
		// The answer arrives through on_date_set_listener, which unsubscribes itself.
		NetworkStateManager.query_network_date();
	}

	void setup_global_managers() {
		Camera = Camera.main;

		MonoBehaviourSingleton<PlayerResourceManager>.Instance.setup();
		Statistics.setup();
		MonoBehaviourSingleton<GameMetrics>.Instance.setup();
		MonoBehaviourSingleton<AdManager>.Instance.setup();
		MonoBehaviourSingleton<LevelManager>.Instance.setup();
		MonoBehaviourSingleton<KingdomManager>.Instance.setup();
		MonoBehaviourSingleton<SoundManager>.Instance.setup();
		MonoBehaviourSingleton<ProductManager>.Instance.setup();
		MonoBehaviourSingleton<UIManager>.Instance.setup();
	}

	void load_global_managers() {
		// Restores play time and takes the saved logout date as the provisional login date.
		PlayTimeSeconds = SaveSystem.get_float(PLAY_TIME_SECONDS_SAVE_KEY, 0.0f);

		m_login_date = SaveSystem.get_date(LOGOUT_SAVE_KEY);

		MonoBehaviourSingleton<PlayerResourceManager>.Instance.load();
		MonoBehaviourSingleton<SoundManager>.Instance.load();
		MonoBehaviourSingleton<AdManager>.Instance.load();
	}

	void on_date_set_listener(DateTime date) {
		NetworkStateManager.on_date_set_event -= on_date_set_listener;

		// By now the device is online, so the network-dependent plugins can set up if they have
		// not yet.
		setup_network_required_plugins();
		
		m_login_date = date;
		m_time_date_aqcuired = Time.time;
		// Network date minus the saved logout date, or zero if none is saved: logout at 10:00 and
		// login at 13:30 gives 3.5 hours.
		TimeSinceLastLogin = m_login_date.Subtract(SaveSystem.get_date(LOGOUT_SAVE_KEY, date));
		IsLoginDateSet = true;

		IAPHelper.process_sales();
		// The new-day check is deferred so it reads LastConfirmedDate after the new date is in
		// place.
		GameHelper.wait_to_call(this, check_for_new_date);

		if (on_login_event != null) {
			on_login_event();
		}
	}

	void check_for_new_date() {
		DateTime check_in_date = GameHelper.convert_to_check_in_date(LastConfirmedDate);
		if (check_in_date == SaveSystem.get_date(LAST_CHECK_IN_DATE_SAVE_KEY)) {
			return;
		}

		// Set before calling event so we can do diagnostics in the listener.
		SaveSystem.set_date(LAST_CHECK_IN_DATE_SAVE_KEY, check_in_date);

		if (on_date_changed_event != null) {
			on_date_changed_event();
		}
	}

	void on_connected_listener(bool connected) {
		if (connected) {
			setup_network_required_plugins();
		}
	}

	/// <summary>
	/// On a failed load, or a save from a newer app version, nothing is loaded and this method does
	/// not enable saving.
	/// </summary>
	void on_load_game_state_finished_listener(bool success) {
		if (!success) {
			return;
		}

		// Don't load saves from a newer version.
		if (SaveSystemDataAppVersion > AppInfo.Instance.Version) {
			return;
		}

		load_global_managers();
		IsSavingEnabled = true;
	}

	#endregion

	#region MonoBehaviour

	void Start() {
		if (!Application.isEditor) {
			Application.targetFrameRate = 60;
		}
		Input.multiTouchEnabled = false;

		// Incremented first, so a saved 0 becomes 1 and IsFirstSession holds on first launch.
		++Session;

		setup_date();
		setup_global_managers();
		setup_network_required_plugins();
		// Managers are set up before they load their saved state.
		load_global_managers();
		
		setup_listeners();

		MonoBehaviourSingleton<UIManager>.Instance.show();
		// Lifts the pause requested in Awake, so the world runs only after setup.
		unpause_world(this);

		GameHelper.wait_to_call(this, () => { Debug.Log("--- Game Initialized ---", this); });
	}

	void Awake() {
		Instance = this;
		// The world stays paused from Awake until Start has finished setting up.
		pause_world(this);
	}

	#endregion
}
