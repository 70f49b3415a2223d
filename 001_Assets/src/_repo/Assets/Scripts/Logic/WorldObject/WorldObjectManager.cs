/*
 * Keeps the list of live world objects for the current level: it spawns them from level save data,
 * swaps one object for another type, hands objects back to the ResourceManager pool, and kills
 * groups of them over time. Loading resets all kill state, returns every live object to the pool,
 * then builds each saved object and fires on_objects_loaded_event with the live list. Type and
 * footprint pairs map to prefab ResourceIDs through two dictionaries that are built on first use
 * from the serialized fields. Objects marked for death wait in one queue per DamageType, and one
 * coroutine per type drains its queue. That coroutine shortens the gap between kills as the doomed
 * count rises.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene singleton, registered in Awake, that owns every spawned WorldObjectBase and also listens
/// for level quit and object death.
/// </summary>
public class WorldObjectManager : MonoBehaviourSingleton<WorldObjectManager>
{
    /// <summary>
    /// Inspector entry that locks one WorldObjectType until the level index reaches
    /// RequiredProgressionIndex.
    /// </summary>
    [Serializable]
    class WorldObjectTypeRequirement
    {
        [SerializeField] int m_required_progression_index;
        [SerializeField] WorldObjectType m_world_object_type = WorldObjectType.Invalid;

        public WorldObjectType WorldObjectType
        {
            get { return m_world_object_type; }
        }

        public int RequiredProgressionIndex
        {
            get { return m_required_progression_index; }
        }
    }

    /// <summary>
    /// Types missing from this list count as available on every level.
    /// </summary>
    [SerializeField] List<WorldObjectTypeRequirement> m_world_object_type_requirements = null;

    [SerializeField] Transform m_temp_object_container = null;

    /// <summary>
    /// Gap in seconds between kills in doomed_object_coroutine; the gap moves from max toward min
    /// as more objects are doomed.
    /// </summary>
    [SerializeField] float m_doomed_queue_rate_min;
    [SerializeField] float m_doomed_queue_rate_max;

    // Hack workaround for legacy save files
    [SerializeField] ResourceID m_air_jet_1x1 = null;

    [SerializeField] ResourceID m_anisotropic_1x1 = null;
    [SerializeField] ResourceID m_anisotropic_2x2 = null;

    [SerializeField] ResourceID m_elemental_1x1 = null;

    [SerializeField] ResourceID m_explosive_1x1 = null;

    [SerializeField] ResourceID m_lock_1x1 = null;
    [SerializeField] ResourceID m_lock_2x2 = null;

    [SerializeField] ResourceID m_rescue_2x2 = null;

    [SerializeField] ResourceID m_spawner_1x1 = null;
    [SerializeField] ResourceID m_spawner_2x2 = null;

    [SerializeField] ResourceID m_switch_1x1 = null;
    [SerializeField] ResourceID m_switch_2x2 = null;

    [SerializeField] ResourceID m_treasure_chest_1x1 = null;

    [SerializeField] ResourceID m_turret_1x1 = null;

    [SerializeField] ResourceID m_brick_1x1 = null;
    [SerializeField] ResourceID m_brick_2x2 = null;

    [SerializeField] ResourceID m_enemy_1x1 = null;
    [SerializeField] ResourceID m_enemy_1x2 = null;
    [SerializeField] ResourceID m_enemy_2x2 = null;

    [SerializeField] ResourceID m_boss_minotaur = null;
    [SerializeField] ResourceID m_boss_slime = null;
    [SerializeField] ResourceID m_boss_slime_doppelganger = null;
    [SerializeField] ResourceID m_boss_spider = null;
    [SerializeField] ResourceID m_boss_yeti = null;
    [SerializeField] ResourceID m_boss_kraken = null;
    [SerializeField] ResourceID m_boss_volcano = null;

    /// <summary>
    /// Type, then footprint, to prefab; null until build_dictionaries runs on the first lookup.
    /// </summary>
    Dictionary<WorldObjectType, Dictionary<Footprint, ResourceID>> m_resources_ids;
    /// <summary>
    /// Reverse map from prefab to footprint; load_object_save_data uses it to keep an object's size
    /// when it becomes a brick.
    /// </summary>
    Dictionary<ResourceID, Footprint> m_footprints;

    /// <summary>
    /// Counts objects added to any doom queue since every drain coroutine last went idle; it never
    /// goes down as kills happen, and it is only reset to zero.
    /// </summary>
    int m_num_objects_doomed;

    /// <summary>
    /// One queue per damage type; the coroutine gets the same list object, so objects added while
    /// it runs are still drained by it.
    /// </summary>
    Dictionary<DamageType, List<WorldObjectBase>> m_doomed_objects = new Dictionary<DamageType, List<WorldObjectBase>>();
    /// <summary>
    /// True while a drain coroutine for that damage type is running; a second start for the same
    /// type exits at once.
    /// </summary>
    Dictionary<DamageType, bool> m_doomed_coroutine_active = new Dictionary<DamageType, bool>();

    /// <summary>
    /// Live objects, in spawn order, though doom_all_world_objects sorts this list in place.
    /// </summary>
    List<WorldObjectBase> m_spawned_objects = new List<WorldObjectBase>(100);

    public static event Action<List<WorldObjectBase>> on_objects_loaded_event;

    public int NumObjectsSwapping
    {
        // Counts live objects whose swap in or swap out animation is playing, for example in the
        // middle of swap with instant set to false.
        get { return m_spawned_objects.Count(x => x.SwapAnimationController != null && x.SwapAnimationController.IsPlaying); }
    }

    public int NumObjectsDoomed
    {
        get { return m_num_objects_doomed; }
    }

    public bool is_world_object_type_available(WorldObjectType world_object_type, int index)
    {
        // Example: a requirement of 5 with index 4 gives false, and index 5 gives true.
        WorldObjectTypeRequirement requirement = m_world_object_type_requirements.Find(x => x.WorldObjectType == world_object_type);

        if(requirement == null)
            return true;

        return requirement.RequiredProgressionIndex <= index;
    }

    public void doom_all_world_objects(DamageType damage_type = DamageType.Impact)
    {
        // Passes the live list itself, so sorting it inside doom_world_objects reorders
        // m_spawned_objects.
        doom_world_objects(m_spawned_objects, damage_type);
    }

    public void doom_world_objects(WorldObjectType world_object_type, DamageType damage_type = DamageType.Impact)
    {
        doom_world_objects(get_world_objects(world_object_type), damage_type);
    }

    public void doom_world_objects(List<WorldObjectBase> world_objects, DamageType damage_type = DamageType.Impact)
    {
        // Sorts by row going up and, within a row, by column going down; the coroutine pops from
        // the end, so the last rows die first, lowest column first.
        world_objects.Sort(sort_by_cell);

        world_objects.ForEach(x => doom_world_object(x, damage_type));
    }

    public void doom_world_object(WorldObjectBase world_object, DamageType damage_type)
    {
        // Invulnerable objects are skipped, except elementals, which can still be doomed.
        if(world_object.Vitality == Vitality.Invulnerable && world_object.WorldObjectType != WorldObjectType.Elemental)
            return;

        List<WorldObjectBase> doomed_objects = null;

        if(!m_doomed_objects.TryGetValue(damage_type, out doomed_objects))
        {
            doomed_objects = new List<WorldObjectBase>(20);
            m_doomed_objects[damage_type] = doomed_objects;
        }

        // An object already queued under this damage type is not counted twice, but it can also
        // sit in another type's queue.
        if(!doomed_objects.Contains(world_object))
        {
            doomed_objects.Add(world_object);
            m_num_objects_doomed++;
        }

        // force everything to kill if we're going to crash on item limit
        if(m_num_objects_doomed > 238)
        {
            // Above 238 doomed, every drain is stopped and started again with a clean active map.
            // This restarts the other types' queues, and the current type's queue is started
            // below.
            StopAllCoroutines();
            m_doomed_coroutine_active.Clear();

            foreach(KeyValuePair<DamageType, List<WorldObjectBase>> entry in m_doomed_objects)
            {
                if(entry.Key != damage_type)
                    StartCoroutine(doomed_object_coroutine(entry.Value, new DamageEventData() { Culprit = this, DamageType = entry.Key, Amount = int.MaxValue }));
            }
        }

        // Amount is int.MaxValue so one hit is enough to kill no matter the object's health.
        DamageEventData damage_event_data = new DamageEventData()
        {
            Culprit = this,
            DamageType = damage_type,
            Amount = int.MaxValue
        };

        // Is a no-op if this type's coroutine is already running; the object just added is then
        // handled by that running drain.
        StartCoroutine(doomed_object_coroutine(doomed_objects, damage_event_data));
    }

    public int get_spawned_object_count(Vitality vitality_threshold)
    {
        // Relies on Vitality being ordered, so it counts every object at the threshold or above
        // it.
        return m_spawned_objects.FindAll(x => x.Vitality >= vitality_threshold).Count;
    }

    public int get_spawned_object_count(WorldObjectType world_object_type)
    {
        return m_spawned_objects.FindAll(x => x.WorldObjectType == world_object_type).Count;
    }

    public List<WorldObjectBase> get_bosses()
    {
        return m_spawned_objects.FindAll(x => x.IsBoss);
    }

    public WorldObjectBase get_closest_object(Vector3 origin, Vitality min_vitality)
    {
        // Drops objects below min_vitality before the distance search in
        // GameHelper.calculate_closest.
        List<WorldObjectBase> filtered_objects = m_spawned_objects.FindAll(x => x.Vitality >= min_vitality);

        return GameHelper.calculate_closest(origin, filtered_objects, 12.75f, false);
    }

    public WorldObjectBase get_closest_object(Vector3 origin, Vector2 direction, Vitality min_vitality, float max_angle = 180f)
    {
        List<WorldObjectBase> filtered_objects = m_spawned_objects.FindAll(x => x.Vitality >= min_vitality);

        return GameHelper.calculate_closest(origin, direction, filtered_objects, 12.75f, max_angle, false);
    }

    public WorldObjectBase get_closest_object(Vector3 origin, WorldObjectType world_object_type)
    {
        List<WorldObjectBase> filtered_objects = get_world_objects(world_object_type);

        return GameHelper.calculate_closest(origin, filtered_objects, 12.75f, false);
    }

    /// <summary>
    /// Linear search that returns the first live object whose is_matching_data accepts the save
    /// data, or null.
    /// </summary>
    public WorldObjectBase get_world_object(WorldObjectSaveDataCommon m_save_data)
    {
        foreach(WorldObjectBase world_object in m_spawned_objects)
        {
            if(world_object.is_matching_data(m_save_data))
                return world_object;
        }

        return null;
    }

    public bool is_spawned<T>() where T : WorldObjectBase
    {
        // Compares exact runtime types, so subclasses of T do not match.
        return m_spawned_objects.Find(x => x.GetType() == typeof(T)) != null;
    }

    public bool is_spawned(WorldObjectType world_object_type)
    {
        return m_spawned_objects.Find(x => x.WorldObjectType == world_object_type) != null;
    }

    public List<WorldObjectBase> get_world_objects(WorldObjectType world_object_type)
    {
        return m_spawned_objects.FindAll(x => x.WorldObjectType == world_object_type);
    }

    public List<WorldObjectBase> get_world_objects(Predicate<WorldObjectBase> condition)
    {
        return m_spawned_objects.FindAll(condition);
    }

    public void swap(WorldObjectBase target, WorldObjectType world_object_type, Vitality vitality, bool instant = true)
    {
        if(target == null || world_object_type == WorldObjectType.Invalid)
            return;

        // Snapshots the target's state, then changes only its type, prefab and vitality, keeping
        // the target's footprint.
        WorldObjectSaveData data = new WorldObjectSaveData(target);

        ResourceID resource_id = fetch_resource_id(world_object_type, target.Footprint);
        data.change_world_object_type(resource_id, world_object_type, vitality);

        if(instant || target.SwapAnimationController == null)
        {
            swap(target, data, true);
        }
        else
        {
            // The old object stays live until its swap out animation ends; the callback then swaps
            // with instant false, so the new object plays its swap in.
            target.SwapAnimationController.play_swap_out_animation(() => swap(target, data, instant));
        }
    }

    public WorldObjectBase spawn_world_object(WorldObjectSaveDataSpawnable spawnable_data)
    {
        // The pooled instance is created under the temporary container and then filled from the
        // data before spawn makes it active.
        WorldObjectBase world_object = MonoBehaviourSingleton<ResourceManager>.Instance.create<WorldObjectBase>(
                spawnable_data.ResourceID, m_temp_object_container, true);

        if(world_object == null)
            return null;

        world_object.apply_data(spawnable_data);
        spawn(world_object);

        return world_object;
    }

    public void load_world_objects(LevelBase level)
    {
        // Kill state is wiped first so no drain coroutine can hit objects that are about to be
        // pooled or reused.
        StopAllCoroutines();
        m_doomed_coroutine_active.Clear();
        m_doomed_objects.Clear();
        m_num_objects_doomed = 0;

        pool_all_world_objects();

        for(int i = 0; i < level.WorldObjectData.Count; i++)
        {
            WorldObjectSaveData data = level.WorldObjectData[i];

            // Null entries and objects that fail to load are skipped without stopping the rest of
            // the level.
            if(data == null)
                continue;

            WorldObjectBase world_object = load_object_save_data(data);

            if(world_object == null)
                continue;

            spawn(world_object);
        }

        // Listeners get the live list itself, not a copy.
        if(on_objects_loaded_event != null)
            on_objects_loaded_event(m_spawned_objects);
    }

    public ResourceID fetch_resource_id(WorldObjectType world_object_type, Footprint footprint)
    {
        Dictionary<Footprint, ResourceID> footprints_ids = fetch_resource_ids(world_object_type);

        ResourceID resource_id = null;

        // Returns null when the type has no entry or has no prefab for that footprint.
        if(footprints_ids != null)
            footprints_ids.TryGetValue(footprint, out resource_id);

        return resource_id;
    }

    public Dictionary<Footprint, ResourceID> fetch_resource_ids(WorldObjectType world_object_type)
    {
        if(m_resources_ids == null)
            build_dictionaries();

        Dictionary<Footprint, ResourceID> footprints_ids = null;

        m_resources_ids.TryGetValue(world_object_type, out footprints_ids);

        return footprints_ids;
    }

    Footprint fetch_footprint(ResourceID resource_id)
    {
        if(m_footprints == null)
            build_dictionaries();

        Footprint footprint = Footprint.Invalid;

        m_footprints.TryGetValue(resource_id, out footprint);

        return footprint;
    }

    int sort_by_cell(WorldObjectBase a, WorldObjectBase b)
    {
        // An object without a root cell compares equal to everything, so its place in the sort is
        // not defined.
        if(a.RootCell == null || b.RootCell == null)
            return 0;

        if(a.Row == b.Row)
            return b.Column.CompareTo(a.Column);

        return a.Row.CompareTo(b.Row);
    }

    void pool_all_world_objects()
    {
        // Null entries must go first: return_to_pool ignores null and would never remove them, so
        // the loop below would not end.
        m_spawned_objects.RemoveAll(x => x == null);

        while(m_spawned_objects.Count > 0)
        {
            // Each call removes index 0 from the list, so the count falls until the list is empty.
            return_to_pool(m_spawned_objects[0]);
        }
    }

    void spawn(WorldObjectBase world_object)
    {
        m_spawned_objects.Add(world_object);
        world_object.gameObject.SetActive(true);
        world_object.spawn();
    }

    /// <summary>
    /// The target leaves the pool list before the new object is loaded; if loading fails, the
    /// target is gone and nothing takes its place.
    /// </summary>
    void swap(WorldObjectBase target, WorldObjectSaveData data, bool instant)
    {
        return_to_pool(target);

        WorldObjectBase world_object = load_object_save_data(data);

        if(world_object == null)
            return;

        spawn(world_object);

        if(!instant && world_object.SwapAnimationController != null)
        {
            world_object.SwapAnimationController.play_swap_in_animation(null);
        }
    }

    void return_to_pool(WorldObjectBase world_object)
    {
        if(world_object == null)
            return;

        world_object.gameObject.SetActive(false);
        m_spawned_objects.Remove(world_object);

        MonoBehaviourSingleton<ResourceManager>.Instance.return_to_pool(world_object);
    }

    WorldObjectBase load_object_save_data(WorldObjectSaveData data)
    {
        // A type still locked at the current level index becomes a brick of the same footprint
        // with Vitality.One; this rewrites the save data object that was passed in.
        if(!is_world_object_type_available(data.WorldObjectType, MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevelDefinition.Index))
        {
            Footprint footprint = fetch_footprint(data.ResourceID);
            ResourceID resource_id = fetch_resource_id(WorldObjectType.Brick, footprint);

            data.change_world_object_type(resource_id, WorldObjectType.Brick, Vitality.One);
        }

        WorldObjectBase world_object = MonoBehaviourSingleton<ResourceManager>.Instance.create<WorldObjectBase>(
                                           data.ResourceID, m_temp_object_container, true);

        if(world_object == null)
            return null;

        // A failed apply_data sends the new instance back to the pool; it was never added to
        // m_spawned_objects, so only the pool return has an effect.
        if(!world_object.apply_data(data))
        {
            return_to_pool(world_object);
            return null;
        }

        return world_object;
    }

    void build_dictionaries()
    {
        // Both maps are filled at the same time from the serialized fields, so a prefab added here
        // also needs its footprint entry in m_footprints.
        m_resources_ids = new Dictionary<WorldObjectType, Dictionary<Footprint, ResourceID>>()
        {
            // this is a hack fix to migrate old save files
            { WorldObjectType.AirJet, new Dictionary<Footprint, ResourceID>(){ { Footprint._1x1, m_air_jet_1x1 } } },

            { WorldObjectType.Anisotropic, new Dictionary<Footprint, ResourceID>(){ { Footprint._1x1, m_anisotropic_1x1 }, { Footprint._2x2, m_anisotropic_2x2 } } },
            { WorldObjectType.Brick, new Dictionary<Footprint, ResourceID>(){ { Footprint._1x1, m_brick_1x1 }, { Footprint._2x2, m_brick_2x2 } } },
            { WorldObjectType.Enemy, new Dictionary<Footprint, ResourceID>(){ { Footprint._1x1, m_enemy_1x1 }, { Footprint._1x2, m_enemy_1x2 }, { Footprint._2x2, m_enemy_2x2 } } },
            { WorldObjectType.Explosive, new Dictionary<Footprint, ResourceID>(){ { Footprint._1x1, m_explosive_1x1 } } },
            { WorldObjectType.Lock, new Dictionary<Footprint, ResourceID>(){ { Footprint._1x1, m_lock_1x1 }, { Footprint._2x2, m_lock_2x2 } } },
            { WorldObjectType.Rescue, new Dictionary<Footprint, ResourceID>(){ { Footprint._2x2, m_rescue_2x2 } } },
            { WorldObjectType.Spawner, new Dictionary<Footprint, ResourceID>(){ { Footprint._1x1, m_spawner_1x1 }, { Footprint._2x2, m_spawner_2x2 } } },
            { WorldObjectType.Switch, new Dictionary<Footprint, ResourceID>(){ { Footprint._1x1, m_switch_1x1 }, { Footprint._2x2, m_switch_2x2 } } },
            { WorldObjectType.TreasureChest, new Dictionary<Footprint, ResourceID>(){ { Footprint._1x1, m_treasure_chest_1x1 } } },
            { WorldObjectType.Turret, new Dictionary<Footprint, ResourceID>(){ { Footprint._1x1, m_turret_1x1 } } },

            { WorldObjectType.Elemental, new Dictionary<Footprint, ResourceID>(){ { Footprint._1x1, m_elemental_1x1 } } },

            { WorldObjectType.BossMinotaur, new Dictionary<Footprint, ResourceID>(){ { Footprint._4x3, m_boss_minotaur } } },
            { WorldObjectType.BossSlime, new Dictionary<Footprint, ResourceID>(){ { Footprint._4x3, m_boss_slime } } },
            { WorldObjectType.BossSlimeDoppelganger, new Dictionary<Footprint, ResourceID>(){ { Footprint._4x3, m_boss_slime_doppelganger } } },
            { WorldObjectType.BossSpider, new Dictionary<Footprint, ResourceID>(){ { Footprint._4x3, m_boss_spider } } },
            { WorldObjectType.BossYeti, new Dictionary<Footprint, ResourceID>(){ { Footprint._4x4, m_boss_yeti } } },
            { WorldObjectType.BossKraken, new Dictionary<Footprint, ResourceID>(){ { Footprint._4x4, m_boss_kraken } } },
            { WorldObjectType.BossVolcano, new Dictionary<Footprint, ResourceID>(){ { Footprint._4x3, m_boss_volcano } } },
        };

        // Used only by fetch_footprint.
        m_footprints = new Dictionary<ResourceID, Footprint>()
        {
            { m_air_jet_1x1, Footprint._1x1 },

            { m_anisotropic_1x1, Footprint._1x1 },
            { m_anisotropic_2x2, Footprint._2x2 },

            { m_brick_1x1, Footprint._1x1 },
            { m_brick_2x2, Footprint._2x2 },

            { m_enemy_1x1, Footprint._1x1 },
            { m_enemy_1x2, Footprint._1x2 },
            { m_enemy_2x2, Footprint._2x2 },

            { m_elemental_1x1, Footprint._1x1 },

            { m_explosive_1x1, Footprint._1x1 },

            { m_lock_1x1, Footprint._1x1 },
            { m_lock_2x2, Footprint._2x2 },

            { m_rescue_2x2, Footprint._2x2 },

            { m_spawner_1x1, Footprint._1x1 },
            { m_spawner_2x2, Footprint._2x2 },

            { m_switch_1x1, Footprint._1x1 },
            { m_switch_2x2, Footprint._2x2 },

            { m_treasure_chest_1x1, Footprint._1x1 },

            { m_turret_1x1, Footprint._1x1 },

            { m_boss_minotaur, Footprint._4x3 },
            { m_boss_slime, Footprint._4x3 },
            { m_boss_slime_doppelganger, Footprint._4x3 },
            { m_boss_spider, Footprint._4x3 },
            { m_boss_yeti, Footprint._4x4 },
            { m_boss_kraken, Footprint._4x4 },
            { m_boss_volcano, Footprint._4x3 },
        };
    }

    IEnumerator doomed_object_coroutine(List<WorldObjectBase> list, DamageEventData damage_event_data)
    {
        // An empty queue is never marked active, so this return leaves m_num_objects_doomed as it
        // is.
        if(list.Count == 0)
            yield break;

        if(m_doomed_coroutine_active.ContainsKey(damage_event_data.DamageType) && m_doomed_coroutine_active[damage_event_data.DamageType])
            yield break;

        // From here on, later calls for this damage type only add to the list this loop is
        // draining.
        m_doomed_coroutine_active[damage_event_data.DamageType] = true;

        float delay = m_doomed_queue_rate_max;

        while(list.Count > 0)
        {
            // Mathf.Lerp clamps t, so 14 or more doomed objects give the min rate. Example: max
            // 0.2, min 0.05 and 7 doomed give 0.2 + (0.05 - 0.2) * 0.5 = 0.125 seconds.
            delay = Mathf.Lerp(m_doomed_queue_rate_max, m_doomed_queue_rate_min, m_num_objects_doomed / 14f);

            yield return new WaitForSeconds(delay);

            // Takes from the end, so after a sort the last sorted object dies first, and objects
            // added later jump ahead of those already waiting.
            int index = list.Count - 1;
            WorldObjectBase world_object = list[index];
            list.RemoveAt(index);

            // Objects killed or pooled some other way while they waited are skipped, not hit
            // again.
            if(world_object != null && world_object.gameObject.activeSelf)
            {
                world_object.apply_damage(damage_event_data);
            }

            // we want to wait for the next physics step, because killing something could trigger other neighbor things to die in the same frame
            // this slows down the process and makes it more animated and less laggy
            yield return new WaitForFixedUpdate();
        }

        // The count is reset only when no damage type still has a drain running, so parallel
        // queues share one count while any of them runs.
        m_doomed_coroutine_active[damage_event_data.DamageType] = false;

        foreach(KeyValuePair<DamageType, bool> entry in m_doomed_coroutine_active)
        {
            if(entry.Value)
                yield break;
        }

        m_num_objects_doomed = 0;
    }

    /// <summary>
    /// Stops all drains and pools every live object when the level is quit; the per type queues
    /// themselves are cleared on the next load.
    /// </summary>
    void on_level_quit_listener(LevelQuitSource source)
    {
        StopAllCoroutines();
        m_doomed_coroutine_active.Clear();
        m_num_objects_doomed = 0;
        pool_all_world_objects();
    }

    void on_world_object_murder_complete_listener(DamageEventData damage_event_data)
    {
        // If the victim is not a WorldObjectBase, the cast gives null and return_to_pool does
        // nothing.
        return_to_pool(damage_event_data.Victim as WorldObjectBase);
    }

    // Awake because the event is Start.  Super hacky but w/e
    void Awake()
    {
        // Registers itself here so other code can reach Instance from its Start; it then
        // subscribes to two static events.
        MonoBehaviourSingleton<WorldObjectManager>.Instance = this;

        LevelManager.on_level_quit_event += on_level_quit_listener;
        WorldObjectBase.on_world_object_murder_complete_event += on_world_object_murder_complete_listener;
    }
}
