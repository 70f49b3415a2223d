/*
 * Runs the ball lifecycle for a level as a three-state machine (Idle, PendingLaunch, InPlay),
 * announcing each real change through on_ball_state_changed_event. Level, power-up and resource
 * events subscribed in Awake drive it: from Idle with level balls available, prepare_for_launch
 * takes a pooled ball at the paddle's launch point and enters PendingLaunch. Update then feeds
 * touch input to update_launch, which picks a launch direction on the first touch, steers the
 * trajectory preview while the touch is held, and on release launches the first ball in the list,
 * spending one LevelBalls resource. Losing the last ball in play either readies another ball or
 * returns to Idle. m_spawned_balls is shared by all these paths, and its first entry is always the
 * ball that gets launched.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Diagnostics;

public class BallManager : MonoBehaviourSingleton<BallManager>
{
  /// <summary>
  /// Passed to the resource pool's create call for every ball this manager spawns.
  /// </summary>
  [SerializeField]
  private Transform m_temp_object_container;

  [SerializeField]
  private BallTrajectory m_ball_trajectory;

  /// <summary>
  /// Dead zone on y: the touch must be this far above the launch point (Direct) or below it
  /// (Inverse) before a direction is picked or a launch is accepted.
  /// </summary>
  [SerializeField]
  private float m_min_launch_touch_y;

  [SerializeField]
  private ResourceID m_ball_resource_id;

  [SerializeField]
  private DynamicDifficultyFloat m_ball_boost_decay_modifier;

  /// <summary>
  /// Built in Awake from ABVariables rather than serialized; like the boost decay value, it is
  /// registered with this manager at each level setup.
  /// </summary>
  private DynamicDifficultyFloat m_ball_acceleration_time;

  /// <summary>
  /// Index 0 is the ball that is aimed and launched; LaunchBall exposes it.
  /// </summary>
  private List<Ball> m_spawned_balls = new List<Ball>(10);

  /// <summary>
  /// Chosen on a new touch; Inverse mirrors both the preview and the launch vector, so the ball
  /// leaves opposite to the drag.
  /// </summary>
  private LaunchDirection m_launch_direciton;

  /// <summary>
  /// True only while a held touch is past the dead zone in the chosen direction; a release launches
  /// only when it is set.
  /// </summary>
  private bool m_accept_launch_input;

  public static event Action<BallState> on_ball_state_changed_event;

  public BallState BallState { get; private set; }
  public int LostBallCount { get; private set; }
  public int PaddleBounces { get; private set; }
  public float PlayTime { get; private set; }

  public Ball LaunchBall
  {
    // Null when no ball is spawned.
    get { return m_spawned_balls.Count > 0 ? m_spawned_balls[0] : null; }
  }

  public DynamicDifficultyFloat BallAccelerationTime
  {
    get { return m_ball_acceleration_time; }
  }

  public DynamicDifficultyFloat BallBoostDecayModifier
  {
    get { return m_ball_boost_decay_modifier; }
  }
  
  /*************
   * Functions *
   *************/
  public Ball get_closest_object(Vector3 origin, float y_min = float.MinValue)
  {
    // The float.MinValue default means no filter; otherwise only balls strictly above y_min count,
    // so y_min 0 skips a ball at y = -1.
    List<Ball> all_balls = y_min > float.MinValue ? m_spawned_balls.FindAll(x => x.Position.y > y_min) : m_spawned_balls;
    return GameHelper.calculate_closest<Ball>(origin, all_balls, float.MaxValue, false);
  }

  public void remove_ball(Ball ball)
  {
    // Disables, resets and unlists the ball, then hands it back to the pool; BallState is left for
    // the caller to update.
    if (ball == null)
      return;

    ball.Collider.enabled = false;
    ball.gameObject.SetActive(false);
    ball.reset();

    m_spawned_balls.Remove(ball);

    MonoBehaviourSingleton<ResourceManager>.Instance.return_to_pool(ball);
  }

  public void spawn_new_ball(Vector2 launch_vector)
  {
    // Extra balls are added only while play is running, and unlike launch_ball this spends no
    // LevelBalls resource.
    if (BallState != global::BallState.InPlay)
      return;

    Ball last_ball = create_new_ball();
    last_ball.launch(launch_vector, false);
    m_spawned_balls.Add(last_ball);
  }

  /// <summary>
  /// Calls to this method are removed from builds that define neither UNITY_EDITOR nor DEBUG.
  /// </summary>
  [Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
  public void debug_launch_ball(Vector2 launch_vector)
  {
    launch_ball(launch_vector);
  }

  /*******************
   * Private Methods *
   *******************/
  private void launch_ball()
  {
    // Input-driven launch: closes the aiming phase, then aims from the paddle's launch point
    // toward the current touch.
    m_accept_launch_input = false;
    m_ball_trajectory.gameObject.SetActive(false);

    Vector2 launch_vector = MonoBehaviourSingleton<InputHandler>.Instance.WorldPoint - (Vector2)MonoBehaviourSingleton<Paddle>.Instance.LaunchTransformCenter.position;
    launch_ball(launch_vector);
  }

  private void launch_ball(Vector2 launch_vector)
  {
    // Nothing is waiting to launch.
    if (m_spawned_balls.Count == 0)
      return;

    // Only the direction is passed on; the drag length is discarded.
    launch_vector.Normalize();

    // Inverse mirrors the aim: a touch at (1, -2) from the launch point launches along the
    // normalized (-1, 2).
    if (m_launch_direciton == LaunchDirection.Inverse)
      launch_vector = -launch_vector;

    Ball ball = m_spawned_balls[0];
    // The collider was kept off while the ball waited at the paddle.
    ball.Collider.enabled = true;
    ball.launch(launch_vector, false);
    MonoBehaviourSingleton<PlayerResourceManager>.Instance.remove_amount(PlayerResourceType.LevelBalls, 1, PlayerResourceSource.BallLaunch);

    set_state(global::BallState.InPlay);
  }

  private void handle_release()
  {
    // The user has not dragged their touch up.
    if (!m_accept_launch_input)
    {
      // Releasing before passing the dead zone cancels the aim; set_state ignores the repeat, so
      // the ball simply keeps waiting for a new touch.
      set_state(global::BallState.PendingLaunch);
      return;
    }

    launch_ball();
  }

  private void handle_new_touch()
  {
    // Try to determine direction of launch vector based on which side of the paddle the user pressed.
    Vector2 launch_vector = MonoBehaviourSingleton<InputHandler>.Instance.WorldPoint - (Vector2)MonoBehaviourSingleton<Paddle>.Instance.LaunchTransformCenter.position;
    // Touches inside the dead zone keep the previous direction; with a threshold of 0.5, y = 0.3
    // changes nothing and y = -0.8 selects Inverse.
    if (launch_vector.y < -m_min_launch_touch_y)
      m_launch_direciton = LaunchDirection.Inverse;
    else if (launch_vector.y > m_min_launch_touch_y)
      m_launch_direciton = LaunchDirection.Direct;
  }

  private void update_launch()
  {
    /*
     * If the user release their finger, launch; otherwise, maintain visual
     * indicator of where the ball will launch.
     */
    if (MonoBehaviourSingleton<InputHandler>.Instance.InputState == InputState.None)
    {
      // With no input the preview is hidden and the acceptance cleared, so a stale flag cannot
      // launch on a later release.
      m_ball_trajectory.gameObject.SetActive(false);
      set_state(global::BallState.PendingLaunch);
      m_accept_launch_input = false;
      return;
    }

    if (MonoBehaviourSingleton<InputHandler>.Instance.InputState == InputState.Release || MonoBehaviourSingleton<InputHandler>.Instance.InputState == InputState.SwipeRelease)
    {
      handle_release();
    }
    else if (MonoBehaviourSingleton<InputHandler>.Instance.InputState == InputState.NewTouch)
    {
      handle_new_touch();
    }
    else if (MonoBehaviourSingleton<InputHandler>.Instance.InputState == InputState.Hold || MonoBehaviourSingleton<InputHandler>.Instance.InputState == InputState.Drag)
    {
      // Adjust the trajectory indicator.
      Vector2 launch_vector = MonoBehaviourSingleton<InputHandler>.Instance.WorldPoint - (Vector2)MonoBehaviourSingleton<Paddle>.Instance.LaunchTransformCenter.position;
      if (m_launch_direciton == LaunchDirection.Direct)
      {
        // Direct accepts y exactly at the threshold, while Inverse below needs y strictly beyond
        // the negative threshold.
        m_accept_launch_input = launch_vector.y >= m_min_launch_touch_y;
        m_ball_trajectory.gameObject.SetActive(m_accept_launch_input);
        if (m_accept_launch_input)
          m_ball_trajectory.set_direction(new Vector2(launch_vector.x, launch_vector.y));
      }
      else if (m_launch_direciton == LaunchDirection.Inverse)
      {
        m_accept_launch_input = launch_vector.y < -m_min_launch_touch_y;
        m_ball_trajectory.gameObject.SetActive(m_accept_launch_input);
        if (m_accept_launch_input)
          m_ball_trajectory.set_direction(new Vector2(-launch_vector.x, -launch_vector.y));
      }
    }
  }

  private void prepare_for_launch()
  {
    //  Do not allow any new balls to launch while the celebration is playing.
    if (LevelCelebration.IsPlaying)
      return;

    // Entering PendingLaunch also triggers the garbage collection in set_state.
    set_state(global::BallState.PendingLaunch);

    // The new ball waits at the launch point with its collider off until launched.
    Ball ball = create_new_ball();
    m_spawned_balls.Add(ball);

    m_accept_launch_input = false;

    // PaddleBounces and PlayTime cover the span from this ball's launch until the last ball in
    // play is lost.
    PaddleBounces = 0;
    PlayTime = 0f;
  }

  private Ball create_new_ball()
  {
    Ball ball = MonoBehaviourSingleton<ResourceManager>.Instance.create<Ball>(m_ball_resource_id, m_temp_object_container, true);
    ball.transform.position = MonoBehaviourSingleton<Paddle>.Instance.LaunchTransformCenter.position;
    // Off so the waiting ball cannot collide at the paddle; launch_ball turns it back on.
    ball.Collider.enabled = false;
    ball.gameObject.SetActive(true);
    return ball;
  }

  /*
   * Remove all the balls that spawned.
   */
  private void remove_all_balls(bool spawn_visual_effect = false)
  {
    // Always takes index 0 because remove_ball drops that ball from the list, so the list shrinks
    // each pass and the loop ends.
    while (m_spawned_balls.Count > 0)
    {
      Ball ball = m_spawned_balls[0];

      if (spawn_visual_effect)
        MonoBehaviourSingleton<VisualEffectsManager>.Instance.spawn_visual_effect(VisualEffectMurderType.Explosion_01, ball.Position);

      remove_ball(ball);
    }

    // Ends Idle even when no balls were spawned.
    set_state(global::BallState.Idle);
  }

  /*****************
   * State Methods *
   *****************/
  private void set_state(BallState state)
  {
    // Repeats are ignored, so listeners hear only real changes.
    if (BallState == state)
      return;

    this.BallState = state;

    // A full garbage collection runs on each entry to PendingLaunch, while the player is aiming
    // rather than during play.
    if (this.BallState == global::BallState.PendingLaunch)
      GC.Collect();
    
    if (on_ball_state_changed_event != null)
      on_ball_state_changed_event(this.BallState);
  }

  /**********************
   * Event Handlers and *
   * Coroutine Handlers *
   **********************/
  private void on_ball_lost_listener(Ball ball)
  {
    // Added before removal so each lost ball's bounces stay in the total.
    PaddleBounces += ball.PaddleBounces;

    remove_ball(ball);

    // Other balls are still in play, so nothing else changes.
    if (m_spawned_balls.Count > 0)
      return;

    // Counts times the last ball in play was lost, not individual balls.
    LostBallCount++;

    // Without a LevelBalls left the manager goes Idle until the resource rises again through the
    // level-balls listener.
    if (MonoBehaviourSingleton<PlayerResourceManager>.Instance.has_amount(PlayerResourceType.LevelBalls, 1))
      prepare_for_launch();
    else
      set_state(global::BallState.Idle);
  }

  private void on_level_celebration_explosion_start_listener()
  {
    remove_all_balls(true);
  }

  private void on_level_setup_start_listener()
  {
    LostBallCount = 0;
    m_ball_trajectory.gameObject.SetActive(false);
    // register draws each difficulty value between its hard and easy ends for this level, with
    // this manager as owner.
    m_ball_acceleration_time.register(this);
    m_ball_boost_decay_modifier.register(this);
  }

  private void on_level_quit_listener(LevelQuitSource source)
  {
    remove_all_balls(false);
  }

  private void on_player_resource_level_balls_changed_listener(int amount, int delta, PlayerResourceSource source)
  {
    if (MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevel == null)
      return;

    // Readies a ball only from Idle and only once no pre-level power-ups are pending; the power-up
    // listener below covers the moment they activate.
    if (amount > 0 && BallState == global::BallState.Idle && !MonoBehaviourSingleton<PowerUpManager>.Instance.HasPendingPreLevelPowerUps)
      prepare_for_launch();

    // The player is out of balls, remove any active balls in play.
    if (amount == 0 && source == PlayerResourceSource.DebugMenu)
      remove_all_balls(false);
  }

  private void on_pre_level_power_ups_activated_listener()
  {
    if (BallState == global::BallState.Idle)
      prepare_for_launch();
  }

  /**********
   * Events *
   **********/
  private void Update()
  {
    // Nothing updates without a level, while paused or during the celebration, so PlayTime stops
    // advancing then too.
    if (MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevel == null ||
        Main.IsWorldPaused ||
        LevelCelebration.IsPlaying)
      return;

    switch (BallState)
    {
      case global::BallState.PendingLaunch:
        update_launch();
        break;

      case global::BallState.InPlay:
        
        PlayTime += Time.deltaTime;
        break;
    }
  }

  private void Awake()
  {
    MonoBehaviourSingleton<BallManager>.Instance = this;

    // Only the acceleration time is built here; the boost decay value comes from the serialized
    // field.
    m_ball_acceleration_time = new DynamicDifficultyFloat("Ball Acceleration Time", ABVariables.BALL_SPEED_TIMER_ASSIST_POINTS.Value, ABVariables.BALL_SPEED_TIMER_EASY.Value, ABVariables.BALL_SPEED_TIMER_HARD.Value);

    Ball.on_ball_lost_event                                 += on_ball_lost_listener;
    LevelCelebrationExplosion.on_level_celebration_explosion_start_event += on_level_celebration_explosion_start_listener;
    LevelManager.on_level_setup_start_event                 += on_level_setup_start_listener;
    LevelManager.on_level_quit_event                        += on_level_quit_listener;
    PlayerResource.on_level_balls_changed_event             += on_player_resource_level_balls_changed_listener;
    PowerUpManager.on_pre_level_power_ups_activated_event   += on_pre_level_power_ups_activated_listener;
  }
}
