/*
 * Activation makes the lock murder itself with Unlock damage, naming itself as both culprit and
 * victim.
 */
using UnityEngine;

public class WorldObjectLock : WorldObjectActive
{
    public override WorldObjectType WorldObjectType
    {
        get { return WorldObjectType.Lock; }
    }

    protected override void on_activate()
    {
        DamageEventData damage_event_data = new DamageEventData()
        {
            Culprit = this,
            Victim = this,
            DamageType = DamageType.Unlock
        };

        murder(damage_event_data);
    }
}
