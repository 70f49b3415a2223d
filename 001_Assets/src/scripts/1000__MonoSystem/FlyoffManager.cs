/*
 * Pools and launches flyoff animations, keyed by their concrete type, and tracks which are active
 * both by type and by the player resource they fly toward. show_flyoff takes an instance from the
 * pool or instantiates one under the panel for its depth, records it as active, then plays it.
 * FlyoffBase.on_dismiss_event brings each one back through on_flyoff_dimsiss_listener, which drops
 * it from the active lists and pools it. Flyoff classes fill the duration, resource and bonus maps
 * through the register_ methods, and the timing helpers read those maps. Awake must run first,
 * since it builds the depth-to-panel map that the spawn paths index.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FlyoffManager : MonoBehaviourSingleton<FlyoffManager>
{
	/// <summary>
	/// Near-zero scale used by toggle_depth to hide a panel; a scale change leaves the panel and
	/// its flyoffs active, unlike deactivating them.
	/// </summary>
	public static readonly Vector3 HIDDEN_SCALE = new Vector3(0.0001f, 0.0001f, 0.0001f);

	[SerializeField] private Transform 	m_panel_transform_popups;
	[SerializeField] private Transform 	m_panel_transform_screens;
	[SerializeField] private Transform 	m_panel_transform_world;
	/// <summary>
	/// Seconds between consecutive flyoffs of a batch, used both when scheduling them and when
	/// estimating a batch's total duration.
	/// </summary>
	[SerializeField] private float 		m_spawn_delay;
	[SerializeField] private float 		m_bonus_text_delay;
	/// <summary>
	/// m_count_linear_cap, m_count_exponent and m_count_max together shape get_flyoff_count.
	/// </summary>
	[SerializeField] private float 		m_count_exponent;
	[SerializeField] private int 		m_count_max;
	[SerializeField] private int 		m_count_linear_cap;
	/// <summary>
	/// Ceiling on active flyoffs of every type combined, used to shrink a resource batch; a batch
	/// still gets at least one.
	/// </summary>
	[SerializeField] private int 		m_total_resource_max;

	/// <summary>
	/// Set after the first preload so later level setups do not allocate more pooled instances.
	/// </summary>
	private bool m_preload_complete;

	private Dictionary<FlyoffDepth, Transform> 					m_panel_transforms 			= new Dictionary<FlyoffDepth, Transform>();
	/// <summary>
	/// Only types registered through register_resource ever get entries here.
	/// </summary>
	private Dictionary<PlayerResourceType, List<FlyoffBase>> 	m_active_flyoffs_resource 	= new Dictionary<PlayerResourceType, List<FlyoffBase>>();	
	private Dictionary<Type, List<FlyoffBase>> 					m_active_flyoffs 			= new Dictionary<Type, List<FlyoffBase>>();
	/// <summary>
	/// Inactive instances ready for reuse, filled by preload_flyoff, register_flyoff and the
	/// dismiss listener.
	/// </summary>
	private Dictionary<Type, List<FlyoffBase>> 					m_flyoff_pool 				= new Dictionary<Type, List<FlyoffBase>>();
	private Dictionary<Type, PlayerResourceType> 				m_flyoff_to_player_resource = new Dictionary<Type, PlayerResourceType>();
	/// <summary>
	/// Base duration per type, before the spawn stagger is added.
	/// </summary>
	private Dictionary<Type, float> 							m_durations 				= new Dictionary<Type, float>();
	private List<Type> 											m_bonus_types 				= new List<Type>(20);

	public float SpawnDelay
	{
		get { return m_spawn_delay; }
	}

#region Public Methods ================================================================================

	public void toggle_depth(FlyoffDepth depth, bool visible)
	{
		// Only the three depths mapped in Awake exist as keys, so any other depth throws
		// KeyNotFoundException.
		m_panel_transforms[depth].localScale = visible ? Vector3.one : HIDDEN_SCALE;
	}

	public void toggle_all_depths(bool visible)
	{
		toggle_depth(FlyoffDepth.Popups, 	visible);
		toggle_depth(FlyoffDepth.Screens, 	visible);
		toggle_depth(FlyoffDepth.World, 	visible);
	}

	public void register_duration(Type type, float duration)
	{
		// A later registration for the same type overwrites the earlier one.
		m_durations[type] = duration;
	}

	public void register_resource(Type type, PlayerResourceType resource)
	{
		m_flyoff_to_player_resource[type] = resource;
	}

	public void register_bonus(Type type)
	{
		// Appends without checking, so a type may appear twice; the Contains lookup in
		// get_resource_text_options is unaffected.
		m_bonus_types.Add(type);
	}

	public bool is_active<T>() where T : FlyoffBase
	{
		List<FlyoffBase> output;
		if (m_active_flyoffs.TryGetValue(typeof(T), out output))
		{
			return output.Count > 0;
		}
		return false;
	}

	/// <summary>
	/// Returns true at the first type not in exclusions that still has an active flyoff; a null
	/// list excludes nothing.
	/// </summary>
	public bool is_any_active(List<Type> exclusions = null)
	{
		foreach(var iter in m_active_flyoffs)
		{
			if (exclusions != null && exclusions.Contains(iter.Key))
			{
				continue;
			}
			else if (iter.Value.Count > 0)
			{
				return true;
			}
		}
		return false;
	}

	public bool is_any_active(PlayerResourceType resource_type)
	{
		// Invalid is answered false without a lookup.
		if (resource_type == PlayerResourceType.Invalid) { return false; }

		List<FlyoffBase> output;
		if (m_active_flyoffs_resource.TryGetValue(resource_type, out output))
		{
			return output.Count > 0;
		}
		return false;
	}

	public int num_active_flyoffs()
	{
		int count = 0;
		foreach(var iter in m_active_flyoffs)
		{
			count += iter.Value.Count;
		}
		return count;
	}

	/// <summary>
	/// Spawns flyoff_count copies of the template, staggering ShowDelay by m_spawn_delay: with
	/// delay 0, spawn delay 0.1 and three copies they start at 0, 0.1 and 0.2. Returns the estimate
	/// from get_flyoff_duration, not a time measured from the shown flyoffs.
	/// </summary>
	public float show_flyoffs<T>(Choreography.Options options_template, int flyoff_count, float delay=0.0f) where T : FlyoffBase
	{
		for(int i=0; i<flyoff_count; ++i)
		{
			Choreography.Options options = options_template;
			options.ShowDelay = delay;
			show_flyoff<T>(options);

			delay += m_spawn_delay;
		}
		return get_flyoff_duration<T>(flyoff_count);
	}

	/// <summary>
	/// Reuses a pooled instance when one comes back, otherwise instantiates one and parents it
	/// under its depth panel; pooled ones are already parented. The flyoff joins the active lists
	/// before it plays, so the is_active queries see it at once, and it leaves them only through
	/// the dismiss listener.
	/// </summary>
	public T show_flyoff<T>(Choreography.Options options) where T : FlyoffBase
	{
		T flyoff = null;
		List<FlyoffBase> outlist;

		if (m_flyoff_pool.TryGetValue(typeof(T), out outlist))
		{
			flyoff = GameHelper.pop(outlist) as T;
		}

		if (flyoff == null)
		{
			flyoff = UIPrefabReferences.instantiate<T>();
			GameHelper.add_child_to_parent(flyoff.transform, m_panel_transforms[flyoff.Depth]);
		}

		PlayerResourceType resource_type = PlayerResourceType.Invalid;
		// The resource-grouped list is touched only for types registered to a resource; each list
		// is created on first use.
		if (m_flyoff_to_player_resource.TryGetValue(typeof(T), out resource_type))
		{
			if (!m_active_flyoffs_resource.TryGetValue(resource_type, out outlist))
			{
				outlist = new List<FlyoffBase>(20);
				m_active_flyoffs_resource[resource_type] = outlist;
			}
			outlist.Add(flyoff);
		}

		if (!m_active_flyoffs.TryGetValue(typeof(T), out outlist))
		{
			outlist = new List<FlyoffBase>(20);
			m_active_flyoffs[typeof(T)] = outlist;
		}
		outlist.Add(flyoff);
		flyoff.play(options);

		return flyoff;
	}	

	// Return: The amount of time it will take for all the resources to fly up.
	public float show_popup_resource_flyoffs(MonoBehaviour requestor, PlayerResourceType resource_type, int amount, float delay = 0.0f, Transform start = null)
	{
		// Input is locked on the requestor if it is a UIBase, else on the nearest UIBase above it,
		// and unlocked once the flyoffs plus the closing text flyoff have run.
		UIBase ui_screen = (requestor is UIBase ? requestor : NGUITools.FindInParents<UIBase>(requestor.transform)) as UIBase;
		UIManager.HUDTop.disable_input(ui_screen);

		float output = 0.0f;
		if (resource_type == PlayerResourceType.CurrencyPremium)
		{
			if (MonoBehaviourSingleton<ScreenManager>.Instance.is_any_active())
			{
				// If an anchored screen is active show diamonds above the corner as normal.
				output = show_resource_flyoffs<FlyoffPopupCurrencyPremium00>(amount, 0.0f, start, true);
			}
			else
			{
				// Otherwise show the diamonds above the piggy bank.
				output = show_resource_flyoffs<FlyoffPopupCurrencyPremium01>(amount, 0.0f, start, false);
			}
		}
		else if (resource_type == PlayerResourceType.Lives)
		{
			output = show_resource_flyoffs<FlyoffPopupLives>(amount, 0.0f, start, true);
		}
		else if (resource_type > PlayerResourceType.CurrencyLifetime)
		{
			// Relies on enum order: every resource value declared after CurrencyLifetime is
			// treated as a power-up and shown as a single flyoff using that power-up's widget.
			Choreography.Options options = new Choreography.Options();
			options.WidgetID = MonoBehaviourSingleton<PowerUpManager>.Instance.get_power_up(resource_type).WidgetID;
			FlyoffBase flyoff = show_flyoff<FlyoffPopupPowerUp>(options);
			output = flyoff.calculate_duration(options);
		}
		// For any other resource type output stays 0, so input unlocks after only the text
		// flyoff's duration.
		UIManager.HUDTop.enable_input(ui_screen, output + this.get_flyoff_duration<FlyoffTextUp>());
		
		return output;
	}
	
	/// <summary>
	/// Flies a batch of resource flyoffs from start to the resource's widget, trailed by a text
	/// flyoff with the amount, and returns the batch's estimated duration, or -1 when T has no
	/// registered resource or no widget exists for it.
	/// </summary>
	public float show_resource_flyoffs<T>(int amount, float delay=0.0f, object start = null, bool pull_widget = false) where T : FlyoffPlayerResource
	{
		// An unregistered type gets one hidden instance created and pooled, and the map is then
		// read again.
		if (!m_flyoff_to_player_resource.ContainsKey(typeof(T)))
		{
			register_flyoff<T>();
		}

		PlayerResourceType resource_type = PlayerResourceType.Invalid;
		if (!m_flyoff_to_player_resource.TryGetValue(typeof(T), out resource_type))
		{
			return -1.0f;
		}

		bool is_toaster = false;
		// The HUD widget is preferred; the toaster widget is the fallback, and its destination is
		// then flagged as moving for the bezier path.
		WidgetPlayerResource target = UIManager.HUDTop.get_widget(resource_type);
		if (target == null)
		{
			target = UIManager.Toaster.get_widget(resource_type);
			is_toaster = true;
		}
		if (target == null)
		{
			return -1.0f;
		}

		// The widget is paused only when no flyoff for this resource is in flight yet; the first
		// flyoff of the batch unpauses it when it finishes.
		if (!is_any_active(resource_type) && !target.Paused)
		{
			target.pause(-1.0f);
		}

		if (pull_widget)
		{
			GameHelper.wait_to_call(this, target.pull_to_foreground, delay);
		}

		// Example with m_total_resource_max 30, 25 flyoffs active of any type and a wanted count
		// of 15: min(15, 5) gives 5. When the cap is already reached the difference is zero or
		// negative, and Max still gives 1.
		int flyoff_count = Mathf.Max(1, Mathf.Min(get_flyoff_count(amount), m_total_resource_max - num_active_flyoffs()));
		float duration = get_flyoff_duration<T>(flyoff_count);

		// The amount text waits for duration plus the starting delay so it appears after the batch
		// lands; it is queued before the loop advances delay.
		show_flyoff<FlyoffTextUp>(get_resource_text_options<T>(target, amount, duration + delay));
		for (int i=0; i<flyoff_count; ++i)
		{	
			Choreography.Options options = new Choreography.Options();
			options.ShowDelay = delay;
			options.BezierOptions.Start = start;	
			options.BezierOptions.End = target.FlyoffDestination;
			options.BezierOptions.IsEndMoving = is_toaster;
			if (i == 0)
			{
				options.BezierOptions.OnFinishedEvent += target.unpause;
			}
			show_flyoff<T>(options);
			
			delay += m_spawn_delay;
		}

		if (pull_widget)
		{
			// Restores the widget's parent once the batch and its text flyoff are done, timed from
			// now rather than from the starting delay.
			GameHelper.wait_to_call(this, target.restore_parent, duration + get_flyoff_duration<FlyoffTextUp>());
		}

		return duration;
	}

	/// <summary>
	/// Returns the registered base duration plus one spawn delay per flyoff that amount maps to
	/// through get_flyoff_count, or -1 when T never registers a duration. Example: base 1.0, spawn
	/// delay 0.1 and amount 3 below the linear cap give 1.3.
	/// </summary>
	public float get_flyoff_duration<T>(int amount=1) where T : FlyoffBase
	{
		if (!m_durations.ContainsKey(typeof(T)))
		{
			register_flyoff<T>();
		}

		float duration;
		if (!m_durations.TryGetValue(typeof(T), out duration))
		{
			return -1.0f;
		}
		return duration + get_flyoff_count(amount) * m_spawn_delay;
	}

#endregion

#region Private Methods ===============================================================================

	private int get_flyoff_count(int amount)
	{
		// Up to m_count_linear_cap the count equals amount, zero or negative included; beyond it
		// the excess is raised to m_count_exponent, rounded up, added back to the cap and limited
		// by m_count_max. Example with cap 10, exponent 0.5, max 20 and amount 35: 25^0.5 = 5,
		// plus 10 gives 15.
		return amount <= m_count_linear_cap ? amount : Mathf.Min(Mathf.CeilToInt(Mathf.Pow(amount - m_count_linear_cap, m_count_exponent)) + m_count_linear_cap, m_count_max);	
	}

	private Choreography.Options get_resource_text_options<T>(WidgetPlayerResource widget, int amount, float delay) where T : FlyoffPlayerResource
	{
		Choreography.Options options = new Choreography.Options();
		options.ShowDelay = delay;
		options.ChoreographyOrigin = widget.FlyoffTextOrigin;
		// Bonus types get the bonus string and start m_bonus_text_delay later.
		if (m_bonus_types.Contains(typeof(T)))
		{
			options.Text = StringDefinitions.build_bonus_string(widget.ResourceType, amount);
			options.ShowDelay += m_bonus_text_delay;
		}
		else
		{
			options.Text = StringDefinitions.build_string(widget.ResourceType, amount);
		}
		return options;
	}

	/// <summary>
	/// Creates one inactive instance and passes it to the dismiss listener, which pools it so
	/// show_flyoff can reuse it.
	/// </summary>
	private T register_flyoff<T>() where T : FlyoffBase
	{
		T flyoff = UIPrefabReferences.instantiate<T>();
		GameHelper.add_child_to_parent(flyoff.transform, m_panel_transforms[flyoff.Depth]);
		NGUITools.SetActive(flyoff, false);
		on_flyoff_dimsiss_listener(flyoff);
		return flyoff;
	}

#endregion

#region Base Listeners ================================================================================

	private void on_flyoff_dimsiss_listener(FlyoffBase flyoff)
	{
		// Ignore the number popper prefabs the widgets have.
		if (flyoff.transform.parent != m_panel_transforms[flyoff.Depth])
		{
			return;
		}

		// Keyed by the runtime type, which matches the typeof(T) used when spawning only when T is
		// the concrete class.
		Type flyoff_type = flyoff.GetType();

		List<FlyoffBase> outlist = null;
		PlayerResourceType resource_type = PlayerResourceType.Invalid;
		if (m_flyoff_to_player_resource.TryGetValue(flyoff_type, out resource_type) &&
			m_active_flyoffs_resource.TryGetValue(resource_type, out outlist) &&
			outlist.Contains(flyoff))
		{
			outlist.Remove(flyoff);
		}

		if (m_active_flyoffs.TryGetValue(flyoff_type, out outlist) && outlist.Contains(flyoff))
		{
			outlist.Remove(flyoff);
		}

		// Every dismissed panel flyoff ends up in the pool, whether or not it was found in the
		// active lists.
		if (!m_flyoff_pool.TryGetValue(flyoff_type, out outlist))
		{
			outlist = new List<FlyoffBase>(20);
			m_flyoff_pool[flyoff_type] = outlist;
		}
		outlist.Add(flyoff);
	}

	private void on_level_setup_start_listener()
	{
		if (m_preload_complete) { return; }

		// Runs once per manager lifetime, guarded by m_preload_complete.
		preload_flyoff<FlyoffScreenLevelBall>(3);
		preload_flyoff<FlyoffPopupCurrencyPremium00>(1);
		preload_flyoff<FlyoffPopupCurrencyPremium01>(1);
		preload_flyoff<FlyoffTextDown>(1);
		preload_flyoff<FlyoffTextDownPaddle>(10);
		preload_flyoff<FlyoffTextUp>(2);

		m_preload_complete = true;
	}

	private void on_incent_power_up_activated_listener(PowerUpBase power_up)
	{
		Choreography.Options options = new Choreography.Options();
		options.WidgetID = power_up.WidgetID;
		// Flies toward the paddle launch point in screen space; PowerUp is assigned after play
		// starts, and FlyoffScreenPowerUp reads it only when it finishes.
		options.BezierOptions = new BezierPath.Options()
		{
			End = GameHelper.screen_position(MonoBehaviourSingleton<Paddle>.Instance.LaunchTransformCenter)
		};

		FlyoffScreenPowerUp flyoff = show_flyoff<FlyoffScreenPowerUp>(options);
		flyoff.PowerUp = power_up;
	}

#endregion

#region Keeping It Clean ==============================================================================	

	/// <summary>
	/// Instantiates count inactive instances straight into the pool without going through the
	/// dismiss listener; a count of 0 only ensures the pool list exists.
	/// </summary>
	private void preload_flyoff<T>(int count) where T : FlyoffBase
	{
		List<FlyoffBase> outlist = null;
		if (!m_flyoff_pool.TryGetValue(typeof(T), out outlist))
		{
			outlist = new List<FlyoffBase>(20);
			m_flyoff_pool[typeof(T)] = outlist;
		}

		for (int i=0; i<count; ++i)
		{
			FlyoffBase flyoff = UIPrefabReferences.instantiate<T>();
			GameHelper.add_child_to_parent(flyoff.transform, m_panel_transforms[flyoff.Depth]);
			NGUITools.SetActive(flyoff, false);
			outlist.Add(flyoff);
		}
	}
#endregion

#region Unity API =====================================================================================

	new private void Awake()
	{
		// Sets the singleton and fills the panel map before any spawn can index it; the three
		// listeners hook static events, so they fire for every flyoff and level.
		Instance = this;

		m_panel_transforms[FlyoffDepth.Popups] = m_panel_transform_popups;
		m_panel_transforms[FlyoffDepth.Screens] = m_panel_transform_screens;
		m_panel_transforms[FlyoffDepth.World] = m_panel_transform_world;

		FlyoffBase.on_dismiss_event += 				on_flyoff_dimsiss_listener;
		LevelManager.on_level_setup_start_event += 	on_level_setup_start_listener;
		PowerUpManager.on_incent_activated_event += on_incent_power_up_activated_listener;
	}

#endregion
}
