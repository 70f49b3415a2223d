// Stand-in for the Unity engine: serialization as Unity leaves it. A script's serialized fields (public or [SerializeField],
// not [NonSerialized]) of List, array and [Serializable] class types are never null once it is added or instantiated;
// Instantiate deep-clones an object's hierarchy with its components and their field values, remapping references inside the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Per type and cached, serialized_fields picks the fields of game classes and engine_fields
	/// the state of engine classes; apply_defaults uses the first to fill null Lists, arrays and
	/// serializable classes. instantiate first makes a bare clone of each object and live component
	/// in the source hierarchy and records every original-to-clone pair in one map. It then links
	/// the clone transforms and copies field values through copy_fields, whose copy_value swaps any
	/// mapped reference for its clone. Last, it places the root and activates the clones so they
	/// get Awake and OnEnable.
	/// </summary>
	internal static class Serialization
	{
		/// <summary>
		/// Nesting of serializable classes stops past depth 7 here, both for defaults and for
		/// cloning, whereas Unity's serialization depth limit is 10.
		/// </summary>
		const int MAX_DEPTH = 7;
		static readonly Dictionary<Type, FieldInfo[]> s_serialized_fields = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<Type, FieldInfo[]> s_all_fields = new Dictionary<Type, FieldInfo[]>();

		static bool is_engine_type(Type type) { return type.Assembly == typeof(Object).Assembly; }

		// A new instance as Unity's deserializer makes one: through the parameterless constructor where there is one.
		internal static object create_instance(Type type)
		{
			if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				return Activator.CreateInstance(type, true);
			}
			return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
		}

		// The fields Unity serializes on a game type, down to the engine's base classes.
		internal static FieldInfo[] serialized_fields(Type type)
		{
			FieldInfo[] fields;
			if (s_serialized_fields.TryGetValue(type, out fields)) return fields;
			List<FieldInfo> result = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && !is_engine_type(t); t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (field.IsInitOnly || field.IsNotSerialized) continue;
					if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), true)) continue;
					if (!is_serializable_type(field.FieldType)) continue;
					result.Add(field);
				}
			}
			s_serialized_fields[type] = fields = result.ToArray();
			return fields;
		}

		// Every instance field of an engine type (its state), less the ones marked [NonSerialized].
		static FieldInfo[] engine_fields(Type type)
		{
			FieldInfo[] fields;
			if (s_all_fields.TryGetValue(type, out fields)) return fields;
			List<FieldInfo> result = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				if (!is_engine_type(t)) continue;
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!field.IsNotSerialized && !field.IsInitOnly) result.Add(field);
				}
			}
			s_all_fields[type] = fields = result.ToArray();
			return fields;
		}

		internal static bool is_serializable_type(Type type)
		{
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
			// Nested containers, such as an array of arrays or a List of Lists, pass these checks
			// whenever the innermost type does, whereas Unity serializes neither jagged arrays nor
			// nested containers.
			if (type.IsArray) return type.GetArrayRank() == 1 && is_serializable_type(type.GetElementType());
			if (type.IsGenericType) return type.GetGenericTypeDefinition() == typeof(List<>) && is_serializable_type(type.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(type) || type.IsInterface || type.IsAbstract || type == typeof(object)) return false;
			if (is_engine_type(type)) return true;
			return type.IsSerializable && !typeof(IDictionary).IsAssignableFrom(type) && type.Namespace?.StartsWith("System") != true;
		}

		static bool is_serializable_class(Type type)
		{
			return type.IsClass && type != typeof(string) && !type.IsArray && !type.IsGenericType && !typeof(Object).IsAssignableFrom(type) && is_serializable_type(type);
		}

		#region Defaults
		internal static void apply_defaults(object target) { apply_defaults(target, 0); }

		static void apply_defaults(object target, int depth)
		{
			if (depth > MAX_DEPTH || is_engine_type(target.GetType())) return;
			foreach (FieldInfo field in serialized_fields(target.GetType()))
			{
				Type type = field.FieldType;
				object value = field.GetValue(target);
				if (value == null)
				{
					if (type.IsArray) value = Array.CreateInstance(type.GetElementType(), 0);
					else if (type.IsGenericType) value = Activator.CreateInstance(type);
					else if (is_serializable_class(type)) value = create_instance(type);
					else continue;
					field.SetValue(target, value);
				}
				if (is_serializable_class(type) && !is_engine_type(type)) apply_defaults(value, depth + 1);
			}
		}
		#endregion

		#region Cloning
		// Copies the field values of a component or serializable object onto its clone, remapping objects inside the clone.
		internal static void copy_fields(object source, object target, Dictionary<Object, Object> map, int depth)
		{
			Type type = source.GetType();
			if (target is Component && is_engine_type(type))
			{
				foreach (FieldInfo field in engine_fields(type)) field.SetValue(target, copy_value(field.GetValue(source), map, depth, true));
			}
			if (!is_engine_type(type))
			{
				foreach (FieldInfo field in serialized_fields(type)) field.SetValue(target, copy_value(field.GetValue(source), map, depth, false));
			}
			else if (!(target is Component))
			{
				foreach (FieldInfo field in engine_fields(type)) field.SetValue(target, copy_value(field.GetValue(source), map, depth, true));
			}
		}

		static object copy_value(object value, Dictionary<Object, Object> map, int depth, bool engine)
		{
			if (value == null) return null;
			Object obj = value as Object;
			if (obj != null || value is Object)
			{
				Object mapped;
				return obj != null && map.TryGetValue(obj, out mapped) ? mapped : value;
			}
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string) return value;
			if (depth > MAX_DEPTH) return engine ? value : null;
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(copy_value(array.GetValue(i), map, depth + 1, engine), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value) list.Add(copy_value(item, map, depth + 1, engine));
				return list;
			}
			if (type.IsValueType)
			{
				if (is_engine_type(type)) return value;
				object boxed = Activator.CreateInstance(type);
				copy_fields(value, boxed, map, depth + 1);
				return boxed;
			}
			if (!is_engine_type(type) && is_serializable_class(type))
			{
				object copy = create_instance(type);
				copy_fields(value, copy, map, depth + 1);
				return copy;
			}
			return value;
		}

		internal static Object instantiate(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool world_space)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source_root = original is GameObject ? (GameObject)original : original is Component ? ((Component)original).gameObject : null;
			if (source_root == null)
			{
				Object asset = (Object)Activator.CreateInstance(original.GetType(), true);
				copy_fields(original, asset, new Dictionary<Object, Object>(), 0);
				asset.name = original.name + "(Clone)";
				return asset;
			}

			// The bare objects first, so that every reference inside the clone can be remapped.
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<GameObject> sources = source_root.hierarchy();
			List<GameObject> clones = new List<GameObject>();
			foreach (GameObject source in sources)
			{
				GameObject clone = GameObject.create_bare(source == source_root ? source.name + "(Clone)" : source.name, source.m_active_self);
				clone.m_is_asset = true;
				clone.layer = source.layer;
				clone.tag = source.tag;
				map[source] = clone;
				map[source.transform] = clone.transform;
				clones.Add(clone);
				foreach (Component component in source.m_components)
				{
					if (component is Transform || component.m_destroyed) continue;
					Component copy = (Component)Activator.CreateInstance(component.GetType(), true);
					copy.m_game_object = clone;
					clone.m_components.Add(copy);
					map[component] = copy;
				}
			}
			for (int i = 0; i < sources.Count; i++)
			{
				Transform source_transform = sources[i].transform;
				Transform clone_transform = clones[i].transform;
				if (i > 0)
				{
					Transform clone_parent = (Transform)map[source_transform.parent];
					clone_transform.m_parent = clone_parent;
					clone_parent.m_children.Add(clone_transform);
				}
				clone_transform.localPosition = source_transform.localPosition;
				clone_transform.localRotation = source_transform.localRotation;
				clone_transform.localScale = source_transform.localScale;
			}
			foreach (KeyValuePair<Object, Object> pair in map.ToList())
			{
				if (pair.Key is Component && !(pair.Key is Transform))
				{
					copy_fields(pair.Key, pair.Value, map, 0);
					Behaviour source_behaviour = pair.Key as Behaviour;
					if (source_behaviour != null) ((Behaviour)pair.Value).set_enabled_silently(source_behaviour.enabled);
					apply_defaults(pair.Value);
				}
			}

			GameObject root = clones[0];
			Transform root_transform = root.transform;
			Transform source_root_transform = source_root.transform;
			if (parent != null)
			{
				root_transform.m_parent = parent;
				parent.m_children.Add(root_transform);
				if (position == null && world_space)
				{
					root_transform.position = source_root_transform.position;
					root_transform.rotation = source_root_transform.rotation;
				}
			}
			else
			{
				root_transform.position = source_root_transform.position;
				root_transform.rotation = source_root_transform.rotation;
			}
			if (position != null) root_transform.position = position.Value;
			if (rotation != null) root_transform.rotation = rotation.Value;

			// Now it is in the scene: Awake and OnEnable, parents first, as Unity does.
			List<bool> was_active = clones.Select(c => false).ToList();
			root.m_is_asset = false;
			foreach (GameObject clone in clones) clone.m_is_asset = false;
			GameObject.apply_activation_changes(clones, was_active);
			return map[original];
		}
		#endregion
	}
}
