/*
 * Murder triggers activation, which asks the VillagerManager singleton to spawn a villager at this
 * object's position using its visual variant.
 */
using UnityEngine;

/// <summary>
/// Spawns a villager when destroyed.
/// </summary>
[RequireComponent(typeof(LootTableEntryData))]
public class WorldObjectRescue : WorldObjectActive
{
    public override WorldObjectType WorldObjectType
    {
        get { return WorldObjectType.Rescue; }
    }

    protected override void on_activate()
    {
        MonoBehaviourSingleton<VillagerManager>.Instance.spawn(Position, VisualVariant);
    }

    protected override void on_murder(DamageEventData damage_event_data)
    {
        activate();
    }
}
