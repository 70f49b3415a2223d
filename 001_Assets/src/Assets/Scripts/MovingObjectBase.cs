using UnityEngine;

/// <summary>
/// Serves as a base class for all moving objects in the play-field, handling base movement functionality.
/// </summary>
public abstract class MovingObjectBase : MonoBehaviour
{
	#region Const

	#endregion

	#region Fields

	/// <summary>
	/// The cached transform component.
	/// </summary>
	protected Transform m_transform;

	/// <summary>
	/// The cache of the base velocity of the object up until it enters the gravity field; used when the
	/// object leaves the gravity field to ensure the right exit speed.
	/// </summary>
	protected Vector2 m_base_velocity = Vector2.zero;

	/// <summary>
	/// Whether the object is currently in the slow field or not, and by how much.  0 indicates not in slow field;
	/// 1 indicates in slow field fully.
	/// </summary>
	private float m_slow_field_time_normalized = 0f;

	#endregion

	#region Methods

	/// <summary>
	/// Updates the state of the object for this time-step.
	/// </summary>
	protected virtual void Update()
	{
		// don't update affects if paused
		if (Main.IsWorldPaused || PowerUpSlowField.Instance == null)
		{
			return;
		}

        float transition_speed = (PowerUpSlowField.Instance.AccelerationTime > 0)
            ? Time.deltaTime / PowerUpSlowField.Instance.AccelerationTime
            : 1;

		// adjust the amount of time the object has been in the slow field,
		// which will be used to scale the slow field's contribution
		if (PowerUpSlowField.Instance.IsActive && PowerUpSlowField.Instance.contains(m_transform.position))
		{
			if (m_slow_field_time_normalized == 0)
			{
				MonoBehaviourSingleton<SoundManager>.Instance.play_sound(SoundType.PowerUpSlowFieldEnter, 0f);
			}

			m_slow_field_time_normalized += transition_speed;
		}
		else if (m_slow_field_time_normalized > 0)
		{
			m_slow_field_time_normalized -= transition_speed;

			if (m_slow_field_time_normalized <= 0)
			{
				MonoBehaviourSingleton<SoundManager>.Instance.play_sound(SoundType.PowerUpSlowFieldExit, 0f);
			}
		}

		// normalize the time
		m_slow_field_time_normalized = Mathf.Clamp01(m_slow_field_time_normalized);
	}

	/// <summary>
	/// Standard Monobehaviour method. Perform initialization steps here.
	/// </summary>
	protected virtual void Awake()
	{
		// Cache the transform component
		m_transform = this.transform;
	}

	#endregion

	#region Properties

	/// <summary>
	/// Gets or sets the position of the object, in world-space.
	/// </summary>
	public Vector3 Position
	{
		get { return m_transform.position; }
		set { m_transform.position = value; }
	}

		/// <summary>
	/// Gets the velocity of the object, in m/s.
	/// </summary>
	public Vector2 Velocity
	{
		get
		{
			return m_base_velocity * PowerUpSlowField.Instance.speed_percent(m_slow_field_time_normalized);
		}
	}

	#endregion
}
