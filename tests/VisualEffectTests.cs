using UnityEngine;
using Xunit;

// Visual effects: the VisualEffectsManager spawns them from the ResourceManager's pool, and each goes back to the pool
// once its life span is over; the span does not run while the world is paused.
public class VisualEffectTests
{
	// A level under way (the world running), with the host's VisualEffectsManager, its impact table and the effects' prefabs.
	static VisualEffectsManager build_scene(out Transform recycling_bin)
	{
		Scene.reset();
		// RecyclingBin is the parent that pooled effects return to.
		recycling_bin = Scene.boot_tutorials_read().RecyclingBin;
		Host.start_level(0);
		return MonoBehaviourSingleton<VisualEffectsManager>.Instance;
	}

	static int frames(float seconds)
	{
		// A frame count for a span of time. For example, with a frame time of 0.02 s, 1.5 s is 75
		// frames.
		return Mathf.RoundToInt(seconds / PlayerLoop.FrameTime);
	}

	[Fact]
	public void an_effect_goes_back_to_the_pool_after_its_life_span()
	{
		VisualEffectsManager manager = build_scene(out Transform recycling_bin);
		Vector3 impact = new Vector3(1.5f, 2.0f, 0.0f);

		// A meteor lands.
		VisualEffectBase effect = manager.spawn_visual_effect(VisualEffectImpactType.Meteor, impact);

		Assert.NotNull(effect);
		Assert.Equal(Host.EFFECT_METEOR_IMPACT_RESOURCE_ID, effect.ResourceID);
		Assert.True(effect.gameObject.activeSelf);
		Assert.Equal(impact, effect.Position);

		PlayerLoop.Run(frames(effect.LifeSpan * 0.5f));
		Assert.True(effect.gameObject.activeSelf);
		Assert.False(MonoBehaviourSingleton<ResourceManager>.Instance.resource_exists_in_pool(effect));

		// Two extra frames cover rounding in frames() and a return to the pool in a later frame.
		PlayerLoop.Run(frames(effect.LifeSpan * 0.5f) + 2);
		Assert.False(effect.gameObject.activeSelf);
		Assert.Same(recycling_bin, effect.transform.parent);
		Assert.True(MonoBehaviourSingleton<ResourceManager>.Instance.resource_exists_in_pool(effect));

		// The next impact reuses it.
		Vector3 next_impact = new Vector3(-2.0f, 0.5f, 0.0f);
		VisualEffectBase next = manager.spawn_visual_effect(VisualEffectImpactType.Meteor, next_impact);
		// The pool hands back the same instance, active again at the new position and out of the
		// pool.
		Assert.Same(effect, next);
		Assert.True(next.gameObject.activeSelf);
		Assert.Equal(next_impact, next.Position);
		Assert.False(MonoBehaviourSingleton<ResourceManager>.Instance.resource_exists_in_pool(next));
	}

	[Fact]
	public void an_effect_outlives_a_world_pause()
	{
		VisualEffectsManager manager = build_scene(out Transform recycling_bin);

		VisualEffectBase effect = manager.spawn_visual_effect(VisualEffectImpactType.Meteor, Vector3.zero);
		Main.pause_world(manager);

		// Three life spans pass while paused. The effect is still live, so its span did not run.
		PlayerLoop.Run(frames(effect.LifeSpan * 3.0f));
		Assert.True(effect.gameObject.activeSelf);
		Assert.False(MonoBehaviourSingleton<ResourceManager>.Instance.resource_exists_in_pool(effect));

		Main.unpause_world(manager);

		// One full life span after unpausing, plus the same margin, sends it back to the pool.
		PlayerLoop.Run(frames(effect.LifeSpan) + 2);
		Assert.False(effect.gameObject.activeSelf);
		Assert.True(MonoBehaviourSingleton<ResourceManager>.Instance.resource_exists_in_pool(effect));
	}

	[Fact]
	public void an_effect_with_no_resource_is_not_spawned()
	{
		VisualEffectsManager manager = build_scene(out Transform recycling_bin);

		// Rock_00 has no effect resource, so nothing is spawned and null is returned.
		Assert.Null(manager.spawn_visual_effect(VisualEffectImpactType.Rock_00, Vector3.zero));
	}
}
