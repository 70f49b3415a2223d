using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The host's part of Unity's player: what the boot scene and the prefabs would hold. Scenes and prefabs are engine content
/// that is not here, so the host makes their objects in code: each with its component, blank placeholder widgets for the
/// references the component binds, and its inspector values, set before its Awake as Unity's loader sets them.
/// </summary>
public static class Host
{
	#region Objects

	/// <summary>
	/// An object of the scene with its component, placeholders and inspector values; it wakes when it is activated.
	/// </summary>
	public static T create<T>(string name, string json = null, Transform parent = null, bool activate = true) where T : Component
	{
		// The object starts inactive so that no component wakes until its placeholders and
		// inspector values are in place. Unity runs Awake when the object becomes active.
		GameObject go = new GameObject(name);
		go.SetActive(false);
		if (parent != null)
		{
			// worldPositionStays is false, so the child keeps its local position, rotation and
			// scale rather than its world ones.
			go.transform.SetParent(parent, false);
		}
		T component = add<T>(go, json);
		// With activate false nothing wakes here. The caller adds children first and activates the
		// object itself, as PlayerResourceManager and PowerUpManager do.
		go.SetActive(activate);
		return component;
	}

	/// <summary>
	/// Adds a component to an object, binds placeholders to its empty references and sets its inspector values.
	/// </summary>
	public static T add<T>(GameObject go, string json = null) where T : Component
	{
		// On an object that is already active, Unity runs Awake inside AddComponent, before the
		// placeholders and values below. Objects made by create are still inactive at this point.
		T component = go.AddComponent<T>();
		// Placeholders go in before the JSON. A reference the JSON names replaces its placeholder,
		// and every reference the JSON leaves out still holds one.
		bind_placeholders(component, 0);
		if (json != null)
		{
			// FromJsonOverwrite changes only the fields the JSON names. With json null the
			// component keeps its defaults and placeholders.
			JsonUtility.FromJsonOverwrite(json, component);
		}
		return component;
	}

	/// <summary>
	/// A prefab registered under a Resources path, on its layer, with its component and placeholders.
	/// </summary>
	public static T prefab<T>(string path, string json = null, int layer = 0) where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name);
		// The layer is set before the component is added because child copies its parent's layer.
		// That way a UI prefab's placeholders land on the UI layer too.
		go.layer = layer;
		Resources.Register(path, go);
		return add<T>(go, json);
	}

	// The placeholder a prefab holds for each empty reference: a child object with the widget or component the field names.
	static void bind_placeholders(Component component, int depth)
	{
		// Walks from the component's own class up through its base classes and stops at
		// UnityEngine's types (MonoBehaviour's assembly), whose fields are left alone.
		for (Type type = component.GetType(); type != null && type.Assembly != typeof(MonoBehaviour).Assembly; type = type.BaseType)
		{
			// DeclaredOnly gives each class only its own fields, so every field is seen once, on
			// the class that declares it.
			foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				// Unity's own rule for a serialized field: public or marked SerializeField, and
				// not marked NonSerialized.
				bool serialized = (field.IsPublic || field.IsDefined(typeof(SerializeField), true)) && !field.IsNotSerialized;
				// The cast gives null for values that are not Unity objects (numbers, strings,
				// lists), and Unity's != treats a destroyed object as null. Such fields go on to
				// make_placeholder, which returns null for everything except GameObject, Transform
				// and components.
				if (!serialized || field.GetValue(component) as UnityEngine.Object != null)
				{
					continue;
				}
				// The placeholder is named after the field. This is how transform.Find("m_...")
				// later reaches the object a field was bound to.
				object placeholder = make_placeholder(field.FieldType, field.Name, component.transform, depth);
				// With no placeholder the field keeps the value it had.
				if (placeholder != null)
				{
					field.SetValue(component, placeholder);
				}
			}
		}
	}

	static object make_placeholder(Type type, string name, Transform parent, int depth)
	{
		// A GameObject or Transform field gets a bare child with no component on it.
		if (type == typeof(GameObject))
		{
			return child(parent, name);
		}
		if (type == typeof(Transform))
		{
			return child(parent, name).transform;
		}
		// Types that are not components get nothing. The depth limit ends the recursion below,
		// since a component whose fields hold its own type would otherwise add children forever.
		// The top component is depth 0, so at most three levels of nested placeholder components
		// are built under it.
		if (!typeof(Component).IsAssignableFrom(type) || depth > 2)
		{
			return null;
		}
		// An abstract type cannot be added, so the first concrete subclass by name is used
		// instead. With none, the field is left as it is.
		Type concrete = type.IsAbstract ? concrete_type(type) : type;
		if (concrete == null)
		{
			return null;
		}
		GameObject go = child(parent, name);
		Component component = go.AddComponent(concrete);
		bind_placeholders(component, depth + 1);
		return component;
	}

	/// <summary>
	/// Looks through every loaded assembly. Sorting by name makes the pick the same on every run.
	/// Open generic definitions are left out because they cannot be added as components.
	/// </summary>
	static Type concrete_type(Type abstract_type)
	{
		return AppDomain.CurrentDomain.GetAssemblies()
			.SelectMany(a => a.GetTypes())
			.Where(t => abstract_type.IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition)
			.OrderBy(t => t.Name)
			.FirstOrDefault();
	}

	public static GameObject child(Transform parent, string name)
	{
		GameObject go = new GameObject(name);
		// A child takes its parent's layer, so a whole prefab stays on one layer.
		go.layer = parent.gameObject.layer;
		go.transform.SetParent(parent, false);
		return go;
	}

	#endregion

	#region Prefabs of the UI

	const string UI_PREFAB_PATH = "UI/";

	/// <summary>
	/// The ids UIPrefabReferences gives its prefabs, one per field, with the Resources paths ResourceRecords maps them to.
	/// </summary>
	static List<FieldInfo> ui_prefab_fields()
	{
		// Every ResourceID field UIPrefabReferences holds, public or not. Fields of any other type
		// are ignored.
		return typeof(UIPrefabReferences).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
			.Where(f => f.FieldType == typeof(ResourceID)).ToList();
	}

	static string normalized(string name)
	{
		// Drops a leading "m_", removes the underscores and lowercases the rest.
		// "m_popup_level_won" becomes "popuplevelwon", the same key as the type name PopupLevelWon
		// lowercased.
		return (name.StartsWith("m_") ? name.Substring(2) : name).Replace("_", "").ToLowerInvariant();
	}

	/// <summary>
	/// Built once, when Host is first used; two fields that normalize alike would make ToDictionary
	/// throw there. The path keeps the field's own name, e.g. "UI/m_popup_level_won".
	/// </summary>
	static readonly Dictionary<string, string> s_ui_prefab_paths = ui_prefab_fields().ToDictionary(f => normalized(f.Name), f => UI_PREFAB_PATH + f.Name);

	// The Resources path of a UI type's prefab, or null: its id's field is the type's name in snake case (but PopupPurchaseFailed's
	// is m_popup_purchased_failed).
	static string ui_prefab_path(Type type)
	{
		string path;
		// path stays null for a type with no id, and register_ui_prefabs skips such types.
		s_ui_prefab_paths.TryGetValue(type == typeof(PopupPurchaseFailed) ? "popuppurchasedfailed" : type.Name.ToLowerInvariant(), out path);
		return path;
	}

	/// <summary>
	/// The prefab UIPrefabReferences loads for a UI type, registered with its component and placeholders.
	/// </summary>
	public static T ui_prefab<T>(string json = null) where T : Component
	{
		// The prefab goes on the UI layer, which the boot's collision set-up keeps apart from
		// every other layer.
		return prefab<T>(ui_prefab_path(typeof(T)), json, LayerMask.NameToLayer("UI"));
	}

	// The component of a UI prefab already registered.
	static T loaded_ui_prefab<T>() where T : Component
	{
		// The true argument makes the search include inactive children.
		return Resources.Load<GameObject>(ui_prefab_path(typeof(T))).GetComponentInChildren<T>(true);
	}

	// ResourceRecords (the asset that maps resource ids to Resources paths) and UIPrefabReferences' ids.
	public static void register_resource_records(IEnumerable<KeyValuePair<int, string>> records)
	{
		ResourceRecords resource_records = ScriptableObject.CreateInstance<ResourceRecords>();
		// Each record becomes an entry with its id, its path and the ".prefab" extension. The path
		// is written into the JSON as it stands, so it must hold no quote or backslash.
		string entries = string.Join(",", records.Select(r => string.Format("{{\"m_id\":{0},\"m_path\":\"{1}\",\"m_file_extension\":\".prefab\"}}", r.Key, r.Value)));
		JsonUtility.FromJsonOverwrite("{\"m_resources\":[" + entries + "]}", resource_records);
		Resources.Register("ResourceRecords", resource_records);
	}

	static string ui_prefab_ids(List<KeyValuePair<int, string>> records)
	{
		List<string> ids = new List<string>();
		foreach (FieldInfo field in ui_prefab_fields())
		{
			// Ids are handed out from the list's size. Called on an empty list, the UI prefabs get
			// 1, 2, 3 and so on, which stay clear of the fixed ids from 1000 up as long as there
			// are fewer than 1000 such fields.
			int id = records.Count + 1;
			records.Add(new KeyValuePair<int, string>(id, UI_PREFAB_PATH + field.Name));
			// One {"m_id":n} per field name, set on UIPrefabReferences by FromJsonOverwrite. The
			// id and the path both come from the same field, so they stay paired.
			ids.Add(string.Format("\"{0}\":{{\"m_id\":{1}}}", field.Name, id));
		}
		return "{" + string.Join(",", ids) + "}";
	}

	#endregion

	#region The boot scene

	/// <summary>
	/// The boot scene's root objects and the prefabs the boot loads. Main.Start runs on the first frame.
	/// </summary>
	public static Main build_boot_scene()
	{
		// The project's layer collision matrix: the UI does not touch the game's world.
		for (int layer = 0; layer < 32; layer++)
		{
			// Collisions between UI and every other layer are ignored; UI against UI stays on. 32
			// is Unity's number of layers.
			Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("UI"), layer, layer != LayerMask.NameToLayer("UI"));
		}

		List<KeyValuePair<int, string>> records = new List<KeyValuePair<int, string>>();
		// Runs first, while records is still empty, so the UI ids start at 1.
		string prefab_ids = ui_prefab_ids(records);
		for (int i = 0; i < LEVEL_COUNT; i++)
		{
			records.Add(new KeyValuePair<int, string>(LEVEL_RESOURCE_ID_BASE + i, level_path(i)));
		}
		level_scene_records(records);
		power_up_records(records);
		world_object_records(records);
		enemy_records(records);
		map_records(records);
		// Every id is gathered first, and ResourceRecords is registered once with the whole list.
		register_resource_records(records);

		// These prefabs are registered before the managers below are created, so they already
		// exist when those managers wake.
		ui_prefab<HUDBottom>(NOT_PAUSING_WORLD);
		ui_prefab<HUDTop>(NOT_PAUSING_WORLD);
		ui_prefab<Toaster>(NOT_PAUSING_WORLD);
		ui_prefab<ScreenLogin>();
		prefab<GCFacebookManager>("GCFacebook");
		register_map_prefabs();
		ui_prefab<PopupQuitGame>();
		ui_prefab<PopupSettings>("{\"m_privacy_url\":\"" + PRIVACY_URL + "\"}");
		register_popup_story_progression();
		register_widget_debug();
		register_unlock_level_popups();

		Camera camera = create<Camera>("Main Camera", "{\"m_orthographic\":true}");
		// The MainCamera tag is what makes Camera.main return this camera, and create_level_scene
		// reads Camera.main.
		camera.tag = "MainCamera";

		create<SessionManager>("SessionManager");
		create<ResourceManager>("ResourceManager");
		// prefab_ids sets each of UIPrefabReferences' ids before its Awake.
		create<UIPrefabReferences>("UIPrefabReferences", prefab_ids);
		create_ui_manager();
		create<ScreenManager>("ScreenManager");
		create<PopupManager>("PopupManager", "{\"m_web_redirect_timeout\":10}");
		create<TutorialManager>("TutorialManager");
		create<FlyoffManager>("FlyoffManager");
		create<InputHandler>("InputHandler");
		create<SoundManager>("SoundManager");
		create<AdManager>("AdManager");
		create<GameMetrics>("GameMetrics");
		create<SocialManager>("SocialManager");
		create_products();
		create<KingdomManager>("KingdomManager", kingdoms_json());
		create<DynamicDifficultyManager>("DynamicDifficultyManager", dynamic_difficulty_json());
		// LevelManager must exist before create_level_celebration and create_level_scene, which
		// reach it through its singleton.
		create<LevelManager>("LevelManager", levels_json());
		create_player_resources();
		create_power_ups();
		create_level_celebration();
		register_level_end_popups();
		register_facebook_popups();
		// Needs LevelManager, KingdomManager, DynamicDifficultyManager and the Toaster prefab from
		// above. It creates ProjectileManager, VisualEffectsManager and the ball prefab that the
		// next steps use.
		create_level_scene();
		// Must come after create_level_scene. It loads the ball prefab and appends to
		// ProjectileManager's list, which projectile_prefabs replaced whole there; in the other
		// order the magic missile's entry would be lost.
		power_up_prefabs();
		// Must come after create_level_scene and create_level_celebration. It loads the default
		// kingdom prefabs and appends to LevelCelebration's and ProjectileManager's lists.
		enemy_prefabs();
		register_out_of_balls_popups();
		create_gameplay_automation();
		// Needs PowerUpManager awake with its power-ups, and the UI prefabs it fills, all
		// registered above.
		register_ui_widgets();
		// Runs last because it registers only UI prefabs not yet registered, so every prefab set
		// up above keeps its setup.
		register_ui_prefabs();

		// Main is created inactive and activated as the last object, so its Awake runs once
		// everything above exists.
		Main main = create<Main>("Main", null, null, false);
		main.gameObject.SetActive(true);
		return main;
	}

	/// <summary>The privacy policy the settings link to.</summary>
	public const string PRIVACY_URL = "https://example.com/privacy";

	// The HUD and the toaster stay up during play: they do not pause the world as screens and popups do.
	const string NOT_PAUSING_WORLD = "{\"m_pauses_world\":false}";

	/// <summary>The number of levels of the boot scene's one kingdom: plain levels enough to reach every progression the A/B
	/// defaults unlock something at (up to 38), then the roadblock, then one more level.</summary>
	public const int LEVEL_COUNT = 41;

	/// <summary>The roadblock's place among the levels, and the gems that open it.</summary>
	public const int ROADBLOCK_INDEX = 39;
	/// <summary>
	/// Index 39 is the fortieth level, "Levels/Level_040", and it must stay below LEVEL_COUNT. Both
	/// levels_json and create_level_scene test this index.
	/// </summary>
	public const int ROADBLOCK_PRICE = 50;

	/// <summary>The resource id of the first level's prefab; the others follow.</summary>
	public const int LEVEL_RESOURCE_ID_BASE = 1000;

	public static string level_path(int index)
	{
		// One-based and zero-padded: index 0 gives "Levels/Level_001", index 39 gives
		// "Levels/Level_040".
		return string.Format("Levels/Level_{0:000}", index + 1);
	}

	// The levels LevelManager lists, in the plainest form: destroy-all levels of the one kingdom, and its roadblock, each with
	// its prefab's id.
	static string levels_json()
	{
		List<string> levels = new List<string>();
		for (int i = 0; i < LEVEL_COUNT; i++)
		{
			// Each level's unique id, path and resource id follow its index: index 0 is
			// "Level_001" with id 1000, index 40 is "Level_041" with id 1040. The level type goes
			// in as its integer value.
			levels.Add(string.Format("{{\"m_unique_id\":\"Level_{0:000}\",\"m_level_type\":{3},\"m_default_index\":{1},\"m_par\":3,\"m_resource_id\":{{\"m_id\":{2}}}}}",
				i + 1, i, LEVEL_RESOURCE_ID_BASE + i, (int)(i == ROADBLOCK_INDEX ? LevelType.UnlockLevel : LevelType.DestroyAll)));
		}
		return "{\"m_level_definitions\":[" + string.Join(",", levels) + "]}";
	}

	// The one kingdom with the levels, then the "coming soon" kingdom that closes the map (no levels), each with its map's id.
	static string kingdoms_json()
	{
		List<string> kingdoms = new List<string>();
		for (int i = 0; i < MAP_KINGDOMS.Length; i++)
		{
			// Meadow gets LEVEL_COUNT levels and map id 2000; ComingSoon gets no levels and map id
			// 2001.
			kingdoms.Add(string.Format("{{\"m_index\":{0},\"m_kingdom_type\":{1},\"m_num_levels\":{2},\"m_resource_id_map\":{{\"m_id\":{3}}}}}",
				i, (int)MAP_KINGDOMS[i], MAP_KINGDOMS[i] == KingdomType.ComingSoon ? 0 : LEVEL_COUNT, MAP_RESOURCE_ID_BASE + i));
		}
		return "{\"m_kingdom_definitions\":[" + string.Join(",", kingdoms) + "]}";
	}

	// UIManager with its loading display and its debug error panel hidden, as the scene holds them.
	static void create_ui_manager()
	{
		UIManager ui_manager = create<UIManager>("UIManager");
		// Find works because each placeholder is a child named after its field.
		ui_manager.transform.Find("m_loading_display").gameObject.SetActive(false);
		ui_manager.transform.Find("m_error_display").gameObject.SetActive(false);
	}

	// DynamicDifficultyManager's tuning: no assist points at the start of each level, and the weights with which it spends the
	// points it earns on the ball's acceleration, the paddle's length, the world objects' floats, their loot and the objects themselves.
	static string dynamic_difficulty_json()
	{
		// One base value per level, so 41 zeros.
		List<string> base_points = Enumerable.Repeat("0", LEVEL_COUNT).ToList();
		List<string> weights = new List<string>();
		foreach (TuningTableEntryType type in new[] { TuningTableEntryType.BallAcceleration, TuningTableEntryType.DynamicFloat, TuningTableEntryType.Loot,
			TuningTableEntryType.WorldObject, TuningTableEntryType.PaddleLength })
		{
			// All five types weigh the same. create_level_scene later overwrites
			// m_tuning_table_weights, and FromJsonOverwrite replaces a list whole.
			weights.Add(string.Format("{{\"m_table_entry_type\":{0},\"m_weight\":10}}", (int)type));
		}
		return string.Format("{{\"m_base_assist_points\":[{0}],\"m_tuning_table_weights\":[{1}]}}", string.Join(",", base_points), string.Join(",", weights));
	}

	// PlayerResourceManager and the PlayerResource children it reads: one per resource the game keeps.
	static void create_player_resources()
	{
		// The manager stays inactive until its PlayerResource children exist, so its Awake finds
		// them all.
		PlayerResourceManager manager = create<PlayerResourceManager>("PlayerResourceManager", null, null, false);
		// GetValues lists a value once for each of its names, so a value with two names would come
		// twice. Distinct keeps one child per value.
		foreach (PlayerResourceType type in Enum.GetValues(typeof(PlayerResourceType)).Cast<PlayerResourceType>().Distinct())
		{
			if (type == PlayerResourceType.Invalid || type == PlayerResourceType.PowerUpInvalid)
			{
				continue;
			}
			// A new player starts with full lives.
			int amount_start = (type == PlayerResourceType.Lives) ? ABVariables.PLAYER_RESOURCE_LIVES_MAX.Value : 0;
			// The save key id is the enum name, so renaming a PlayerResourceType member changes
			// the key that resource is given.
			string json = string.Format("{{\"m_player_resource_type\":{0},\"m_save_key_id\":\"{1}\",\"m_amount_start\":{2}}}", (int)type, type, amount_start);
			// The child is active itself but wakes only when the manager is activated.
			create<PlayerResource>(type.ToString(), json, manager.transform);
		}
		manager.gameObject.SetActive(true);
	}

	#endregion

	#region The world map

	/// <summary>The kingdoms of the map, in order.</summary>
	static readonly KingdomType[] MAP_KINGDOMS = { KingdomType.Meadow, KingdomType.ComingSoon };

	/// <summary>The resource id of the first kingdom's map prefab; the others follow.</summary>
	public const int MAP_RESOURCE_ID_BASE = 2000;

	static string map_path(int index)
	{
		// For example "Maps/WidgetMapMeadow" and "Maps/WidgetMapComingSoon".
		return "Maps/WidgetMap" + MAP_KINGDOMS[index];
	}

	static void map_records(List<KeyValuePair<int, string>> records)
	{
		for (int i = 0; i < MAP_KINGDOMS.Length; i++)
		{
			// Ids 2000 and 2001, paired with the same paths that register_map_prefabs registers
			// the maps under.
			records.Add(new KeyValuePair<int, string>(MAP_RESOURCE_ID_BASE + i, map_path(i)));
		}
	}

	// ScreenMap on its scrollable: a scroll view (with its panel) whose vertical grid holds the kingdom widgets, the label of the
	// Facebook notification; and a map per kingdom, a pip and a friend widget per level.
	static void register_map_prefabs()
	{
		ScreenMap screen = ui_prefab<ScreenMap>();
		add<UIScrollableBase>(screen.gameObject);
		// These children are placeholders named after their fields. Only the label and the panel
		// are added to them here.
		screen.transform.Find("m_display_facebook_notif").gameObject.AddComponent<UILabel>();
		Transform scroll_view = screen.transform.Find("m_scroll_view");
		scroll_view.gameObject.AddComponent<UIPanel>();
		// The grid is a new child of the scroll view, laid out vertically, with one scrollable
		// widget per kingdom (two here).
		UIGrid grid = child(scroll_view, "Grid").AddComponent<UIGrid>();
		grid.arrangement = UIGrid.Arrangement.Vertical;
		for (int i = 0; i < MAP_KINGDOMS.Length; i++)
		{
			add<WidgetMapScrollable>(child(grid.transform, "WidgetMapScrollable" + i));
		}

		// The hero walking the map: its clips, and an idle picked at random.
		WidgetMapHero hero = screen.transform.Find("m_widget_hero").GetComponent<WidgetMapHero>();
		// The hero is a placeholder component, so its own placeholders sit under it, named after
		// its fields.
		Animation animation = hero.transform.Find("m_animation").GetComponent<Animation>();
		AnimationClip celebration = animation_clip(animation, "Celebration");
		AnimationClip walking = animation_clip(animation, "Walking");
		AnimationClip idle = animation_clip(animation, "Idle");
		// Object fields are filled through JSON, where FromJsonOverwrite resolves the instanceID
		// form that reference writes.
		JsonUtility.FromJsonOverwrite(string.Format("{{\"m_clip_celebration\":{0},\"m_clip_walking\":{1}}}", reference(celebration), reference(walking)), hero);
		// There is one branch, of weight 1, and it may repeat, so the random idle always plays
		// this clip.
		JsonUtility.FromJsonOverwrite(string.Format("{{\"m_animation\":{0},\"m_branches\":[{{\"m_clip\":{1},\"m_weight\":1,\"m_can_repeat\":true}}]}}", reference(animation), reference(idle)),
			hero.transform.Find("m_random_idle").GetComponent<AnimationRandom>());

		for (int i = 0; i < MAP_KINGDOMS.Length; i++)
		{
			// The ComingSoon map gets no pips and no friend widgets.
			int num_levels = MAP_KINGDOMS[i] == KingdomType.ComingSoon ? 0 : LEVEL_COUNT;
			GameObject map = new GameObject("WidgetMap" + MAP_KINGDOMS[i]);
			Resources.Register(map_path(i), map);
			map.AddComponent<UIPanel>();
			List<string> pips = new List<string>();
			List<string> friends = new List<string>();
			for (int j = 0; j < num_levels; j++)
			{
				// Names are zero-padded ("WidgetMapPip00"), and both lists keep level order: pip j
				// and friend widget j belong to level j.
				pips.Add(reference(add<WidgetMapPip>(child(map.transform, string.Format("WidgetMapPip{0:00}", j)))));
				friends.Add(reference(add<WidgetFacebookFriend>(child(map.transform, string.Format("WidgetFacebookFriend{0:00}", j)))));
			}
			add<WidgetMap>(map, string.Format("{{\"m_kingdom_type\":{0},\"m_widgets_map_pip\":[{1}],\"m_widgets_facebook_friend\":[{2}]}}",
				(int)MAP_KINGDOMS[i], string.Join(",", pips), string.Join(",", friends)));
			// The hero path has three points straight up, 100 apart, walked in one second. The
			// path is found under the map as one of WidgetMap's placeholders.
			JsonUtility.FromJsonOverwrite("{\"m_points\":[{\"x\":0,\"y\":0,\"z\":0},{\"x\":0,\"y\":100,\"z\":0},{\"x\":0,\"y\":200,\"z\":0}],\"m_duration\":1.0}",
				map.transform.Find("m_hero_path").GetComponent<BezierPath>());
		}
	}

	/// <summary>The pages of the story, one per story entry (PopupStoryProgression's LEVELS).</summary>
	const int STORY_PAGE_COUNT = 8;

	// The story told on the map: a display per page.
	static void register_popup_story_progression()
	{
		PopupStoryProgression popup = ui_prefab<PopupStoryProgression>();
		List<string> displays = new List<string>();
		for (int i = 0; i < STORY_PAGE_COUNT; i++)
		{
			// STORY_PAGE_COUNT displays, kept in page order.
			displays.Add(reference(child(popup.transform, "Story" + i)));
		}
		JsonUtility.FromJsonOverwrite("{\"m_displays\":[" + string.Join(",", displays) + "]}", popup);
	}

	// The debug widget (a debug build's HUD opens it): its menu list calls the widget when an item is picked, and the info
	// label holds its background.
	static void register_widget_debug()
	{
		WidgetDebug widget = ui_prefab<WidgetDebug>();
		GCPopupList popup_list = widget.transform.Find("m_popup_list").GetComponent<GCPopupList>();
		// The method is given by name as a string, so a rename of on_menu_item_selected would not
		// be caught when compiling.
		popup_list.onChangeTarget = widget;
		popup_list.onChangeMethod = "on_menu_item_selected";
		child(widget.transform.Find("m_label_info"), "Background").AddComponent<UISprite>();
	}

	// The roadblock's popups: the one that offers to open it (its price, and the friends who helped), and the one that says it is open.
	static void register_unlock_level_popups()
	{
		PopupUnlockLevel popup = ui_prefab<PopupUnlockLevel>();
		List<string> friends = new List<string>();
		// One friend widget for each of LevelLock.NUM_FRIENDS.
		for (int i = 0; i < LevelLock.NUM_FRIENDS; i++)
		{
			friends.Add(reference(add<WidgetFacebookFriend>(child(popup.transform, "WidgetFacebookFriend" + i))));
		}
		JsonUtility.FromJsonOverwrite("{\"m_widgets_friend\":[" + string.Join(",", friends) + "]}", popup);
		ui_prefab<PopupUnlockLevelComplete>();
	}

	static AnimationClip animation_clip(Animation animation, string name)
	{
		// A clip with no curves, one second long, added to the Animation under its own name.
		AnimationClip clip = new AnimationClip();
		clip.name = name;
		clip.length = 1.0f;
		animation.AddClip(clip, name);
		return clip;
	}

	/// <summary>
	/// An inspector reference to an object, as JSON.
	/// </summary>
	public static string reference(UnityEngine.Object target)
	{
		// This is the instanceID form an object reference takes in JsonUtility's JSON. It holds
		// only within the running session.
		return "{\"instanceID\":" + target.GetInstanceID() + "}";
	}

	#endregion

	#region Products

	/// <summary>
	/// ProductManager and the products it lists from its children: lives and power-ups for gems (their prices come from the
	/// A/B tables at setup), gem packs and Max Lives for money (their prices and amounts come from the store's offers).
	/// </summary>
	static void create_products()
	{
		ProductManager manager = create<ProductManager>("ProductManager");
		// Lives and level balls each have a single product, variant 1, of 5.
		product_standard(manager, PlayerResourceType.Lives, 1, 5);
		product_standard(manager, PlayerResourceType.LevelBalls, 1, 5);
		PlayerResourceType[] power_ups = { PlayerResourceType.PowerUpExplosiveBarrel, PlayerResourceType.PowerUpFireball, PlayerResourceType.PowerUpLightningBall,
			PlayerResourceType.PowerUpMagnetPaddle, PlayerResourceType.PowerUpMeteorStorm, PlayerResourceType.PowerUpLevelBalls };
		foreach (PlayerResourceType type in power_ups)
		{
			// Three variants per power-up, with amounts 1, 3 and 7. Six power-ups give 18
			// products; for example "PowerUpFireballVariant2" gives 3.
			for (int variant = 1; variant <= POWER_UP_PRODUCT_AMOUNTS.Length; variant++)
			{
				product_standard(manager, type, variant, POWER_UP_PRODUCT_AMOUNTS[variant - 1]);
			}
		}
		// The seven gem packs come first, then the starter pack last.
		foreach (ProductIAPCurrencyPremium.Variant variant in GEM_PRODUCT_VARIANTS.Concat(new[] { ProductIAPCurrencyPremium.Variant.PackOne }))
		{
			// The sort weight is the variant's value, so products sort in variant order.
			ProductIAPCurrencyPremium product = create<ProductIAPCurrencyPremium>("CurrencyPremium" + variant, string.Format("{{\"m_variant\":{0},\"m_sort_weight\":{0}}}", (int)variant), manager.transform);
			if (variant == ProductIAPCurrencyPremium.Variant.PackOne)
			{
				// The starter pack's gifts, as ABVariables.STARTER_PACK_CONTENTS lists them.
				add<GiftWithPurchase>(product.gameObject, string.Format("{{\"m_resources\":[{{\"m_type\":{0},\"m_change_amount\":100}},{{\"m_type\":{1},\"m_change_amount\":2}},{{\"m_type\":{2},\"m_change_amount\":1}}]}}",
					(int)PlayerResourceType.CurrencyPremium, (int)PlayerResourceType.PowerUpFireball, (int)PlayerResourceType.PowerUpExplosiveBarrel));
			}
		}
		create<ProductIAPLivesMax>("MaxLivesOne", string.Format("{{\"m_variant\":{0}}}", (int)ProductIAPLivesMax.Variant.One), manager.transform);
	}

	/// <summary>The amounts of a power-up's products, and the gem packs (the starter pack aside).</summary>
	static readonly int[] POWER_UP_PRODUCT_AMOUNTS = { 1, 3, 7 };
	static readonly ProductIAPCurrencyPremium.Variant[] GEM_PRODUCT_VARIANTS = { ProductIAPCurrencyPremium.Variant.One, ProductIAPCurrencyPremium.Variant.Two,
		ProductIAPCurrencyPremium.Variant.Three, ProductIAPCurrencyPremium.Variant.Four, ProductIAPCurrencyPremium.Variant.Five,
		ProductIAPCurrencyPremium.Variant.Six, ProductIAPCurrencyPremium.Variant.Seven };

	static ProductStandardPlayerResource product_standard(ProductManager manager, PlayerResourceType type, int variant, int amount)
	{
		// The price is in gems and starts at 0. The object's name joins type and variant, e.g.
		// "LivesVariant1".
		string json = string.Format("{{\"m_amount\":{{\"m_type\":{0},\"m_change_amount\":{1}}},\"m_variant\":{2},\"m_sort_weight\":{2},\"m_price\":{{\"m_type\":{3},\"m_change_amount\":0}}}}",
			(int)type, amount, variant, (int)PlayerResourceType.CurrencyPremium);
		return create<ProductStandardPlayerResource>(type + "Variant" + variant, json, manager.transform);
	}

	#endregion

	#region The level celebration

	/// <summary>
	/// LevelManager's LevelCelebration: when a level's objectives are complete its explosions go off one after another, each
	/// throwing celebration loot, then the remaining balls fly off; it ends when all is collected, or after its longest time.
	/// </summary>
	static void create_level_celebration()
	{
		// LevelManager must already exist, because the celebration is made as its child.
		Transform level_manager = MonoBehaviourSingleton<LevelManager>.Instance.transform;
		GameObject go = child(level_manager, "LevelCelebration");
		// Kept inactive while the explosions and the LevelCelebration component are added, so its
		// Awake sees them all.
		go.SetActive(false);
		for (int i = 0; i < LEVEL_CELEBRATION_EXPLOSIONS; i++)
		{
			// Each explosion is inactive itself, so it stays inactive when the celebration is
			// activated.
			child(go.transform, "LevelCelebrationExplosion" + i).AddComponent<LevelCelebrationExplosion>().gameObject.SetActive(false);
		}
		// The braces are doubled because the string is a format for string.Format.
		string loot = "{{\"m_loot_table_variant\":{0},\"m_radius\":1,\"m_path_duration\":0.5,\"m_spawn_delay\":0.1,\"m_count_min\":1,\"m_count_max\":3}}";
		List<string> explosion_loot = new List<string>();
		List<string> ball_loot = new List<string>();
		for (int i = 0; i < LEVEL_CELEBRATION_EXPLOSIONS; i++)
		{
			// Celebration_Explosion_A plus i, so the variants for explosions 0 to 2 must be
			// consecutive enum values.
			explosion_loot.Add(string.Format(loot, (int)LootTableVariant.Celebration_Explosion_A + i));
		}
		// Five ball loot options, Celebration_Ball_A and the four values after it; those must be
		// consecutive too.
		for (int i = 0; i < 5; i++)
		{
			ball_loot.Add(string.Format(loot, (int)LootTableVariant.Celebration_Ball_A + i));
		}
		// InvariantCulture keeps a decimal point in the JSON; in some cultures 8.5 would otherwise
		// come out as "8,5". This sets one explosion option, for destroy-all levels, and
		// boss_level_celebration appends the boss one.
		add<LevelCelebration>(go, string.Format(System.Globalization.CultureInfo.InvariantCulture, "{{\"m_max_duration\":{0},\"m_loot_options_ball\":[{1}],\"m_explosion_options\":[{{\"m_level_type\":{2},\"m_delay\":0.3,\"m_loot_options\":[{3}]}}]}}",
			LEVEL_CELEBRATION_MAX_DURATION, string.Join(",", ball_loot), (int)LevelType.DestroyAll, string.Join(",", explosion_loot)));
		go.SetActive(true);
	}

	// The popups that end a level, won, lost or abandoned, those that start it again, and the power-up unlocked on the way.
	static void register_level_end_popups()
	{
		// InvariantCulture makes 1.5 reach the JSON as "1.5", never "1,5".
		ui_prefab<PopupLevelWon>("{\"m_dismiss_delay\":" + LEVEL_END_POPUP_DELAY.ToString(System.Globalization.CultureInfo.InvariantCulture) + "}");
		// Each of these popups gets friend widgets on its leaderboard display.
		leaderboard_friends(ui_prefab<PopupLevelComplete>("{\"m_delay\":0.2,\"m_frame_delta\":0.05}"));
		ui_prefab<PopupLevelLose>("{\"m_dismiss_delay\":" + LEVEL_END_POPUP_DELAY.ToString(System.Globalization.CultureInfo.InvariantCulture) + "}");
		leaderboard_friends(ui_prefab<PopupLevelFailed>());
		ui_prefab<PopupQuitLevel>();
		leaderboard_friends(ui_prefab<PopupLevelReady>());
		ui_prefab<PopupLives>();
		ui_prefab<PopupPowerUpUnlocked>();
	}

	/// <summary>How long the "level won" and "level lost" popups stay before they give way (seconds).</summary>
	public const float LEVEL_END_POPUP_DELAY = 1.5f;

	/// <summary>The celebration's explosions, and the longest it lasts (seconds).</summary>
	public const int LEVEL_CELEBRATION_EXPLOSIONS = 3;
	public const float LEVEL_CELEBRATION_MAX_DURATION = 8f;

	#endregion

	#region The Facebook popups

	/// <summary>The friend widgets a Facebook list popup's grid holds (the list scrolls through them).</summary>
	public const int FACEBOOK_LIST_WIDGETS = 5;

	// The popups that ask friends for help and answer their requests (PopupLives, PopupUnlockLevel and the map's inbox open
	// them), and the one that tells a daily limit is reached. A list popup holds its UIScrollableBase, which binds the scroll
	// view (with its panel) and the grid of friend widgets under it.
	static void register_facebook_popups()
	{
		facebook_list_popup<PopupFacebookRequest>();
		facebook_list_popup<PopupFacebookInbox>();
		ui_prefab<PopupFacebookLimitReached>();
		// Signing in gives up after its time-out.
		ui_prefab<PopupFacebookConnecting>("{\"m_time_out\":10}");
		// The lives a friend's agreement gives fly off the inbox.
		ui_prefab<FlyoffPopupLives>();
	}

	/// <summary>The friend widgets a level popup's leaderboard holds.</summary>
	public const int LEADERBOARD_WIDGETS = 3;

	// A level popup's leaderboard display holds the friend widgets it fills with the level's best scores.
	static void leaderboard_friends(PopupLevelLeaderboards popup)
	{
		Transform display = popup.transform.Find("m_display_leaderboard");
		for (int i = 0; i < LEADERBOARD_WIDGETS; i++)
		{
			add<WidgetFacebookFriend>(child(display, string.Format("WidgetFacebookFriend{0:00}", i)));
		}
	}

	static T facebook_list_popup<T>() where T : PopupFacebookScrollable
	{
		T popup = ui_prefab<T>();
		GameObject scroll_view = child(popup.transform, "ScrollView");
		scroll_view.AddComponent<UIPanel>();
		UIScrollView scroll = scroll_view.AddComponent<UIScrollView>();
		Transform grid = child(scroll_view.transform, "Grid").transform;
		grid.gameObject.AddComponent<UIGrid>();
		for (int i = 0; i < FACEBOOK_LIST_WIDGETS; i++)
		{
			add<WidgetScrollableFacebook>(child(grid, string.Format("WidgetFriend{0:00}", i)));
		}
		// UIScrollableBase is added last. Its placeholders are bound first, then this JSON points
		// m_scroll_view at the scroll view built above.
		add<UIScrollableBase>(popup.gameObject, "{\"m_scroll_view\":" + reference(scroll) + "}");
		return popup;
	}

	#endregion

	#region Power-ups

	/// <summary>
	/// PowerUpManager and its power-ups, one child each: the pre-level ones fire when a level starts, the pre-launch ones when
	/// the ball is launched; each is a gift when the progression reaches the level that unlocks it.
	/// </summary>
	static void create_power_ups()
	{
		// The manager stays inactive until every power-up and the slow field's parts are added, so
		// it and its children wake together at the end.
		PowerUpManager manager = create<PowerUpManager>("PowerUpManager", null, null, false);
		// Priorities count down within each activation type: 3 to 1 for pre-level, 6 to 1 for
		// pre-launch.
		power_up<PowerUpExplosiveBarrel>(manager, PowerUpActivationType.PreLevel, 3, "\"m_num_barrels_min\":2,\"m_num_barrels_max\":3,\"m_placement_delay\":0.2");
		power_up<PowerUpLevelBalls>(manager, PowerUpActivationType.PreLevel, 2, "\"m_num_balls\":3,\"m_delay_start\":0.2,\"m_delay_per_ball\":0.2,\"m_delay_end\":0.2");
		power_up<PowerUpMeteorStorm>(manager, PowerUpActivationType.PreLevel, 1, "\"m_meteor_count\":3,\"m_min_spawn_delay\":0.1,\"m_max_spawn_delay\":0.2");
		power_up<PowerUpFireball>(manager, PowerUpActivationType.PreLaunch, 6, "\"m_damage\":2");
		power_up<PowerUpLightningBall>(manager, PowerUpActivationType.PreLaunch, 5, "\"m_damage\":1");
		power_up<PowerUpMultiBall>(manager, PowerUpActivationType.PreLaunch, 4, null);
		power_up<PowerUpMagnetPaddle>(manager, PowerUpActivationType.PreLaunch, 3, null);
		power_up<PowerUpSlowField>(manager, PowerUpActivationType.PreLaunch, 2, "\"m_duration\":10,\"m_max_slowdown_percent\":0.5,\"m_acceleration_time\":1");
		power_up<PowerUpMagicMissile>(manager, PowerUpActivationType.PreLaunch, 1, "\"m_num_missiles\":3,\"m_launch_delay\":0.1,\"m_missile_speed\":10");
		// The true argument is needed because the manager and its children are still inactive. The
		// slow field's parts go in before it wakes.
		slow_field(manager.GetComponentInChildren<PowerUpSlowField>(true));
		manager.gameObject.SetActive(true);
	}

	static T power_up<T>(PowerUpManager manager, PowerUpActivationType activation_type, int priority, string values) where T : PowerUpBase
	{
		// Any extra values follow after a comma, and nothing is added when values is null. The
		// fireball's JSON ends with "m_unlock_gift_amount":3,"m_damage":2}.
		string json = string.Format("{{\"m_activation_type\":{0},\"m_activation_priority\":{1},\"m_unlock_gift_amount\":{2}{3}}}",
			(int)activation_type, priority, POWER_UP_UNLOCK_GIFT_AMOUNT, values == null ? "" : "," + values);
		return create<T>(typeof(T).Name, json, manager.transform);
	}

	/// <summary>How many of a power-up the player is given when it unlocks.</summary>
	public const int POWER_UP_UNLOCK_GIFT_AMOUNT = 3;

	#endregion

	#region The power-ups' prefabs

	/// <summary>The resource ids of what the power-ups spawn: the meteor, the magic missile, and the effects they play.</summary>
	public const int METEOR_RESOURCE_ID = 1140;
	public const int MAGIC_MISSILE_RESOURCE_ID = 1141;
	public const int EFFECT_BARREL_PROJECTILE_RESOURCE_ID = 1142;
	public const int EFFECT_METEOR_IMPACT_RESOURCE_ID = 1143;
	public const int EFFECT_LIGHTNING_BEAM_RESOURCE_ID = 1144;
	public const int EFFECT_EXPLOSION_RESOURCE_ID = 1145;

	/// <summary>The slow field: the band above the paddle where it slows what moves, by half at most.</summary>
	public const float SLOW_FIELD_BOTTOM_Y = -7f;
	public const float SLOW_FIELD_TOP_Y = 0f;

	// The slow field's area and its show animation, which its Awake finds on the object.
	static void slow_field(PowerUpSlowField slow_field)
	{
		BoxCollider2D area = slow_field.gameObject.AddComponent<BoxCollider2D>();
		area.isTrigger = true;
		// The box covers the band between the two heights. It is centred at y = (-7 + 0) / 2 =
		// -3.5, is 10.5 wide (2 × EDGE_X) and 7 high.
		area.offset = new Vector2(0f, (SLOW_FIELD_BOTTOM_Y + SLOW_FIELD_TOP_Y) * 0.5f);
		area.size = new Vector2(EDGE_X * 2f, SLOW_FIELD_TOP_Y - SLOW_FIELD_BOTTOM_Y);
		Animation animation = child(slow_field.transform, "Visual").AddComponent<Animation>();
		// The clip is also set as the Animation's default clip.
		animation.clip = animation_clip(animation, "SlowFieldShow");
		// A straight curve from 0 at time 0 to 1 at time 1.
		JsonUtility.FromJsonOverwrite("{\"m_acceleration_curve\":{\"keys\":[{\"time\":0,\"value\":0},{\"time\":1,\"value\":1}]}}", slow_field);
	}

	static void power_up_records(List<KeyValuePair<int, string>> records)
	{
		// These paths must match the ones the prefabs are registered under in power_up_prefabs.
		records.Add(new KeyValuePair<int, string>(METEOR_RESOURCE_ID, "PowerUps/Meteor"));
		records.Add(new KeyValuePair<int, string>(MAGIC_MISSILE_RESOURCE_ID, "Projectiles/MagicMissile"));
		records.Add(new KeyValuePair<int, string>(EFFECT_BARREL_PROJECTILE_RESOURCE_ID, "Effects/ExplosiveBarrelProjectile"));
		records.Add(new KeyValuePair<int, string>(EFFECT_METEOR_IMPACT_RESOURCE_ID, "Effects/ImpactMeteor"));
		records.Add(new KeyValuePair<int, string>(EFFECT_LIGHTNING_BEAM_RESOURCE_ID, "Effects/BeamLightning"));
		records.Add(new KeyValuePair<int, string>(EFFECT_EXPLOSION_RESOURCE_ID, "Effects/Explosion01"));
	}

	/// <summary>
	/// What the power-ups spawn when they fire: the barrels thrown onto bricks, the meteors, the extra balls' angles, the magic
	/// missile, the lightning ball's bolts on the ball prefab, and the effects VisualEffectsManager plays for them.
	/// </summary>
	static void power_up_prefabs()
	{
		PowerUpManager manager = MonoBehaviourSingleton<PowerUpManager>.Instance;
		// Barrels target bricks only, and the projectile speed curve rises straight from 0 to 1.
		JsonUtility.FromJsonOverwrite(string.Format("{{\"m_target_whitelist\":[{0}],\"m_projectile_speed\":{{\"keys\":[{{\"time\":0,\"value\":0}},{{\"time\":1,\"value\":1}}]}}}}",
			(int)WorldObjectType.Brick), manager.get_power_up<PowerUpExplosiveBarrel>());
		// A single meteor prefab and a single target weight, for bricks.
		JsonUtility.FromJsonOverwrite(string.Format("{{\"m_meteor_resource_ids\":[{{\"m_id\":{0}}}],\"m_weights\":[{{\"m_weight\":10,\"m_world_object_type\":{1}}}]," +
			"\"m_indestructable_weight\":0,\"m_boss_hp_threshold\":0.5,\"m_min_meteor_speed\":20,\"m_max_meteor_speed\":30}}", METEOR_RESOURCE_ID, (int)WorldObjectType.Brick),
			manager.get_power_up<PowerUpMeteorStorm>());
		// Two angle ranges, 30 to 60 and 120 to 150, mirror images of each other about 90.
		JsonUtility.FromJsonOverwrite("{\"m_angles\":[{\"m_min_angle\":30,\"m_max_angle\":60},{\"m_min_angle\":120,\"m_max_angle\":150}]}", manager.get_power_up<PowerUpMultiBall>());
		prefab<PowerUpMeteor>("PowerUps/Meteor", "{\"m_camera_shake_intensity\":0.2,\"m_camera_shake_duration\":0.2}");

		// The magic missile: a projectile that damages the world object it hits.
		GameObject missile = new GameObject("MagicMissile");
		Resources.Register("Projectiles/MagicMissile", missile);
		// The missile is on the projectiles' layer with a kinematic body, so code moves it rather
		// than physics.
		missile.layer = LayerDefinitions.Projectile;
		missile.AddComponent<CircleCollider2D>().radius = 0.2f;
		missile.AddComponent<Rigidbody2D>().isKinematic = true;
		add<ProjectileBase>(missile, string.Format("{{\"m_effect_description\":{{\"m_effect_value\":1,\"m_effect_source\":{0}}}}}", (int)StatusEffectSource.Damage));
		// Appended, so the turret projectiles' entries that projectile_prefabs set earlier stay.
		append_entry(MonoBehaviourSingleton<ProjectileManager>.Instance, "m_resource_ids",
			string.Format("{{\"m_resource_id\":{{\"m_id\":{0}}},\"m_projectile_type\":{1}}}", MAGIC_MISSILE_RESOURCE_ID, (int)ProjectileType.MagicMissile));

		// The lightning ball: the ball's lightning look, whose behaviour throws a bolt at the nearest world object each second.
		Ball ball = Resources.Load<GameObject>("Balls/Ball").GetComponent<Ball>();
		// The lightning parts are children of the ball prefab, so every ball made from it carries
		// them.
		GameObject bolts = child(ball.transform, "LightningBehaviour");
		bolts.SetActive(false);
		add<PowerUpLightningBallLogic>(bolts, string.Format("{{\"m_bolt_damage\":1,\"m_beam_type\":{0},\"m_bolt_slots\":[{{\"m_charge_duration\":1,\"m_range\":20}}]}}",
			(int)VisualEffectBeamType.Lightning));
		append_entry(ball, "m_power_up_visuals", string.Format("{{\"m_power_up_effect_type\":{0},\"m_visual_idle\":{1},\"m_visual_in_play\":{2},\"m_behaviour\":{3}}}",
			(int)PowerUpBall.EffectType.Lightning, reference(child(ball.transform, "LightningIdle")), reference(child(ball.transform, "LightningInPlay")), reference(bolts)));

		VisualEffectsManager effects = MonoBehaviourSingleton<VisualEffectsManager>.Instance;
		// Each effect prefab shares its path and id with its record in power_up_records.
		effect_prefab("Effects/ExplosiveBarrelProjectile", 0.5f);
		append_entry(effects, "m_miscellaneous_effects", effect_entry(EFFECT_BARREL_PROJECTILE_RESOURCE_ID, (int)VisualEffectMiscellaneousType.PowerUpExplosiveBarrelProjectile));
		effect_prefab("Effects/ImpactMeteor", 0.5f);
		append_entry(effects, "m_impact_effects", effect_entry(EFFECT_METEOR_IMPACT_RESOURCE_ID, (int)VisualEffectImpactType.Meteor));
		effect_prefab("Effects/BeamLightning", 0.3f);
		append_entry(effects, "m_beam_effects", effect_entry(EFFECT_LIGHTNING_BEAM_RESOURCE_ID, (int)VisualEffectBeamType.Lightning));
		effect_prefab("Effects/Explosion01", 0.5f);
		append_entry(effects, "m_murder_effects", effect_entry(EFFECT_EXPLOSION_RESOURCE_ID, (int)VisualEffectMurderType.Explosion_01));
	}

	// The popups that offer more balls once the level's balls are spent (the lightning ball unlocked), each with a product widget.
	static void register_out_of_balls_popups()
	{
		// PopupSoClose is handled as a PopupOutOfBalls and gets the same single product widget.
		foreach (PopupOutOfBalls popup in new PopupOutOfBalls[] { ui_prefab<PopupOutOfBalls>(), ui_prefab<PopupSoClose>() })
		{
			product_widgets<WidgetProductPlayerResource>(popup, 1);
		}
	}

	// The debug build's gameplay automation (the debug menu starts it): it answers the popups and screens after a moment, and
	// keeps the paddle under the ball. Its Morannon (the wall it may raise along the bottom) is off.
	static void create_gameplay_automation()
	{
		// Created inactive so m_morannon can be turned off before the automation's Awake.
		GameplayAutomation automation = create<GameplayAutomation>("GameplayAutomation", "{\"m_delay_popup_dismiss\":0.5,\"m_delay_screen_dismiss\":0.5," +
			"\"m_delay_tutorial_dismiss\":0.5,\"m_paddle_factor\":0.5,\"m_bounce_check\":10,\"m_panic_row\":3}", null, false);
		automation.transform.Find("m_morannon").gameObject.SetActive(false);
		automation.gameObject.SetActive(true);
	}

	static void effect_prefab(string path, float life_span)
	{
		// InvariantCulture makes 0.5 reach the JSON as "0.5".
		prefab<VisualEffectBase>(path, "{\"m_life_span\":" + life_span.ToString(System.Globalization.CultureInfo.InvariantCulture) + "}");
	}

	static string effect_entry(int resource_id, int type)
	{
		return string.Format("{{\"m_resource_id\":{{\"m_id\":{0}}},\"m_type\":{1}}}", resource_id, type);
	}

	// One more entry in a serialized list or array of a component, as the inspector adds one; the entries already there stay.
	static void append_entry(Component component, string field_name, string entry_json)
	{
		// GetField searches the runtime type. A public field may be inherited, but a private one
		// must be declared on that class itself.
		FieldInfo field = component.GetType().GetField(field_name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
		// The element type of an array, or the type argument of a List.
		Type entry_type = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType.GetGenericArguments()[0];
		// The true argument allows a non-public parameterless constructor.
		object entry = Activator.CreateInstance(entry_type, true);
		JsonUtility.FromJsonOverwrite(entry_json, entry);
		System.Collections.IList entries = (System.Collections.IList)field.GetValue(component);
		if (field.FieldType.IsArray)
		{
			// An array cannot grow, so a copy one longer, with the new entry last, replaces it.
			Array grown = Array.CreateInstance(entry_type, entries.Count + 1);
			entries.CopyTo(grown, 0);
			grown.SetValue(entry, entries.Count);
			field.SetValue(component, grown);
		}
		else
		{
			// A list takes the entry in place.
			entries.Add(entry);
		}
	}

	#endregion

	#region The UI's widgets and the other UI prefabs

	// The widgets the UI finds under its prefabs, which the placeholders do not bind: on PopupLevelReady a power-up widget per
	// pre-level power-up, on the Toaster's toast one per pre-launch power-up; the product widgets of the shop's popups, one per
	// product each lists; the generic message's label; on HUDTop the objective's progress and its icon, shown in a level only.
	static void register_ui_widgets()
	{
		// PowerUpManager has woken by now, so its PowerUps list is filled.
		List<PowerUpBase> power_ups = MonoBehaviourSingleton<PowerUpManager>.Instance.PowerUps;
		foreach (PowerUpActivationType type in new[] { PowerUpActivationType.PreLevel, PowerUpActivationType.PreLaunch })
		{
			// The cast to Component lets one expression choose between the two types.
			Transform parent = (type == PowerUpActivationType.PreLevel ? (Component)loaded_ui_prefab<PopupLevelReady>() : loaded_ui_prefab<Toaster>().ToastPowerUpPreLaunch)
				.transform.Find("m_widget_power_up_parent");
			// One widget per power-up of the type: 3 pre-level and 6 pre-launch, as
			// create_power_ups adds them.
			for (int i = 0; i < power_ups.Count(p => p.PowerUpActivationType == type); i++)
			{
				add<WidgetPowerUp>(child(parent, "WidgetPowerUp" + i));
			}
		}

		// Widget counts are 1 for lives, 3 for each power-up popup (one per amount), 7 for each
		// gem popup and 1 for Max Lives.
		product_widgets<WidgetProductPlayerResource>(loaded_ui_prefab<PopupLives>(), 1);
		// ui_prefab registers these popups here, so register_ui_prefabs leaves them alone.
		product_widgets<WidgetProductPlayerResource>(ui_prefab<PopupPowerUpPreLevel>(), POWER_UP_PRODUCT_AMOUNTS.Length);
		product_widgets<WidgetProductPlayerResource>(ui_prefab<PopupPowerUpPreLaunch>(), POWER_UP_PRODUCT_AMOUNTS.Length);
		product_widgets<WidgetProductIAP>(ui_prefab<PopupCurrencyPremium>(), GEM_PRODUCT_VARIANTS.Length);
		product_widgets<WidgetProductIAP>(ui_prefab<PopupSaleCurrencyPremium>(), GEM_PRODUCT_VARIANTS.Length);
		product_widgets<WidgetProductIAP>(ui_prefab<PopupLivesMaxIAP>(), 1);

		// The starter pack shows its gems and its two power-ups: an attach point and an amount label for each.
		WidgetProductStarterPack starter_pack = ui_prefab<PopupStarterPack>().GetComponentInChildren<WidgetProductStarterPack>(true);
		List<string> attach = new List<string>(), labels = new List<string>();
		for (int i = 0; i < 3; i++)
		{
			attach.Add(reference(child(starter_pack.transform, "Attach" + i).transform));
			labels.Add(reference(child(starter_pack.transform, "Label" + i).AddComponent<UILabel>()));
		}
		JsonUtility.FromJsonOverwrite("{\"m_widgets_attach\":[" + string.Join(",", attach) + "],\"m_labels_amount\":[" + string.Join(",", labels) + "]}", starter_pack);

		PopupGenericMessage message = loaded_ui_prefab<PopupGenericMessage>();
		JsonUtility.FromJsonOverwrite("{\"m_message_label\":[" + reference(child(message.transform, "Message").AddComponent<UILabel>()) + "]}", message);

		// The settings' music and sound "off" marks, shown while each is muted.
		Transform settings = loaded_ui_prefab<HUDBottom>().transform.Find("m_display_settings");
		// The marks sit under the settings display, whose parent holds HUDBottom.
		JsonUtility.FromJsonOverwrite("{\"m_music_off\":[" + reference(child(settings, "m_music_off").AddComponent<UISprite>()) + "],\"m_sfx_off\":[" +
			reference(child(settings, "m_sfx_off").AddComponent<UISprite>()) + "]}", settings.parent.GetComponent<HUDBottom>());

		Transform in_level = loaded_ui_prefab<HUDTop>().transform.Find("m_display_in_level");
		// Hidden, as it is outside a level.
		in_level.gameObject.SetActive(false);
		GameObject progress = child(in_level, "WidgetObjectiveProgress");
		add<WidgetObjectiveProgress>(progress);
		add<WidgetObjectiveIcon>(child(progress.transform, "WidgetObjectiveIcon"));
	}

	static void product_widgets<T>(PopupProducts popup, int count) where T : WidgetProductBase
	{
		for (int i = 0; i < count; i++)
		{
			// Widgets are named WidgetProduct0 onward and placed under the popup's product parent.
			add<T>(child(popup.transform.Find("m_widget_product_parent"), "WidgetProduct" + i));
		}
	}

	// Every other UI prefab UIPrefabReferences maps, in its plainest form. The gesture tutorial stays up while the player
	// launches the ball: it does not pause the world.
	static void register_ui_prefabs()
	{
		// The message that no video is ready goes by itself.
		ui_prefab<PopupVideoNotReady>("{\"m_dismiss_delay\":3}");
		// Found by name, so renaming ui_prefab, or adding a public overload (which makes GetMethod
		// ambiguous), breaks this.
		MethodInfo ui_prefab_method = typeof(Host).GetMethod("ui_prefab");
		// Every concrete MonoBehaviour of the game's assembly; only those with a UI id get past
		// the test below.
		foreach (Type type in typeof(UIPrefabReferences).Assembly.GetTypes().Where(t => typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract))
		{
			string path = ui_prefab_path(type);
			// Types with no id are skipped, and so are prefabs registered above, which keep their
			// setup.
			if (path != null && Resources.Load<GameObject>(path) == null)
			{
				ui_prefab_method.MakeGenericMethod(type).Invoke(null, new object[] { type == typeof(TutorialInputGesture) ? NOT_PAUSING_WORLD : null });
			}
		}
	}

	#endregion
	#region The level scene

	/// <summary>The resource ids of the prefabs a level is built from: the world objects, the ball.</summary>
	public const int BRICK_1X1_RESOURCE_ID = 1100;
	public const int BALL_RESOURCE_ID = 1101;

	/// <summary>The level's bounds: the side and top edges the ball bounces off, the fail zone below the paddle.</summary>
	public const float EDGE_X = 5.25f;
	public const float EDGE_TOP_Y = 8.1f;
	public const float PADDLE_Y = -6.5f;
	public const float FAIL_ZONE_Y = -8.5f;

	/// <summary>The cells (column, row) of the bricks each level holds.</summary>
	public static readonly int[][] LEVEL_BRICK_CELLS = { new[] { 5, 10 }, new[] { 7, 10 }, new[] { 9, 10 } };

	/// <summary>The points a one-hit brick scores.</summary>
	public const int BRICK_POINTS = 100;

	static void level_scene_records(List<KeyValuePair<int, string>> records)
	{
		records.Add(new KeyValuePair<int, string>(BRICK_1X1_RESOURCE_ID, "WorldObjects/Brick_1x1"));
		records.Add(new KeyValuePair<int, string>(BALL_RESOURCE_ID, "Balls/Ball"));
		records.Add(new KeyValuePair<int, string>(KINGDOM_VISUALS_RESOURCE_ID, "Kingdoms/DefaultVisuals"));
		records.Add(new KeyValuePair<int, string>(KINGDOM_BEHAVIOURS_RESOURCE_ID, "Kingdoms/DefaultBehaviours"));
	}

	public const int KINGDOM_VISUALS_RESOURCE_ID = 1102;
	public const int KINGDOM_BEHAVIOURS_RESOURCE_ID = 1103;

	// The default kingdom's visuals and behaviours, which KingdomManager falls back on: a sprite for each brick's vitality.
	static void kingdom_prefabs()
	{
		JsonUtility.FromJsonOverwrite(string.Format("{{\"m_default_definition\":{{\"m_kingdom_type\":-1,\"m_resource_id_visuals\":{{\"m_id\":{0}}},\"m_resource_id_behaviours\":{{\"m_id\":{1}}}}}}}",
			KINGDOM_VISUALS_RESOURCE_ID, KINGDOM_BEHAVIOURS_RESOURCE_ID), MonoBehaviourSingleton<KingdomManager>.Instance);
		KingdomDefinitionVisuals visuals = prefab<KingdomDefinitionVisuals>("Kingdoms/DefaultVisuals");
		foreach (Vitality vitality in new[] { Vitality.One, Vitality.Two, Vitality.Three })
		{
			visual_definition(visuals.transform, WorldObjectType.Brick, Footprint._1x1, vitality);
		}
		prefab<KingdomDefinitionBehaviours>("Kingdoms/DefaultBehaviours");
	}

	// A world object's looks for one vitality: a sprite per hit point left, with its mesh when it has one.
	public static WorldObjectVisualDefinition visual_definition(Transform visuals, WorldObjectType type, Footprint footprint, Vitality vitality, int mesh_id = -1)
	{
		List<string> mappings = new List<string>();
		for (int hp = 1; hp <= (int)vitality; hp++)
		{
			Sprite sprite = Resources.Load<Sprite>(string.Format("Sprites/{0}{1}_HP{2}", type, footprint, hp));
			mappings.Add(string.Format("{{\"m_hp_threshold\":{0},\"m_mesh_id\":{{\"m_id\":{1}}},\"m_sprite\":{2}}}", hp, mesh_id, "{\"instanceID\":" + sprite.GetInstanceID() + "}"));
		}
		WorldObjectVisualDefinition definition = child(visuals, string.Format("{0}{1}_{2}", type, footprint, vitality)).AddComponent<WorldObjectVisualDefinition>();
		JsonUtility.FromJsonOverwrite(string.Format("{{\"m_world_object_type\":{0},\"m_footprint\":{1},\"m_vitality\":{2},\"m_variants\":[{{\"m_variant\":0,\"m_mappings\":[{3}]}}]}}",
			(int)type, (int)footprint, (int)vitality, string.Join(",", mappings)), definition);
		return definition;
	}

	/// <summary>
	/// What the boot scene holds for play: the level's bounds on LevelManager, the gameplay managers, the paddle, and the
	/// prefabs of the levels, their world objects and the ball.
	/// </summary>
	static void create_level_scene()
	{
		// Camera.main finds the camera tagged at boot. Orthographic size is half the visible
		// height, so the view is 19.2 units tall.
		Camera.main.orthographicSize = 9.6f;
		LevelManager level_manager = MonoBehaviourSingleton<LevelManager>.Instance;
		// The side edges sit at x = ±5.25 and are 40 units tall around y = 0. The top edge sits at
		// y = 8.1 and is 20 wide. All three are LevelManager's placeholders.
		edge(level_manager.EdgeLeft, new Vector3(-EDGE_X, 0f), new Vector2(0f, -20f), new Vector2(0f, 20f));
		edge(level_manager.EdgeRight, new Vector3(EDGE_X, 0f), new Vector2(0f, -20f), new Vector2(0f, 20f));
		edge(level_manager.EdgeTop, new Vector3(0f, EDGE_TOP_Y), new Vector2(-10f, 0f), new Vector2(10f, 0f));
		// The fail zone is a trigger 20 wide and 1 high at y = -8.5, below the paddle at -6.5.
		level_manager.FailZone.transform.position = new Vector3(0f, FAIL_ZONE_Y);
		level_manager.FailZone.size = new Vector2(20f, 1f);
		level_manager.FailZone.isTrigger = true;

		// LootManager hears a brick's murder before WorldObjectManager returns the brick to its pool: the loot starts at the brick.
		create<LootManager>("LootManager", "{\"m_loot_path_min_row\":2,\"m_loot_path_radius\":1,\"m_loot_path_duration\":1,\"m_loot_homing_factor\":0.5}");
		create<WorldObjectManager>("WorldObjectManager", string.Format("{{\"m_doomed_queue_rate_min\":0.05,\"m_doomed_queue_rate_max\":0.1,\"m_brick_1x1\":{{\"m_id\":{0}}}}}", BRICK_1X1_RESOURCE_ID));
		BallManager ball_manager = create<BallManager>("BallManager", string.Format("{{\"m_min_launch_touch_y\":0.5,\"m_ball_resource_id\":{{\"m_id\":{0}}},\"m_ball_boost_decay_modifier\":{{\"m_value_easy\":1,\"m_value_hard\":1}}}}", BALL_RESOURCE_ID));
		// Reads a private field by name through reflection, so renaming that field breaks this
		// line.
		BallTrajectory trajectory = (BallTrajectory)typeof(BallManager).GetField("m_ball_trajectory", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ball_manager);
		JsonUtility.FromJsonOverwrite("{\"m_circle_cast_radius\":0.15,\"m_duration\":1,\"m_max_distance\":10,\"m_fade_distance\":2," +
			"\"m_power_up_visuals\":[{\"m_power_up_effect_type\":0},{\"m_power_up_effect_type\":1},{\"m_power_up_effect_type\":2},{\"m_power_up_effect_type\":3}]}", trajectory);
		create<ScoreManager>("ScoreManager", string.Format("{{\"m_default_points\":10,\"m_points_incremental_units\":10,\"m_bonus_per_ball\":500,\"m_bonus_perfect\":1000,\"m_tier_two_percent\":0.5,\"m_tier_three_percent\":0.8,\"m_points_per_vitality\":[{{\"m_points\":{0},\"m_world_object_type\":0,\"m_vitality\":1}}]}}", BRICK_POINTS));
		create<ProjectileManager>("ProjectileManager", "{\"m_random_target_x_min\":-4,\"m_random_target_x_max\":4}");
		create<VillagerManager>("VillagerManager");
		create<CameraShaker>("CameraShaker");
		create<VisualEffectsManager>("VisualEffectsManager");
		create_paddle();
		// Needs KingdomManager, created at boot. It registers the default visuals that
		// create_world_object_prefabs loads.
		kingdom_prefabs();
		// DynamicDifficultyManager's weights for spending assist points at level start.
		JsonUtility.FromJsonOverwrite("{\"m_tuning_table_weights\":[{\"m_weight\":1,\"m_table_entry_type\":0},{\"m_weight\":1,\"m_table_entry_type\":1}," +
			"{\"m_weight\":1,\"m_table_entry_type\":2},{\"m_weight\":1,\"m_table_entry_type\":3},{\"m_weight\":1,\"m_table_entry_type\":4}]}",
			MonoBehaviourSingleton<DynamicDifficultyManager>.Instance);

		// The toast of the level's balls: its background's width for each number of starting balls.
		ToastLevelBalls toast_level_balls = loaded_ui_prefab<Toaster>().GetComponentInChildren<ToastLevelBalls>(true);
		JsonUtility.FromJsonOverwrite("{\"m_flyoff_delay\":0.1,\"m_background_widths\":[100,150,200,250,300,350,400,450,500,550]}", toast_level_balls);

		// The message a pin shows for a level not yet unlocked.
		ui_prefab<PopupGenericMessage>();

		// The level's objective, shown for a moment once the level is set up.
		ui_prefab<PopupLevelObjective>("{\"m_dismiss_delay\":1.5}");

		// The flyoffs FlyoffManager preloads when a level is set up.
		ui_prefab<FlyoffScreenLevelBall>();
		ui_prefab<FlyoffPopupCurrencyPremium00>();
		ui_prefab<FlyoffPopupCurrencyPremium01>();
		ui_prefab<FlyoffTextDown>();
		ui_prefab<FlyoffTextDownPaddle>();
		ui_prefab<FlyoffTextUp>();
		// The power-ups flying to their widgets.
		ui_prefab<FlyoffPopupPowerUp>();
		ui_prefab<FlyoffScreenPowerUp>();

		// Index 39 is the roadblock, matching levels_json; every other index gets a plain level.
		for (int i = 0; i < LEVEL_COUNT; i++)
		{
			if (i == ROADBLOCK_INDEX)
			{
				prefab<LevelLock>(level_path(i), "{\"m_price\":" + ROADBLOCK_PRICE + "}");
			}
			else
			{
				level_prefab(level_path(i));
			}
		}
		world_object_prefab<WorldObjectBrick>("WorldObjects/Brick_1x1", Footprint._1x1);
		// Must come after kingdom_prefabs, whose default visuals it loads.
		create_world_object_prefabs();
		// power_up_prefabs later loads this ball prefab to add the lightning parts.
		ball_prefab("Balls/Ball");
	}

	static void edge(EdgeCollider2D edge, Vector3 position, Vector2 from, Vector2 to)
	{
		edge.transform.position = position;
		edge.points = new[] { from, to };
		// Edges go on the world bounds' layer.
		edge.gameObject.layer = LayerDefinitions.WorldBounds;
	}

	// The paddle: its collider (which reports what touches it), launch points and hero visual, at its starting height.
	static void create_paddle()
	{
		string json = "{\"m_collider_length\":{\"m_value_easy\":2,\"m_value_hard\":1.5},\"m_bounce_extent\":0.1,\"m_bounce_duration\":0.2," +
			"\"m_reflection_arc_radians\":1.2,\"m_reflection_normal_exponent\":1,\"m_movement_range\":9,\"m_min_speed\":5,\"m_max_speed\":40," +
			"\"m_smoothing_duration\":0.1,\"m_speed_smoothing_exponent\":1,\"m_status_recovery_factor\":0.1,\"m_recovery_swipe_threshold\":0.5}";
		// The paddle stays inactive until its collider, launch points, hero visual and status
		// effects are set.
		Paddle paddle = create<Paddle>("Paddle", json, null, false);
		paddle.transform.position = new Vector3(0f, PADDLE_Y);
		// Another private field read by name; it holds the collider placeholder bound when the
		// paddle was created.
		BoxCollider2D collider = (BoxCollider2D)typeof(Paddle).GetField("m_paddle_collider", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(paddle);
		collider.size = new Vector2(2f, 0.3f);
		collider.gameObject.layer = LayerDefinitions.Paddle;
		collider.gameObject.AddComponent<PaddleCollision>();
		// Launch points sit 0.4 above the paddle: one at the centre and one 0.5 to each side.
		paddle.LaunchTransformCenter.localPosition = new Vector3(0f, 0.4f);
		paddle.LaunchTransformLeft.localPosition = new Vector3(-0.5f, 0.4f);
		paddle.LaunchTransformRight.localPosition = new Vector3(0.5f, 0.4f);
		Transform hero_visual = (Transform)typeof(Paddle).GetField("m_hero_visual", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(paddle);
		hero_visual.gameObject.AddComponent<Animation>();
		paddle_status_effects(paddle);
		paddle.gameObject.SetActive(true);
	}

	// A level in its plainest form: a destroy-all level (no objectives given) of a few one-hit bricks, which the dynamic
	// difficulty may swap (the explosive barrel lands only on such bricks).
	static LevelBase level_prefab(string path)
	{
		// The keys must match the serialized field names exactly as they are spelled.
		string bricks = string.Join(",", LEVEL_BRICK_CELLS.Select(cell => string.Format(
			"{{\"m_world_object_type\":{0},\"m_vitality\":{1},\"m_visaul_variant\":0,\"m_resource_id\":{2},\"m_column\":{3},\"m_row\":{4}," +
			"\"m_dynamic_difficulty_data\":{{\"m_variant\":0,\"m_is_valid\":true}}}}",
			(int)WorldObjectType.Brick, (int)Vitality.One, BRICK_1X1_RESOURCE_ID, cell[0], cell[1])));
		// Three starting balls, with bricks at (5,10), (7,10) and (9,10), each taking one hit.
		LevelBase level = prefab<LevelBase>(path, "{\"m_starting_balls\":3,\"m_world_object_data\":[" + bricks + "]}");
		ScoreDefinition score = level.gameObject.AddComponent<ScoreDefinition>();
		// Three one-hit bricks at BRICK_POINTS 100 each make 300, the total. The tiers are a third
		// of it, two thirds, and all of it.
		JsonUtility.FromJsonOverwrite("{\"m_score_total\":300,\"m_score_tier_one\":100,\"m_score_tier_two\":200,\"m_score_tier_three\":300}", score);
		return level;
	}

	// A world object: its component and its box collider on the world objects' layer, sized to its footprint.
	public static T world_object_prefab<T>(string path, Footprint footprint, string json = null) where T : WorldObjectBase
	{
		GameObject go = new GameObject(typeof(T).Name);
		Resources.Register(path, go);
		go.layer = LayerDefinitions.WorldObject;
		BoxCollider2D collider = go.AddComponent<BoxCollider2D>();
		// The collider size is the footprint's columns and rows times Cell.SIZE; a 2x2 footprint
		// gives two cells each way.
		collider.size = new Vector2(WorldObjectVisualDefinition.NUM_COLUMNS[footprint], WorldObjectVisualDefinition.NUM_ROWS[footprint]) * Cell.SIZE;
		child(go.transform, "Sprite").AddComponent<SpriteRenderer>();
		T world_object = add<T>(go, json);
		// Written after the caller's JSON, so the footprint argument wins over any m_footprint
		// there.
		JsonUtility.FromJsonOverwrite(string.Format("{{\"m_footprint\":{0}}}", (int)footprint), world_object);
		return world_object;
	}

	static Ball ball_prefab(string path)
	{
		GameObject go = new GameObject("Ball");
		Resources.Register(path, go);
		go.layer = LayerDefinitions.Ball;
		// Radius 0.15, the same as the trajectory's circle cast.
		go.AddComponent<CircleCollider2D>().radius = 0.15f;
		go.AddComponent<Rigidbody2D>();
		return add<Ball>(go, "{\"m_acceleration_curve\":{\"keys\":[{\"time\":0,\"value\":0},{\"time\":1,\"value\":1}]},\"m_minimum_paddle_bounce_angle\":20," +
			"\"m_minimum_world_object_angle\":10,\"m_max_bounce_angle_adjustment\":0,\"m_bounce_angle_adjustment_delay\":1,\"m_max_assistance_angle\":0," +
			"\"m_assistance_threshold\":0,\"m_assistance_threshold_angle\":0,\"m_damage_base\":1}");
	}

	/// <summary>
	/// Starts a level through LevelManager (prep_level, then load_pending_level, without the map's pin or PopupLevelReady) and
	/// runs frames until it is set up with its first ball waiting on the paddle. Call after the boot (e.g. Scene.boot()).
	/// </summary>
	public static LevelBase start_level(int index)
	{
		LevelManager level_manager = MonoBehaviourSingleton<LevelManager>.Instance;
		// index is zero-based, as in levels_json.
		level_manager.prep_level(level_manager.LevelDefinitions[index]);
		level_manager.load_pending_level();
		return run_until_level_ready();
	}

	/// <summary>
	/// Runs frames until the level being started is set up, its first ball waiting on the paddle and the world running.
	/// </summary>
	public static LevelBase run_until_level_ready()
	{
		LevelManager level_manager = MonoBehaviourSingleton<LevelManager>.Instance;
		// Waits for three things: a current level, its ball pending launch, and the world not
		// paused.
		PlayerLoop.RunUntil(() => level_manager.CurrentLevel != null && MonoBehaviourSingleton<BallManager>.Instance.BallState == BallState.PendingLaunch && !Main.IsWorldPaused, 400);
		return level_manager.CurrentLevel;
	}

	// Special blocks, enemies, projectiles and loot.

	/// <summary>The resource ids of the special blocks', the enemy's and the turret's prefabs.</summary>
	public const int EXPLOSIVE_1X1_RESOURCE_ID = 1110;
	public const int SWITCH_1X1_RESOURCE_ID = 1111;
	public const int LOCK_1X1_RESOURCE_ID = 1112;
	public const int SPAWNER_1X1_RESOURCE_ID = 1113;
	public const int TREASURE_CHEST_1X1_RESOURCE_ID = 1114;
	public const int RESCUE_2X2_RESOURCE_ID = 1115;
	public const int ANISOTROPIC_1X1_RESOURCE_ID = 1116;
	public const int ELEMENTAL_1X1_RESOURCE_ID = 1117;
	public const int TURRET_1X1_RESOURCE_ID = 1118;
	public const int ENEMY_1X1_RESOURCE_ID = 1119;

	/// <summary>The turrets' projectiles: Turret_00 stuns the paddle, Turret_01 slows it, Turret_02 knocks it back.</summary>
	public const int PROJECTILE_STUN_RESOURCE_ID = 1120;
	public const int PROJECTILE_SLOW_RESOURCE_ID = 1121;
	public const int PROJECTILE_KNOCKBACK_RESOURCE_ID = 1122;

	/// <summary>The loot: level score and gems; the villager a rescue frees.</summary>
	public const int LOOT_LEVEL_SCORE_RESOURCE_ID = 1123;
	public const int LOOT_GEMS_RESOURCE_ID = 1124;
	public const int VILLAGER_RESOURCE_ID = 1125;

	/// <summary>The loot tables: a brick of the score variant drops LOOT_SCORE points, one of the gems variant LOOT_GEMS gems.</summary>
	public const LootTableVariant LOOT_VARIANT_SCORE = LootTableVariant.Brick_1x1_VitalityOne;
	public const LootTableVariant LOOT_VARIANT_GEMS = LootTableVariant.Brick_1x1_VitalityTwo;
	public const int LOOT_SCORE = 50;
	public const int LOOT_GEMS = 2;

	/// <summary>How much a slowing projectile slows the paddle (its effect value).</summary>
	public const float SLOW_EFFECT_VALUE = 0.75f;

	/// <summary>
	/// Each row holds the resource id, path, component type, footprint, and the WorldObjectManager
	/// field that holds the id. The casts below depend on this order.
	/// </summary>
	static readonly object[][] WORLD_OBJECT_PREFABS =
	{
		new object[] { EXPLOSIVE_1X1_RESOURCE_ID, "WorldObjects/Explosive_1x1", typeof(WorldObjectExplosive), Footprint._1x1, "m_explosive_1x1" },
		new object[] { SWITCH_1X1_RESOURCE_ID, "WorldObjects/Switch_1x1", typeof(WorldObjectSwitch), Footprint._1x1, "m_switch_1x1" },
		new object[] { LOCK_1X1_RESOURCE_ID, "WorldObjects/Lock_1x1", typeof(WorldObjectLock), Footprint._1x1, "m_lock_1x1" },
		new object[] { SPAWNER_1X1_RESOURCE_ID, "WorldObjects/Spawner_1x1", typeof(WorldObjectSpawner), Footprint._1x1, "m_spawner_1x1" },
		new object[] { TREASURE_CHEST_1X1_RESOURCE_ID, "WorldObjects/TreasureChest_1x1", typeof(WorldObjectTreasureChest), Footprint._1x1, "m_treasure_chest_1x1" },
		new object[] { RESCUE_2X2_RESOURCE_ID, "WorldObjects/Rescue_2x2", typeof(WorldObjectRescue), Footprint._2x2, "m_rescue_2x2" },
		new object[] { ANISOTROPIC_1X1_RESOURCE_ID, "WorldObjects/Anisotropic_1x1", typeof(WorldObjectAnisotropic), Footprint._1x1, "m_anisotropic_1x1" },
		new object[] { ELEMENTAL_1X1_RESOURCE_ID, "WorldObjects/Elemental_1x1", typeof(WorldObjectElemental), Footprint._1x1, "m_elemental_1x1" },
		new object[] { TURRET_1X1_RESOURCE_ID, "WorldObjects/Turret_1x1", typeof(WorldObjectTurret), Footprint._1x1, "m_turret_1x1" },
		new object[] { ENEMY_1X1_RESOURCE_ID, "WorldObjects/Enemy_1x1", typeof(WorldObjectEnemy), Footprint._1x1, "m_enemy_1x1" },
	};

	static void world_object_records(List<KeyValuePair<int, string>> records)
	{
		foreach (object[] entry in WORLD_OBJECT_PREFABS)
		{
			records.Add(new KeyValuePair<int, string>((int)entry[0], (string)entry[1]));
		}
		records.Add(new KeyValuePair<int, string>(PROJECTILE_STUN_RESOURCE_ID, "Projectiles/Turret_00"));
		records.Add(new KeyValuePair<int, string>(PROJECTILE_SLOW_RESOURCE_ID, "Projectiles/Turret_01"));
		records.Add(new KeyValuePair<int, string>(PROJECTILE_KNOCKBACK_RESOURCE_ID, "Projectiles/Turret_02"));
		records.Add(new KeyValuePair<int, string>(LOOT_LEVEL_SCORE_RESOURCE_ID, "Loot/LevelScore"));
		records.Add(new KeyValuePair<int, string>(LOOT_GEMS_RESOURCE_ID, "Loot/Gems"));
		records.Add(new KeyValuePair<int, string>(VILLAGER_RESOURCE_ID, "Villagers/Villager"));
	}

	// The special blocks, the enemy and the turret (WorldObjectManager's ids for each type and footprint, their looks in the
	// default kingdom), the turrets' projectiles, the loot and its tables, and the villager.
	static void create_world_object_prefabs()
	{
		WorldObjectManager world_object_manager = MonoBehaviourSingleton<WorldObjectManager>.Instance;
		Transform visuals = Resources.Load<GameObject>("Kingdoms/DefaultVisuals").transform;
		MethodInfo world_object_prefab_method = typeof(Host).GetMethod("world_object_prefab");
		foreach (object[] entry in WORLD_OBJECT_PREFABS)
		{
			// Sets the field named in the row to the row's id.
			JsonUtility.FromJsonOverwrite(string.Format("{{\"{0}\":{{\"m_id\":{1}}}}}", entry[4], entry[0]), world_object_manager);
			// world_object_prefab is generic, so it is found by name and made for the row's type;
			// renaming it breaks this.
			WorldObjectBase world_object = (WorldObjectBase)world_object_prefab_method.MakeGenericMethod((Type)entry[2]).Invoke(null, new object[] { entry[1], entry[3], null });
			// Only the enemy's looks name a mesh; the others pass -1.
			visual_definition(visuals, world_object.WorldObjectType, (Footprint)entry[3], Vitality.One, world_object is WorldObjectEnemy ? ENEMY_MESH_RESOURCE_ID : -1);
			// A ball passes through an elemental, taking its power-up.
			world_object.GetComponent<BoxCollider2D>().isTrigger = world_object is WorldObjectElemental;
		}
		// Further vitalities: the enemy and the anisotropic block with two hit points, the lock
		// and the turret invulnerable.
		visual_definition(visuals, WorldObjectType.Enemy, Footprint._1x1, Vitality.Two, ENEMY_MESH_RESOURCE_ID);
		visual_definition(visuals, WorldObjectType.Anisotropic, Footprint._1x1, Vitality.Two);
		visual_definition(visuals, WorldObjectType.Lock, Footprint._1x1, Vitality.Invulnerable);
		visual_definition(visuals, WorldObjectType.Turret, Footprint._1x1, Vitality.Invulnerable);

		projectile_prefabs();
		loot_prefabs();
		// The gems flying from caught loot to the gems toast.
		ui_prefab<FlyoffScreenCurrencyPremium>();
		create_ui_camera();
		flyoff_paths();

		JsonUtility.FromJsonOverwrite(string.Format("{{\"m_villager_resource_ids\":[{{\"m_resource_id\":{{\"m_id\":{0}}},\"m_variant\":0}}]}}", VILLAGER_RESOURCE_ID),
			MonoBehaviourSingleton<VillagerManager>.Instance);
		GameObject villager = new GameObject("Villager");
		Resources.Register("Villagers/Villager", villager);
		add<Villager>(villager, "{\"m_speed\":2}");
	}

	// NGUI's camera, which draws the UI (its layer only): loot and world objects give their screen position through it.
	static void create_ui_camera()
	{
		GameObject go = new GameObject("UICamera");
		// Kept inactive while both components are added, so they wake together.
		go.SetActive(false);
		Camera camera = go.AddComponent<Camera>();
		camera.orthographic = true;
		// A single bit, for the UI layer alone.
		camera.cullingMask = 1 << LayerMask.NameToLayer("UI");
		go.AddComponent<UICamera>();
		go.SetActive(true);
	}

	/// <summary>How long a flyoff takes along its path (seconds).</summary>
	public const float FLYOFF_PATH_DURATION = 0.5f;

	// The flyoffs' paths: the texts rise from where the loot was caught (they shift by it when they drop instead), the
	// power-ups fly the same way.
	static void flyoff_paths()
	{
		foreach (Type type in new[] { typeof(FlyoffTextDown), typeof(FlyoffTextDownPaddle), typeof(FlyoffTextUp), typeof(FlyoffPopupPowerUp), typeof(FlyoffScreenPowerUp) })
		{
			// The cast holds because each of these flyoff types is a Choreography.
			Choreography flyoff = (Choreography)Resources.Load<GameObject>(ui_prefab_path(type)).GetComponentInChildren(type, true);
			// Three points rising 40 apart, run over FLYOFF_PATH_DURATION.
			JsonUtility.FromJsonOverwrite("{\"m_points\":[{\"x\":0,\"y\":0,\"z\":0},{\"x\":0,\"y\":40,\"z\":0},{\"x\":0,\"y\":80,\"z\":0}],\"m_duration\":" +
				FLYOFF_PATH_DURATION.ToString(System.Globalization.CultureInfo.InvariantCulture) + "}", flyoff.BezierPath);
		}
	}

	// A projectile for each turret type: a circle collider on the projectiles' layer and the status effect it puts on the paddle.
	static void projectile_prefabs()
	{
		projectile_prefab("Projectiles/Turret_00", StatusEffectSource.Basic, 0f);
		projectile_prefab("Projectiles/Turret_01", StatusEffectSource.Slime, SLOW_EFFECT_VALUE);
		projectile_prefab("Projectiles/Turret_02", StatusEffectSource.MinotaurCharge, 0f);
		// This replaces ProjectileManager's whole list with the three turret projectiles. The
		// magic missile and the slime spit are appended after it.
		JsonUtility.FromJsonOverwrite(string.Format("{{\"m_resource_ids\":[{{\"m_resource_id\":{{\"m_id\":{0}}},\"m_projectile_type\":{1}}}," +
			"{{\"m_resource_id\":{{\"m_id\":{2}}},\"m_projectile_type\":{3}}},{{\"m_resource_id\":{{\"m_id\":{4}}},\"m_projectile_type\":{5}}}]}}",
			PROJECTILE_STUN_RESOURCE_ID, (int)ProjectileType.Turret_00, PROJECTILE_SLOW_RESOURCE_ID, (int)ProjectileType.Turret_01,
			PROJECTILE_KNOCKBACK_RESOURCE_ID, (int)ProjectileType.Turret_02), MonoBehaviourSingleton<ProjectileManager>.Instance);
	}

	static ProjectileBase projectile_prefab(string path, StatusEffectSource source, float value)
	{
		GameObject go = new GameObject("Projectile");
		Resources.Register(path, go);
		go.layer = LayerDefinitions.Projectile;
		go.AddComponent<CircleCollider2D>().radius = 0.2f;
		// InvariantCulture makes 0.75 reach the JSON as "0.75".
		return add<ProjectileBase>(go, string.Format("{{\"m_effect_description\":{{\"m_effect_value\":{0},\"m_effect_source\":{1}}}}}",
			value.ToString(System.Globalization.CultureInfo.InvariantCulture), (int)source));
	}

	// The loot that falls from a brick: a trigger on the loot's layer; LootManager's tables of what a brick of each variant drops.
	static void loot_prefabs()
	{
		LootManager loot_manager = MonoBehaviourSingleton<LootManager>.Instance;
		// The keys must match the serialized field names exactly as they are spelled.
		JsonUtility.FromJsonOverwrite(string.Format("{{\"m_resource_ids\":[{{\"m_resource_id\":{{\"m_id\":{0}}},\"m_player_resouce_type\":{1}}}," +
			"{{\"m_resource_id\":{{\"m_id\":{2}}},\"m_player_resouce_type\":{3}}}]}}",
			LOOT_LEVEL_SCORE_RESOURCE_ID, (int)PlayerResourceType.LevelScore, LOOT_GEMS_RESOURCE_ID, (int)PlayerResourceType.CurrencyPremium), loot_manager);
		// A brick of the score variant drops 50 points; a brick of the gems variant drops 2 gems.
		loot_table(loot_manager, LOOT_VARIANT_SCORE, PlayerResourceType.LevelScore, LOOT_SCORE);
		loot_table(loot_manager, LOOT_VARIANT_GEMS, PlayerResourceType.CurrencyPremium, LOOT_GEMS);

		LootLevelScore score = loot_prefab<LootLevelScore>("Loot/LevelScore");
		JsonUtility.FromJsonOverwrite("{\"m_mappings\":[{\"m_visual\":" + reference(child(score.transform, "Visual")) + ",\"m_score_threshold\":0}]}", score);
		loot_prefab<LootBase>("Loot/Gems");
	}

	static void loot_table(LootManager loot_manager, LootTableVariant variant, PlayerResourceType type, int amount)
	{
		// Each table is a child named "LootTable" plus the variant's name.
		add<LootTable>(child(loot_manager.transform, "LootTable" + variant).gameObject, string.Format(
			"{{\"m_weight\":1,\"m_variant\":{0},\"m_entries\":[{{\"m_weight\":1,\"m_player_resources\":[{{\"m_type\":{1},\"m_change_amount\":{2}}}]}}]}}",
			(int)variant, (int)type, amount));
	}

	static T loot_prefab<T>(string path) where T : LootBase
	{
		GameObject go = new GameObject(typeof(T).Name);
		Resources.Register(path, go);
		go.layer = LayerDefinitions.Loot;
		CircleCollider2D collider = go.AddComponent<CircleCollider2D>();
		collider.radius = 0.3f;
		collider.isTrigger = true;
		// Minimum and maximum speed are both 4, so loot always moves at 4.
		return add<T>(go, "{\"m_speed_min\":4,\"m_speed_max\":4,\"m_tweens\":[]}");
	}

	// The status effects projectiles put on the paddle: a basic hit stuns it, a charge knocks it back, slime slows it;
	// a swipe shortens each. The paddle's collider moves with a kinematic body: projectiles and loot (bodiless) touch it.
	static void paddle_status_effects(Paddle paddle)
	{
		BoxCollider2D collider = (BoxCollider2D)typeof(Paddle).GetField("m_paddle_collider", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(paddle);
		collider.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
		object status_effects = typeof(Paddle).GetField("m_status_effects", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(paddle);
		// Three descriptions, each mapping one source to one effect, none with a visual (id -1).
		JsonUtility.FromJsonOverwrite(string.Format("{{\"m_shake_effect_cooldown\":0.2,\"m_slow_dissipate_begin_percent\":0.5,\"m_status_effect_descriptions\":[" +
			"{{\"m_source\":{0},\"m_effect_type\":{1},\"m_allow_time_reduction\":true,\"m_visual_id\":{{\"m_id\":-1}}}}," +
			"{{\"m_source\":{2},\"m_effect_type\":{3},\"m_allow_time_reduction\":true,\"m_visual_id\":{{\"m_id\":-1}}}}," +
			"{{\"m_source\":{4},\"m_effect_type\":{5},\"m_allow_time_reduction\":true,\"m_visual_id\":{{\"m_id\":-1}}}}]}}",
			(int)StatusEffectSource.Basic, (int)StatusEffectType.Stun, (int)StatusEffectSource.MinotaurCharge, (int)StatusEffectType.Knockback,
			(int)StatusEffectSource.Slime, (int)StatusEffectType.Slow), status_effects);
		JsonUtility.FromJsonOverwrite("{\"m_knockback_extent\":0.5,\"m_knockback_duration\":0.2}", paddle);
	}

	#endregion

	#region Enemies, the boss and the air jet

	/// <summary>The resource ids of the enemies' AI, the slime boss and its spit, the air jet and its wind's look.</summary>
	public const int ENEMY_AI_RESOURCE_ID = 1160;
	public const int BOSS_SLIME_4X3_RESOURCE_ID = 1161;
	public const int BOSS_SLIME_AI_RESOURCE_ID = 1162;
	public const int PROJECTILE_SLIME_SPIT_RESOURCE_ID = 1163;
	public const int AIR_JET_1X1_RESOURCE_ID = 1164;
	public const int AIR_JET_MESH_RESOURCE_ID = 1165;
	public const int ENEMY_MESH_RESOURCE_ID = 1166;

	/// <summary>How long an enemy idles between its attacks and between its walks, and how fast it walks (cells a second); the
	/// slime boss's hit points; the air jet's reach and strength.</summary>
	public const float ENEMY_ATTACK_COOLDOWN = 1f;
	public const float ENEMY_PATROL_COOLDOWN = 2f;
	public const float ENEMY_MOVE_SPEED = 2f;
	public const Vitality BOSS_SLIME_VITALITY = Vitality.Six;
	public const int AIR_JET_RANGE = 8;
	public const float AIR_JET_WIND_STRENGTH = 30f;

	static void enemy_records(List<KeyValuePair<int, string>> records)
	{
		records.Add(new KeyValuePair<int, string>(ENEMY_AI_RESOURCE_ID, "AI/Enemy_1x1"));
		records.Add(new KeyValuePair<int, string>(BOSS_SLIME_4X3_RESOURCE_ID, "WorldObjects/BossSlime_4x3"));
		records.Add(new KeyValuePair<int, string>(BOSS_SLIME_AI_RESOURCE_ID, "AI/BossSlime"));
		records.Add(new KeyValuePair<int, string>(PROJECTILE_SLIME_SPIT_RESOURCE_ID, "Projectiles/SlimeSpit"));
		records.Add(new KeyValuePair<int, string>(AIR_JET_1X1_RESOURCE_ID, "WorldObjects/AirJet_1x1"));
		records.Add(new KeyValuePair<int, string>(AIR_JET_MESH_RESOURCE_ID, "Meshes/AirJet"));
		records.Add(new KeyValuePair<int, string>(ENEMY_MESH_RESOURCE_ID, "Meshes/Enemy"));
	}

	// The enemies' AI in the default kingdom's behaviours (an enemy idles, then fires at the paddle while a ball is in play or
	// walks its patrol), the slime boss (it spits slime at the paddle, which slows it), and the air jet with its wind.
	static void enemy_prefabs()
	{
		Transform behaviours = Resources.Load<GameObject>("Kingdoms/DefaultBehaviours").transform;
		// The enemy fires Turret_00's projectile, the one that stuns.
		enemy_patrol(ai_state_machine("AI/Enemy_1x1", WorldObjectType.Enemy, ProjectileType.Turret_00));
		ai_definition(behaviours, WorldObjectType.Enemy, Footprint._1x1, Vitality.One, ENEMY_AI_RESOURCE_ID);
		// Both of the enemy's vitalities run the same AI.
		ai_definition(behaviours, WorldObjectType.Enemy, Footprint._1x1, Vitality.Two, ENEMY_AI_RESOURCE_ID);

		Transform visuals = Resources.Load<GameObject>("Kingdoms/DefaultVisuals").transform;
		JsonUtility.FromJsonOverwrite(string.Format("{{\"m_boss_slime\":{{\"m_id\":{0}}},\"m_air_jet_1x1\":{{\"m_id\":{1}}}}}", BOSS_SLIME_4X3_RESOURCE_ID, AIR_JET_1X1_RESOURCE_ID),
			MonoBehaviourSingleton<WorldObjectManager>.Instance);
		// The 4x3 footprint gives a collider 4 cells by 3. Absorbing is off: radius and chance are
		// 0.
		world_object_prefab<WorldObjectBossSlime>("WorldObjects/BossSlime_4x3", Footprint._4x3, "{\"m_spawnable_data\":[],\"m_points_spawn_search\":[],\"m_minion_spawner\":{}," +
			"\"m_absorb_radius\":{\"m_value_easy\":0,\"m_value_hard\":0},\"m_absorb_chance\":{\"m_value_easy\":0,\"m_value_hard\":0},\"m_absorb_cooldown\":{\"m_value_easy\":1,\"m_value_hard\":1}}");
		// BOSS_SLIME_VITALITY is Six, so visual_definition loads six sprites, one per hit point.
		visual_definition(visuals, WorldObjectType.BossSlime, Footprint._4x3, BOSS_SLIME_VITALITY);
		ai_state_machine("AI/BossSlime", WorldObjectType.BossSlime, ProjectileType.SlimeSpit);
		ai_definition(behaviours, WorldObjectType.BossSlime, Footprint._4x3, BOSS_SLIME_VITALITY, BOSS_SLIME_AI_RESOURCE_ID);
		// The spit slows the paddle as Turret_01's projectile does. Its entry is appended, so the
		// other entries stay.
		projectile_prefab("Projectiles/SlimeSpit", StatusEffectSource.Slime, SLOW_EFFECT_VALUE);
		append_entry(MonoBehaviourSingleton<ProjectileManager>.Instance, "m_resource_ids",
			string.Format("{{\"m_resource_id\":{{\"m_id\":{0}}},\"m_projectile_type\":{1}}}", PROJECTILE_SLIME_SPIT_RESOURCE_ID, (int)ProjectileType.SlimeSpit));

		air_jet_prefab("WorldObjects/AirJet_1x1");
		air_jet_visual_definition(visuals);
		boss_health_widget();
		boss_level_celebration();
	}

	// The celebration of a won boss level: its explosions, as for a destroy-all level.
	static void boss_level_celebration()
	{
		LevelCelebration celebration = MonoBehaviourSingleton<LevelManager>.Instance.GetComponentInChildren<LevelCelebration>(true);
		List<string> explosion_loot = new List<string>();
		for (int i = 0; i < LEVEL_CELEBRATION_EXPLOSIONS; i++)
		{
			explosion_loot.Add(string.Format("{{\"m_loot_table_variant\":{0},\"m_radius\":1,\"m_path_duration\":0.5,\"m_spawn_delay\":0.1,\"m_count_min\":1,\"m_count_max\":3}}",
				(int)LootTableVariant.Celebration_Explosion_A + i));
		}
		// Adds a second explosion option, for boss levels; the destroy-all one stays.
		append_entry(celebration, "m_explosion_options", string.Format("{{\"m_level_type\":{0},\"m_delay\":0.3,\"m_loot_options\":[{1}]}}",
			(int)LevelType.DestroyBoss, string.Join(",", explosion_loot)));
	}

	// The boss's health on HUDTop in a boss level: a row of pips, each a frame with its coloured fill.
	static void boss_health_widget()
	{
		WidgetObjectiveBoss widget = loaded_ui_prefab<HUDTop>().GetComponentInChildren<WidgetObjectiveBoss>(true);
		foreach (string pip in new[] { "m_pip_left", "m_pip_center", "m_pip_right" })
		{
			child(widget.transform.Find(pip), "Fill").AddComponent<UISprite>();
		}
		JsonUtility.FromJsonOverwrite("{\"m_percent_low\":0.25,\"m_percent_mid\":0.5,\"m_pip_width_center\":20,\"m_pip_width_end\":24}", widget);
	}

	// Which AI state machine an enemy of a type, footprint and vitality runs.
	static void ai_definition(Transform behaviours, WorldObjectType type, Footprint footprint, Vitality vitality, int resource_id)
	{
		WorldObjectAIDefinition definition = child(behaviours, string.Format("{0}{1}_{2}", type, footprint, vitality)).AddComponent<WorldObjectAIDefinition>();
		// A single variant whose AI variant is -1.
		JsonUtility.FromJsonOverwrite(string.Format("{{\"m_world_object_type\":{0},\"m_footprint\":{1},\"m_vitality\":{2},\"m_variants\":[{{\"m_resource_id\":{{\"m_id\":{3}}},\"m_ai_variant\":-1}}]}}",
			(int)type, (int)footprint, (int)vitality, resource_id), definition);
	}

	// An AI in its plainest form: it idles, then (when its cooldown is over and a ball is in play) launches a projectile at the
	// paddle, then idles again. Its states have no animations: each lasts its own duration.
	static AIStateMachine ai_state_machine(string path, WorldObjectType type, ProjectileType projectile_type)
	{
		GameObject go = new GameObject("AIStateMachine");
		Resources.Register(path, go);
		AIStateMachine machine = go.AddComponent<AIStateMachine>();
		// The machine starts in Idle.
		JsonUtility.FromJsonOverwrite(string.Format("{{\"m_ai_state_starting\":{0},\"m_world_object_type\":{1}}}", (int)AIStateType.Idle, (int)type), machine);
		string cooldown = ENEMY_ATTACK_COOLDOWN.ToString(System.Globalization.CultureInfo.InvariantCulture);
		// Idle lasts 0.5 s with no cooldown and has one branch, to LaunchProjectile.
		ai_state<AIStateBase>(go.transform, "Idle", string.Format("{{\"m_state_type\":{0},\"m_state_branches\":[{{\"m_weight\":{{\"m_value_easy\":1,\"m_value_hard\":1}},\"m_state_type\":{1}}}]," +
			"\"m_duration\":{{\"m_value_easy\":0.5,\"m_value_hard\":0.5}},\"m_cooldown_time_min\":{{\"m_value_easy\":0,\"m_value_hard\":0}},\"m_cooldown_time_max\":{{\"m_value_easy\":0,\"m_value_hard\":0}}}}",
			(int)AIStateType.Idle, (int)AIStateType.LaunchProjectile));
		GameObject launch = child(go.transform, "LaunchProjectile");
		// Fired directly at the player at speed 8; the status effect lasts 2 s.
		JsonUtility.FromJsonOverwrite(string.Format("{{\"m_projectile_type\":{0},\"m_direction\":{1},\"m_projectile_target_type\":{2},\"m_homing_type\":-1,\"m_target_world_object_types\":[],\"m_target_cells\":[]," +
			"\"m_launch_delay\":{{\"m_value_easy\":0,\"m_value_hard\":0}},\"m_projectile_speed\":{{\"m_value_easy\":8,\"m_value_hard\":8}},\"m_status_effect_duration\":{{\"m_value_easy\":2,\"m_value_hard\":2}}}}",
			(int)projectile_type, (int)ProjectileDirection.Direct, (int)ProjectileTargetType.Player), launch.AddComponent<ProjectileLauncherData>());
		// With name null, the state goes on the launch object beside its ProjectileLauncherData.
		// It needs a ball in play, its cooldown (minimum and maximum alike) is
		// ENEMY_ATTACK_COOLDOWN, and it branches back to Idle.
		ai_state<AIStateProjectile>(launch.transform, null, string.Format("{{\"m_state_type\":{0},\"m_ball_must_be_in_play\":true,\"m_state_branches\":[{{\"m_weight\":{{\"m_value_easy\":1,\"m_value_hard\":1}},\"m_state_type\":{1}}}]," +
			"\"m_duration\":{{\"m_value_easy\":0.5,\"m_value_hard\":0.5}},\"m_cooldown_time_min\":{{\"m_value_easy\":{2},\"m_value_hard\":{2}}},\"m_cooldown_time_max\":{{\"m_value_easy\":{2},\"m_value_hard\":{2}}}}}",
			(int)AIStateType.LaunchProjectile, (int)AIStateType.Idle, cooldown));
		return machine;
	}

	// An enemy's animated mesh, with the clip it walks to; and the patrol its AI's idle branches to now and then: it walks, a cell
	// at a time, to the next of the waypoints its level gives it (with none, it stays).
	static void enemy_patrol(AIStateMachine machine)
	{
		GameObject mesh = new GameObject("EnemyMesh");
		Resources.Register("Meshes/Enemy", mesh);
		// The walk clip is added to the mesh's own Animation.
		AnimationClip walk = animation_clip(add<MeshAnimated>(mesh).Animation, "Walk");

		GameObject moving = child(machine.transform, "Moving");
		AnimationControllerSimple walking = add<AnimationControllerSimple>(moving, "{\"m_clip_animation\":" + reference(walk) + ",\"m_is_clip_movement\":true}");
		// Moving has no duration of its own, ENEMY_MOVE_SPEED 2 and a cooldown of
		// ENEMY_PATROL_COOLDOWN 2, and it branches back to Idle. InvariantCulture keeps the
		// numbers in JSON form.
		ai_state<AIStateMovement>(moving.transform, null, string.Format(System.Globalization.CultureInfo.InvariantCulture,
			"{{\"m_state_type\":{0},\"m_move_type\":{1},\"m_move_speed\":{{\"m_value_easy\":{2},\"m_value_hard\":{2}}},\"m_animation_controller_active\":{3}," +
			"\"m_state_branches\":[{{\"m_weight\":{{\"m_value_easy\":1,\"m_value_hard\":1}},\"m_state_type\":{4}}}],\"m_duration\":{{\"m_value_easy\":0,\"m_value_hard\":0}}," +
			"\"m_cooldown_time_min\":{{\"m_value_easy\":{5},\"m_value_hard\":{5}}},\"m_cooldown_time_max\":{{\"m_value_easy\":{5},\"m_value_hard\":{5}}}}}",
			(int)AIStateType.Moving, (int)MovementType.Patrol, ENEMY_MOVE_SPEED, reference(walking), (int)AIStateType.Idle, ENEMY_PATROL_COOLDOWN));
		// Idle now has two branches, LaunchProjectile and Moving, of weight 1 each, so they weigh
		// the same.
		append_entry(machine.transform.Find("Idle").GetComponent<AIStateBase>(), "m_state_branches",
			string.Format("{{\"m_weight\":{{\"m_value_easy\":1,\"m_value_hard\":1}},\"m_state_type\":{0}}}", (int)AIStateType.Moving));
	}

	// A state of an AI: its values only (its animation controllers stay empty: the state plays none).
	static T ai_state<T>(Transform parent, string name, string json) where T : AIStateBase
	{
		// With no name, the state goes on the parent's own object.
		GameObject go = name != null ? child(parent, name) : parent.gameObject;
		T state = go.AddComponent<T>();
		// The sound list is set empty first. The state's own JSON after it changes the list only
		// if it names it.
		JsonUtility.FromJsonOverwrite("{\"m_sound_effect_controllers\":[]}", state);
		JsonUtility.FromJsonOverwrite(json, state);
		return state;
	}

	// The air jet: the jet's block, and its wind, a trigger laid over the cells in front of it, which pushes the balls in it.
	static WorldObjectAirJet air_jet_prefab(string path)
	{
		GameObject go = new GameObject("WorldObjectAirJet");
		Resources.Register(path, go);
		go.layer = LayerDefinitions.WorldObject;
		// The jet's block is one cell square.
		go.AddComponent<BoxCollider2D>().size = new Vector2(Cell.SIZE, Cell.SIZE);
		child(go.transform, "Sprite").AddComponent<SpriteRenderer>();
		GameObject wind = child(go.transform, "AirJet");
		BoxCollider2D trigger = wind.AddComponent<BoxCollider2D>();
		trigger.isTrigger = true;
		AirJet air_jet = add<AirJet>(wind, "{\"m_collider\":" + reference(trigger) + "}");
		// Added directly, not through add. The JSON sets its references first, then
		// bind_placeholders fills only what is still empty, so m_air_jet keeps the wind's AirJet.
		WorldObjectAirJet world_object = go.AddComponent<WorldObjectAirJet>();
		JsonUtility.FromJsonOverwrite(string.Format(System.Globalization.CultureInfo.InvariantCulture,
			"{{\"m_footprint\":{0},\"m_range\":{1},\"m_wind_strength\":{{\"m_value_easy\":{2},\"m_value_hard\":{2}}},\"m_air_jet\":{3}}}",
			(int)Footprint._1x1, AIR_JET_RANGE, AIR_JET_WIND_STRENGTH, reference(air_jet)), world_object);
		bind_placeholders(world_object, 0);
		return world_object;
	}

	// The air jet's looks: its sprite, and its mesh, which holds a wind visual for each length the jet may blow over.
	static void air_jet_visual_definition(Transform visuals)
	{
		GameObject mesh = new GameObject("AirJetMesh");
		Resources.Register("Meshes/AirJet", mesh);
		// One wind visual per length from 1 to AIR_JET_RANGE, so 8 in all.
		for (int length = 1; length <= AIR_JET_RANGE; length++)
		{
			add<VisualEffectAirJet>(child(mesh.transform, "Wind" + length), "{\"m_air_jet_length\":" + length + "}");
		}
		Sprite sprite = Resources.Load<Sprite>("Sprites/AirJet_1x1_HP1");
		WorldObjectVisualDefinition definition = child(visuals, "AirJet_1x1_Invulnerable").AddComponent<WorldObjectVisualDefinition>();
		// A single mapping at hp threshold 0, with the air jet's mesh and sprite, for the
		// invulnerable vitality.
		JsonUtility.FromJsonOverwrite(string.Format("{{\"m_world_object_type\":{0},\"m_footprint\":{1},\"m_vitality\":{2},\"m_variants\":[{{\"m_variant\":0,\"m_mappings\":[" +
			"{{\"m_hp_threshold\":0,\"m_mesh_id\":{{\"m_id\":{3}}},\"m_sprite\":{4}}}]}}]}}",
			(int)WorldObjectType.AirJet, (int)Footprint._1x1, (int)Vitality.Invulnerable, AIR_JET_MESH_RESOURCE_ID, reference(sprite)), definition);
	}

	#endregion
}
