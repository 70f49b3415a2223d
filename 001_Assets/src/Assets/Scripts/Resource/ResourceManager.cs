using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Singleton class for supporting all resource fetching, resource instantiation, and basic resource pooling.
/// Most of this class' methods accept a ResourceID instance as a parameter, which identifies which resource
/// is being requested. Mapping between a ResourceID's ID and the corresponding resource can be found in the 
/// ResourceRecords.asset file, which can be access from the root of the Assets/Resources directory. The asset
/// file defines which resources get loaded, and maintaining and updating this file is critical for the
/// ResourceManager to function. If some resource is found to fail the resource fetch, then typically it will be
/// a problem with failing to add a resource to the ResourceRecords.asset file.
/// </summary>
public class ResourceManager : MonoBehaviourSingleton<ResourceManager>
{
	#region Fields

	/// <summary>
	/// Dictionary containing all objected pooled in the ResourceManager. Pooled
	/// objects with prefab roots share those gameobjects pooled here.
	/// </summary>
	private Dictionary<int, List<Component>> m_pool_objects = new Dictionary<int, List<Component>>();

	#endregion

	#region Methods

    /// <summary>
    /// Destroy all pooled objects managed by the resource manager.
    /// </summary>
    public void flush()
    {
        // Lists are emptied but their keys stay in the dictionary, so later lookups reuse the same
        // list objects.
        foreach (KeyValuePair<int, List<Component>> kvp in m_pool_objects)
        {
            for (int i = 0; i < kvp.Value.Count; ++i)
            {
                GameHelper.destroy_object(kvp.Value[i]);
            }

            kvp.Value.Clear();
        }
        // Forces a full managed collection once the pool references are dropped; the call blocks,
        // so flush belongs at points where a hitch is acceptable.
        GC.Collect();
    }

	/// <summary>
	/// Gets an instance of some resource.
	/// </summary>
	/// <returns>Instance of the resource if it exists, else null.</returns>
	/// <param name="resource_id">ID of the resource to instantiate.</param>
	/// <param name="parent">Parent to attach resource to.</param>
	/// <param name="reset_transform">If set to <c>true</c> then transform locals will be reset.</param>
	/// <typeparam name="T">The type of the resource.</typeparam>
	public T create<T>(ResourceID resource_id, Transform parent, bool reset_transform = true)
		where T : Component, IPoolResource
	{
		// bail if invalid resource
		if (resource_id == null)
		{
			// Checked here because fetch_pool_resource<T> reads resource_id.ID with no null guard
			// of its own.
			return null;
		}

		// attempt to fetch resource from pool
		var instance = this.fetch_pool_resource<T>(resource_id);

		// Null covers a missing record path, a failed load and a prefab whose root lacks T.
		if (instance == null)
		{
			// bail if load failed
			return null;
		}

		// Always assigned, so a null parent moves the instance to the scene root. The non-generic
		// create leaves the parent alone when it is null.
		instance.transform.parent = parent;

		// reset the transform if required
		if (reset_transform)
		{
			GameHelper.reset_locals(instance.transform);
		}

		return instance;
	}


	/// <summary>
	/// Creates an instance of a gameobject based on a registered resource path.
	/// </summary>
	/// <returns>Instance of the GameObject if it exists, else null.</returns>
	/// <param name="resource_id">ID of resource to instantiate.</param>
	/// <param name="parent">Parent to attach resource to.</param>
	/// <param name="reset_transform">If set to <c>true</c> resets transform locals.</param>
	public GameObject create(ResourceID resource_id, Transform parent = null, bool reset_transform = true)
	{
		// bail if invalid resource
		if (resource_id == null)
		{
			return null;
		}

		GameObject instance = null;

		// try to fetch an existing instance from the pool
		Component instance_comp = this.fetch_pool_resource(resource_id.ID);

		// Pooled entries are popped out of the list, so an instance in use is not handed out a
		// second time.
		if (instance_comp == null)
		{
			// load the prefab
			GameObject loaded_obj = load_prefab(resource_id);

			// bail if load failed
			if (loaded_obj == null)
			{
				return null;
			}

			// instantiate from prefab
			instance = Instantiate(loaded_obj) as GameObject;

			// strip "clone" from instance name
			instance.name = instance.name.Replace("(Clone)", null);
		}
		else
		{
			// Unlike create<T>, instances built on this path do not have their ResourceID set.
			instance = instance_comp.gameObject;
		}

		if (parent != null)
		{
			instance.transform.parent = parent;
		}
		
		// reset the transform if required
		if (reset_transform)
		{
			GameHelper.reset_locals(instance.transform);
		}

		return instance;
	}

	/// <summary>
	/// Preloads the desired amount of the specified resource.
	/// </summary>
	/// <param name="resource_id">Resource identifier.</param>
	/// <param name="parent">Parent of the preloaded instance(s).</param>
	/// <typeparam name="T">The type of the resource.</typeparam>
	public void preload<T>(ResourceID resource_id, Transform parent = null)
		where T : Component, IPoolResource
	{
		// bail if the resource isn't marked as preloadable
		if (resource_id == null || resource_id.PreloadCount <= 0)
		{
			return;
		}

		// fetch_pool_list creates an empty list for an unseen ID, so Count is always readable
		// here. Example: PreloadCount 5 with 2 already pooled gives 3.
		int max_count_to_add = resource_id.PreloadCount - this.fetch_pool_list(resource_id.ID).Count;

		// bail if the pool is already at/above the desired count
		if (max_count_to_add <= 0)
		{
			return;
		}

		var components = new List<T>(max_count_to_add);

		// create the needed instances of the resource
		while (max_count_to_add > 0)
		{
			// Passing false skips the local transform reset for preloaded instances.
			var component = this.create<T>(resource_id, parent, false);

			if (component != null)
			{
				components.Add(component);
			}

			// Decremented even when create fails, so a missing resource ends the loop instead of
			// spinning.
			--max_count_to_add;
		}

		// recycle all back to the pool
		while (components.Count > 0)
		{
			// Instances go back only after all are created. Returning each one at once would let
			// the next create pop it straight back out of the pool.
			var component = GameHelper.pop(components);

			// Pooled objects are stored inactive, and create never calls SetActive, so
			// reactivating them is left to the caller.
			component.gameObject.SetActive(false);

			this.return_to_pool(component);
		}
	}

	/// <summary>
	/// Destroys the preloaded resource objects pooled.
	/// </summary>
	/// <param name="resource_id">Resource identifier.</param>
	public void unload(ResourceID resource_id)
	{
		// bail if no preloaded count is valid
		if (resource_id == null || resource_id.PreloadCount <= 0)
		{
			return;
		}

		// Removes at most PreloadCount entries and stops early if the pool runs dry, whichever
		// instances those entries happen to be.
		var pool_list = this.fetch_pool_list(resource_id.ID);

		// bail if source list does not exist
		if (pool_list == null)
		{
			return;
		}

		// destroy the preloaded amount from
		// the pool or however many are available
		for (int i = 0; i < resource_id.PreloadCount && pool_list.Count > 0; ++i)
		{
			// destroy the components in the pool that the GameObject might have had
			GameHelper.destroy_object(GameHelper.pop(pool_list));
		}
	}

	/// <summary>
	/// Attemps to load a GameObject resource from the registered resource path.
	/// </summary>
	/// <returns>The GameObject if it exists, else null.</returns>
	/// <param name="resource_id">ID of resource defining loaded GameObject.</param>
	public GameObject load_prefab(ResourceID resource_id)
	{
		return this.load<GameObject>(resource_id);
	}

	/// <summary>
	/// Attempts to load a resource from a registered resource path.
	/// </summary>
	/// <param name="resource_id">ID of resource to load.</param>
	/// <typeparam name="T">Class type of the loaded resource.</typeparam>
	public T load<T>(ResourceID resource_id)
		where T : class
	{
		// bail if invalid resource
		if (resource_id == null)
		{
			return null;
		}

		string resource_path = ResourceRecords.Instance.get_path(resource_id);

		// bail if invalid resource
		if (string.IsNullOrEmpty(resource_path))
		{
			return null;
		}

		// Resources.Load gives null for an unknown path, and the as cast gives null when the asset
		// is not a T.
		return Resources.Load(resource_path) as T;
	}

	/// <summary>
	/// Deallocates assets that are not currently being referenced from memory (i.e loaded textures of destroyed objects).
	/// </summary>
	/// <remarks>
	/// uses the StartCoroutine() function (another baked approach I don't like)
	/// </remarks>
	public void unload_unused_assets_next_frame()
	{
		// Stops every coroutine on this component, so repeated calls within one frame leave a
		// single pending unload.
		StopAllCoroutines();
		StartCoroutine(unload_unused_assets_next_frame_coroutine());
	}

	/// <summary>
	/// Gives an IPoolResource back to its respective collection in the ResourceManager.
	/// </summary>
	/// <param name="pool_resource">Object to return to the pool.</param>
	public void return_to_pool(IPoolResource pool_resource)
	{
		// An IPoolResource that is not a Component cannot be stored in the pool and is ignored.
		var comp = pool_resource as Component;
		if (pool_resource == null || comp == null)
		{
			return;
		}

		// The key is the int ResourceID stamped on the instance at creation, which routes it back
		// to the list it came from. Contains is a linear scan, so each return costs time in
		// proportion to the pool size.
		var pool_list = this.fetch_pool_list(pool_resource.ResourceID);

		// destroy if duplication occurred
		if (pool_list.Contains(comp))
		{
			GameHelper.destroy_object(comp);
		}
		// add only once to the pool
		else
		{
			pool_list.Add(comp);
		}
	}

	/// <summary>
	/// Checks to see whether the resource is already being pooled.
	/// </summary>
	/// <returns><c>true</c> the exists in the pool or <c>false</c> if it doesn't.</returns>
	/// <param name="pool_resource">Poolable resource.</param>
	/// <typeparam name="T">Component type.</typeparam>
	public bool resource_exists_in_pool<T>(T pool_resource) where T : Component, IPoolResource
	{
		if (pool_resource == null)
		{
			return false;
		}

		List<Component> pool_list = null;

		// bail because the pool_list hasn't been created at all yet
		if (!m_pool_objects.TryGetValue(pool_resource.ResourceID, out pool_list))
		{
			// TryGetValue is used instead of fetch_pool_list so that a query does not create an
			// empty list.
			return false;
		}

		// check if the pool has the resource
		return pool_list.Contains(pool_resource);
	}

	/// <summary>
	/// Attempts to fetch a resource from the pool
	/// </summary>
	/// <returns>Instsance of the resource, if it exists, else null.</returns>
	/// <param name="resource_id">Identifier for resource.</param>
	/// <typeparam name="T">Pool-able resource.</typeparam>
	private T fetch_pool_resource<T>(ResourceID resource_id) where T : Component, IPoolResource
	{
		// A pooled entry whose type is not T makes this null, and the method goes on to build a
		// fresh instance.
		T instance = fetch_pool_resource(resource_id.ID) as T;

		if (instance != null)
		{
			return instance;
		}

		// instantiate from prefab if not found in the pool
		GameObject loaded_obj = load_prefab(resource_id);

		if (loaded_obj == null)
		{
			return null;
		}

		// instantiate from prefab
		GameObject new_instance = Instantiate(loaded_obj) as GameObject;

		// strip "clone" from instance name
		new_instance.name = new_instance.name.Replace("(Clone)", null);

		// Only the root GameObject is searched, so T must sit on the prefab root.
		instance = new_instance.GetComponent<T>();

		if (instance == null)
		{
			// gameobject isn't a resource
			GameHelper.destroy(new_instance);
			return default(T);
		}

		// Stamping the ID here is what lets return_to_pool find the matching list later.
		instance.ResourceID = resource_id.ID;
		return instance;
	}
	
	/// <summary>
	/// Queries a component for a pool_key (resource ID), retrieves the corresponding instance
	/// and returns something.
	/// </summary>
	/// <returns>Instance of the resource, if it exists, else null.</returns>
	/// <param name="pool_key">Pool key to fetch from (Whatever resource id or ID acting as a key).</param>
	private Component fetch_pool_resource(int pool_key)
	{
		List<Component> list = this.fetch_pool_list(pool_key);

		if (list.Count == 0)
		{
			return null;
		}

		// grab some existing pool object and clear its use
		return GameHelper.pop(list);
	}

	/// <summary>
	/// Gets the pooled resource list given some key.
	/// </summary>
	/// <returns>The resource instance pool list.</returns>
	/// <param name="pool_key">Resource ID to get pool list for.</param>
	private List<Component> fetch_pool_list(int pool_key)
	{
		List<Component> list = null;

		// create a new list and cache it if we haven't used
		// the resource
		if (!m_pool_objects.TryGetValue(pool_key, out list))
		{
			// Lists are created lazily on first lookup with room for 50 entries and stay in the
			// dictionary afterward.
			list = new List<Component>(50);
			this.m_pool_objects[pool_key] = list;
		}

		return list;
	}

	/// <summary>
	/// Unused assets being unloaded on the next frame.
	/// </summary>
	private IEnumerator unload_unused_assets_next_frame_coroutine()
	{
		// WaitForEndOfFrame resumes once the current frame has finished, so the unload runs after
		// this frame's work instead of in the middle of it.
		yield return new WaitForEndOfFrame();
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Stores a reference to the class's singleton instance on awakening.
	/// </summary>
	private void Awake()
	{
		// Registers this component as the shared instance in Awake, before any Start runs.
		MonoBehaviourSingleton<ResourceManager>.Instance = this;
	}

	#endregion
}
