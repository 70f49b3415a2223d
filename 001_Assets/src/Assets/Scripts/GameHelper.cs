/*
 * Static helpers and extension methods for Unity scenes: a name-keyed registry for creating single
 * instances of a component, hierarchy searches that collect and name-sort components, destroy
 * calls that switch between play mode and edit mode, nearest-object picking, coroutine timers,
 * screen and world conversions, and small list utilities. Most methods stand alone. The exception
 * is s_instantiated_singletons, which instantiate_singleton reads and prunes on every call. The
 * pause-aware coroutines and the screen conversions depend on Main and UICamera, so they need a
 * running scene that has both cameras.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



public static class GameHelper
{
    // Constants
    private const float RAY_CAST_DISTANCE = 100.0f;
    /// <summary>
    /// Hour passed to MathHelper.floor_to_time when a date is turned into a check-in date.
    /// </summary>
    private const int DATE_REFRESH_HOUR = 11;

    
    // Functions
    private static Dictionary<string, MonoBehaviour> s_instantiated_singletons = new Dictionary<string, MonoBehaviour>();

    public static T instantiate_singleton<T>(T script) where T : MonoBehaviour
    {
        // Uses the script's own GameObject as the prefab to copy.
        return instantiate_singleton<T>(script.gameObject);
    }

    /// <summary>
    /// Creates one T unless a live registry entry of exactly type T already exists, in which case
    /// it logs an error and returns null. A subclass of T does not count as a duplicate.
    /// </summary>
    public static T instantiate_singleton<T>(GameObject prefab) where T : MonoBehaviour
    {
        // cleanup MonoBehaviours that have gone out of scope
        List<string> removal_keys = new List<string>();
        // Dead keys are gathered and removed after the loop, because a Dictionary cannot be
        // changed while it is being enumerated.
        foreach (KeyValuePair<string, MonoBehaviour> pair in s_instantiated_singletons)
        {
            if (pair.Value == null)
            {
                removal_keys.Add(pair.Key);
            }
            else if (pair.Value.GetType() == typeof(T))
            {
                Debug.LogError("Duplicate Instantiation Detected! " + pair.Key);
                return null;
            }
        }
        foreach (string key in removal_keys)
        {
            s_instantiated_singletons.Remove(key);
        }

        // null is a special case - this allows us to instantiate a specific component without an actual prefab
        T component = null;

        GameObject game_object = null;
        if (prefab == null)
        {
            game_object = new GameObject();
            component = game_object.AddComponent<T>();
        }
        else
        {
            // A copy of a prefab that has no T still gets registered, but with a null value, and
            // that entry is swept out on the next call.
            game_object = UnityEngine.Object.Instantiate(prefab) as GameObject;
            component = game_object.GetComponent<T>();
        }

        if (game_object != null)
        {
            // Unity names copies "Name(Clone)"; the suffix is removed so the registry key and the
            // scene name match the prefab name. Two different prefabs with the same name share one
            // key, and the later one overwrites the earlier.
            game_object.name = game_object.name.Replace("(Clone)", null);
            s_instantiated_singletons[game_object.name] = component;
        }

        return component;
    }

    public static T[] get_sorted_component_list<T>(this MonoBehaviour script, bool include_inactive = false) where T : Component
    {
        return get_sorted_component_list<T>(script.gameObject, include_inactive);
    }

    /// <summary>
    /// GetComponentsInChildren also includes obj itself. Components are ordered by GameObject name.
    /// Array.Sort is not stable, so components on objects with equal names can come back in any
    /// order.
    /// </summary>
    public static T[] get_sorted_component_list<T>(this GameObject obj, bool include_inactive = false) where T : Component
    {
        T[] children = obj.GetComponentsInChildren<T>(include_inactive);
        Array.Sort(children, (x, y) => x.name.CompareTo(y.name));
        return children;
    }

    public static T[] get_components_in_direct_children<T>(this MonoBehaviour script, bool include_inactive = false) where T : Component
    {
        return get_components_in_direct_children<T>(script.transform, include_inactive);
    }

    /// <summary>
    /// Looks only one level down, and takes at most the first T on each child; for example, a child
    /// with two colliders adds only one of them. Children whose own active flag is off are skipped
    /// unless include_inactive is set.
    /// </summary>
    public static T[] get_components_in_direct_children<T>(this Transform transform, bool include_inactive = false) where T : Component
    {
        List<T> components = new List<T>(transform.childCount);

        foreach (Transform child in transform)
        {
            // get each immediate child of this transform...
            
            if (child == transform) continue; // ignore ourself
            if (!child.gameObject.activeSelf && !include_inactive) continue; // ignore disabled children

            T component = child.GetComponent<T>(); // store the first type of T found on each child

            // store that component into the list
            if (component != null) components.Add(component);
        }

        // return the list of components
        return components.ToArray();
    }

    public static T[] get_sorted_components_in_direct_children<T>(this MonoBehaviour script, bool include_inactive = false) where T : Component
    {
        return get_sorted_components_in_direct_children<T>(script.transform, include_inactive);
    }

    /// <summary>
    /// Same result as get_components_in_direct_children, sorted by GameObject name.
    /// </summary>
    public static T[] get_sorted_components_in_direct_children<T>(this Transform transform, bool include_inactive = false) where T : Component
    {
        T[] components = get_components_in_direct_children<T>(transform, include_inactive);
        
        // alphabetize the results
        Array.Sort(components, (x, y) => x.name.CompareTo(y.name));

        // return the list of sorted components
        return components;
    }

    public static T[] get_sorted_components_in_children<T>(this MonoBehaviour script, int depth = 0, bool include_inactive = false) where T : Component
    {
        return get_sorted_components_in_children<T>(script.transform, depth, include_inactive);
    }

    /// <summary>
    /// Collects components exactly depth+1 levels below transform, not the levels in between. For
    /// example, depth 1 recurses into each child with depth 0, which returns that child's direct
    /// children, so the result holds only grandchildren.
    /// </summary>
    public static T[] get_sorted_components_in_children<T>(this Transform transform, int depth = 0, bool include_inactive = false) where T : Component
    {
        // if depth is 0, just get direct children of this transform
        if (depth == 0) return get_sorted_components_in_direct_children<T>(transform, include_inactive);

        List<T> list = new List<T>(transform.childCount);

        // get each immediate child of this transform...
        foreach (Transform child in transform)
        {
            if (child == transform) continue; // ignore ourself
            // An inactive child is skipped together with its whole subtree, so its descendants are
            // never searched even if they are active themselves.
            if (!child.gameObject.activeSelf && !include_inactive) continue; // ignore disabled children
            // get all the sorted components found via this child's children with depth - 1
            list.AddRange(get_sorted_components_in_children<T>(child, depth - 1, include_inactive));
        }

        // alphabetize the results
        list.Sort((x, y) => x.name.CompareTo(y.name));

        // return the list of sorted components
        return list.ToArray();
    }

    /// <summary>
    /// Sets enabled on every element; a null element would throw, because no element is checked.
    /// </summary>
    public static void set_enabled<T>(this IList<T> source, bool value) where T : MonoBehaviour
    {
        foreach (T comp in source)
        {
            comp.enabled = value;
        }
    }

    public static bool is_index_valid<T>(this IList<T> source, int index)
    {
        return (index >= 0 && index < source.Count);
    }

    /// <summary>
    /// The int overload of Random.Range excludes its upper bound, so the index falls in 0..Count-1.
    /// An empty list gives default(T).
    /// </summary>
    public static T get_random_entry<T>(this IList<T> source)
    {
        if (source.Count > 0)
        {
            return source[UnityEngine.Random.Range(0, source.Count)];
        }

        return default(T);
    }

    public static T first<T>(this IList<T> source)
    {
        if (source.Count > 0)
        {
            return source[0];
        }

        return default(T);
    }

    public static T last<T>(this IList<T> source)
    {
        if (source.Count > 0)
        {
            return source[source.Count - 1];
        }

        return default(T);
    }

    /// <summary>
    /// Removes and returns the last element. For value types, an empty list returns default(T),
    /// which cannot be told apart from a stored default value.
    /// </summary>
    public static T pop<T>(this IList<T> source)
    {
        if (source.Count > 0)
        {
            int index = source.Count - 1;
            T obj = source[index];
            source.RemoveAt(index);
            return obj;
        }

        return default(T);
    }

    /// <summary>
    /// Works bottom-up, visiting children before the object itself, and keeps only rendering and
    /// animation components plus the Transform.
    /// </summary>
    public static void strip_down_to_visual_only(GameObject obj)
    {
        if (obj == null) return;

        foreach (Transform child in obj.transform)
        {
            strip_down_to_visual_only(child.gameObject);
        }
        
        Component[] components = obj.GetComponents<Component>();
        foreach (Component component in components)
        {
            if (component is Transform) continue;
            if (component is MeshRenderer) continue;
            if (component is SpriteRenderer) continue;
            if (component is MeshFilter) continue;
            if (component is Animator) continue;
            if (component is Animation) continue;
            if (component is ParticleSystem) continue;

            // Destroy is deferred until the end of the frame, so components removed here may still
            // be returned by GetComponents later in the same frame.
            UnityEngine.Object.Destroy(component);
        }

        // destroy empty game objects if we can
        components = obj.GetComponents<Component>();
        // A Transform that is the only component left and has no children marks an empty object.
        if (components.Length == 1 && obj.transform.childCount == 0)
        {
            UnityEngine.Object.Destroy(obj);
        }
    }

	/// <summary>
	/// Children are copied into a list before any are destroyed, because in edit mode destroy uses
	/// DestroyImmediate. That would detach children while the transform is still being enumerated.
	/// </summary>
	public static void destroy_children(this Component parent)
	{
        List<GameObject> children = new List<GameObject>();

        foreach (Transform child in parent.transform)
        {
            children.Add(child.gameObject);
        }

        children.ForEach((child) =>
            {
                destroy(child);   
            });
	}

    /// <summary>
    /// Checks only direct children, and destroys each whole child GameObject that carries a T, not
    /// just the component.
    /// </summary>
    public static void destroy_children_with_component<T>(this Component parent) where T : Component
    {
        List<GameObject> children = new List<GameObject>();

        foreach (Transform child in parent.transform)
        {
            T component = child.GetComponent<T>();
            if (component != null)
            {
                children.Add(child.gameObject);
            }
        }

        children.ForEach((child) =>
            {
                destroy(child);
            });
    }

    /// <summary>
    /// Unity does not allow Destroy outside play mode, so editor-time calls use DestroyImmediate
    /// instead.
    /// </summary>
    public static void destroy(GameObject game_object)
    {
        if (game_object == null) return;

        if (Application.isPlaying)
        {
            UnityEngine.Object.Destroy(game_object);
        }
        else
        {
            UnityEngine.Object.DestroyImmediate(game_object);
        }
    }

    public static void destroy_component(Component component)
    {
        if (component == null) return;

        if (Application.isPlaying)
        {
            UnityEngine.Object.Destroy(component);
        }
        else
        {
            UnityEngine.Object.DestroyImmediate(component);
        }
    }

    /// <summary>
    /// Destroys the component's whole GameObject, unlike destroy_component, which removes only the
    /// component.
    /// </summary>
    public static void destroy_object(Component component)
    {
        if (component == null) return;

        destroy(component.gameObject);
    }

    /// <summary>
    /// Takes a child, and sets it to the parent.  This will clear out any position/rotation/scale information on the child.
    /// </summary>
    /// <param name="child">The child to parent</param>
    /// <param name="parent">The parent</param>
    /// <param name="preserve_local">Preserve this child's local position rotation scale after setting the parent</param>
    public static void add_child_to_parent(Transform child, Transform parent, bool preserve_local = false)
    {
        if (child.parent == parent) return;

        if (child != null && parent != null)
        {
            Vector3 local_pos = Vector3.zero;
            Quaternion local_rot = Quaternion.identity;
            Vector3 local_scale = Vector3.one;

            if (preserve_local)
            {
                local_pos = child.localPosition;
                local_rot = child.localRotation;
                local_scale = child.localScale;
            }

            // Assigning parent keeps the child's world transform. The local values are then
            // written explicitly, either the saved ones or the identity values.
            child.parent = parent;

            if (preserve_local)
            {
                child.localPosition = local_pos;
                child.localRotation = local_rot;
                child.localScale = local_scale;
            }
            else
            {
                // zero out local position/rotation/scale
                child.localPosition = Vector3.zero;
                child.localRotation = Quaternion.identity;
                child.localScale = Vector3.one;
            }
        }
    }

    /// <summary>
    /// Returns the nearest active item within max_distance, and a distance equal to max_distance
    /// still counts. Items that are null or inactive are skipped, and so are items without an
    /// enabled collider when use_collider is set. On a tie the earlier item wins because the
    /// comparison is strict. Returns null if nothing qualifies.
    /// </summary>
    public static T calculate_closest<T>(Vector3 origin, List<T> list, float max_distance = float.MaxValue, bool use_collider = false) where T : MonoBehaviour
    {
        float closest_distance = Mathf.Infinity;
        T closest_item = null;

        for (int i=0; i<list.Count; i++)
        {
            if (list[i] == null) continue;
            if (!list[i].gameObject.activeSelf) continue;
            
            if (use_collider)
            {
                if (list[i].collider == null || !list[i].collider.enabled) continue;
            }

            // With use_collider the distance is measured from the centre of the collider bounds
            // rather than from the transform pivot.
            float distance = Vector3.Distance(use_collider ? list[i].collider.bounds.center : list[i].transform.position, origin);
            if (distance > max_distance) continue;

            if (distance < closest_distance)
            {
                closest_distance = distance;
                closest_item = list[i];
            }
        }

        return closest_item;
    }

    /// <summary>
    /// Picks the item whose direction from origin makes the smallest angle with direction, limited
    /// to max_angle degrees and max_distance. It does not pick the nearest item. The default
    /// max_angle of 180 gives a cosine of -1, so every direction passes.
    /// </summary>
    public static T calculate_closest<T>(Vector3 origin, Vector3 direction, List<T> list, float max_distance=float.MaxValue, float max_angle=180.0f, bool use_collider=false) where T : MonoBehaviour
    {
        direction.Normalize();
        
        float angle_cos = Mathf.Cos(max_angle * Mathf.Deg2Rad);

        T closest_match = null;
        
        for (int i=0; i<list.Count; i++)
        {
            if (list[i] == null) continue;
            if (!list[i].gameObject.activeSelf) continue;
            
            if (use_collider)
            {
                if (list[i].collider == null || !list[i].collider.enabled) continue;
            }

            Vector3 pos = use_collider ? list[i].collider.bounds.center : list[i].transform.position;
            Vector3 item_direction = pos - origin;
            float item_distance = item_direction.magnitude;
            // Divides by the length to turn the offset into a unit vector, so the dot product
            // below equals the cosine of the angle between the two directions.
            item_direction /= item_distance;

            if (item_distance > max_distance) continue;

            float distance = Vector3.Dot(item_direction, direction);

            // The threshold rises to each accepted dot product, so later items must line up at
            // least as well. For example, with max_angle 45 the threshold starts near 0.707; an
            // item with dot 0.9 is accepted, and after that only items with dot 0.9 or more can
            // replace it. On equal dot products the later item wins.
            if (distance >= angle_cos)
            {
                angle_cos = distance;
                closest_match = list[i];
            }
        }

        return closest_match;
    }

    /// <summary>
    /// Casts a ray from the screen point through the camera, falling back to Camera.main, and
    /// returns the GameObject of the first collider hit on layer_mask within RAY_CAST_DISTANCE.
    /// Returns null when there is no camera or no hit.
    /// </summary>
    public static GameObject get_object_from_screen_position(Vector2 screen_position, int layer_mask, Camera camera = null)
    {
        if (camera == null) camera = Camera.main;

        if (camera != null)
        {
            RaycastHit hit;
            Ray ray = camera.ScreenPointToRay(screen_position);
            if (Physics.Raycast(ray, out hit, RAY_CAST_DISTANCE, layer_mask))
            {
                return hit.collider.gameObject;
            }
        }

        return null;
    }

    public static void reset_locals(this Transform transform)
    {
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Builds the scene name followed by the slash-separated path from the root. For example, scene
    /// "Level1" and a transform Child under Root give "Level1/Root/Child".
    /// </summary>
    public static string get_game_object_hierarchy(Transform transform)
    {
        if (transform == null) return string.Empty;

        string path = null;
        path = Application.loadedLevelName;
        string hierarchy = string.Empty;
        hierarchy += get_game_object_scene_hierarchy(transform.parent);
        return (path + hierarchy + "/" + transform.name);
    }

    /// <summary>
    /// Recurses up to the root first so that ancestor names come first; a null transform ends the
    /// recursion with an empty string.
    /// </summary>
    public static string get_game_object_scene_hierarchy(Transform transform)
    {
        if (transform == null) return string.Empty;

        string hierarchy = string.Empty;
        hierarchy += get_game_object_scene_hierarchy(transform.parent);
        return (hierarchy + "/" + transform.name);
    }

    public static bool is_resource(string path)
    {
        // Any path without a dot is treated as a directory.
        if (!path.Contains(".")) return false; // does not have an extension, means is a directory

        // resources in the Resources folder
        if (path.StartsWith("Assets/Resources/")) return true;

        // resources in streaming assets
        string prefix = Application.dataPath.Substring(0, Application.dataPath.LastIndexOf("Assets"));
        if (path.StartsWith(prefix)) return true;

        return false;
    }

    /// <summary>
    /// Returns true with probability equal to chance. Values of 0 or below always fail and values
    /// of 1 or above always pass; for example, 0.25 succeeds when Random.value falls below 0.25.
    /// </summary>
    public static bool chance_check(float chance)
    {
        if (chance <= 0.0f) return false;
        if (chance >= 1.0f) return true;
        return (UnityEngine.Random.value - chance) < 0.0f;
    }

    /// <summary>
    /// Searches direct children only, not deeper descendants, and returns the first child whose
    /// name matches.
    /// </summary>
    public static Transform find_transform_in_children(this Transform source, string name)
    {
        foreach (Transform transform in source)
        {
            if (transform.name == name)
            {
                return transform;
            }
        }

        return null;
    }

    public static void start_coroutine(this MonoBehaviour script, IEnumerator routine, bool stop_all_first)
    {
        // StopAllCoroutines also ends any timers on this script that were started with
        // wait_to_call or wait_while_paused.
        if (stop_all_first) script.StopAllCoroutines();
        script.StartCoroutine(routine);
    }

    /// <summary>
    /// Creates an empty child named child_name with identity local values, then adds T to it.
    /// </summary>
    public static T add_child<T>(this MonoBehaviour parent, string child_name) where T : Component
    {
        GameObject child = new GameObject(child_name);
        child.transform.parent = parent.transform;
        child.transform.reset_locals();

        // Every GameObject already has a Transform, so the existing one is returned instead of
        // adding another.
        if (typeof(T) == typeof(Transform)) return child.transform as T;

        return child.AddComponent<T>();
    }

    public static T clone<T>(this T comp, bool in_place = true) where T : Component
    {
        // The copy keeps the original's world transform but is placed at the scene root; in_place
        // puts it under the same parent and copies the local values.
        GameObject new_object = UnityEngine.Object.Instantiate(comp.gameObject) as GameObject;
        if (new_object == null) return null;

        if (in_place)
        {
            new_object.transform.parent = comp.transform.parent;
            new_object.transform.localPosition = comp.transform.localPosition;
            new_object.transform.localRotation = comp.transform.localRotation;
            new_object.transform.localScale = comp.transform.localScale;
        }

        // Returns the first T on the copy's root object, which is not necessarily the copy of comp
        // if that object has more than one T.
        return new_object.GetComponent<T>();
    }

    public static void wait_to_call(this MonoBehaviour script, Action action, float delay = 0.0f, bool end_of_frame = false)
    {
        // A coroutine cannot start on an inactive object, so the call is dropped silently in that
        // case.
        if (!script.gameObject.activeInHierarchy) return;
        script.StartCoroutine(wait_routine(action, delay, end_of_frame));
    }

    public static void wait_while_paused(this MonoBehaviour script, Action action, float additional_delay = 0.0f, bool end_of_frame = false)
    {
        if (script == null) return;
        script.StartCoroutine(wait_while_paused_coroutine(action, additional_delay, end_of_frame));
    }

    /// <summary>
    /// With delay &gt; 0 it waits that many seconds. With no delay it waits for the next fixed
    /// update, unless end_of_frame is set, in which case it waits only for the end of the frame.
    /// </summary>
    private static IEnumerator wait_routine(Action action, float delay, bool end_of_frame)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        else if (!end_of_frame)
        {
            yield return new WaitForFixedUpdate();
        }

        if (end_of_frame) yield return new WaitForEndOfFrame();
        action();
    }

    /// <summary>
    /// Counts down additional_delay by fixedDeltaTime only during fixed steps when
    /// Main.IsWorldPaused is false, so paused time does not count. For example, 0.1 seconds with a
    /// fixed step of 0.02 takes five unpaused steps. With no delay and no pause, the action runs
    /// without waiting.
    /// </summary>
    private static IEnumerator wait_while_paused_coroutine(Action action, float additional_delay, bool end_of_frame)
    {
        float remaining_delay = additional_delay;
        while (remaining_delay > 0.0f || Main.IsWorldPaused)
        {
            if (!Main.IsWorldPaused)
            {
                remaining_delay -= Time.fixedDeltaTime;
            }

            yield return new WaitForFixedUpdate();
        }

        if (end_of_frame) yield return new WaitForEndOfFrame();
        action();
    }
    
    /// <summary>
    /// Returns true when value stands in the stated relation to target. An unknown CompareType
    /// returns false.
    /// </summary>
    public static bool compare(int value, int target, CompareType search_type)
    {
        switch (search_type)
        {
            case CompareType.Equal:
                if (value != target) return false;
                break;
            case CompareType.GreaterThan:
                if (value <= target) return false;
                break;
            case CompareType.GreaterThanOrEqual:
                if (value < target) return false;
                break;
            case CompareType.LessThan:
                if (value >= target) return false;
                break;
            case CompareType.LessThanOrEqual:
                if (value > target) return false;
                break;
            default:
                return false;
        }
        return true;
    }

    /// <summary>
    /// Moves target's local position from start to end over duration seconds of unpaused frames. It
    /// stops early if the target is destroyed or becomes inactive.
    /// </summary>
    public static IEnumerator lerp_position_coroutine(Transform target, Vector3 start_position, Vector3 end_position, float duration)
    {
        if (target == null || duration <= 0.0f) yield break;

        float time = 0.0f;
        float t = 0.0f;

        while (t < 1.0f)
        {
            if (!Main.IsWorldPaused)
            {
                if (target == null || !target.gameObject.activeInHierarchy) yield break;
                time += Time.deltaTime;
                t = time / duration;
                // Vector3.Lerp clamps t to 0..1, so an overshoot still ends exactly on
                // end_position. For example, with duration 0.5 and frames of 0.2, t goes 0.4, 0.8,
                // 1.2, and the last step lands on the end.
                target.localPosition = Vector3.Lerp(start_position, end_position, t);
            }

            yield return new WaitForEndOfFrame();
        }
    }

    public static Vector2 screen_position(this Transform transform)
    {
        return screen_position(transform, Vector3.zero);
    }

    /// <summary>
    /// Projects the point through Main.Camera to screen pixels, then unprojects it through the UI
    /// camera, so the result is in UI camera world space.
    /// </summary>
    public static Vector2 screen_position(this Transform transform, Vector3 offset)
    {
        Vector3 obj_pos = transform.position + offset;
        Vector3 world_vec = Main.Camera.WorldToScreenPoint(obj_pos);
        return UICamera.mainCamera.ScreenToWorldPoint(world_vec);
    }

    /// <summary>
    /// The reverse of screen_position: takes a UI-space position through the screen into
    /// Main.Camera world space.
    /// </summary>
    public static Vector3 world_position(this Transform transform)
    {
        Vector3 screen_vec = UICamera.mainCamera.WorldToScreenPoint(transform.position);
        return Main.Camera.ScreenToWorldPoint(screen_vec);
    }

    /// <summary>
    /// Sums ChangeAmount over the entries of the given resource type; an empty list or no matches
    /// gives 0.
    /// </summary>
    public static int total_change_amount(this IList<PlayerResourceChangeData> data, PlayerResourceType resource_type)
    {
        int result = 0;

        foreach (PlayerResourceChangeData entry in data)
        {
            if (entry.PlayerResourceType == resource_type)
            {
                result += entry.ChangeAmount;
            }
        }

        return result;
    }

    public static DateTime convert_to_check_in_date(DateTime date)
    {
        // DateTime.MinValue is returned unchanged, so an unset date is not shifted.
        return (date == DateTime.MinValue) ? date : MathHelper.floor_to_time(date, DATE_REFRESH_HOUR, 0, 0);
    }
}
