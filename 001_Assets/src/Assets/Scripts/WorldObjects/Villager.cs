/*
 * Moves a pooled villager horizontally at a fixed speed and reports when it leaves the level area.
 * on_spawned places it and sets its direction from which side of the level centre it starts on.
 * Update moves it every frame and raises the static out-of-bounds event on every frame it is
 * outside the limits. Those limits are read once in Awake from LevelManager's edge objects.
 */
using UnityEngine;
using System;

public class Villager : MonoBehaviour, IPoolResource
{
	// events:
	public static event Action<Villager> on_villager_out_of_bounds_event = null;

	// Serialized in editor:
	[SerializeField] private float m_speed = 0f;
	[SerializeField] private SoundType m_sound_spawn = SoundType.Invalid;

	protected Transform m_transform = null;
	float m_max_x = 0f;
	float m_min_x = 0f;
	float m_max_y = 0f;
	float m_min_y = 0f;

	Vector3 m_velocity = Vector2.zero;

	#region IPoolResource
	public int ResourceID { get; set; }
	#endregion

	#region Properties
	public Vector3 Position
	{
		get { return m_transform.position; }
		set { m_transform.position = value; }
	}
	#endregion

	#region Methods
	public void on_spawned(Vector3 position)
	{
		MonoBehaviourSingleton<SoundManager>.Instance.play_sound(m_sound_spawn, 0f);
		
		Position = position;
		m_velocity = Vector3.right * m_speed;
		m_transform.localScale = Vector3.one;
		
		// Example: with m_speed 2, a spawn left of centre gets velocity (-2,0,0) and moves left at
		// 1.5 units per second after Update's 0.75 factor. A spawn on the right moves right and
		// has its x scale set to -1.
		if (Position.x < LevelCells.CENTER.x)
		{
			m_velocity.x *= -1f;
		}
		else
		{
			m_transform.localScale = new Vector3(-1f, 1f, 1f);
		}
	}
	#endregion

	#region GameLoop
	private void Update()
	{
		m_transform.position += m_velocity * Time.deltaTime * .75f;
		if (m_transform.position.x < m_min_x || m_transform.position.x > m_max_x
			|| m_transform.position.y < m_min_y || m_transform.position.y > m_max_y)
		{
			if (on_villager_out_of_bounds_event != null)
			{
				on_villager_out_of_bounds_event(this);
			}
		}
	}
	#endregion

	#region EventHandlers/ColliderEvents/CollisionEvents
	private void Awake()
	{
		m_transform = transform;
		
		// Read only once, so LevelManager's edges must already exist when the villager is created.
		m_max_x = MonoBehaviourSingleton<LevelManager>.Instance.EdgeRight.transform.position.x;
		m_min_x = MonoBehaviourSingleton<LevelManager>.Instance.EdgeLeft.transform.position.x;
		m_max_y = MonoBehaviourSingleton<LevelManager>.Instance.EdgeTop.transform.position.y;
		m_min_y = MonoBehaviourSingleton<LevelManager>.Instance.FailZone.transform.position.y; // doesn't quite go off screen but should be a good enough
	}
	#endregion
}
