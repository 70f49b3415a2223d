/*
 * Sets up a directional air jet on the level grid. Its reach runs from the root cell in the facing
 * direction up to the first object that is neither an enemy nor a boss, capped at the configured
 * range. Spawning subscribes to level-setup and murder-complete events. Level setup measures the
 * reach and sets the jet's force, and the death of the current blocker triggers a new measure.
 * Each measure resizes the jet and shows only the visual whose length matches the reach. Disabling
 * resets the jet and unsubscribes.
 */
using System;
using UnityEngine;

public class WorldObjectAirJet : WorldObjectBase
{
  [SerializeField]
  private WorldObjectDirection m_direction = WorldObjectDirection.None;

  [SerializeField]
  private int m_range = 0;

  [SerializeField]
  private DynamicDifficultyFloat m_wind_strength = null;

  [SerializeField]
  private AirJet m_air_jet = null;

  private WorldObjectBase m_blocking_object = null;

  private IntVector2 m_direction_vector;

  private VisualEffectAirJet[] m_air_jet_visuals = null;

  private int m_current_range = 0;

  public WorldObjectAirJet() : base()
  {
  }

  public override WorldObjectType WorldObjectType
  {
    get { return WorldObjectType.AirJet; }
  }

  public WorldObjectDirection Direction
  {
    get { return m_direction; }
  }

  public override void assign_visual_definition(WorldObjectVisualDefinition visual_definition)
  {
    base.assign_visual_definition(visual_definition);

    // Direction is taken from the visual variant when it is unset, or always while editing outside
    // play mode, so changing the variant in the editor turns the jet.
    if (m_direction == WorldObjectDirection.None ||
        (UnityEngine.Application.isEditor &&
         !UnityEngine.Application.isPlaying)
       )
    {
      switch (VisualVariant)
      {
        case VisualVariant.A:
          m_direction = WorldObjectDirection.Down;
          break;
        case VisualVariant.B:
          m_direction = WorldObjectDirection.Left;
          break;
        case VisualVariant.C:
          m_direction = WorldObjectDirection.Right;
          break;
        default:
          m_direction = WorldObjectDirection.Down;
          break;
      }
    }
  }

  protected override void fetch_dynamic_dificulty_floats()
  {
    base.fetch_dynamic_dificulty_floats();

    DynamicDifficultyFloats.Add(m_wind_strength);
  }

  protected override void on_spawned()
  {
    base.on_spawned();

    add_air_jet_listeners();
    m_air_jet.reset();
    m_current_range = 0;
  }

  protected override void on_visual_changed()
  {
    base.on_visual_changed();

    m_air_jet_visuals = m_mesh_object.GetComponentsInChildren<VisualEffectAirJet>(true);

    resize_air_jet_visual_effect();
  }

  /// <summary>
  /// Saved direction is turned into a one-cell grid step, which find_blocking_object adds
  /// repeatedly and which scales the force.
  /// </summary>
  protected override bool apply_sub_class_data(WorldObjectSaveData data)
  {
    m_direction = data.Direction;

    switch (m_direction)
    {
      case WorldObjectDirection.Down:
        m_direction_vector = new IntVector2(0, -1);
        break;

      case WorldObjectDirection.Left:
        m_direction_vector = new IntVector2(-1, 0);
        break;

      case WorldObjectDirection.Right:
        m_direction_vector = new IntVector2(1, 0);
        break;

      case WorldObjectDirection.Up:
        m_direction_vector = new IntVector2(0, 1);
        break;
    }

    return true;
  }

  private void add_air_jet_listeners()
  {
    // Unsubscribing first keeps a respawned jet from holding two subscriptions to each event.
    remove_air_jet_listeners();

    LevelManager.on_level_setup_complete_event += on_level_setup_complete_listener;
    WorldObjectBase.on_world_object_murder_complete_event += on_world_object_murder_complete_listener;
  }

  private void remove_air_jet_listeners()
  {
    LevelManager.on_level_setup_complete_event -= on_level_setup_complete_listener;
    WorldObjectBase.on_world_object_murder_complete_event -= on_world_object_murder_complete_listener;
  }

  /// <summary>
  /// Steps cell by cell from the root cell. Missing cells, empty cells, enemies and bosses do not
  /// stop the jet, so only other objects block it.
  /// </summary>
  private void find_blocking_object()
  {
    m_blocking_object = null;
    var position = new IntVector2(RootCell.Column, RootCell.Row);

    m_current_range = 1;

    for (; m_current_range <= m_range; ++m_current_range)
    {
      position.X += m_direction_vector.X;
      position.Y += m_direction_vector.Y;

      var cell = LevelCells.get_cell(position);

      if (cell == null ||
          cell.WorldObject == null
         )
        continue;

      if (cell.WorldObject.WorldObjectType == WorldObjectType.Enemy ||
          cell.WorldObject.IsBoss
         )
        continue;

      m_blocking_object = cell.WorldObject;
      break;
    }

    // The counter lands one past the last free cell. With range 5 and a blocker on step 3, the
    // loop breaks at 3 and the reach becomes 2. With no blocker, the loop ends at 6 and the reach
    // becomes 5.
    m_current_range--;
    m_air_jet.resize(m_direction, m_current_range);
    resize_air_jet_visual_effect();
  }

  private void resize_air_jet_visual_effect()
  {
    // Each visual has a fixed length, so exactly the ones whose length equals the current reach
    // are left active.
    Array.ForEach(m_air_jet_visuals, visual => visual.gameObject.SetActive(visual.AirJetLength == m_current_range));
  }

  private void on_level_setup_complete_listener()
  {
    find_blocking_object();

    // Force is the unit direction times wind strength; for example, Left with strength 3 gives
    // (-3, 0).
    m_air_jet.Force = new Vector2(m_direction_vector.X, m_direction_vector.Y) * m_wind_strength.Value;
  }

  private void on_world_object_murder_complete_listener(DamageEventData damage_event_data)
  {
    var world_object = damage_event_data.Victim as WorldObjectBase;

    if (world_object == null)
      return;

    // Only the death of the object that currently limits the jet changes its reach, so other
    // deaths are ignored.
    if (m_blocking_object != world_object)
      return;

    find_blocking_object();
  }

  protected override void OnDisable()
  {
    m_air_jet.reset();
    m_air_jet_visuals = null;

    remove_air_jet_listeners();

    base.OnDisable();
  }
}
