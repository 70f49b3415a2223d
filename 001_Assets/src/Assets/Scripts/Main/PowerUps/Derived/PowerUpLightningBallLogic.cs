/*
 * Fires damaging lightning bolts from a ball at the nearest qualifying world object or projectile
 * within range. Each bolt slot charges on its own in Update while the world is unpaused, the ball
 * is in play and its collider is enabled. A charged slot queries a circle around the ball, sorts
 * the hits by distance, strikes the first that qualifies and spawns a beam effect. The hit buffer
 * and distance comparer are built once in Awake from the parent Ball, which every step reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PowerUpLightningBallLogic : MonoBehaviour
{
	[Serializable]
	public class BoltSlot
	{
		/// <summary>
		/// Runtime charge timer, not serialized; IsCharged compares it against the serialized
		/// duration.
		/// </summary>
		public float ChargeTime { get; set; }
		public float ChargeDuration { get { return m_charge_duration; } }
		public bool IsCharged { get { return ChargeTime >= ChargeDuration; } }
		public float Range { get { return m_range; } }
		
		[SerializeField] private float m_charge_duration;
		[SerializeField] private float m_range;
	}

	[SerializeField] private int m_bolt_damage;
	[SerializeField] private VisualEffectBeamType m_beam_type = VisualEffectBeamType.Invalid;
	[SerializeField] private BoltSlot[] m_bolt_slots;
	[SerializeField] private List<WorldObjectType> m_world_object_blacklist;

	private Ball m_ball;
	private Transform m_transform;

	private Collider2D[] m_bolt_candidates;
	private DistanceComparer m_distance_comparer;
	
	private bool fire_bolt(float range)
	{
		int layer_mask = 1 << LayerDefinitions.Projectile | 1 << LayerDefinitions.WorldObject;
		// Range is in cells, converted to world units; the query fills at most the buffer length,
		// so colliders beyond it are not seen.
		int num_candidates = Physics2D.OverlapCircleNonAlloc(m_ball.Position, range * Cell.CELL_TO_UNITY, m_bolt_candidates, layer_mask);
        if(num_candidates == 0)
        {
            return false;
        }
        // Only the filled prefix is sorted, nearest first, so the loop strikes the closest target
        // that accepts a bolt and then stops.
        Array.Sort(m_bolt_candidates, 0, num_candidates, m_distance_comparer);

		for(int i = 0; i < num_candidates; ++i)
		{
			GameObject candidate_go = m_bolt_candidates[i].gameObject;
			if(candidate_go.layer == LayerDefinitions.WorldObject)
			{
                // Trigger colliders on world objects are never targets; only solid ones are.
                if(m_bolt_candidates[i].isTrigger)
                {
                    continue;
                }

				WorldObjectBase world_object = candidate_go.GetComponent<WorldObjectBase>();
				if(fire_bolt(world_object))
                {
                    return true;
                }
			}
			else if(candidate_go.layer == LayerDefinitions.Projectile)
			{
				ProjectileBase projectile = candidate_go.GetComponentInParent<ProjectileBase>();
				if(fire_bolt(projectile))
                {
                    return true;
                }
			}
		}

        return false;
	}

	bool fire_bolt(WorldObjectBase world_object)
	{
		// Returning false here or below lets the caller try the next candidate.
		if(m_world_object_blacklist.Contains(world_object.WorldObjectType))
		{
			return false;
		}

		DamageEventData damage_data;
		damage_data = new DamageEventData()
		{
			Culprit = this,
            Amount = m_bolt_damage,
            Direction = world_object.Center - m_ball.Position,
            Normal = (m_ball.Position - world_object.Center).normalized,
            ContactPoint = world_object.Center,
		};

        if(!world_object.can_be_damaged(damage_data))
        {
            return false;
        }

		world_object.apply_damage(damage_data);
		spawn_bolt(world_object.Center);
        return true;
	}

	bool fire_bolt(ProjectileBase projectile)
	{
		// Only projectiles destroyed by damage are hit, and without a can_be_damaged check.
		if(!projectile.DestroyOnApplyDamage)
		{
			return false;
		}

		DamageEventData damage_data;
		damage_data = new DamageEventData()
		{
			Culprit = this,
			Amount = m_bolt_damage,
			Direction = projectile.Position - m_ball.Position,
			Normal = Vector3.zero,
			ContactPoint = projectile.Position,
		};

		projectile.apply_damage(damage_data);
		spawn_bolt(projectile.Center);
        return true;
	}

	void spawn_bolt(Vector3 target)
	{
        MonoBehaviourSingleton<VisualEffectsManager>.Instance.spawn_visual_effect(m_beam_type, m_transform, target);
	}

	void Update()
	{
		if(Main.IsWorldPaused || MonoBehaviourSingleton<BallManager>.Instance.BallState != BallState.InPlay)
		{
			return;
		}

		if(m_ball == null || !m_ball.Collider.enabled)
		{
			return;
		}

		foreach(BoltSlot bolt_slot in m_bolt_slots)
		{
			if(!bolt_slot.IsCharged)
			{
				// A slot either charges or tries to fire each frame. Its timer resets only after a
				// hit, so a charged slot retries every frame until a target is in range, and
				// several slots can fire in the same frame.
				bolt_slot.ChargeTime += Time.deltaTime;
			}
			else if(fire_bolt(bolt_slot.Range))
			{
				bolt_slot.ChargeTime = 0.0f;
			}
		}
	}

    void Awake()
    {
        m_ball = GetComponentInParent<Ball>();
		// Without a parent Ball nothing is allocated; the null check in Update keeps the component
		// idle in that case.
		if(m_ball == null)
		{
			return;
		}

		m_transform = transform;

		float max_range = 0.0f;
		foreach(BoltSlot bolt_slot in m_bolt_slots)
		{
			if(bolt_slot.Range > max_range)
			{
				max_range = bolt_slot.Range;
			}
		}

		const int max_num_candidates = LevelCells.TOTAL_CELLS;
		// One buffer serves all slots and is sized from the largest range: a range of 2.5 gives
		// ceil(6.25) = 7 entries, capped at the level's total cells.
		int target_num_candidates = Mathf.Min(max_num_candidates, Mathf.CeilToInt(max_range * max_range));
		m_bolt_candidates = new Collider2D[target_num_candidates];
		m_distance_comparer = new DistanceComparer(m_ball);
    }

	class DistanceComparer : IComparer<Collider2D>
	{
        Ball m_ball;

        public DistanceComparer(Ball ball)
        {
            m_ball = ball;
        }

        /// <summary>
        /// Squared distances avoid a square root and keep the same order.
        /// </summary>
        public int Compare(Collider2D x, Collider2D y)
        {
            return square_distance(x).CompareTo(square_distance(y));
        }

        private float square_distance(Collider2D collider)
        {
            return (collider.bounds.center - m_ball.Position).sqrMagnitude;
        }
    }
}
