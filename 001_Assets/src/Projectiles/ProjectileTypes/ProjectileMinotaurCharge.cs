/*
 * A projectile that, on every physics step, deals damage equal to current HP to each non-boss,
 * non-invulnerable world object overlapping its radius. Touching the paddle turns its rigidbody
 * kinematic, and reset restores the flag recorded in Awake.
 */
using UnityEngine;

// Want to destroy any blocks
public class ProjectileMinotaurCharge : ProjectileMeshAnimated
{
  public override void reset()
  {
    base.reset();

    // Restores the kinematic flag the paddle collision may have changed.
    if (m_rigid_body_2d != null) {
      m_rigid_body_2d.isKinematic = m_is_kinematic_original;
    }
  }

  protected override void OnCollisionEnter2D(Collision2D collision)
  {
    base.OnCollisionEnter2D(collision);

    // Only paddle contact switches the body to kinematic.
    if (collision.gameObject.layer == LayerDefinitions.Paddle && m_rigid_body_2d != null) {
      m_rigid_body_2d.isKinematic = true;
    }
  }

  protected override void FixedUpdate()
  {
    base.FixedUpdate();

    int world_object_mask     = 1 << LayerDefinitions.WorldObject;
    // Hits go into the preallocated buffer; the returned count never exceeds its length, so extra
    // overlaps in a step are not reported.
    int world_objects_overlap = Physics2D.OverlapCircleNonAlloc(Position, Radius, m_world_objects_to_destroy, world_object_mask);
    for (int i = 0; i < world_objects_overlap; i++) {
      GameObject collider = m_world_objects_to_destroy[i].gameObject;
      if (collider == null) {
        continue;
      }

      WorldObjectBase world_object = collider.GetComponent<WorldObjectBase>();
      // Bosses and invulnerable objects are never hit by this damage.
      if (world_object.IsBoss || world_object.Vitality == Vitality.Invulnerable) {
        continue;
      }

      // Apply enough damage to decimate the world object.
      DamageEventData damage_event = new DamageEventData();
      damage_event.Culprit = this;
      damage_event.Amount = world_object.CurrentHP;

      world_object.apply_damage(damage_event);
    }
  }

  protected override void Awake ()
  {
    base.Awake();

    // Buffer size is ceil(Radius*2*4/3) squared, capped at TOTAL_CELLS: Radius 1.5 gives 4, then
    // 16 slots.
    int num_to_destroy          = Mathf.CeilToInt(Radius*2.0f*(4.0f/3.0f));
    num_to_destroy             *= num_to_destroy;
    int num_world_objects       = Mathf.Min(LevelCells.TOTAL_CELLS, num_to_destroy);
    m_world_objects_to_destroy  = new Collider2D[num_world_objects];

    // Without a rigidbody m_rigid_body_2d stays null, and every kinematic change is skipped.
    if (Collider != null && Collider.rigidbody2D != null) {
      m_rigid_body_2d             = Collider.rigidbody2D;
      m_is_kinematic_original = m_rigid_body_2d.isKinematic;
    }
  }

  private Collider2D[] m_world_objects_to_destroy;
 
  private Rigidbody2D m_rigid_body_2d;
  private bool        m_is_kinematic_original;
}
