/*
 * Runs a falling-block projectile whose collider stays disabled from spawn until its landing
 * finishes. When the block reaches its target, it plays the landing animation and then enables its
 * collider. It then spawns an impact effect, turns the collider off again after at most 0.1
 * seconds, and destroys itself once the effect's lifespan ends. A missing animation, a length of
 * zero or less, or a missing effect sends it straight to the projectile manager for destruction.
 */
using UnityEngine;

public class ProjectileFallingBlock : ProjectileBase
{
	[SerializeField] private Animation						m_animation;
	[SerializeField] private AnimationControllerSimple		m_animation_landing;
	[SerializeField] private float							m_out_of_bounds_offset;
	[SerializeField] private float							m_landing_duration;
	[SerializeField] private VisualEffectMiscellaneousType	m_visual_effect_impact = VisualEffectMiscellaneousType.Invalid;

    public override void on_spawned(ProjectileSpawnPayload payload)
    {
        base.on_spawned(payload);

        Collider.enabled = false;
    }

    protected override void on_target_reached()
    {
		base.on_target_reached();

		play_animation(m_animation_landing, falling_block_land_finished, m_landing_duration);
	}

    protected override void compute_out_of_bound_limits(float offset)
    {
        // Subtracts the serialized offset before the base computation; for example, an offset of 2
        // with m_out_of_bounds_offset 0.5 passes 1.5.
        base.compute_out_of_bound_limits(offset - m_out_of_bounds_offset);
    }

	private void falling_block_land_finished()
    {
        Collider.enabled = true;

		VisualEffectBase effect = MonoBehaviourSingleton<VisualEffectsManager>.Instance.spawn_visual_effect(m_visual_effect_impact, m_transform.position);
		if (effect == null)
        {
			GameHelper.wait_while_paused(this, destroy_projectile, 0.1f);
			return;
        }

		// A 1.0 second effect gives a 0.1 second collider window, while a 0.05 second effect
		// closes it at 0.05.
		float hide_time = Mathf.Min(0.1f, effect.LifeSpan);
		GameHelper.wait_while_paused(this, () => { Collider.enabled = false; }, hide_time);

		GameHelper.wait_while_paused(this, destroy_projectile, effect.LifeSpan);
	}

	private void play_animation(AnimationControllerSimple animation_to_play, System.Action action, float duration)
    {
        if (m_animation == null)
        {
            destroy_projectile();
            return;
        }

        if (animation_to_play == null)
        {
            destroy_projectile();
            return;
        }

		float animation_length = duration > 0.0f ? duration : animation_to_play.AnimationClipLength; 
        
        if(animation_length <= 0.0f)
        {
            destroy_projectile();
            return;
        }
        
        animation_to_play.play_animation(m_animation, duration);
        GameHelper.wait_while_paused(this, action, animation_length);
    }

    private void destroy_projectile()
    {
        MonoBehaviourSingleton<ProjectileManager>.Instance.destroy(this);
    }
}
