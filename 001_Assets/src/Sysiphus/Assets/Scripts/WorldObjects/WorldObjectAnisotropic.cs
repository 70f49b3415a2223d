/*
 * Makes a brick that takes damage only from some sides. It first applies the base damage check,
 * then compares the hit normal with the configured facing direction. Rejected hits show an impact
 * effect instead of reaching the base damage logic.
 */
using UnityEngine;

public class WorldObjectAnisotropic : WorldObjectBrick
{
  private const float DAMAGE_ANGLE_THRESHOLD = 85.0f;

  [SerializeField]
  private WorldObjectDirection m_anisotropic_direction;

  public WorldObjectAnisotropic()
  {
  }

  public override WorldObjectType WorldObjectType
  {
    get { return WorldObjectType.Anisotropic; }
  }

  public WorldObjectDirection AnisotropicDirection
  {
    get { return m_anisotropic_direction; }
  }

  public override bool can_be_damaged(DamageEventData damage_event_data)
  {
    if (!base.can_be_damaged(damage_event_data))
      return false;

    // A hit with no normal cannot be judged by direction, so it is let through.
    if (damage_event_data.Normal == null)
      return true;

    Vector2 direction = new Vector2();

    switch (m_anisotropic_direction)
    {
      case WorldObjectDirection.Down:
        direction = -Vector2.up;
        break;

      case WorldObjectDirection.Up:
        direction = Vector2.up;
        break;

      case WorldObjectDirection.Left:
        direction = -Vector2.right;
        break;

      case WorldObjectDirection.Right:
        direction = Vector2.right;
        break;
    }

    // 1.48353 radians == 85 degrees
    float angle_threshold = Mathf.Cos(DAMAGE_ANGLE_THRESHOLD * Mathf.Deg2Rad);

    // cos 85° is about 0.087. When facing Up, a normal of (0,1) gives 1 and is rejected, while
    // (1,0) gives 0 and (0,-1) gives -1, and both deal damage. A None direction leaves a zero
    // vector, so the dot is 0 and every hit passes.
    return (Vector2.Dot(damage_event_data.Normal.Value, direction) <= angle_threshold);
  }

  public override void apply_damage(DamageEventData damage_event_data)
  {
    // Blocked hits still give visual feedback at the brick's position.
    if (!can_be_damaged(damage_event_data))
    {
      MonoBehaviourSingleton<VisualEffectsManager>.Instance.spawn_visual_effect(VisualEffectImpactType.Anisotropic, Position);
      return;
    }

    base.apply_damage(damage_event_data);
  }

  protected override bool apply_sub_class_data(WorldObjectSaveData data)
  {
    m_anisotropic_direction = data.Direction;

    return true;
  }
}
