/*
 * Counts down a power-up's remaining time each frame and deactivates it at zero, halting while the
 * world is paused or the ball awaits launch.
 */
using UnityEngine;

public abstract class PowerUpTimed : PowerUpBase
{
    private     float                           m_time_remaining;
	
    public abstract float						ActivationDuration		{ get; }
    /// <summary>
    /// Clamping at zero lets Update compare with 0.0f exactly: 0.01 left minus a 0.016 frame
    /// becomes 0.
    /// </summary>
    public float								TimeRemaining			{ get { return m_time_remaining; } private set { m_time_remaining = Mathf.Max(value, 0.0f); } }
    public override bool						IsActive				{ get { return TimeRemaining > 0.0f; } }

    public override void deactivate()
    {
	    base.deactivate();

		TimeRemaining = 0.0f;
    }

	protected override bool on_activate()
    {
		// Activations stack: 3 seconds left plus a 5 second duration gives 8.
		TimeRemaining += ActivationDuration;
		return true;
    }

	private void Update()
    {
		if(Main.IsWorldPaused || TimeRemaining == 0.0f || MonoBehaviourSingleton<BallManager>.Instance.BallState == BallState.PendingLaunch)
        {
			return;
        }

		TimeRemaining -= Time.deltaTime;

		if(TimeRemaining == 0.0f)
        {
			deactivate();
        }
    }
}
