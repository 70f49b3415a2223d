/*
 * Spawns projectiles for launchers, tracks the live ones, and recycles both projectiles and helper
 * target objects through pools. A launcher request goes through spawn(launcher_data, ...), which
 * works out a target transform or a direction from the direction mode and target type. The typed
 * spawn overload then gets an instance from the resource manager, activates it, calls on_spawned
 * and raises the spawned event. Target objects move between an active list and an unused list, so
 * they can be reused. Projectiles go back to the pool when destroyed, when they report murder or
 * going out of bounds, or all at once on level quit; Awake registers the instance and these
 * listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// This class handles spawning projectiles and managing their lifespans.
public class ProjectileManager :
MonoBehaviourSingleton<ProjectileManager>
{
  /// <summary>
  /// Raised only after the projectile is active and has received its payload, so listeners see it
  /// in its spawned state.
  /// </summary>
  public static event Action<ProjectileBase> on_projectile_spawned_event;

  /// <summary>
  /// Parent for every created projectile and target object.
  /// </summary>
  [SerializeField] private Transform m_temp_object_container;
  /// <summary>
  /// Maps projectile types to resources; Find takes the first entry whose type matches, so later
  /// duplicates are ignored.
  /// </summary>
  [SerializeField] private List<ProjectileResourceID> m_resource_ids;

  /// <summary>
  /// Prefab used only when no unused target object is available.
  /// </summary>
  [SerializeField] private ResourceID m_target_prefab_id;

  /// <summary>
  /// Range for the random x of a point along the paddle; y comes from the paddle's launch center.
  /// </summary>
  [SerializeField] private float m_random_target_x_min;
  [SerializeField] private float m_random_target_x_max;

  /// <summary>
  /// Projectiles handed out by ready_projectile and not yet pooled; destroy ignores anything not in
  /// this list.
  /// </summary>
  private List<ProjectileBase> m_spawned_projectiles = new List<ProjectileBase>(100);

  /// <summary>
  /// Target objects currently placed for a projectile or a lookup; returned ones are deactivated
  /// and moved to m_unused_targets.
  /// </summary>
  private List<GameObject>     m_active_targets      = new List<GameObject>(10);
  private List<GameObject>     m_unused_targets      = new List<GameObject>(10);

  public ProjectileBase get_closest_object(Vector3 origin, float y_min = float.MinValue)
  {
    // The default y_min skips filtering and uses the list itself; otherwise FindAll builds a new
    // list of projectiles strictly above y_min, so with y_min 0 a projectile at y = 0 is excluded.
    List<ProjectileBase> spawned = y_min > float.MinValue ? m_spawned_projectiles.FindAll(x => x.Position.y > y_min) : m_spawned_projectiles;
    ProjectileBase closest = GameHelper.calculate_closest(origin, spawned);

    return closest;
  }

  public Transform get_projectile_target_object(Vector3 target_position)
  {
    // A pooled target is reused first: it is moved to the active list, reactivated and placed.
    if (m_unused_targets.Count > 0) {
      GameObject target = GameHelper.pop(m_unused_targets);
      m_active_targets.Add(target);

      target.gameObject.SetActive(true);
      target.transform.position = target_position;

      return target.transform;
    }

    // A new target is tracked as active only if creation succeeded.
    GameObject target_object = MonoBehaviourSingleton<ResourceManager>.Instance.create(m_target_prefab_id, m_temp_object_container);
    if (target_object == null) {
      Debug.LogError("ProjectileManager is unable to create a new target.");
      return null;
    }

    target_object.transform.position = target_position;

    m_active_targets.Add(target_object);

    return target_object.transform;
  }

  // ---------------------------------------------------------------------------------------------
  // SPAWNING
  // ---------------------------------------------------------------------------------------------
  public ProjectileBase spawn(ProjectileLauncherData launcher_data, Vector3 origin_position, SpawnSource source)
  {
    if (launcher_data == null) {
      return null;
    }

    ProjectileSpawnPayload spawn_payload = new ProjectileSpawnPayload(launcher_data, origin_position, source);

    Transform target = null;
    switch (launcher_data.ProjectileDirection) {
      // Homing keeps the target transform in the payload so it can be followed; with no target,
      // nothing spawns.
      case ProjectileDirection.Homing: {
        target = get_projectile_target(origin_position, launcher_data);
        if (target == null) {
          return null;
        }

        spawn_payload.Target = target;
      } break;
      // Direct uses the target only to compute a fixed direction; Random target type leaves the
      // payload's direction as it is.
      case ProjectileDirection.Direct: {
        if (launcher_data.ProjectileTargetType == ProjectileTargetType.Random) {
          break;
        }

        target = get_projectile_target(origin_position, launcher_data);
        if (target != null) {
          // The cast drops z: target (3,5,0) from origin (1,1,2) gives direction (2,4).
          spawn_payload.Direction = (Vector2)(target.position - origin_position);
          // Only transforms found in m_active_targets are recycled, so the paddle transform
          // returned for Player is left untouched.
          return_projectile_target(target);
        }
      } break;
      // Random aims at a random point along the paddle, except for Cell targets, which keep the
      // payload's direction.
      case ProjectileDirection.Random: {
        if (launcher_data.ProjectileTargetType == ProjectileTargetType.Cell) {
          break;
        }

        Vector3 target_position = get_random_position_along_paddle();
        spawn_payload.Direction = (Vector2)(target_position - origin_position);
      } break;
    }

    return spawn(launcher_data.ProjectileType, spawn_payload);
  }

  public ProjectileBase spawn(ProjectileType projectile_type, ProjectileSpawnPayload payload)
  {
    ProjectileBase projectile = ready_projectile(projectile_type);
    if (projectile == null) {
      return null;
    }

    // Activated before on_spawned so the payload is applied to a live object.
    projectile.gameObject.SetActive(true);
    projectile.on_spawned(payload);

    if (on_projectile_spawned_event != null) {
      on_projectile_spawned_event.Invoke(projectile);
    }

    return projectile;
  }

  // ---------------------------------------------------------------------------------------------
  // DESTROYING
  // ---------------------------------------------------------------------------------------------
  public void destroy(ProjectileBase projectile)
  {
    if (projectile == null) {
      return;
    }

    // Untracked projectiles, such as ones already pooled, are skipped so a projectile is never
    // pooled twice.
    if (!m_spawned_projectiles.Contains(projectile)) {
      return;
    }

    return_to_pool(projectile);
  }

  private ProjectileBase ready_projectile(ProjectileType projectile_type)
  {
    // Nothing spawns while no level is loaded.
    if (MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevel == null) {
      return null;
    }

    ProjectileResourceID projectile_rid = m_resource_ids.Find(x => x.ProjectileType == projectile_type);
    if (projectile_rid == null) {
      return null;
    }

    ProjectileBase projectile = MonoBehaviourSingleton<ResourceManager>.Instance.create<ProjectileBase>(projectile_rid.ResourceID, m_temp_object_container);
    if (projectile == null) {
      return null;
    }

    m_spawned_projectiles.Add(projectile);

    // Every spawn starts at zero rotation and unit scale, whatever state the instance had before.
    projectile.transform.eulerAngles = Vector3.zero;
    projectile.transform.localScale  = Vector3.one;

    projectile.ResourceID = projectile_rid.ResourceID.ID;

    return projectile;
  }

  /// <summary>
  /// Player returns the paddle's live transform, so homing follows it; Random,
  /// PlayerPositionAtLaunch and Cell place an active target object at a fixed point, which must
  /// later go through return_projectile_target.
  /// </summary>
  private Transform get_projectile_target(Vector3 position, ProjectileLauncherData launcher_data)
  {
    if (launcher_data.ProjectileTargetType == ProjectileTargetType.Player) {
      return MonoBehaviourSingleton<Paddle>.Instance.LaunchTransformCenter;
    }

    if (launcher_data.ProjectileTargetType == ProjectileTargetType.Random) {
      Vector3 target_position = get_random_position_along_paddle();
      return get_projectile_target_object(target_position);
    }

    if (launcher_data.ProjectileTargetType == ProjectileTargetType.PlayerPositionAtLaunch) {
      Vector3 player_current_position = MonoBehaviourSingleton<Paddle>.Instance.LaunchTransformCenter.position;
      return get_projectile_target_object(player_current_position);
    }

    if (launcher_data.ProjectileTargetType == ProjectileTargetType.Cell) {
      // One cell is picked at random from the launcher's TargetCells.
      IntVector2 cell_index = GameHelper.get_random_entry(launcher_data.TargetCells);
      Cell      cell       = LevelCells.get_cell(cell_index);

      return get_projectile_target_object(cell.Position);
    }

    // For each listed type, WorldObjectManager supplies the closest object of that type; the
    // nearest of those by squared distance to its VisualTransform wins. Because only a strictly
    // greater distance is skipped, a tie goes to the later entry: two at squared distance 4 pick
    // the second.
    if (launcher_data.ProjectileTargetType == ProjectileTargetType.WorldObjectType && launcher_data.TargetWorldObjectTypes.Count > 0) {
      List<WorldObjectBase> targets = new List<WorldObjectBase>(launcher_data.TargetWorldObjectTypes.Count);
      foreach (WorldObjectType world_object_type in launcher_data.TargetWorldObjectTypes) {
        if (world_object_type == WorldObjectType.Invalid) {
          continue;
        }

        WorldObjectBase target = MonoBehaviourSingleton<WorldObjectManager>.Instance.get_closest_object(position, world_object_type);
        if (target == null ) {
          continue;
        }

        targets.Add(target);
      }

      if (targets.Count == 0) {
        return null;
      }

      WorldObjectBase  closest_object          = null;
      float            closest_sqr_distance    = float.MaxValue;
      foreach (WorldObjectBase target in targets) {
        float target_sqr_distance = (target.VisualTransform.position - position).sqrMagnitude;
        if (target_sqr_distance > closest_sqr_distance) {
          continue;
        }

        closest_object       = target;
        closest_sqr_distance = target_sqr_distance;
      }

      return closest_object != null
      ? closest_object.VisualTransform
      : null;
    }

    // Other target types, or WorldObjectType with an empty list, give no target.
    return null;
  }

  private Vector3 get_random_position_along_paddle()
  {
    float random_x = UnityEngine.Random.Range(m_random_target_x_min, m_random_target_x_max);
    // z is fixed at 0.
    Vector3 target_position = new Vector3(random_x, MonoBehaviourSingleton<Paddle>.Instance.LaunchTransformCenter.position.y, 0.0f);

    return target_position;
  }

  // ---------------------------------------------------------------------------------------------
  // RETURNING TO POOL
  // ---------------------------------------------------------------------------------------------
  private void pool_all_projectiles()
  {
    // Destroyed entries must be removed first: return_to_pool returns early on null without
    // removing it, so a null at index 0 would loop forever.
    m_spawned_projectiles.RemoveAll(x => x == null);
    while (m_spawned_projectiles.Count > 0) {
      return_to_pool(m_spawned_projectiles[0]);
    }
  }

  private void return_to_pool(ProjectileBase projectile)
  {
    if (projectile == null) {
      return;
    }

    // The projectile's target object is freed before the projectile is reset.
    return_projectile_target(projectile.Target);

    projectile.reset();
    projectile.gameObject.SetActive(false);
    // The projectile leaves the tracked list before the resource manager takes it back.
    m_spawned_projectiles.Remove(projectile);
    MonoBehaviourSingleton<ResourceManager>.Instance.return_to_pool(projectile);
  }

  private void return_projectile_target(Transform target)
  {
    if (target == null) {
      return;
    }

    // Backward search so RemoveAt(i) is safe; only the first match is recycled, then the loop
    // breaks.
    for (int i = m_active_targets.Count - 1; i >= 0; i--) {
      if (m_active_targets[i].transform != target) {
        continue;
      }

      // Transform is cleared so a reused target starts from a neutral state.
      target.position = Vector3.zero;
      target.rotation = Quaternion.identity;
      target.localScale = Vector3.one;
      target.gameObject.SetActive(false);

      m_unused_targets.Add(m_active_targets[i]);
      m_active_targets.RemoveAt(i);
      break;
    }
  }

  private void on_projectile_murder_listener(ProjectileBase projectile)
  {
    return_to_pool(projectile);
  }

  private void on_projectile_out_of_bounds_listener(ProjectileBase projectile)
  {
    return_to_pool(projectile);
  }

  private void on_level_quit_listener(LevelQuitSource source)
  {
    pool_all_projectiles();
  }

  private void Awake()
  {
    // Makes this component the instance that other code reaches through the singleton.
    MonoBehaviourSingleton<ProjectileManager>.Instance = this;

    LevelManager.on_level_quit_event += on_level_quit_listener;

    ProjectileBase.on_projectile_murder_event        += on_projectile_murder_listener;
    ProjectileBase.on_projectile_out_of_bounds_event += on_projectile_out_of_bounds_listener;
  }

  [Serializable]
  private class ProjectileResourceID
  {
    public ProjectileType ProjectileType { get { return m_projectile_type; } }
    public ResourceID     ResourceID     { get { return m_resource_id;     } }

    [SerializeField] private ResourceID     m_resource_id;
    [SerializeField] private ProjectileType m_projectile_type = ProjectileType.Invalid;
  }
}
