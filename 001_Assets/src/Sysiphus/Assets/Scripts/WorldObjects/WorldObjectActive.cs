/*
 * Runs the subclass's activation hook first, then raises a static event so listeners learn which
 * object was activated.
 */
using System;
using UnityEngine;

public abstract class WorldObjectActive : WorldObjectBase
{
  public static event Action<WorldObjectActive> on_world_object_activated_event;

  public void activate()
  {
    on_activate();

    if (on_world_object_activated_event != null)
      on_world_object_activated_event(this);
  }

  protected abstract void on_activate();
}
