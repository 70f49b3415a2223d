/*
 * Turns a random set of eligible single-cell world objects into explosive barrels by flying a
 * projectile effect to each. A coroutine darkens the lower background, picks a count and launches
 * one projectile per target, with a delay between launches. Each projectile coroutine swaps its
 * target on arrival and decrements a shared counter. The placement coroutine waits for that
 * counter and any running swaps to reach zero, then restores the background and reports
 * completion.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PowerUpExplosiveBarrel : PowerUpBase
{
	[SerializeField] private SoundType m_sound_placement = SoundType.Invalid;
	[SerializeField] private List<WorldObjectType> m_target_whitelist;
	[SerializeField] private int m_num_barrels_max;
	[SerializeField] private int m_num_barrels_min;
    [SerializeField] private float m_placement_delay;
	[SerializeField] private AnimationCurve m_projectile_speed;

	/// <summary>
	/// Set to the chosen count before launching and decremented once by each projectile coroutine
	/// on arrival.
	/// </summary>
	private int m_num_barrels_remaining;

	public override PlayerResourceType PlayerResourceType
	{
		get { return PlayerResourceType.PowerUpExplosiveBarrel; }
	}

    public override int RequiredProgressionIndex
    {
        get { return ABVariables.POWER_UP_REQUIRED_PROGRESSION_INDEX_EXPLOSIVE_BARREL.Value; }
    }

	public int NumAvailableCells
	{
		get { return MonoBehaviourSingleton<WorldObjectManager>.Instance.get_world_objects(is_valid_target).Count; }
	}

	protected override bool on_activate()
	{
		// Completion is reported later, through on_activate_complete at the end of the coroutine.
		StartCoroutine(place_barrels_coroutine());
        return false;
	}

	IEnumerator place_barrels_coroutine()
	{
        MonoBehaviourSingleton<LevelManager>.Instance.toggle_faded_background_lower(true);

        List<WorldObjectBase> candidates = MonoBehaviourSingleton<WorldObjectManager>.Instance.get_world_objects(is_valid_target);
		// Unity's integer Random.Range excludes its upper bound: with min 2, max 4 and 10
		// candidates the count is 2 or 3; with no candidates it is 0 and the loop is skipped.
		int num_barrels = Random.Range(Mathf.Min(m_num_barrels_min, candidates.Count), Mathf.Min(m_num_barrels_max, candidates.Count));

        m_num_barrels_remaining = num_barrels;
		for(int i = 0; i < num_barrels; ++i)
		{
			while(Main.IsWorldPaused)
			{
				yield return new WaitForEndOfFrame();
			}

			WorldObjectBase world_object = GameHelper.get_random_entry(candidates);
			// Removing the pick keeps two barrels off the same object.
			candidates.Remove(world_object);

            StartCoroutine(projectile_coroutine(MonoBehaviourSingleton<Paddle>.Instance.LaunchTransformCenter.position, world_object));

			yield return new WaitForSeconds(m_placement_delay);
		}

        // Wait for all barrels to resolve before ending the Power-Up.
        while(m_num_barrels_remaining > 0 || MonoBehaviourSingleton<WorldObjectManager>.Instance.NumObjectsSwapping > 0)
        {
            yield return new WaitForEndOfFrame();
        }

        MonoBehaviourSingleton<LevelManager>.Instance.toggle_faded_background_lower(false);

        on_activate_complete();
	}

	IEnumerator projectile_coroutine(Vector3 start, WorldObjectBase target_world_object)
	{
        // The target position is read once here, so the flight path ends at the object's position
        // when it was picked.
        Vector3 target = target_world_object.Center;

        VisualEffectBase projectile = MonoBehaviourSingleton<VisualEffectsManager>.Instance.spawn_visual_effect(VisualEffectMiscellaneousType.PowerUpExplosiveBarrelProjectile, start);
        MathHelper.face_direction(projectile.transform, target - start);

        float time = 0.0f;
        while(time < projectile.LifeSpan)
        {
            // Yields at least once per step and keeps yielding while paused, so time advances only
            // on unpaused frames.
            do
            {
                yield return new WaitForEndOfFrame();
            }
            while(Main.IsWorldPaused);

            time += Time.deltaTime;
            // The curve maps progress from 0 to 1 onto the fraction of the path covered.
            float lerp_value = m_projectile_speed.Evaluate(time / projectile.LifeSpan);
            projectile.Position = Vector3.Lerp(start, target, lerp_value);
        }

        MonoBehaviourSingleton<WorldObjectManager>.Instance.swap(target_world_object, WorldObjectType.Explosive, Vitality.One);
        MonoBehaviourSingleton<SoundManager>.Instance.play_sound(m_sound_placement);

        m_num_barrels_remaining--;
    }

	bool is_valid_target(WorldObjectBase world_object)
	{
		if(world_object.Vitality == Vitality.Invulnerable)
		{
			return false;
		}

        if(world_object.Footprint != Footprint.One)
        {
            return false;
        }

		if(world_object.DynamicWorldObjectTableEntryData == null)
		{
			return false;
		}
		
		return m_target_whitelist.Contains(world_object.WorldObjectType);
	}

    void on_level_quit_event(LevelQuitSource source)
    {
        // Stops the placement coroutine and every projectile, so the closing steps of
        // place_barrels_coroutine do not run.
        StopAllCoroutines();
    }

    void Awake()
    {
        LevelManager.on_level_quit_event += on_level_quit_event;
    }

    void OnDestroy()
    {
        LevelManager.on_level_quit_event -= on_level_quit_event;
    }
}
