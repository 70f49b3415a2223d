/*
 * Moves a freshly spawned world object along a short path from a start point to the position it
 * already holds, then waits out a spawn delay before reporting it done. WorldObjectTraveler owns
 * one path and steps its status through Traveling, Spawning and SpawnComplete as update_traveling
 * is called each frame. WorldObjectTravelerSpawner creates one traveler per spawned minion and
 * keeps them in a list. When a traveler reports the end of its path, the spawner plays the spawn
 * animation, and it drops the traveler once it reports SpawnComplete. start_traveling must run
 * before the first update, because the status starts at None and None is returned unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldObjectTraveler
{
    /// <summary>
    /// Settings copied into a traveler at construction; TravelingObject must be non-null because
    /// the constructor reads its visual position.
    /// </summary>
    public struct Options
    {
        public Vector3 StartPoint;
        public float TravelTime;
        public float SpawnTime;
        public WorldObjectBase TravelingObject;
        public PathType PathType;
    }

    public enum TravelStatus
    {
        None,
        Traveling,
        TravelComplete,
        Spawning,
        SpawnComplete
    }

    /// <summary>
    /// Built once by set_up_path; each result of its update is written straight to the object's
    /// visual position.
    /// </summary>
    PathBaseSimple      m_path;

    float    m_spawn_time = 1.0f;
    WorldObjectBase   m_traveling_object;
    /// <summary>
    /// Accumulates time spent in Spawning and is compared against m_spawn_time.
    /// </summary>
    float               m_current_spawn_time;
    TravelStatus        m_current_status;

    public float SpawnTime          { get { return m_spawn_time; } private set { m_spawn_time = value; } }
    public WorldObjectBase TravelingWorldObject    { get { return m_traveling_object; } private set { m_traveling_object = value; } }

    public WorldObjectTraveler(Options options)
    {
        // Must be assigned before set_up_path, which reads this object's current visual position
        // as the path's end point, so the object travels from StartPoint to wherever it sits when
        // the traveler is built.
        TravelingWorldObject        = options.TravelingObject;
        set_up_path                 (options.StartPoint, TravelingWorldObject.VisualTransform.position, options.PathType, options.TravelTime);
        m_spawn_time                = options.SpawnTime;
    }

    public void start_traveling()
    {
        // Rewinds the path and places the object at the path's output for a zero step, then enters
        // Traveling so update_traveling starts moving it.
        m_path.reset_to_beginning();
        m_traveling_object.VisualTransform.position = m_path.update(0.0f);
        m_current_status = TravelStatus.Traveling;
    }

    public void end_traveling()
    {
        // Sets TravelComplete, which update_traveling returns unchanged on every later call, so a
        // traveler ended here never reaches Spawning or SpawnComplete.
        m_traveling_object.VisualTransform.position = m_path.update(1.0f);
        m_current_status = TravelStatus.TravelComplete;
    }

    /// <summary>
    /// Returns TravelComplete exactly once, on the call where the path finishes; the status is
    /// already Spawning by then, so later calls return Spawning until the accumulated time reaches
    /// SpawnTime, and then SpawnComplete. The call that finishes the path returns early, so its
    /// delta is not counted toward spawn time: with SpawnTime 1.0 and 0.25 s steps, SpawnComplete
    /// comes on the fourth call after TravelComplete.
    /// </summary>
    public TravelStatus update_traveling(float delta_time)
    {
        if (m_current_status == TravelStatus.SpawnComplete)
            return TravelStatus.SpawnComplete;

        if (m_current_status == TravelStatus.Traveling)
        {
            m_traveling_object.VisualTransform.position = m_path.update(delta_time);
            if (m_path.IsComplete)
            {
                m_current_status = TravelStatus.Spawning;
                return TravelStatus.TravelComplete;
            }
        }
        if (m_current_status == TravelStatus.Spawning)
        {
            m_current_spawn_time += delta_time;
            if (m_current_spawn_time >= m_spawn_time)
            {
                m_current_status = TravelStatus.SpawnComplete;
                return TravelStatus.SpawnComplete;
            }
        }
        return m_current_status;
    }

    private void set_up_path(Vector3 start_point, Vector3 end_point, PathType path_type, float object_travel_time)
    {
        // The path always starts at start_point and ends at end_point; Arc paths get a third
        // control point between them.
        List<Vector3> points = new List<Vector3>() { start_point };
        
        m_path = new PathBaseSimple(path_type, WrapMode.Once);
        if (path_type == PathType.Arc)
        {
            // Lifts the midpoint by half the start-to-end distance, so from (0,0,0) to (4,0,0) the
            // middle point becomes (2,2,0).
            Vector3 midPoint = (((start_point + end_point) * 0.5f) + (Vector3.up * (end_point - start_point).magnitude * 0.5f));
            points.Add(midPoint);
        }
        points.Add(end_point);
        m_path.init(points, object_travel_time, path_type, WrapMode.Once);
    }
}


/// <summary>
/// Serializable, so its animation controllers and times can be set in the inspector on the
/// component that holds it.
/// </summary>
[System.Serializable]
public class WorldObjectTravelerSpawner
{
    [SerializeField] AnimationControllerSimple m_minion_animation_travel;
    [SerializeField] AnimationControllerSimple m_minion_animation_spawn;
    [SerializeField] float m_minion_travel_time = 1.0f;
    [SerializeField] float m_minion_spawn_time = 1.0f;

    /// <summary>
    /// Entries leave only through update_traveling_list on SpawnComplete, or when reset or
    /// murder_all_traveling_minions clear the whole list.
    /// </summary>
    List<WorldObjectTraveler> m_traveling_minions = new List<WorldObjectTraveler>(10);

    public void init()
    {
        if (m_minion_animation_travel != null)
            m_minion_animation_travel.init();
        if (m_minion_animation_spawn != null)
            m_minion_animation_spawn.init();
    }

    public void reset()
    {
        if (m_traveling_minions == null)
            return;

        // Ends every traveler and stops each live minion's travel before clearing; travelers
        // without a minion are skipped but still cleared.
        for (int i = m_traveling_minions.Count - 1; i >= 0; --i)
        {
            WorldObjectTraveler traveling = m_traveling_minions[i];
            traveling.end_traveling();
            WorldObjectBase minion = traveling.TravelingWorldObject;
            if (minion == null) continue;
            minion.stop_traveling();
        }
        m_traveling_minions.Clear();
    }

    public bool spawn_minion(WorldObjectSaveDataSpawnable minion_spawnable_data, Vector3 start_position)
    {
        if (minion_spawnable_data == null)
            return false;
        // Only a successfully spawned object gets a traveler; null data or a failed spawn returns
        // false and adds nothing.
        WorldObjectBase spawned_minion = MonoBehaviourSingleton<WorldObjectManager>.Instance.spawn_world_object(minion_spawnable_data);
        if (spawned_minion == null)
            return false;

        spawned_minion.start_traveling();
        // PathType is not set here, so the path uses the enum's default value.
        WorldObjectTraveler.Options traveler_options = new WorldObjectTraveler.Options()
        {
            StartPoint      = start_position,
            TravelTime      = m_minion_travel_time,
            SpawnTime       = m_minion_spawn_time,
            TravelingObject = spawned_minion,
        };
        WorldObjectTraveler traveler = new WorldObjectTraveler(traveler_options);
        traveler.start_traveling();
        m_traveling_minions.Add(traveler);

        if (m_minion_animation_travel != null && spawned_minion.Animation != null)
            m_minion_animation_travel.play_animation(spawned_minion.Animation, m_minion_travel_time);
        return true;
    }

    public void murder_all_traveling_minions (MonoBehaviour culprit)
    {
        for (int i = m_traveling_minions.Count - 1; i >= 0; --i)
        {
            WorldObjectTraveler traveling = m_traveling_minions[i];
            traveling.end_traveling();
            WorldObjectBase minion = traveling.TravelingWorldObject;
            if (minion == null) continue;

            minion.stop_traveling();
            // The amount is int.MaxValue, the largest an int can hold, and the damage is
            // attributed to culprit.
            DamageEventData murder_event = new DamageEventData()
            {
                Culprit = culprit,
                Amount = int.MaxValue
            };
            minion.apply_damage(murder_event);
        }
        m_traveling_minions.Clear();
    }

    /// <summary>
    /// Returns false when the list was already empty and true only on a call that leaves it empty,
    /// so a caller can react once when the last minion finishes.
    /// </summary>
    public bool update_traveling_list(float delta_time)
    {
        if (m_traveling_minions.Count == 0)
            return false;

        // Walking backwards lets RemoveAt(i) drop the current entry without skipping the next one.
        // Entries whose minion is null are skipped and stay in the list.
        for (int i = m_traveling_minions.Count - 1; i >= 0; --i)
        {
            WorldObjectTraveler traveling = m_traveling_minions[i];
            WorldObjectBase minion = traveling.TravelingWorldObject;
            if (minion == null) continue;

            WorldObjectTraveler.TravelStatus result = traveling.update_traveling(Time.deltaTime);
            // TravelComplete arrives once per traveler. Enemy minions then play the spawn
            // animation and stop traveling after SpawnTime via wait_while_paused, or stop at once
            // if either animation is missing; other minions get neither here.
            if (result == WorldObjectTraveler.TravelStatus.TravelComplete)
            {
                WorldObjectEnemy enemy_minion = minion as WorldObjectEnemy;
                if (enemy_minion != null)
                {
                    if (enemy_minion.Animation != null && m_minion_animation_spawn != null)
                    {
                        m_minion_animation_spawn.play_animation(enemy_minion.Animation, traveling.SpawnTime);
                        GameHelper.wait_while_paused(enemy_minion, enemy_minion.stop_traveling, traveling.SpawnTime);
                    }
                    else
                        enemy_minion.stop_traveling();
                }
            }
            if (result == WorldObjectTraveler.TravelStatus.SpawnComplete)
            {
                m_traveling_minions.RemoveAt(i);
            }
        }
        return m_traveling_minions.Count == 0;
    }
}
