/*
 * Loops a travel animation on the projectile's own mesh at spawn and can reparent another
 * MeshAnimated under a configured attach transform, remembering that mesh's former parent so it
 * can be put back. attach_mesh goes through attach_mesh_prep, which first returns any previously
 * attached mesh to its old parent and then records the new one and its parent. reset returns the
 * attached mesh before clearing the fields and calling the base reset. The out-of-bounds limit
 * passed to the base is shifted by a serialized offset.
 */
using UnityEngine;

// This class is designed to be used when a projectile has a MeshAnimated object.
// It will animate the mesh via loop via AnimationControllerSimple as well as attach the mesh for when the projectile is dying.
public class ProjectileMeshAnimated : ProjectileBase
{
  [SerializeField] protected MeshAnimated           m_mesh;
  [SerializeField] private AnimationControllerSimple  m_animation_travel;
  [SerializeField] private Transform                  m_mesh_attach_transform;

  [SerializeField] private float m_out_of_bounds_offset;

  private MeshAnimated  m_mesh_attached;
  private Transform     m_mesh_attached_parent;

  public override void on_spawned(ProjectileSpawnPayload payload)
  {
    base.on_spawned(payload);

    // Any missing piece just skips the travel animation; spawning itself still completes through
    // the base call.
    if (m_mesh == null) {
      return;
    }

    if (m_mesh.Animation == null) {
      return;
    }

    if (m_animation_travel == null) {
      return;
    }

    m_animation_travel.play_animation(m_mesh.Animation, -1.0f, 0.0f);
  }

  public override void reset()
  {
    // Must run before the fields are cleared, or the attached mesh would stay under this
    // projectile with no record of where to return it.
    dettach_mesh();

    m_mesh_attached        = null;
    m_mesh_attached_parent = null;

    base.reset();
  }

  public void toggle_collider_is_trigger(bool on_off)
  {
    Collider.isTrigger = on_off;
  }

  public void toggle_collider_enable(bool on_off)
  {
    Collider.enabled = on_off;
  }

  public void attach_mesh(MeshAnimated mesh_to_attach)
  {
    // Attaching the mesh that is already attached does nothing.
    if (m_mesh_attached == mesh_to_attach) {
      return;
    }

    if (!attach_mesh_prep(mesh_to_attach)) {
      return;
    }

    // With worldPositionStays false the mesh keeps its local position, rotation and scale, now
    // relative to the attach transform.
    mesh_to_attach.Transform.SetParent(m_mesh_attach_transform, false);
  }

  protected override void compute_out_of_bound_limits(float offset)
  {
    // The base receives the offset minus this value, e.g. 2 and 0.5 give 1.5.
    base.compute_out_of_bound_limits(offset - m_out_of_bounds_offset);
  }

  private bool attach_mesh_prep(MeshAnimated mesh_to_attach)
  {
    // A mesh with no parent is refused, since there would be nowhere to return it on detach.
    if (mesh_to_attach == null || mesh_to_attach.transform.parent == null) {
      return false;
    }

    dettach_mesh();

    m_mesh_attached        = mesh_to_attach;
    m_mesh_attached_parent = mesh_to_attach.transform.parent;

    return true;
  }

  private void dettach_mesh()
  {
    // Without both the mesh and its recorded parent there is nothing to restore.
    if (m_mesh_attached == null || m_mesh_attached_parent == null) {
      return;
    }

    m_mesh_attached.Transform.SetParent(m_mesh_attached_parent, false);
    m_mesh_attached        = null;
    m_mesh_attached_parent = null;
  }
}
