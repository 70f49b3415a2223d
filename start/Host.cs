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
		GameObject go = new GameObject(name);
		go.SetActive(false);
		if (parent != null)
		{
			go.transform.SetParent(parent, false);
		}
		T component = add<T>(go, json);
		go.SetActive(activate);
		return component;
	}

	/// <summary>
	/// Adds a component to an object, binds placeholders to its empty references and sets its inspector values.
	/// </summary>
	public static T add<T>(GameObject go, string json = null) where T : Component
	{
		T component = go.AddComponent<T>();
		bind_placeholders(component, 0);
		if (json != null)
		{
			JsonUtility.FromJsonOverwrite(json, component);
		}
		return component;
	}

	/// <summary>
	/// A prefab registered under a Resources path, with its component and placeholders.
	/// </summary>
	public static T prefab<T>(string path, string json = null) where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name);
		Resources.Register(path, go);
		return add<T>(go, json);
	}

	// The placeholder a prefab holds for each empty reference: a child object with the widget or component the field names.
	static void bind_placeholders(Component component, int depth)
	{
		for (Type type = component.GetType(); type != null && type.Assembly != typeof(MonoBehaviour).Assembly; type = type.BaseType)
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				bool serialized = (field.IsPublic || field.IsDefined(typeof(SerializeField), true)) && !field.IsNotSerialized;
				if (!serialized || field.GetValue(component) as UnityEngine.Object != null)
				{
					continue;
				}
				object placeholder = make_placeholder(field.FieldType, field.Name, component.transform, depth);
				if (placeholder != null)
				{
					field.SetValue(component, placeholder);
				}
			}
		}
	}

	static object make_placeholder(Type type, string name, Transform parent, int depth)
	{
		if (type == typeof(GameObject))
		{
			return child(parent, name);
		}
		if (type == typeof(Transform))
		{
			return child(parent, name).transform;
		}
		if (!typeof(Component).IsAssignableFrom(type) || depth > 2)
		{
			return null;
		}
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
		return typeof(UIPrefabReferences).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
			.Where(f => f.FieldType == typeof(ResourceID)).ToList();
	}

	static string normalized(string name)
	{
		return name.Replace("m_", "").Replace("_", "").ToLowerInvariant();
	}

	/// <summary>
	/// The prefab UIPrefabReferences loads for a UI type, registered with its component and placeholders.
	/// </summary>
	public static T ui_prefab<T>(string json = null) where T : Component
	{
		FieldInfo field = ui_prefab_fields().First(f => normalized(f.Name) == typeof(T).Name.ToLowerInvariant());
		return prefab<T>(UI_PREFAB_PATH + field.Name, json);
	}

	// ResourceRecords (the asset that maps resource ids to Resources paths) and UIPrefabReferences' ids.
	public static void register_resource_records(IEnumerable<KeyValuePair<int, string>> records)
	{
		ResourceRecords resource_records = ScriptableObject.CreateInstance<ResourceRecords>();
		string entries = string.Join(",", records.Select(r => string.Format("{{\"m_id\":{0},\"m_path\":\"{1}\",\"m_file_extension\":\".prefab\"}}", r.Key, r.Value)));
		JsonUtility.FromJsonOverwrite("{\"m_resources\":[" + entries + "]}", resource_records);
		Resources.Register("ResourceRecords", resource_records);
	}

	static string ui_prefab_ids(List<KeyValuePair<int, string>> records)
	{
		List<string> ids = new List<string>();
		foreach (FieldInfo field in ui_prefab_fields())
		{
			int id = records.Count + 1;
			records.Add(new KeyValuePair<int, string>(id, UI_PREFAB_PATH + field.Name));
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
		List<KeyValuePair<int, string>> records = new List<KeyValuePair<int, string>>();
		string prefab_ids = ui_prefab_ids(records);
		for (int i = 0; i < LEVEL_COUNT; i++)
		{
			records.Add(new KeyValuePair<int, string>(LEVEL_RESOURCE_ID_BASE + i, level_path(i)));
		}
		register_resource_records(records);

		ui_prefab<HUDBottom>();
		ui_prefab<HUDTop>();
		ui_prefab<Toaster>();
		ui_prefab<ScreenLogin>();
		prefab<GCFacebookManager>("GCFacebook");

		Camera camera = create<Camera>("Main Camera", "{\"m_orthographic\":true}");
		camera.tag = "MainCamera";

		create<SessionManager>("SessionManager");
		create<ResourceManager>("ResourceManager");
		create<UIPrefabReferences>("UIPrefabReferences", prefab_ids);
		create<UIManager>("UIManager");
		create<ScreenManager>("ScreenManager");
		create<PopupManager>("PopupManager");
		create<TutorialManager>("TutorialManager");
		create<FlyoffManager>("FlyoffManager");
		create<InputHandler>("InputHandler");
		create<SoundManager>("SoundManager");
		create<AdManager>("AdManager");
		create<GameMetrics>("GameMetrics");
		create<SocialManager>("SocialManager");
		create<ProductManager>("ProductManager");
		create<KingdomManager>("KingdomManager", kingdoms_json());
		create<DynamicDifficultyManager>("DynamicDifficultyManager");
		create<LevelManager>("LevelManager", levels_json());
		create_player_resources();

		Main main = create<Main>("Main", null, null, false);
		main.gameObject.SetActive(true);
		return main;
	}

	/// <summary>The number of levels of the boot scene's one kingdom.</summary>
	public const int LEVEL_COUNT = 10;

	/// <summary>The resource id of the first level's prefab; the others follow.</summary>
	public const int LEVEL_RESOURCE_ID_BASE = 1000;

	public static string level_path(int index)
	{
		return string.Format("Levels/Level_{0:000}", index + 1);
	}

	// The levels LevelManager lists, in the plainest form: destroy-all levels of the one kingdom, each with its prefab's id.
	static string levels_json()
	{
		List<string> levels = new List<string>();
		for (int i = 0; i < LEVEL_COUNT; i++)
		{
			levels.Add(string.Format("{{\"m_unique_id\":\"Level_{0:000}\",\"m_level_type\":0,\"m_default_index\":{1},\"m_par\":3,\"m_resource_id\":{{\"m_id\":{2}}}}}", i + 1, i, LEVEL_RESOURCE_ID_BASE + i));
		}
		return "{\"m_level_definitions\":[" + string.Join(",", levels) + "]}";
	}

	static string kingdoms_json()
	{
		return string.Format("{{\"m_kingdom_definitions\":[{{\"m_index\":0,\"m_kingdom_type\":{0},\"m_num_levels\":{1}}}]}}", (int)KingdomType.Meadow, LEVEL_COUNT);
	}

	// PlayerResourceManager and the PlayerResource children it reads: one per resource the game keeps.
	static void create_player_resources()
	{
		PlayerResourceManager manager = create<PlayerResourceManager>("PlayerResourceManager", null, null, false);
		foreach (PlayerResourceType type in Enum.GetValues(typeof(PlayerResourceType)).Cast<PlayerResourceType>().Distinct())
		{
			if (type == PlayerResourceType.Invalid || type == PlayerResourceType.PowerUpInvalid)
			{
				continue;
			}
			string json = string.Format("{{\"m_player_resource_type\":{0},\"m_save_key_id\":\"{1}\"}}", (int)type, type);
			create<PlayerResource>(type.ToString(), json, manager.transform);
		}
		manager.gameObject.SetActive(true);
	}

	#endregion
}
