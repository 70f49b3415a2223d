/*
 * A multi-ball power-up: on activation it waits until the ball has left the pending-launch state,
 * then spawns one extra ball for each configured angle range, at a random angle within that range.
 */
using UnityEngine;
using System.Collections;

public class PowerUpMultiBall : PowerUpBase 
{
    #region PUBLIC

    public override PlayerResourceType PlayerResourceType { get { return PlayerResourceType.PowerUpMultiBall; } }
    public override int RequiredProgressionIndex { get { return ABVariables.POWER_UP_REQUIRED_PROGRESSION_INDEX_MULTI_BALL.Value; } }

    #endregion
    #region PRIVATE

    /// <summary>
    /// A serialized range in degrees, with each bound limited to 0 to 180 in the inspector.
    /// </summary>
    [System.Serializable]
    private class AngleDefinition
    {
        [SerializeField, Range (0.0f, 180.0f)] private float m_min_angle = 0f;
        [SerializeField, Range(0.0f, 180.0f)] private float m_max_angle = 0f;

        public float MinAngle { get { return m_min_angle; } }
        public float MaxAngle { get { return m_max_angle; } }
    }

    [SerializeField] private AngleDefinition[] m_angles;

	protected override  bool on_activate ()
    {
        // Restarting cancels an earlier wait, so two activations made while the ball is still
        // pending spawn only one set.
        StopAllCoroutines();
        StartCoroutine(activation_coroutine());
        // Reports success immediately; the balls spawn later from the coroutine.
        return true;
	}

    private IEnumerator activation_coroutine()
    {
        while (MonoBehaviourSingleton<BallManager>.Instance.BallState == BallState.PendingLaunch) { yield return new WaitForFixedUpdate(); }
        for (int i = 0; i < m_angles.Length; ++i)
        {
            float angle = Random.Range(m_angles[i].MinAngle, m_angles[i].MaxAngle);
            float radians = angle * Mathf.Deg2Rad;
            // Cos is negated so 0° gives (-1, 0), 90° gives (0, 1) and 180° gives (1, 0).
            Vector2 direction = new Vector2(-Mathf.Cos(radians), Mathf.Sin(radians));
            MonoBehaviourSingleton<BallManager>.Instance.spawn_new_ball(direction);
        }
    }

	#endregion
}
