/*
 * Fireball ball power-up that supplies its resource type, the Fire effect, and a required
 * progression index read from ABVariables on each access.
 */
using UnityEngine;

public class PowerUpFireball : PowerUpBall
{
	public override PlayerResourceType PlayerResourceType
	{
		get { return PlayerResourceType.PowerUpFireball; }
	}

    public override int RequiredProgressionIndex
    {
        get { return ABVariables.POWER_UP_REQUIRED_PROGRESSION_INDEX_FIREBALL.Value; }
    }

    public override PowerUpBall.EffectType Effect
    {
        get { return PowerUpBall.EffectType.Fire; }
    }
}
