using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

#if DEBUG || UNITY_EDITOR
public class GameplayAutomation : MonoBehaviourSingleton<GameplayAutomation>
{
	private const float POLL_RATE = 0.2f;
	private const float CIRCLE_RADIUS = 0.212304f;

	public bool Active { get; private set; }

	//-------------------------------------------------------
	// MonoBehaviourSingleton imlpementation
	//-------------------------------------------------------
	[SerializeField]
	private GameObject m_morannon;

	[SerializeField]
	private GameObject m_display;
	[SerializeField]
	private UISprite m_sprite_touch_input;
	[SerializeField]
	private UISprite m_sprite_intersection;

	[SerializeField][Range(0.1f, 10.0f)]
	private float m_delay_popup_dismiss;
	[SerializeField][Range(0.1f, 10.0f)]
	private float m_delay_screen_dismiss;
	[SerializeField][Range(0.1f, 10.0f)]
	private float m_delay_tutorial_dismiss;
	[SerializeField][Range(0.01f, 1.0f)]
	private float m_paddle_factor;
	[SerializeField][Range(0, 20)]
	private int m_bounce_check;
	[SerializeField][Range(0, 17)]
	private int m_panic_row;
	private float m_y_panic = 0f;
	private float m_y_min = 0f;

	private RaycastHit2D m_ball_ray_hit = new RaycastHit2D();
	private LayerMask m_mask = new LayerMask();

	void Awake()
	{
		Instance = this;
		DismissUI = true;

		gameObject.SetActive(false);
		NGUITools.SetActive(m_display, false);

		m_mask = 1 << LayerDefinitions.Automation;

		LevelManager.on_level_setup_complete_event += on_level_setup_complete_listener;
		InputHandler.on_android_back_button_event += on_android_back_button_listener;
		SessionManager.OnApplicationPauseEvent += on_application_pause_listener;
	}

	[System.Diagnostics.Conditional("DEBUG")]
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void start()
	{
		if (Active)
			return;

		Active = true;
		gameObject.SetActive(true);
		NGUITools.SetActive(m_display, DebugSprites && m_sprite_touch_input != null && m_sprite_intersection != null);

		m_y_panic = LevelCells.get_cell(0, m_panic_row).Position.y;
		m_y_min = Paddle.Instance.ColliderTop;

		GameplayAutomationStats.init();

		PopupBase.on_popup_show_event += on_popup_show_listener;
		ScreenBase.on_screen_show_event += on_screen_show_listener;
		TutorialBase.on_tutorial_show_event += on_tutorial_show_listener;
		SessionManager.OnApplicationQuitEvent += on_application_quit_listener;

		StartCoroutine(resolve_coroutine());
	}

	[System.Diagnostics.Conditional("DEBUG")]
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void stop()
	{
		Active = false;
		gameObject.SetActive(false);
		NGUITools.SetActive(m_display, false);

		GameplayAutomationStats.save();

		PopupBase.on_popup_show_event -= on_popup_show_listener;
		ScreenBase.on_screen_show_event -= on_screen_show_listener;
		TutorialBase.on_tutorial_show_event -= on_tutorial_show_listener;
		SessionManager.OnApplicationQuitEvent -= on_application_quit_listener;
	}

	//-------------------------------------------------------
	// Payload
	//-------------------------------------------------------
	public bool DismissUI { get; set; }
	public bool DebugSprites { get; set; }
	public bool UsePowerUps { get; set; }
	public bool PurchaseBalls { get; set; }
	public bool RepeatLevel { get; set; }
	
	public bool UseMorannon
	{
		get { return m_morannon.activeSelf; }
		set { m_morannon.SetActive(value); }
	}


	private bool m_use_tigers_blood = false;
	public bool UseTigersBlood
	{
		get { return m_use_tigers_blood; }
		set
		{
			m_use_tigers_blood = value;
			m_perform_seppuku = false;
		}
	}

	private bool m_perform_seppuku = false;
	public bool PerformSeppuku
	{
		get { return m_perform_seppuku; }
		set
		{
			m_perform_seppuku = value;
			m_use_tigers_blood = false;
		}
	}
	
	//-------------------------------------------------------
	// Window Dismissal
	//-------------------------------------------------------
	void on_application_quit_listener()
	{}
	void on_popup_show_listener(PopupBase popup)
	{ StartCoroutine(ui_dismiss_coroutine(popup, m_delay_popup_dismiss)); }
	
	void on_screen_show_listener(ScreenBase screen)
	{ StartCoroutine(ui_dismiss_coroutine(screen, m_delay_screen_dismiss)); }
	
	void on_tutorial_show_listener(TutorialBase tutorial)
	{
		StartCoroutine(ui_dismiss_coroutine(tutorial, m_delay_tutorial_dismiss));
		StartCoroutine(ui_dismiss_coroutine(null, m_delay_tutorial_dismiss + m_delay_screen_dismiss));
	}
	
	IEnumerator ui_dismiss_coroutine(UIBase ui, float delay)
	{
		if (ui == null || !DismissUI)
			yield break;
		
		yield return new WaitForSeconds(delay);
		
		while (ui.InputDisabled)
			yield return new WaitForEndOfFrame();
		
		if (ui is PopupLevelReady) // Play
		{
			activate_power_ups(PowerUpActivationType.PreLevel);
			(ui as PopupLevelReady).on_play_click();
		}
		else if (ui is PopupLevelFailed) // Retry
		{ (ui as PopupLevelFailed).on_retry_click(); }
		else if (ui is PopupOutOfBalls && !PurchaseBalls) // Try again
		{ (ui as PopupOutOfBalls).on_decline_click(); }
		else if (ui is PopupProducts)
		{
			WidgetProductBase widget = ui.GetComponentInChildren<WidgetProductBase>();
			
			if (widget != null)
				widget.on_purchase_click(); // Purchase something
			else
				ui.dismiss();
		}
		else if (ui is PopupLevelComplete) // Continue
		{ (ui as PopupLevelComplete).on_continue_click(); }
		else if (ui is PopupUnlockLevel) // Unlock
		{ (ui as PopupUnlockLevel).on_unlock_click(); }
		else if (ui is ScreenBase)
		{
			while (PopupManager.Instance.is_any_active())
				yield return new WaitForSeconds(POLL_RATE);
			
			if (ui is ScreenLogin) // Play
			{ (ui as ScreenLogin).on_play_click(); }
			else if (ui is ScreenMap)
			{
				int index = RepeatLevel && m_level_index > -1 ? m_level_index : LevelManager.Instance.CurrentProgressionIndex;
				(ui as ScreenMap).debug_click_pip(index);
			}
			else
			{ ui.dismiss(); }
		}
		else
		{ ui.dismiss(); }
	}

	int m_level_index = -1;

	bool m_is_new_level = false;
	void on_level_setup_complete_listener()
	{ m_is_new_level = true; }

	//-------------------------------------------------------
	// Gameplay Automation
	//-------------------------------------------------------
	private void launch_ball(WorldObjectBase world_object)
	{
		Vector3 direction = new Vector3(0.5f, 0.5f, 0f);
		
		if (world_object != null)
			direction = world_object.transform.position - Paddle.Instance.LaunchTransformCenter.position;
		
		activate_power_ups(PowerUpActivationType.PreLaunch);
		BallManager.Instance.debug_launch_ball(direction);
	}
	
	bool is_valid_target(WorldObjectBase world_object)
	{
		if (world_object.Vitality == Vitality.Invulnerable)
			return false;
		
		if (world_object.WorldObjectType == WorldObjectType.Anisotropic)
			return false;

		if (m_ball_ray_hit.collider != null) // If we're going to hit something, let's see if we can aim for the closest thing first
		{
			Vector2 trajectory = ((Vector2)world_object.Position - m_ball_ray_hit.point).normalized;
			var raycast_results = Physics2D.CircleCast(m_ball_ray_hit.point, CIRCLE_RADIUS, trajectory, 10f, 1 << LayerDefinitions.WorldObject);
			
			if (raycast_results.collider != null)
				return world_object == raycast_results.collider.GetComponentInParent<WorldObjectBase>(); // Return if the world objects match up
		}
		
		return true;
	}
	
	void resolve_paddle()
	{
		Ball ball = BallManager.Instance.get_closest_object(Paddle.Instance.LaunchTransformCenter.position, m_y_min);
		
		if (ball != null)
			m_ball_ray_hit = Physics2D.CircleCast(ball.Position, CIRCLE_RADIUS, ball.Velocity.normalized, 10f, m_mask);
		else
			m_ball_ray_hit = new RaycastHit2D();
		
		WorldObjectBase target_world_object = null; // Get closest world object to paddle
		
		if (!UseTigersBlood && !UseMorannon) // To hit a world object
		{
			var world_object_list = WorldObjectManager.Instance.get_world_objects(is_valid_target);
			target_world_object = GameHelper.calculate_closest(Paddle.Instance.LaunchTransformCenter.position, world_object_list, 12.75f, false);
		}
		
		if (BallManager.Instance.BallState == BallState.PendingLaunch) // Launch ball towards closest world object
			launch_ball(target_world_object);
		else
		{
			List<MonoBehaviour> targets = new List<MonoBehaviour>(5);
			
			targets.Add(ball);

			LootBase loot = LootManager.Instance.get_closest_object(Paddle.Instance.LaunchTransformCenter.position, m_y_min);
			targets.Add(loot);
			
			ProjectileBase projectile = ProjectileManager.Instance.get_closest_object(Paddle.Instance.LaunchTransformCenter.position, m_y_min);
			targets.Add(projectile);

			MonoBehaviour target =  GameHelper.calculate_closest(Paddle.Instance.LaunchTransformCenter.position, targets, float.MaxValue, false);

			if (target == null)
				return;

			if (ball != null && ball.Velocity.y < 0f & (ball.Position.y < m_y_panic || target == ball)) // Ball might fall
				align_paddle_to_transform(ball.transform, ball.Velocity.normalized, target_world_object == null ? null : target_world_object.transform);
			else if (target == projectile)
				avoid_paddle_from_transform(projectile.transform, projectile.Velocity.normalized);
			else if (target == loot)
				align_paddle_to_transform(loot.transform, Vector3.down);
		}
	}
	
	void align_paddle_to_transform(Transform target, Vector3 direction, Transform bias = null)
	{
		Vector3 intersection = get_intersection(target, direction);
		
		float offset = 0f;
		
		if (BallManager.Instance.LaunchBall != null && BallManager.Instance.LaunchBall.BouncesSinceDamagedObject >= m_bounce_check)
			offset = Random.value > 0.5f ? 1f : -1f; // Hit wild
		else if (bias != null)
			offset = bias.position.x / LevelManager.Instance.EdgeLeft.transform.position.x;
		
		if (offset != 0f)
			intersection.x = intersection.x + Paddle.Instance.ColliderLength.Value * offset * m_paddle_factor * Mathf.Sign(direction.x);
		
		set_input(intersection);
	}
	
	void avoid_paddle_from_transform(Transform target, Vector3 direction)
	{
		Collider2D collider = target.GetComponentInChildren<Collider2D>();

		if (collider == null)
			return;

		Vector3 intersection = get_intersection(target, direction);

		if (intersection.x > 0f && intersection.x + Paddle.Instance.ColliderLength.Value > LevelManager.Instance.EdgeLeft.transform.position.x)
			intersection.x = intersection.x - Paddle.Instance.ColliderLength.Value - collider.bounds.size.x;
		else
			intersection.x = intersection.x + Paddle.Instance.ColliderLength.Value + collider.bounds.size.x;

		set_input(intersection);
	}

	void set_input(Vector2 position)
	{
		if (MathHelper.approximately(position, InputHandler.Instance.WorldPoint))
			return;

		InputHandler.Instance.debug_set_input(InputState.Drag, position);

		if (m_sprite_touch_input != null)
		{
			Vector2 input = UICamera.mainCamera.ScreenToWorldPoint(Main.Camera.WorldToScreenPoint(position));
			m_sprite_touch_input.transform.position = input;
		}
	}

	Vector3 get_intersection(Transform target, Vector3 direction)
	{
		Vector3 intersection = Paddle.Instance.LaunchTransformCenter.position;
		intersection.x = target.position.x;
		
		RaycastHit2D raycast_results = Physics2D.CircleCast(target.position, CIRCLE_RADIUS, direction, 10f, m_mask);

		if (raycast_results.collider != null)
			intersection = raycast_results.point;
		
		intersection.y = Paddle.Instance.LaunchTransformCenter.position.y;
		intersection.z = 0;
		
		if (m_sprite_intersection != null)
		{
			Vector2 input = UICamera.mainCamera.ScreenToWorldPoint(Main.Camera.WorldToScreenPoint(intersection));
			m_sprite_intersection.transform.position = input;
		}

		return intersection;
	}

	void activate_power_ups(PowerUpActivationType activation_type)
	{
		if (!UsePowerUps)
			return;
		
		foreach (PowerUpBase power_up in PowerUpManager.Instance.PowerUps)
		{
			if (power_up.IsUnlocked && power_up.PowerUpActivationType == activation_type && PlayerResourceManager.Instance.has_amount(power_up.PlayerResourceType, 1))
				PowerUpManager.Instance.toggle_power_up(power_up);
		}
	}

	IEnumerator resolve_coroutine()
	{
		yield return StartCoroutine(ui_dismiss_coroutine(UIManager.Instance.debug_get_top_ui(), m_delay_screen_dismiss));
		
		while (Active)
		{
			if (PopupManager.Instance.is_any_active() || ScreenManager.Instance.is_any_active() || TutorialManager.Instance.is_any_active())
				yield return new WaitForSeconds(POLL_RATE);
			else
			{
				yield return new WaitForFixedUpdate();
				
				if (LevelManager.Instance.CurrentLevel == null || Main.IsWorldPaused)
					continue;
				
				if (m_is_new_level)
					m_level_index = LevelManager.Instance.CurrentLevelDefinition.Index;
				
				if (LevelCelebration.IsPlaying)
				{ resolve_paddle(); continue; }
				else if (BallManager.Instance.BallState == BallState.None)
				{ continue; }
				else if (UseTigersBlood)
				{}
				else if (PerformSeppuku)
				{ PlayerResourceManager.Instance.remove_all(PlayerResourceType.LevelBalls, PlayerResourceSource.DebugMenu); }
				else
				{ resolve_paddle(); }
				
				m_is_new_level = false;
			}
		}
	}
	
	void on_android_back_button_listener()
	{
	}
	
	void on_application_pause_listener(bool new_session)
	{
	}
}

public class GameplayAutomationStats
{
	const string BASE_FILE_NAME = "Automation.csv";
	
	float m_time_start;
	float m_time_end;
	int m_currency_premium_start;
	int m_player_resource_lives;
	Dictionary<PlayerResourceType, Dictionary<PlayerResourceSource, int>> m_resource_sources = new Dictionary<PlayerResourceType, Dictionary<PlayerResourceSource, int>>();
	Dictionary<string, int> m_loot = new Dictionary<string, int>();
	bool m_finalized;
	
	enum Column
	{
		TotalTime,
		Loot,
		CurrencyPremiumStart,
		CurrencyPremiumSources,
		PlayerResourceLives,
		PlayerResourceLivesSources,
		Size
	}
	
	static readonly Dictionary<Column, string> HEADER_STRINGS = new Dictionary<Column, string> { 
		
		{ Column.TotalTime, 					"Total Time" },
		{ Column.Loot,							"Loot" },
		{ Column.CurrencyPremiumStart,			"Starting Gems" },
		{ Column.PlayerResourceLives,			"Lives" }
	};
	
	static Dictionary<PlayerResourceType, List<string>> s_columns_resource_sources = new Dictionary<PlayerResourceType, List<string>>();
	static List<GameplayAutomationStats> s_stats;
	static List<string> s_columns_loot_names;
	static string s_header = string.Empty;
	
	public GameplayAutomationStats()
	{
		m_time_start = Time.time;
		m_currency_premium_start = PlayerResourceManager.Instance.get_amount(PlayerResourceType.CurrencyPremium);
		m_player_resource_lives = PlayerResourceManager.Instance.get_amount(PlayerResourceType.Lives);
		
		LootBase.on_loot_acquired_event += on_loot_acquired_listener;
		PlayerResource.on_resource_changed_event += on_player_resource_changed_listener;
	}
	
	public static void init()
	{
		if (s_stats == null)
		{ s_stats = new List<GameplayAutomationStats> { new GameplayAutomationStats() }; }
	}

	public static void save()
	{
		if (s_stats == null)
			return;
		
		try
		{
			var builder = new System.Text.StringBuilder();
			builder.AppendLine(build_header());
			
			foreach (GameplayAutomationStats stats in s_stats)
			{
				stats.finalize();
				builder.AppendLine(stats.build_string());
			}
			
			System.IO.File.WriteAllText(BASE_FILE_NAME, builder.ToString());
		}
		catch (System.Exception) {}
	}
	
	static string build_header()
	{
		s_header = string.Empty;
		List<string> components = null;
		
		build_loot_names();
		build_resource_sources();
		
		for (int i = 0, count = (int)Column.Size; i < count; ++i)
		{
			if (i == (int)Column.Loot)
				s_header = s_header + string.Join(",", s_columns_loot_names.ToArray()) + ",";
			else if (i == (int)Column.PlayerResourceLivesSources)
			{
				if (s_columns_resource_sources.TryGetValue(PlayerResourceType.Lives, out components))
					s_header = s_header + string.Join(",", components.ToArray()) + ",";
			}
			else if (i == (int)Column.CurrencyPremiumSources)
			{
				if (s_columns_resource_sources.TryGetValue(PlayerResourceType.CurrencyPremium, out components))
					s_header = s_header + string.Join(",", components.ToArray()) + ",";
			}
			else
				s_header = s_header + HEADER_STRINGS[(Column)i] + ",";
		}
		return s_header;
	}
	
	static void build_loot_names()
	{
		s_columns_loot_names = new List<string>(s_stats.Count);
		
		foreach (GameplayAutomationStats stats in s_stats)
		{
			foreach (string loot_name in stats.m_loot.Keys)
			{
				if (!s_columns_loot_names.Contains(loot_name))
					s_columns_loot_names.Add(loot_name);
			}
		}
		s_columns_loot_names.Sort();
	}
	
	static void build_resource_sources()
	{
		s_columns_resource_sources = new Dictionary<PlayerResourceType, List<string>>();
		
		foreach (GameplayAutomationStats stats in s_stats)
		{
			foreach (KeyValuePair<PlayerResourceType, Dictionary<PlayerResourceSource, int>> pair in stats.m_resource_sources)
			{
				List<string> components = null;
				
				if (!s_columns_resource_sources.TryGetValue(pair.Key, out components))
				{
					components = new List<string>();
					s_columns_resource_sources[pair.Key] = components;
				}
				
				string resource_plural = StringDefinitions.build_plurality(pair.Key, 2);
				
				foreach (KeyValuePair<PlayerResourceSource, int> source_pair in pair.Value)
				{
					string source_name = string.Format("{0}: {1}", resource_plural, source_pair.Key.ToString());
					
					if (!components.Contains(source_name))
						components.Add(source_name);
				}
				components.Sort();
			}
		}
	}
	
	static int get_column_index(PlayerResourceType resource_type, PlayerResourceSource source)
	{
		Column column_type = Column.Size;
		
		if (resource_type == PlayerResourceType.Lives)
		{ column_type = Column.PlayerResourceLivesSources; }
		else if (resource_type == PlayerResourceType.CurrencyPremium)
		{ column_type = Column.CurrencyPremiumSources; }
		else
		{ return -1; }
		
		string resource_string = string.Format("{0}: {1}", StringDefinitions.build_plurality(resource_type, 2), source.ToString());
		return get_column_index(column_type) + s_columns_resource_sources[resource_type].IndexOf(resource_string);
	}
	
	static int get_column_index(Column column)
	{
		int index = (int)column;
		
		index += (int)column > (int)Column.Loot ? Mathf.Max(0, s_columns_loot_names.Count - 1) : 0;
		
		List<string> components = null;
		
		if ((int)column > (int)Column.PlayerResourceLivesSources)
			index += (s_columns_resource_sources.TryGetValue(PlayerResourceType.Lives, out components) ? components.Count : 0) - 1;
		
		if ((int)column > (int)Column.CurrencyPremiumSources)
			index += (s_columns_resource_sources.TryGetValue(PlayerResourceType.CurrencyPremium, out components) ? components.Count : 0) - 1;
		
		return index;
	}

	void finalize()
	{
		if (m_finalized)
			return;

		m_time_end = Time.time;

		m_finalized = true;
	}
	
	void on_level_increased_listener(int level)
	{
		finalize();
		
		LootBase.on_loot_acquired_event -= on_loot_acquired_listener;
		PlayerResource.on_resource_changed_event -= on_player_resource_changed_listener;
		
		s_stats.Add(new GameplayAutomationStats());
	}
	
	void on_loot_acquired_listener(LootEventData loot_event_data)
	{
		LootBase loot = loot_event_data.Loot;
		
		string dominant_resource_type = loot.LootEntry.get_dominant_player_resource_type().ToString();
		
		if (!m_loot.ContainsKey(dominant_resource_type))
			m_loot[dominant_resource_type] = 0;
		
		m_loot[dominant_resource_type]++;
	}
	
	void on_player_resource_changed_listener(PlayerResourceType resource_type, int amount, int delta, PlayerResourceSource source)
	{
		if (delta < 0)
			return;
		
		Dictionary<PlayerResourceSource, int> sources = null;
		
		if(!m_resource_sources.TryGetValue(resource_type, out sources))
		{
			sources = new Dictionary<PlayerResourceSource, int>();
			m_resource_sources[resource_type] = sources;
		}
		
		if (!sources.ContainsKey(source))
			sources[source] = 0;
		
		sources[source] += delta;
	}
	
	static int get_column_index_loot(string key)
	{ return get_column_index(Column.Loot) + s_columns_loot_names.IndexOf(key); }
	
	string build_string()
	{
		string[] components = new string[s_header.Count((x)=>x == ',') + 1];
		
		components[get_column_index(Column.TotalTime)] = Mathf.CeilToInt((m_time_end - m_time_start)).ToString();
		components[get_column_index(Column.CurrencyPremiumStart)] = m_currency_premium_start.ToString();
		components[get_column_index(Column.PlayerResourceLives)] = m_player_resource_lives.ToString();

		foreach (KeyValuePair<string, int> it in m_loot)
		{
			int index = get_column_index_loot(it.Key);
			
			if (GameHelper.is_index_valid(components, index))
				components[index] = it.Value.ToString();
		}
		
		foreach (KeyValuePair<PlayerResourceType, Dictionary<PlayerResourceSource, int>> it0 in m_resource_sources)
		{
			foreach (KeyValuePair<PlayerResourceSource, int> it1 in it0.Value)
			{
				int index = get_column_index(it0.Key, it1.Key);
				
				if (GameHelper.is_index_valid(components, index))
					components[index] = it1.Value.ToString();
			}
		}
		return string.Join(",", components);
	}
}
#endif
